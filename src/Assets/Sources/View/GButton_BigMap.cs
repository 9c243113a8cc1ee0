/*
 * A map tile button that either shows an explorable tile or is rebound as one of the map's
 * function buttons. FreshUI draws the tile from user data: hidden when absent or out of view,
 * dimmed when out of reach, and labelled with its event unless that event is hidden. OnClick
 * routes a touch by tile state to probing, mining, a fight, trade, a treasure hall, a contract,
 * the next map or rebirth. Bind methods turn the title into return, hero and calendar buttons, and
 * a lazily made shaking label flags talent points, upgradable soldiers or a new ranger.
 */
using System.Collections.Generic;
using DG.Tweening;
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

public class GButton_BigMap : GButton
{
    private GTextField titleGTextField;
    private GTextField tileGTextField;
    private GLabel shakeGLabel;

    private Transition showTransition;

    /// <summary>
    /// Index into the user's tile data, set by BigMapView.SetView.
    /// </summary>
    private int tileId;

    protected override void ConstructExtension(ByteBuffer buffer)
    {
        base.ConstructExtension(buffer);
        // The default title stays hidden and the button ignores touches until FreshUI or a Bind
        // method enables it.
        _titleObject.visible = false;
        this.touchable = false;

        MonoSingleton<UIManager>.Instance.BindGObject(this, this);
        showTransition = this.GetTransition("show");
    }

    public void SetTile(int id)
    {
        tileId = id;
    }

    public GButton_BigMap FreshText(string title)
    {
        // Shows the plain title instead of terrain and event text, and returns this so calls can
        // be chained.
        tileGTextField.visible = false;
        titleGTextField.visible = false;
        _titleObject.visible = true;
        _titleObject.text = title;
        return this;
    }

    public void FreshUI()
    {
        // Any earlier notice is hidden first; in this method only exchange tiles show it again,
        // and the hero tile gets it back through BindHero.
        HideShake();

        var tile = DataManager.userData.GetTileById(tileId);
        if (tile == null)
        {
            Hide();
            return;
        }
        if (!DataManager.userData.TileInView(tileId))
        {
            // 不在视野，统一渲染
            this.Hide();
            return;
        }

        tileGTextField.visible = true;
        tileGTextField.text = DataManager.userData.GetTerrainText(tileId);
        // Probed tiles are at full brightness and keep a label only for exchange or treasure-hall
        // events, which stay usable after probing.
        if (DataManager.userData.IsProbedTileById(tileId))
        {
            // 高亮
            this.alpha = 1;
            if (DataManager.userData.IsExchange(tileId) || DataManager.userData.IsTreasureBox(tileId))
            {
                titleGTextField.visible = true;
                var geSysConfig = DataManager.gameConfig.GetGameEventSysConfigBySysId(tile.g);
                titleGTextField.text = DataManager.userData.GetTileGameEventText(tileId, geSysConfig);
            }
            else
            {
                titleGTextField.visible = false;
            }
        }
        else
        {
            // Unprobed tiles are at full brightness when RetouchTileById allows exploring them and
            // dimmed to 0.2 otherwise; the event label shows unless IsHideGameEvent hides that
            // event.
            this.alpha = DataManager.userData.RetouchTileById(tileId) ? 1 : 0.2f;
            var geSysConfig = DataManager.gameConfig.GetGameEventSysConfigBySysId(tile.g);
            if (!DataManager.gameConfig.IsHideGameEvent(geSysConfig))
            {
                titleGTextField.visible = true;
                titleGTextField.text = DataManager.userData.GetTileGameEventText(tileId, geSysConfig);
            }
            else
            {
                titleGTextField.visible = false;
            }
        }


        if (DataManager.userData.IsExchange(tileId))
        {
            FreshShakeGLabelByExchane();
        }

        // Only tiles that pass the checks above become clickable.
        this.touchable = true;
        this.onClick.Add(OnClick);
    }

    public void Show()
    {
        showTransition.Play();
    }

    public void Hide()
    {
        tileGTextField.visible = false;
        titleGTextField.visible = false;
        this.touchable = false;
        // Clears every click handler, including any a Bind method added.
        onClick.Clear();
    }

    public void BindReturnMain()
    {
        touchable = true;
        tileGTextField.visible = false;
        titleGTextField.visible = false;
        _titleObject.visible = true;
        _titleObject.text = UIManager.SetTextStyle_60_36("休息", "结束旅程", "D9C921", "FFFFFF", "", "FFFFFF", "", "FFFFFF");
        onClick.Add(OnReturnMain);
    }

    private void OnReturnMain()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        MonoSingleton<UIManager>.Instance.ShowPopup_ConfirmWindow("[color=#F22425]结束旅程[/color]", () =>
        {
            MonoSingleton<AudioManager>.Instance.PlayClick();
            // The exit runs before the map is hidden, and the report view opens with
            // ReportDataView.gameData.
            DataManager.ExitGame();
            MonoSingleton<UIManager>.Instance.HideView(BaseView.BigMap).ShowView<ReportDataView, int>(BaseView.Main, BaseView.ReportData, ReportDataView.gameData);
        }, this);
    }

    public void BindHero()
    {
        touchable = true;
        tileGTextField.visible = false;
        titleGTextField.visible = false;
        _titleObject.visible = true;
        _titleObject.text = UIManager.SetTextStyle_60_36(DataManager.userData.GetHeroNameByGame(), "查看信息", "D9C921", "FFFFFF", "", "FFFFFF", "", "FFFFFF");
        onClick.Add(OnLookHero);

        // The hero tile doubles as the holder of the talent-point and soldier-upgrade notice.
        FreshShakeGLabel();
    }

    public void FreshShakeGLabel()
    {
        // Created on first use and then reused; whichever notice method creates it fixes its
        // height, 0 here and 50 for an exchange tile.
        if (shakeGLabel == null)
        {
            shakeGLabel = MonoSingleton<UIManager>.Instance.GetGComponent<GLabel>(this, BaseView.Common, BaseView.Label_Action_Shake);
            shakeGLabel.Center();
            shakeGLabel.y = 0;
        }

        var heroTp = DataManager.userData.GetHeroTalentPoint();
        // Talent points take priority over upgradable soldiers, and with neither the label is
        // hidden; 2 points shows 天赋点!+2.
        if (heroTp > 0)
        {
            shakeGLabel.visible = true;
            shakeGLabel.text = string.Format("天赋点!+{0}", heroTp);
        }
        else
        {
            string soliderName;
            if (DataManager.userData.HasUplevelSolider(out soliderName))
            {
                shakeGLabel.visible = true;
                shakeGLabel.text = soliderName + "可升级!";
            }
            else
            {
                HideShake();
            }
        }
    }

    private void FreshShakeGLabelByExchane()
    {
        if (shakeGLabel == null)
        {
            shakeGLabel = MonoSingleton<UIManager>.Instance.GetGComponent<GLabel>(this, BaseView.Common, BaseView.Label_Action_Shake);
            shakeGLabel.Center();
            shakeGLabel.y = 50;
        }

        var lookExchange = DataManager.userData.GetLookExchange();
        // The new-ranger notice stays until GetLookExchange reports the exchange as looked at.
        if (!lookExchange)
        {
            shakeGLabel.visible = true;
            shakeGLabel.text = "新游侠!";
        }
        else
        {
            HideShake();
        }
    }

    private void HideShake()
    {
        if (shakeGLabel != null)
        {
            shakeGLabel.visible = false;
        }
    }

    private void OnLookHero()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        var heroTp = DataManager.userData.GetHeroTalentPoint();
        if (heroTp > 0)
        {
            MonoSingleton<UIManager>.Instance.HideView(BaseView.BigMap).ShowView<TalentGetView>(BaseView.Main, BaseView.TalentGet);
        }
        else
        {
            var heroTable = DataManager.userData.GetMapHero();
            // HeroView gets the map hero both as the shown hero and as a one-item list.
            var heroTables = new List<HeroTable>() { heroTable };
            MonoSingleton<UIManager>.Instance.HideView(BaseView.BigMap).ShowView<HeroView, HeroTable, List<HeroTable>>(BaseView.Main, BaseView.Hero, heroTable, heroTables);
        }
    }

    public void BindDayDesc()
    {
        touchable = true;
        titleGTextField.visible = false;
        _titleObject.visible = true;
        var year = DataManager.userData.GetYear();
        var day = DataManager.userData.GetDay();
        var todayTitle = DataManager.userData.DayEventName();
        // The title shows the day event name over the year and day, such as 1年3天, and the tile
        // text shows the day's luck.
        _titleObject.text = UIManager.SetTextStyle_60_36(todayTitle, string.Format("{0}年{1}天", year, day), "D9C921", "FFFFFF", "", "FFFFFF", "", "FFFFFF");

        tileGTextField.visible = true;
        tileGTextField.text = DataManager.userData.GetDayLuckyFullDescOnlyName();
        onClick.Add(OnDayDesc);
    }

    private void OnDayDesc()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        FreshDayDesc();
    }

    /// <summary>
    /// Also called by BigMapView.FreshDayEvent to show the popup without a click.
    /// </summary>
    public void FreshDayDesc()
    {
        var desc = DataManager.userData.GetDayEventAndDayLucky();
        MonoSingleton<UIManager>.Instance.ShowPopup(desc, this);
        MonoSingleton<UIManager>.Instance.SetDayDescPopup();
    }

    private void OnClick()
    {
        // A tile out of reach does nothing, except that an enemy tile shows its soldiers.
        if (!DataManager.userData.RetouchTileById(tileId))
        {
            if (DataManager.userData.IsFight(tileId))
            {
                MonoSingleton<AudioManager>.Instance.PlayClick();
                var soliders = DataManager.userData.GetBigMapSoliderDesc(tileId);
                MonoSingleton<UIManager>.Instance.ShowPopup_Solider(soliders, this);
                return;
            }
            else
            {
                MonoSingleton<AudioManager>.Instance.PlayClick3();
                return;
            }
        }
        // Sea tiles need the 水上漂 talent, checked through ProbeSea, before any other action.
        if (DataManager.userData.IsSeaTerrain(tileId))
        {
            if (!DataManager.userData.ProbeSea())
            {
                MonoSingleton<AudioManager>.Instance.PlayError();
                MonoSingleton<UIManager>.Instance.ShowPopup(string.Format("需要学习[color=#{0}]{1}[/color]天赋", "D9C921", TalentType.水上漂), this);
                return;
            }
        }

        // Exchange and treasure-hall checks come before the probed check so those tiles stay
        // usable after probing; every later branch runs only on unprobed tiles.
        if (DataManager.userData.IsExchange(tileId))
        {
            MonoSingleton<AudioManager>.Instance.PlayClick();
            var hasHire = DataManager.userData.HasHire();
            if (hasHire)
            {
                MonoSingleton<UIManager>.Instance.HideView(BaseView.BigMap).ShowView<ExchangeView, int>(BaseView.Main, BaseView.Exchange, tileId);
            }
            else
            {
                MonoSingleton<UIManager>.Instance.ShowPopup("正在召集游侠前来...", this);
            }
        }
        else if (DataManager.userData.IsTreasureBox(tileId))
        {
            MonoSingleton<AudioManager>.Instance.PlayClick();
            var isEnterLucky = DataManager.userData.IsEnterLuckyDraw();
            if (isEnterLucky)
            {
                MonoSingleton<UIManager>.Instance.HideView(BaseView.BigMap).ShowView<BoxsView, int>(BaseView.Main, BaseView.Boxs, tileId);
            }
            else
            {
                MonoSingleton<UIManager>.Instance.ShowPopup("藏宝阁的大门紧紧地关闭着", this);
            }
        }
        else if (DataManager.userData.IsProbedTileById(tileId))
        {
            MonoSingleton<AudioManager>.Instance.PlayClick3();
        }
        else if (DataManager.userData.IsContract(tileId))
        {
            MonoSingleton<AudioManager>.Instance.PlayClick();
            var tile = DataManager.userData.GetTileById(tileId);
            var geSysId = (int)tile.g;
            MonoSingleton<UIManager>.Instance.HideView(BaseView.BigMap).ShowView<ContractView, int, int>(BaseView.Main, BaseView.Contract, geSysId, tileId);
        }
        else if (DataManager.userData.IsEnter(tileId))
        {
            MonoSingleton<AudioManager>.Instance.PlayClick();
            MonoSingleton<UIManager>.Instance.ShowPopup_ConfirmWindow("[color=#F22425]前往新区域[/color]", () =>
            {
                // The explore guide moves on only after the player confirms.
                GuideView.NextStep(GuideView.GuideType.Guide_Explore, true);
                MonoSingleton<AudioManager>.Instance.PlayClick();
                DataManager.NextMap();
            }, this);
        }
        else if (DataManager.userData.IsRebirth(tileId))
        {
            MonoSingleton<AudioManager>.Instance.PlayClick();
            MonoSingleton<UIManager>.Instance.ShowPopup_ConfirmWindow("[color=#F22425]轮回重生\n重头开始[/color]", () =>
            {
                MonoSingleton<AudioManager>.Instance.PlayGame();
                // Touch is blocked for the transition: the first callback performs the rebirth and
                // the second restores touch.
                MonoSingleton<UIManager>.Instance.SetTouchable(false);
                CFPManager.Instance.PlayGame(() =>
                {
                    DataManager.Rebirth();
                }, () =>
                {
                    MonoSingleton<UIManager>.Instance.SetTouchable(true);
                });
            }, this);
        }
        else if (DataManager.userData.IsFight(tileId))
        {
            MonoSingleton<AudioManager>.Instance.PlayClick();
            MonoSingleton<UIManager>.Instance.HideView(BaseView.BigMap).ShowView<FightArrayView, int>(BaseView.Main, BaseView.FightArray, tileId);
        }
        else
        {
            // A copper mine must succeed in DoMining before it is probed; a failed mining leaves
            // the tile unprobed.
            if (DataManager.userData.IsCopperMine(tileId))
            {
                MonoSingleton<AudioManager>.Instance.PlayClick3();
                if(!DataManager.userData.DoMining())
                {
                    return;
                }
            }
            // Every remaining reachable tile is probed.
            DataManager.ProbeTile(tileId);
        }
    }
}
