/*
 * Drives the buttons of the battle screen. A board tile holds its tile id and the
 * SoliderInfo_Fight standing on it, and shows count, hp, kind, tag and buffs. Clicks are routed by
 * whichever of three overlays is visible, checked in the order move, attack, stand: each case
 * broadcasts a fight event once FightView.IsHandle allows it, and when no overlay is visible the
 * click opens the soldier's description. The same class also serves as the round, surrender, look,
 * cast and day-info buttons through the Bind and FreshRound methods. ShowAttack, ShowValue,
 * ShowStatus and the die transition play the feedback after an action is resolved.
 */
using UnityEngine;
using FairyGUI;
using FairyGUI.Utils;
using DG.Tweening;

//GButton_Fight
public partial class GButton_Fight : GButton
{
    private GTextField titleGTextField;
    private GTextField kindGTextField;
    private GTextField tileGTextField;
    private GComponent buffGComponent;
    /// <summary>
    /// Sent with the FightMove broadcast when this tile is a move target.
    /// </summary>
    private int tileId;

    /// <summary>
    /// Null for an empty tile, and also after ShowDie, which clears it.
    /// </summary>
    private SoliderInfo_Fight soliderInfo;

    private GObject moveGObject; //移动前景
    private GObject attackGObject; //进攻前景
    private GObject standGObject; //驻札前景

    private Transition attackTransition;
    private Transition dieTransition;
    private Transition showTransition;

    private GComponent_Fight_Buff buffs;
    private GLabel shakeGLabel;

    protected override void ConstructExtension(ByteBuffer buffer)
    {
        base.ConstructExtension(buffer);

        _titleObject.visible = false;
        touchable = false;
        MonoSingleton<UIManager>.Instance.BindGObject(this, this);

        buffGComponent.visible = false;
        // The same object viewed through its subclass, so that Fresh can be called on it.
        buffs = buffGComponent as GComponent_Fight_Buff;

        attackTransition = GetTransition("attack");
        dieTransition = GetTransition("die");
        showTransition = GetTransition("show");

        titleGTextField.visible = false;
        kindGTextField.visible = false;
    }

    public void SetId(int id)
    {
        tileId = id;
    }

    public void SetSoliderInfo(SoliderInfo_Fight info)
    {
        soliderInfo = info;
    }

    public void SetForeGObject(GObject move, GObject attack, GObject stand)
    {
        moveGObject = move;
        attackGObject = attack;
        standGObject = stand;
        // The click handler is attached here, so a tile reacts to clicks only after its overlays
        // have been supplied.
        onClick.Add(OnSoliderClick);
    }

    public void HideAllFore()
    {
        moveGObject.visible = false;
        attackGObject.visible = false;
        standGObject.visible = false;
    }

    public void SetMoveGObject(bool visible)
    {
        moveGObject.visible = visible;
    }

    public void SetAttackGObject(bool visible)
    {
        attackGObject.visible = visible;
    }

    public void SetStandGObject(bool visible)
    {
        standGObject.visible = visible;
    }

    public void SetTouchable(bool _touchable)
    {
        touchable = _touchable;
        // The gray look follows touchability, so disabled tiles also look disabled.
        grayed = !_touchable;
    }

    public void SetScale(int _scale)
    {
        // The int becomes a uniform scale through Vector2Int's conversion to Vector2; for example,
        // 2 gives (2, 2).
        titleGTextField.scale = Vector2Int.one * _scale;
        kindGTextField.scale = Vector2Int.one * _scale;
        buffs.scale = Vector2Int.one * _scale;
    }

    public void Show(float delay)
    {
        // Plays once, after the given delay in seconds.
        showTransition.Play(1, delay, null);
    }

    public void FreshSoliderInfo()
    {
        // Set even for empty tiles, so an empty tile can still take move clicks.
        touchable = true;

        if (soliderInfo == null)
        {
            titleGTextField.visible = false;
            kindGTextField.visible = false;
            buffs.visible = false;
            return;
        }

        FreshText();
    }

    private void FreshText()
    {
        titleGTextField.visible = true;
        kindGTextField.visible = true;
        buffs.visible = true;
        alpha = 1;

        SoliderSysConfig soliderTable = DataManager.gameConfig.GetSoliderConfigBySysId(soliderInfo.sysId);

        // Shows only the first character of the kind's enum name.
        kindGTextField.text = soliderTable.kind.ToString()[0].ToString();
        string tag = DataManager.userData.GetSoliderTag(soliderInfo.tag);
        // Soldiers of the 棋手2 camp get one colour; every other camp gets the other.
        string hex = (soliderInfo.camp == Camp.棋手2) ? "F22425" : "02E702";
        // x is shown as the main number and y in brackets at size 36.
        Vector2Int nhp = soliderInfo.GetNumHp();
        titleGTextField.text = UIManager.SetTextStyle_48_48(
            $"{nhp.x}[size=36]({nhp.y})[/size]",
            soliderTable.name, "FFFFFF", hex, "",
            "02E702",tag, "FFFFFF");

        // When both values reach 0, ShowDie clears soliderInfo, after which FreshBuffs and
        // OnLookSoliderInfo do nothing for this tile.
        if (nhp.x == 0 && nhp.y == 0)
        {
            ShowDie();
        }
    }

    public void FreshBuffs()
    {
        if (soliderInfo != null)
        {
            buffs.visible = true;
            buffs.Fresh(soliderInfo.magics);
        }
    }

    public void FreshRound()
    {
        _titleObject.visible = true;
        _titleObject.text = UIManager.SetTextStyle_60_36("回合", DataManager.userData.GetRound().ToString(), "D9C921", "FFFFFF");

        FreshShakeGLabel();
    }

    /// <summary>
    /// The label is created once, then centred and pinned to the top edge.
    /// </summary>
    private void FreshShakeGLabel()
    {
        if (shakeGLabel == null)
        {
            shakeGLabel = MonoSingleton<UIManager>.Instance.GetGComponent<GLabel>(this, BaseView.Common, BaseView.Label_Action_Shake);
            shakeGLabel.Center();
            shakeGLabel.y = 0;
        }


        // Integer arithmetic: a round damage value of 3 gives 2 and shows 200%. Values of 1 or
        // less hide the label.
        int addPercent = DataManager.userData.GetRoundDamage() - 1;
        if (addPercent >= 1)
        {
            shakeGLabel.visible = true;
            shakeGLabel.text = $"总伤害增加{addPercent * 100}%";
        }
        else
        {
            HideShakeGLabel();
        }
    }

    private void HideShakeGLabel()
    {
        if (shakeGLabel != null)
        {
            shakeGLabel.visible = false;
        }
    }

    public void BindSurrender()
    {
        touchable = true;
        _titleObject.visible = true;
        _titleObject.text = UIManager.SetTextStyle_60_36("投降", "我太难了", "D9C921", "FFFFFF");
        onClick.Add(OnSurrender);
    }

    private void OnSurrender()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();

        string surrenderString = null;

        surrenderString = $"[color=#F22425]放弃挑战";

        // Surrender runs only from the confirm callback, so closing the popup changes nothing.
        MonoSingleton<UIManager>.Instance.ShowPopup_ConfirmWindow(surrenderString,
            () =>
            {
                MonoSingleton<AudioManager>.Instance.PlayClick();
                DataManager.Surrender();
            }, this);
    }

    public void BindLook()
    {
        touchable = true;

        _titleObject.visible = true;
        _titleObject.text = UIManager.SetTextStyle_60_36("查看", "队伍信息", "D9C921", "FFFFFF");
        onClick.Add(OnLook);
    }

    private void OnLook()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        MonoSingleton<UIManager>.Instance.ShowView<FightLookView>(BaseView.Main, BaseView.FightLook);
    }

    public void BindUseMagic()
    {
        touchable = true;

        HeroTable hero = DataManager.userData.GetMapHero();
        int totalMagicValue = DataManager.userData.GetMaxMagicValue(hero);
        // The current magic value is truncated to an int for the remaining-over-maximum label.
        int leaveMagicValue = (int)hero.magicValue;
        _titleObject.visible = true;
        _titleObject.text = UIManager.SetTextStyle_60_36("施法", $"{leaveMagicValue}/{totalMagicValue}", "D9C921", "FFFFFF");
        onClick.Add(OnUseMagic);
    }

    private void OnUseMagic()
    {
        // A magic ban for the day stops the click with a message before any view changes.
        if (DataManager.userData.BanMagic())
        {
            MonoSingleton<AudioManager>.Instance.PlayError();
            string str = $"今日[color=#F22425]禁止[/color]使用[color=#D9C921]法术[/color]";
            MonoSingleton<UIManager>.Instance.ShowPopup(str, this);
            return;
        }
        MonoSingleton<AudioManager>.Instance.PlayClick();
        // The fight view is hidden before the magic selection view is shown.
        MonoSingleton<UIManager>.Instance.HideView(BaseView.Fight).ShowView<MagicSelectView>(BaseView.Main, BaseView.MagicSelect);
    }

    public void BindDayDesc()
    {
        touchable = true;
        _titleObject.visible = true;

        int year = DataManager.userData.GetYear();
        int day = DataManager.userData.GetDay();

        string eventStr = DataManager.userData.DayEventName();


        _titleObject.text = UIManager.SetTextStyle_60_36(eventStr, $"{year}年{day}天", "D9C921", "FFFFFF");

        // Besides the event name and the year and day, the day's lucky name appears on a separate
        // field.
        tileGTextField.text = DataManager.userData.GetDayLuckyFullDescOnlyName();
        tileGTextField.visible = true;
        onClick.Add(OnDayDesc);
    }

    private void OnDayDesc()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();

        string descStr = DataManager.userData.GetDayEventAndDayLucky();

        MonoSingleton<UIManager>.Instance.ShowPopup(descStr, this);
        // Called after ShowPopup, so it applies to the popup just opened.
        MonoSingleton<UIManager>.Instance.SetDayDescPopup();
    }

    private void OnSoliderClick()
    {
        // When IsHandle is false the click is swallowed; it does not fall through to the
        // description popup.
        if (moveGObject.visible)
        {
            if (!FightView.IsHandle())
            {
                return;
            }
            EventCenter.Broadcast<int>(GameEvent.FightMove, tileId);
        }
        else if (attackGObject.visible)
        {
            if (!FightView.IsHandle())
            {
                return;
            }
            // Sends the soldier itself rather than the tile id.
            EventCenter.Broadcast(GameEvent.FightBeAttack, soliderInfo);
        }
        else if (standGObject.visible)
        {
            if (!FightView.IsHandle())
            {
                return;
            }
            EventCenter.Broadcast(GameEvent.FightStand);
        }
        else
        {
            OnLookSoliderInfo();
        }
    }

    public void OnLookSoliderInfo()
    {
        // Empty tiles and dead soldiers open nothing.
        if (soliderInfo != null && !soliderInfo.die)
        {
            MonoSingleton<AudioManager>.Instance.PlayClick();
            MonoSingleton<UIManager>.Instance.ShowPopup_Solider(DataManager.userData.GetFightSoliderDesc(soliderInfo), this);
        }
    }

    /// <summary>
    /// The cell offset from target to attacker is negated, normalized to length 100, and shifted by
    /// (5, 65). For example, an attacker at x 2 and a target at x 3 give an offset of -1, then 100,
    /// then (1, 0)·100, so setXY becomes (105, 65). If both tiles share a cell the normalized
    /// vector is zero and (5, 65) is used.
    /// </summary>
    public void ShowAttack(int attackerStandId, int beAttackerStandId)
    {
        int attackCellX = DataManager.userData.GetTileX(attackerStandId);
        int beAttackCellX = DataManager.userData.GetTileX(beAttackerStandId);
        int attackCellY = DataManager.userData.GetTileY(attackerStandId);
        int beAttackCellY = DataManager.userData.GetTileY(beAttackerStandId);

        int distCellX = attackCellX - beAttackCellX;
        int distCellY = attackCellY - beAttackCellY;

        float distX = distCellX * (-100);
        float distY = distCellY * (-100);

        Vector2 dist = new Vector2(distX, distY).normalized;

        dist *= 100f;

        attackTransition.SetValue("setXY", dist.x+5, dist.y+65);
        attackTransition.Play();
    }

    public void ShowValue(int damage, string preStr = null, string hex = "D9C921")
    {
        MonoSingleton<UIManager>.Instance.ShowTip_Num(damage, this, preStr, hex);
    }

    public void ShowStatus(string status, string hex)
    {
        MonoSingleton<UIManager>.Instance.ShowTip_Msg(this, status, hex);
    }

    private void ShowDie()
    {
        dieTransition.Play();
        // Clearing the reference stops later clicks and buff refreshes from using a dead soldier.
        soliderInfo = null;
    }
}
