/*
 * Runs the battle screen: 25 board buttons, each with move, attack and stand overlays, plus
 * command buttons counted from the end of the list. OnNextMove is the turn loop: it picks the
 * acting soldier, lights where it can move and attack, then hands control to the AI, a forced
 * action or player input. Player and AI actions arrive as events, and attack results come back as
 * AttackInfo events that StartAction plays one at a time before calling OnNextMove again. The
 * static current soldier and the isNext, isFree and isDoing flags are shared by all these
 * callbacks, so their order matters.
 */
using DG.Tweening;
using FairyGUI;
using System.Collections.Generic;
using UnityEngine;

public class FightView : BaseView
{
    private GList tileGList;

    private GList moveGList;

    private GList attackGList;

    private GList standGList;

    /// <summary>
    /// Entries 0-24 are the board, matching the move, attack and stand lists at the same index; the
    /// last five are surrender, round, day description, look and magic.
    /// </summary>
    private GButton_Fight[] fights;

    /// <summary>
    /// Non-null while StartAction waits on an animation; it works as a lock so queued attack infos
    /// play one after another.
    /// </summary>
    private Tweener tweener;

    /// <summary>
    /// Set through SetData; true deals the pieces onto the board with an animation before the first
    /// move.
    /// </summary>
    private bool newFight;

    /// <summary>
    /// When false, the next OnNextMove keeps the current soldier instead of advancing, as after a
    /// spell or when resuming; OnNextMove sets it back to true.
    /// </summary>
    private bool isNext;

    //入场使用法术
    private int useMagicId;

    public override void SetView(GComponent view)
    {
        base.SetView(view);
        var tileGObjects = tileGList.GetChildren();
        var moveGObjects = moveGList.GetChildren();
        var attackGObjects = attackGList.GetChildren();
        var standGObjects = standGList.GetChildren();
        fights = new GButton_Fight[tileGObjects.Length];
        for (int i = 0; i < tileGObjects.Length; i++)
        {
            fights[i] = tileGObjects[i] as GButton_Fight;
            fights[i].SetId(i);
            // Only the 25 board tiles get overlays; command buttons past index 24 have none.
            if (i < 25)
            {
                fights[i].SetForeGObject(moveGObjects[i], attackGObjects[i], standGObjects[i]);
            }
        }
        //切换回合
        EventCenter.AddListener(GameEvent.FightRoundChange, OnFightRoundChange);
        //移动
        EventCenter.AddListener<int>(GameEvent.FightMove, OnFightMove);
        //被攻击
        EventCenter.AddListener<SoliderInfo_Fight>(GameEvent.FightBeAttack, OnFightBeAttack);
        //待机
        EventCenter.AddListener(GameEvent.FightStand, OnFightStand);
        //查看士兵信息
        EventCenter.AddListener<int>(GameEvent.FightLook, OnFightLook);
        //查看士兵信息对战旗是否可点击进行处理
        EventCenter.AddListener<bool>(GameEvent.FightLookChange, OnFightLookChange);
        //必杀技使用关闭回调
        EventCenter.AddListener<bool, int>(GameEvent.MagicUseClose, OnMagicUseClose);
        //光环值变化
        EventCenter.AddListener<int>(GameEvent.FightMagicValueChang, OnFightMagicValueChang);
        //光环buff变化
        EventCenter.AddListener<int>(GameEvent.FightMagicBuffChange, OnFightMagicBuffChange);
        //ai模式操作
        EventCenter.AddListener(GameEvent.FIghtAIChange, OnNextMove);
        // Surrender clears the current soldier and runs the turn loop again.
        EventCenter.AddListener(GameEvent.SurrenderChange, OnSurrenderChange);
        //AI法术使用
        EventCenter.AddListener<int, int>(GameEvent.AIUseMagicChange, OnAIUseMagicChange);

        EventCenter.AddListener<AttackInfo>(GameEvent.FightAttackInfo, OnFightAttackInfo);
        // Pre-attack infos bypass the queue and are shown immediately by DoAction.
        EventCenter.AddListener<AttackInfo>(GameEvent.FightAttackBeforeInfo, DoAction);

        EventCenter.AddListener(GameEvent.AutoFightChange, OnAutoFightChange);
    }

    public override void SetData<T1, T2>(T1 arg1, T2 arg2)
    {
        newFight = (bool)GetArgValue(arg1);
        useMagicId = (int)GetArgValue(arg2);
    }

    private void OnDisable()
    {
        // Restores normal speed, since OnEnable set Time.timeScale to the fight speed.
        Time.timeScale = 1;
    }

    private void OnEnable()
    {
        Time.timeScale = DataManager.userData.GetFightSpeed();
        AudioManager.Instance.PlayFightMusic();
        // Cleared so CheckGameOver can settle this fight.
        isSettlement = false;
        FreshTitle();
        fights[fights.Length - 5].BindSurrender();
        fights[fights.Length - 4].FreshRound();
        fights[fights.Length - 3].BindDayDesc();
        fights[fights.Length - 2].BindLook();
        OnFightMagicValueChang(0);
        // Drops any AttackInfo left queued from an earlier fight.
        attackInfos.Clear();
        HideAllForeGObject();
        SetAllHandleUI(false);
        BanSLMButton();
        Dictionary<int, SoliderInfo_Fight> soliderInfo_FightMap = DataManager.userData.GetSoliderInfo_FightMap();
        for (int i = 0; i < 25; i++)
        {
            SoliderInfo_Fight s = soliderInfo_FightMap.GetValue(i);
            // In a new fight each occupied tile starts at scale 0 so the deal animation can grow
            // it in.
            if (s != null && newFight)
            {
                fights[i].SetScale(0);
            }
            else
            {
                fights[i].SetScale(1);
            }
            fights[i].SetSoliderInfo(s);
            fights[i].FreshSoliderInfo();
            fights[i].FreshBuffs();
        }
        //发牌
        if (newFight)
        {
            isNext = false;
            current = DataManager.userData.GetMoveSoliderInfo_Fight();
            List<GButton_Fight> list = new List<GButton_Fight>();
            for (int i = 0; i < 25; i++)
            {
                if (soliderInfo_FightMap.ContainsKey(i))
                {
                    list.Add(fights[i]);
                }
            }
            int count = list.Count;
            // Deals occupied tiles in random order: the i-th pick shows after 0.4 + 0.1·i seconds,
            // and picked tiles are removed so none is dealt twice.
            for (int i = 0; i < count; i++)
            {
                int index = UnityEngine.Random.Range(0, list.Count);
                list[index].Show(i * 0.1f + 0.4f);
                list.RemoveAt(index);
            }
            // Starts the first turn just after the last deal begins: with 6 soldiers the last Show
            // is at 0.9 s and OnNextMove at 1.0 s.
            TweenerManager.DelayDo((count - 1) * 0.1f + 0.5f, OnNextMove);
        }
        else
        {
            // Resuming without a spell: isNext false keeps the soldier already stored as current.
            if (useMagicId == 0)
            {
                isNext = false;
                OnNextMove();
            }
            else
            {
                // Spells that need a target open MagicUseView, whose close returns through
                // OnMagicUseClose; other spells are cast at once with tile 0.
                if (DataManager.userData.ShowMagicUseView(useMagicId))
                {
                    ShowView<MagicUseView, int>(Main, MagicUse, useMagicId);
                }
                else
                {
                    UseMagic(0);
                }
            }
        }
        // Guide 4 explains the overlay colours and how count and health are shown.
        if (DataManager.userData.GetGuide(4))
        {
            string descs = "";
            descs += "[color=#D9C921][size=60]操作说明[/size][/color]\n";
            descs += "[color=#FEFE00]黄色[/color]方格代表[color=#FEFE00]待机[/color]\n";
            descs += "[color=#02E702]绿色[/color]方格代表[color=#02E702]可移动[/color]\n";
            descs += "[color=#F22425]红色[/color]方格代表[color=#F22425]可攻击[/color]\n";
            descs += "[color=#D9C921][size=60]数值说明[/size][/color]\n";
            descs += "大号数字表示当前[color=#D9C921]数量[/color]\n";
            descs += "括号内数字表示当前[color=#F22425]血量[/color]";
            GuideView.ShowGuide(4, GuideView.allListGGraph, descs);
        }
    }

    /// <summary>
    /// 使用魔法领主魔法
    /// </summary>
    /// <param name="tileId"></param>
    private void UseMagic(int tileId)
    {
        // isDoing makes OnAutoFightChange ignore toggles while the spell plays out.
        isDoing = true;
        AudioManager.Instance.PlayFight();
        // Targeted spells apply at once; untargeted ones first show the big name tip and the
        // CFPManager animation. Both paths clear isNext and wait one second, so the same soldier
        // then takes its turn.
        if (DataManager.userData.ShowMagicUseView(useMagicId))
        {
            DataManager.UseMagic(useMagicId, tileId);
            isNext = false;
            TweenerManager.DelayDo(1, OnNextMove);
        }
        else
        {
            MagicSysConfig msConfig = DataManager.gameConfig.GetMagicSysConfigBySysId(useMagicId);
            UIManager.Instance.ShowTip_Magic_Big(msConfig.name, () =>
            {
                CFPManager.Instance.UseMagic(useMagicId, () =>
                {
                    AudioManager.Instance.PlayUseMagic((int)msConfig.kinds[1]);
                    DataManager.UseMagic(useMagicId, tileId);
                    isNext = false;
                    TweenerManager.DelayDo(1, OnNextMove);
                });
            });
        }
    }

    /// <summary>
    /// AI使用法术回调
    /// </summary>
    /// <param name="useMagicId"></param>
    /// <param name="standId"></param>
    private void OnAIUseMagicChange(int useMagicId, int standId)
    {
        HideAllForeGObject();
        SetAllHandleUI(false);
        BanSLMButton();
        AudioManager.Instance.PlayFight();
        // For AI spells only untargeted buff (增益) spells get the tip and animation; all others
        // apply straight away. Each branch clears isNext so the casting soldier is not passed
        // over.
        if (!DataManager.userData.ShowMagicUseView(useMagicId))
        {
            MagicSysConfig msConfig = DataManager.gameConfig.GetMagicSysConfigBySysId(useMagicId);
            if (msConfig.kinds[1] == MagicType.增益)
            {
                UIManager.Instance.ShowTip_Magic_Big(msConfig.name, () =>
                {
                    CFPManager.Instance.UseMagic(useMagicId, () =>
                    {
                        DataManager.UseMagic2(useMagicId, standId);
                        isNext = false;
                        TweenerManager.DelayDo(1, OnNextMove);
                    });
                });
            }
            else
            {
                DataManager.UseMagic2(useMagicId, standId);
                isNext = false;
                TweenerManager.DelayDo(1, OnNextMove);
            }
        }
        else
        {
            DataManager.UseMagic2(useMagicId, standId);
            isNext = false;
            TweenerManager.DelayDo(1, OnNextMove);
        }
    }

    /// <summary>
    /// 投降回调
    /// </summary>
    private void OnSurrenderChange()
    {
        // With current cleared, OnNextMove does not call FightNext for the surrendering soldier.
        current = null;
        SetAllHandleUI(false);
        BanSLMButton();
        OnNextMove();
    }

    private void FreshTitle()
    {
        HeroTable table = DataManager.userData.GetMapHero();
        string name = DataManager.userData.GetHeroName(table);
        string color = DataManager.userData.GetHeroColor(table);
        HeroTable table1 = DataManager.userData.GetEnemyHeroTable(DataManager.userData.GetFightTileId());
        string name1 = DataManager.userData.GetHeroName(table1);
        string color1 = DataManager.userData.GetHeroColor(table1);
        // Against the 大魔王 the enemy name and colour are replaced by the enum name and a fixed
        // quality colour.
        if (DataManager.userData.IsDaMoWang())
        {
            name1 = EvdeRoEvent.大魔王.ToString();
            color1 = DataManager.gameConfig.GetQualityColor(7);
        }
        string text = "[color=#" + color + "]" + name + "[/color]vs[color=#" + color1 + "]" + name1 + "[/color]";
        // Editor builds append the enemy and own power scores to the title.
        if (Utility.IsEditor())
        {
            int eScore = DataManager.userData.GetHeroPower(table1);
            int mScore = DataManager.userData.GetMapPower();
            text = $"{text}[size=36]({eScore},{mScore})";
        }
        UIManager.SetMainTitle(text);
    }

    /// <summary>
    /// 隐藏所有格子的操作UI
    /// </summary>
    private void HideAllForeGObject()
    {
        for (int i = 0; i < 25; i++)
        {
            fights[i].HideAllFore();
        }
    }

    /// <summary>
    /// 当前士兵是否可手动操作
    /// </summary>
    /// <returns></returns>
    public static bool IsHandle()
    {
        // Manual control needs all four: auto fight off, a soldier to act, that soldier not on
        // side 棋手1, and no forced trait action.
        if (DataManager.userData.AutoFight())
        {
            return false;
        }
        if (current == null)
        {
            return false;
        }
        if (current.camp == Camp.棋手1)
        {
            return false;
        }
        if (DataManager.userData.SoliderFightMod(current))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 传入的士兵是否会进入默认的ai操作
    /// </summary>
    /// <param name="fight"></param>
    /// <returns></returns>
    public static bool AutoHandle(SoliderInfo_Fight fight)
    {
        // 棋手1 soldiers are always AI-driven; 棋手2 soldiers only when auto fight is on.
        if (DataManager.userData.AutoFight())
        {
            return true;
        }
        //敌方为AI
        if (fight.camp == Camp.棋手1)
        {
            return true;
        }
        return false;
    }

    private void OnFightMagicValueChang(int cost)
    {
        // A non-zero cost pops up as a negative number over the magic button; 0, as passed from
        // OnEnable, only rebinds the button.
        if(cost != 0)
        {
            UIManager.Instance.ShowTip_Num(-cost, fights[fights.Length - 1]);
        }
        fights[fights.Length - 1].BindUseMagic();
    }

    private void OnFightRoundChange()
    {
        // Pops +1 over the round button, then redraws the count.
        ShowPopup_Num(1, fights[fights.Length - 4]);
        fights[fights.Length - 4].FreshRound();
    }

    private void OnMagicUseClose(bool use, int tileId)
    {
        if (!use)
        {
            isNext = false;
            OnNextMove();
        }
        else
        {
            UseMagic(tileId);
        }
    }

    private void OnFightMagicBuffChange(int standId)
    {
        fights[standId].FreshBuffs();
    }

    private void OnFightLook(int standId)
    {
        fights[standId].OnLookSoliderInfo();
    }

    private void OnFightLookChange(bool isShow)
    {
        // All three overlay lists are hidden while soldier info is being looked at.
        moveGList.visible = !isShow;
        attackGList.visible = !isShow;
        standGList.visible = !isShow;
    }

    /// <summary>
    /// Set once a fight is settled; reset in OnEnable.
    /// </summary>
    bool isSettlement;

    /// <summary>
    /// 检查战斗是否结束
    /// </summary>
    private void CheckGameOver()
    {
        // OnNextMove can reach settlement more than once after the fight ends; this guard makes
        // the result tip and report run only once.
        if (isSettlement)
        {
            return;
        }
        isSettlement = true;
        //结算
        bool win = DataManager.userData.FightWin();
        DataManager.Settlement(win);
        string text = win ? "胜利" : "失败";
        UIManager.Instance.ShowTip_Magic_Big(text, () => 
        {
            Close();
            ShowView<ReportView>(Main, Report);
        });
    }

    /// <summary>
    /// Static so the static IsHandle and AutoHandle can read the acting soldier; it is shared by
    /// every FightView.
    /// </summary>
    private static SoliderInfo_Fight current;

    /// <summary>
    /// Queue of attack results waiting for StartAction.
    /// </summary>
    List<AttackInfo> attackInfos = new List<AttackInfo>();

    /// <summary>
    /// Tiles lit as move targets; kept so HideCurrent can clear them.
    /// </summary>
    List<int> moves = new List<int>();

    /// <summary>
    /// Targets attackable from the soldier's current tile; recomputed after each move.
    /// </summary>
    List<SoliderInfo_Fight> beAttackers = new List<SoliderInfo_Fight>();

    /// <summary>
    /// True only while waiting for player input; OnAutoFightChange acts only then.
    /// </summary>
    private bool isFree;

    /// <summary>
    /// True while an attack or spell is playing out.
    /// </summary>
    private bool isDoing;

    private void OnNextMove()
    {
        // Both flags clear here; only the final wait-for-input step sets isFree again.
        isDoing = false;
        isFree = false;
        if (!DataManager.userData.Fighting())
        {
            CheckGameOver();
            return;
        }
        // With isNext true the finished soldier goes to FightNext and the next mover is fetched;
        // with isNext false the same soldier acts again unless it died.
        if (current != null && isNext)
        {
            DataManager.FightNext(current);
        }
        if (isNext)
        {
            current = DataManager.userData.GetMoveSoliderInfo_Fight();
        }
        else
        {
            if (current != null && current.die)
            {
                current = DataManager.userData.GetMoveSoliderInfo_Fight();
            }
        }
        // Later calls advance normally unless a caller clears isNext first.
        isNext = true;
        // No soldier is left to act this round, so soldiers are reset, a new round starts and the
        // first mover is fetched.
        if (current == null)
        {
            //没有行动的格子了
            DataManager.userData.ResetSoliderInfo();
            current = DataManager.userData.GetMoveSoliderInfo_Fight();
            DataManager.OnNewRound();
        }
        //跳过回合的士兵
        if (DataManager.userData.MagicSkipHandle(current))
        {
            //ai直接跳过回合
            BanSLMButton();
            DataManager.aiData.DelayStand();
            return;
        }
        // 胆怯士兵
        if (DataManager.userData.CalcUnMorale(current))
        {
            // A soldier failing its morale check ends here with buttons locked and no overlays
            // shown.
            BanSLMButton();
            return;
        }
        SetAllHandleUI(true);
        SetMagicButton();
        DataManager.userData.AttackBefore(current);
        //设置可移动态
        moves = DataManager.userData.GetMoveTiles(current);
        moves.ForEach(standId =>
        {
            fights[standId].SetMoveGObject(true);
        });
        //设置可攻击态
        fights[current.standId].SetMoveGObject(false);
        fights[current.standId].SetStandGObject(true);
        beAttackers = DataManager.userData.GetBeAttackers(current);
        beAttackers.ForEach(beAtker =>
        {
            fights[beAtker.standId].SetAttackGObject(true);
        });
        //特性回合强制行动
        if (DataManager.userData.SoliderFightMod(current))
        {
            BanSLMButton();
            DataManager.aiData.DelayMod(current);
            return;
        }
        //是否直接生效
        if (AutoHandle(current))
        {
            // AI turns return without setting isFree, so auto toggles are ignored during them.
            DataManager.aiData.StartAI(current);
            return;
        }
        isFree = true;
    }

    private void SetMagicButton()
    {
        if (DataManager.userData.AutoFight())
        {
            BanSLMButton();
            return;
        }
        // Surrender and magic are usable only on a 棋手2 soldier's turn, magic only if UseMagic
        // allows it; look is always enabled.
        bool touchable = current.camp == Camp.棋手2;
        fights[fights.Length - 5].SetTouchable(touchable);
        if (touchable)
        {
            touchable = DataManager.userData.UseMagic();
        }
        fights[fights.Length - 1].SetTouchable(touchable);
        fights[fights.Length - 2].SetTouchable(true);
    }

    private void BanSLMButton()
    {
        fights[fights.Length - 5].SetTouchable(false);
        fights[fights.Length - 2].SetTouchable(false);
        fights[fights.Length - 1].SetTouchable(false);
    }

    private void SetAllHandleUI(bool isShow)
    {
        // Alpha is 1 for a manual turn, 0.5 when overlays are shown but the AI or a forced action
        // controls the soldier, and 0 when hidden.
        float alpha = isShow ? 1 : 0;
        if (isShow && !IsHandle())
        {
            alpha = 0.5f;
        }
        moveGList.alpha = alpha;
        attackGList.alpha = alpha;
        standGList.alpha = alpha;
    }

    private void OnFightStand()
    {
        if (current == null)
        {
            return;
        }
        Stand();
    }

    private void Stand()
    {
        AudioManager.Instance.PlayStand();
        // Marks the soldier fully done and records its tile as the start point for the next moved
        // check.
        current.handle = true;
        current.moved = true;
        current.attacked = true;
        current.preRoundStandId = current.standId;
        HideCurrent(current.standId);
        OnNextMove();
    }

    private void OnFightMove(int standId)
    {
        if (current == null)
        {
            return;
        }
        // Returning to the recorded stand tile counts as not moved: preRoundStandId 7 and target 7
        // give moved false.
        current.moved = standId != current.preRoundStandId;
        Move(standId);
    }

    private void Move(int standId)
    {
        OnChange(current.standId, standId);
    }

    private void OnChange(int sourceStandId, int targetStandId)
    {
        // standId changes first because GetBeAttackers below works from the soldier's new tile.
        current.standId = targetStandId;
        //更新显示
        fights[sourceStandId].SetStandGObject(false);
        // The old tile becomes a move target again so the soldier can step back before acting.
        fights[sourceStandId].SetMoveGObject(true);
        beAttackers.ForEach(beAtker =>
        {
            fights[beAtker.standId].SetAttackGObject(false);
        });
        beAttackers = DataManager.userData.GetBeAttackers(current);
        beAttackers.ForEach(beAtker =>
        {
            fights[beAtker.standId].SetAttackGObject(true);
        });
        fights[targetStandId].SetMoveGObject(false);
        fights[targetStandId].SetStandGObject(true);

        fights[sourceStandId].SetSoliderInfo(null);
        fights[sourceStandId].FreshSoliderInfo();
        fights[sourceStandId].FreshBuffs();
        fights[targetStandId].SetSoliderInfo(current);
        fights[targetStandId].FreshSoliderInfo();
        fights[targetStandId].FreshBuffs();
        AudioManager.Instance.PlayGrass();
    }

    private void HideCurrent(int sourceStandId)
    {
        fights[sourceStandId].SetStandGObject(false);
        // Clears overlays using the lists from the last OnNextMove or move, so they must not be
        // replaced before this call.
        moves.ForEach(standId =>
        {
            fights[standId].SetMoveGObject(false);
        });
        beAttackers.ForEach(beAtker =>
        {
            fights[beAtker.standId].SetAttackGObject(false);
        });
    }

    private void OnFightBeAttack(SoliderInfo_Fight info)
    {
        if (current == null)
        {
            return;
        }
        // A soldier that already attacked or stood ignores further attack clicks.
        if (current.attacked)
        {
            return;
        }
        BanSLMButton();
        BeAttack(info);
    }

    private void BeAttack(SoliderInfo_Fight info)
    {
        HideCurrent(current.standId);
        DataManager.userData.Attack(current, info, beAttackers);
    }

    private void OnFightAttackInfo(AttackInfo info)
    {
        // Playback marks the view busy and no longer waiting for input.
        isDoing = true;
        isFree = false;
        attackInfos.Add(info);
        StartAction();
    }

    private void StartAction()
    {
        // While a tween runs, new infos just wait in the queue; its OnComplete continues with the
        // next one.
        if (tweener == null)
        {
            if (attackInfos.Count > 0)
            {
                AttackInfo info = attackInfos[0];
                attackInfos.RemoveAt(0);
                DoAction(info);
                if (info.status == MyStatus.数值)
                {
                    //下一个直接执行
                    StartAction();
                }
                else
                {
                    // An empty tween from 0 to 0 serves as a timer of info.time seconds; it runs
                    // on scaled time, so the fight speed shortens it too.
                    tweener = DG.Tweening.DOTween.To(() => {
                        return 0;
                    }, x => { }, 0, info.time).OnComplete(() =>
                    {
                        tweener = null;
                        StartAction();
                    });
                }
            }
            else
            {
                // Queue empty: wait 0.2 s, then hand over to the next turn.
                TweenerManager.DelayDo(0.2f, () =>
                {
                    OnNextMove();
                });
            }
        }
    }

    private void DoAction(AttackInfo info)
    {
        // Most statuses pop a labelled, coloured value and redraw the soldier's numbers; the
        // status-only ones show a label without a redraw.
        if (info.status == MyStatus.攻击)
        {
            AudioManager.Instance.PlayAttack();
            fights[info.standId].ShowAttack(info.standId, info.value);
        }
        else if (info.status == MyStatus.数值)
        {
            fights[info.standId].FreshSoliderInfo();
        }
        else if (info.status == MyStatus.自愈)
        {
            fights[info.standId].ShowValue(info.value, "自愈", "02E702");
            fights[info.standId].FreshSoliderInfo();
        }
        else if (info.status == MyStatus.吸血)
        {
            fights[info.standId].ShowValue(info.value, "吸血", "02E702");
            fights[info.standId].FreshSoliderInfo();
        }
        else if (info.status == MyStatus.不灭)
        {
            fights[info.standId].ShowValue(info.value, "不灭", "02E702");
            fights[info.standId].FreshSoliderInfo();
        }
        else if (info.status == MyStatus.同心)
        {
            fights[info.standId].ShowValue(info.value, "同心", "02E702");
            fights[info.standId].FreshSoliderInfo();
        }
        else if (info.status == MyStatus.链接)
        {
            fights[info.standId].ShowValue(info.value, "链接", "02E702");
            fights[info.standId].FreshSoliderInfo();
        }
        else if (info.status == MyStatus.同化)
        {
            fights[info.standId].ShowValue(info.value, "鬼魂", "02E702");
            fights[info.standId].FreshSoliderInfo();
        }
        else if (info.status == MyStatus.审判 || info.status == MyStatus.一拳 || info.status == MyStatus.风暴)
        {
            // These three take the label from the name of the soldier config whose id is in
            // value2.
            string text = DataManager.gameConfig.GetSoliderConfigBySysId(info.value2).name;
            fights[info.standId].ShowValue(info.value, text, "F22425");
            fights[info.standId].FreshSoliderInfo();
        }
        else if (info.status == MyStatus.伤害)
        {
            fights[info.standId].ShowValue(info.value, null, "D9C921");
            fights[info.standId].FreshSoliderInfo();
        }
        else if (info.status == MyStatus.运气)
        {
            fights[info.standId].ShowValue(info.value, "暴击", "F22425");
            fights[info.standId].FreshSoliderInfo();
        }
        else if (info.status == MyStatus.闪避)
        {
            fights[info.standId].ShowValue(info.value, "闪避 ", "666666");
            fights[info.standId].FreshSoliderInfo();
        }
        else if (info.status == MyStatus.吸收)
        {
            fights[info.standId].ShowValue(info.value, "吸收 ", "666666");
            fights[info.standId].FreshSoliderInfo();
        }
        else if (info.status == MyStatus.兴奋)
        {
            AudioManager.Instance.PlayExcited();
            fights[info.standId].ShowStatus("兴奋 ", "02E702");
        }
        else if (info.status == MyStatus.恐惧)
        {
            AudioManager.Instance.PlayFear();
            fights[info.standId].ShowStatus("恐惧 ", "F22425");
        }
        else if (info.status == MyStatus.抵抗)
        {
            fights[info.standId].ShowStatus("抵抗 ", "666666");
        }
        else if (info.status == MyStatus.法术)
        {
            // The label colour follows the spell's second kind, buff, debuff or support, and the
            // buff icons are refreshed afterwards.
            MagicSysConfig msConfig = DataManager.gameConfig.GetMagicSysConfigBySysId(info.value);
            MagicType mt = msConfig.kinds[1];
            if (mt == MagicType.增益)
            {
                fights[info.standId].ShowStatus(msConfig.name, "02E702");
            }
            else if (mt == MagicType.减益)
            {
                fights[info.standId].ShowStatus(msConfig.name, "F22425");
            }
            else if (mt == MagicType.辅助)
            {
                fights[info.standId].ShowStatus(msConfig.name, "D9C921");
            }
            fights[info.standId].FreshBuffs();
        }
        else if (info.status == MyStatus.法术伤害)
        {
            MagicSysConfig msConfig = DataManager.gameConfig.GetMagicSysConfigBySysId(info.value2);
            fights[info.standId].ShowValue(info.value, msConfig.name, "D9C921");
            fights[info.standId].FreshSoliderInfo();
        }
        else if (info.status == MyStatus.刷新魔法)
        {
            fights[info.standId].FreshBuffs();
        }
        else if (info.status == MyStatus.盗取)
        {
            // A zero steal shows nothing; otherwise the amount is shown and passed to StealGold.
            if (info.value != 0)
            {
                fights[info.standId].ShowStatus($"盗取铜钱\n{info.value}", "FEFE00");
                DataManager.StealGold(info.value);
            }
        }
    }

    private void OnAutoFightChange()
    {
        // An auto toggle takes effect only while the view is visible, the fight is unsettled, a
        // 棋手2 soldier is waiting for input and nothing is playing.
        if (!view.visible)
        {
            return;
        }
        //结算完成
        if (isSettlement)
        {
            return;
        }
        if (current == null)
        {
            return;
        }
        if (current.camp == Camp.棋手1)
        {
            return;
        }
        if (isDoing)
        {
            return;
        }
        if (!isFree)
        {
            return;
        }
        // Turning auto on starts the AI for the waiting soldier and turning it off stops it; the
        // overlays and buttons are then redrawn for the new mode.
        if (DataManager.userData.AutoFight())
        {
            DataManager.aiData.StartAI(current);
        }
        else
        {
            DataManager.aiData.StopAutoAI();
        }
        SetAllHandleUI(true);
        SetMagicButton();
    }
}
