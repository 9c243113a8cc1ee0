/*
 * Configures one main-menu button for one of several roles: a hero entry, a custom-hero save slot,
 * or a menu entry such as exit, statistics, ranking, science, award code, rebel info or a fixed
 * notice popup. Each role is set by its own Fresh or Bind method, which enables touch, writes the
 * two-part title with UIManager.SetTextStyle_60_36 and attaches a click handler that plays a sound
 * and opens a view or popup. The custom-hero path is the longest: FreshCustomHero stores the save
 * and slot id, and a click opens either name input or a start popup. Restarting goes through up to
 * three chained popups before the game launches through CFPManager, with touch disabled until it
 * calls back.
 */
using DG.Tweening;
using FairyGUI;
using FairyGUI.Utils;
using LitJson;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///  主菜单
///  样式 和 文字动态替换
/// </summary>
public class GButton_Heros : GButton
{
    /// <summary>
    /// Read by every Fresh and Bind method but not assigned in this class; the BindGObject call in
    /// ConstructExtension is expected to fill it.
    /// </summary>
    private GTextField titleGTextField;
    //对应的英雄配置sys
    private HeroSysConfig heroSysConfig;
    private HeroTable heroTable;
    //是否使用该 状态显示方式后 使用过渡切换
    private Transition showTransition;
    private GLabel shakeGLabel;

    private GTextField tipGTextField;

    //根据存档创建 可能会为空
    private MapGoOnTable mapGoOnTable;
    /// <summary>
    /// Slot id passed on to the name input view, DataManager.PlayGame and PlayGameByGoOn.
    /// </summary>
    private int heroCustomSysId;

    protected override void ConstructExtension(ByteBuffer buffer)
    {
        base.ConstructExtension(buffer);
        _titleObject.visible = false;
        //绑定文本
        MonoSingleton<UIManager>.Instance.BindGObject(this, this);

        // The tip text starts hidden and is shown only for an empty custom save slot.
        tipGTextField.visible = false;

        // Both Fresh and FreshCustomHero play this, so it has to be fetched before either runs.
        showTransition = GetTransition("show");
    }

    #region 数据绑定

    public void SetHeroSysConfig(HeroSysConfig config)
    {
        heroSysConfig = config;
    }

    public void SetHeroTable(HeroTable table)
    {
        heroTable = table;
    }

    #endregion

    public void Fresh()
    {
        // A null config marks a slot with no hero: it stays untouchable and untitled, and returns
        // before the show animation or click handler.
        if (heroSysConfig == null)
        {
            //未开启该按钮
            touchable = false;
            titleGTextField.visible = false;

            return;
        }

        showTransition.Play();

        touchable = true;
        titleGTextField.visible = true;
        FreshUI();
        onClick.Add(OnClick);
    }

    private void FreshUI()
    {
        //英雄已解锁
        if (DataManager.userData.UnlockHero(heroSysConfig.sysId) && heroTable != null)
        {
            // Unlocked with data: the name colour comes from the hero's highest property growth
            // value through GetPropertyGrowColor.
            int highGrow = DataManager.userData.GetHighPropertyGrow(heroTable);
            string growColor = DataManager.gameConfig.GetPropertyGrowColor(highGrow);

            //title
            titleGTextField.text = UIManager.SetTextStyle_60_36(heroSysConfig.name, heroSysConfig.race, growColor, "FFFFFF", "", "FFFFFF", "", "FFFFFF");
        }
        //英雄未解锁
        else
        {
            // Locked, or unlocked with no table set: the name and race are both shown in gray
            // 666666.
            titleGTextField.text = UIManager.SetTextStyle_60_36(heroSysConfig.name, heroSysConfig.race, "666666", "666666", "", "FFFFFF", "", "FFFFFF");
        }
    }

    private void OnClick()
    {
        //切换至下一新手引导阶段
        GuideView.NextStep();
        //播放音效
        MonoSingleton<AudioManager>.Instance.PlayClick();

        //查询所有数据
        List<HeroTable> heros = DataManager.userData.GetHeroTables();
        // Opens HeroView with this hero's table, null if none was set, and the full table list.
        MonoSingleton<UIManager>.Instance.HideView(BaseView.Heros).ShowView<HeroView, HeroTable, List<HeroTable>>(BaseView.Main, BaseView.Hero, heroTable, heros);

    }

    #region 管理员测试

    public void BindDiv()
    {
        touchable = true;
        titleGTextField.visible = true;
        titleGTextField.text = UIManager.SetTextStyle_60_36("Div", "自制地图", "D9C921", "FFFFFF", "", "FFFFFF", "", "FFFFFF");
        // Clears earlier handlers, so this button only opens DivView.
        onClick.Clear();
        onClick.Add(OnDiv);
    }

    public void BindQQQun()
    {
        touchable = true;
        titleGTextField.visible = true;
        titleGTextField.text = UIManager.SetTextStyle_60_36("加Q群", "玩家交流", "D9C921", "FFFFFF", "", "FFFFFF", "", "FFFFFF");
        onClick.Clear();
        // Only plays a click and shows a fixed popup; BindShare, BindDaily, BindEmail and BindGRID
        // do the same.
        onClick.Add(() =>
        {
            MonoSingleton<AudioManager>.Instance.PlayClick();
            MonoSingleton<UIManager>.Instance.ShowPopup("正在努力开发中!");
        });
    }

    public void BindShare()
    {
        touchable = true;
        titleGTextField.visible = true;
        titleGTextField.text = UIManager.SetTextStyle_60_36("分享", "奖励5钻石", "D9C921", "FFFFFF", "", "FFFFFF", "", "FFFFFF");
        onClick.Clear();
        onClick.Add(() =>
        {
            MonoSingleton<AudioManager>.Instance.PlayClick();
            MonoSingleton<UIManager>.Instance.ShowPopup("正在努力开发中!");
        });
    }

    private void OnDiv()
    {
        //前往内置面板
        MonoSingleton<UIManager>.Instance.HideView(BaseView.Heros).ShowView<DivView>(BaseView.Main, BaseView.Div);
    }

    #endregion

    #region 退出游戏

    public void BindExit()
    {
        touchable = true;
        titleGTextField.visible = true;
        titleGTextField.text = UIManager.SetTextStyle_60_36("退出", "关闭游戏", "D9C921", "FFFFFF", "", "FFFFFF", "", "FFFFFF");
        onClick.Clear();
        onClick.Add(OnExit);
    }

    private void OnExit()
    {
        // Application.Quit runs only after confirmation; in the Unity editor it does nothing.
        MonoSingleton<UIManager>.Instance.ShowPopup_ConfirmWindow("[color=#F22425]关闭游戏[/color]", () =>
        {
            Application.Quit();
        }, this);
    }

    #endregion

    #region 游戏统计

    public void BindData()
    {
        touchable = true;
        titleGTextField.visible = true;
        titleGTextField.text = UIManager.SetTextStyle_60_36("统计", "最高数据", "D9C921", "FFFFFF", "", "FFFFFF", "", "FFFFFF");

        // Appends the handler without clearing, unlike BindDiv and BindExit.
        onClick.Add(OnData);
    }

    private void OnData()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        // Passes ReportDataView.highGameData as the view's int argument.
        MonoSingleton<UIManager>.Instance.HideView(BaseView.Heros).ShowView<ReportDataView, int>(BaseView.Main, BaseView.ReportData, ReportDataView.highGameData);
    }

    #endregion

    #region 流放者

    public void BindRebel()
    {
        touchable = true;
        titleGTextField.visible = true;
        int nextGate = DataManager.userData.GetRebelNextGate();
        // The subtitle shows the next rebel gate number, e.g. 编号12 for gate 12.
        titleGTextField.text = UIManager.SetTextStyle_60_36("流放者", string.Format("编号{0}", nextGate), "D9C921", "FFFFFF", "", "FFFFFF", "", "FFFFFF");
        onClick.Add(OnRebel);
    }

    private void OnRebel()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        // When IsShowRebel is false only a short status popup appears; otherwise the gate, the
        // diamond reward and the current power are formatted into the message, each in its own
        // colour tag.
        if (DataManager.userData.IsShowRebel())
        {
            int nextGate = DataManager.userData.GetRebelNextGate();
            long rebelPower = DataManager.userData.GetRebelPower();
            int diamond = DataManager.userData.GetRebelWinDiamond(nextGate);
            string src = string.Format("强敌[color=#{0}]流放者[/color]已在[color=#{1}]第{2}关[/color]出现\n请英雄大大前往击败\n(悬赏:奖励[color=#{3}]{4}玉石[/color])\n(情报:目前战力[color=#{5}]{6}[/color])", UIManager.colorRed, UIManager.colorYellow, nextGate, UIManager.colorBlue, diamond, UIManager.colorRed, rebelPower);
            MonoSingleton<UIManager>.Instance.ShowPopup(src, this);
        }
        else
        {
            MonoSingleton<UIManager>.Instance.ShowPopup("流浪中...", this);
        }
    }

    #endregion

    #region 排行榜

    public void BindRank()
    {
        touchable = true;
        titleGTextField.visible = true;
        titleGTextField.text = UIManager.SetTextStyle_60_36("排行榜", "数据排行", "D9C921", "FFFFFF", "", "FFFFFF", "", "FFFFFF");

        onClick.Add(() =>
        {
            MonoSingleton<AudioManager>.Instance.PlayClick();

            //排行数据发生改变，需要上传
            string src = DataManager.userData.GetUpdateRankData();
            // A non-empty string means rank data has to be uploaded first; the rank view opens
            // only when the upload reports success, and a failure leaves the menu unchanged. With
            // nothing to upload and no access token, only OnNetwork is called and this click opens
            // no view.
            if (!string.IsNullOrEmpty(src))
            {
                NetController.UpdateRank(src, (bool isOk, JsonData data) =>
                {
                    if (isOk)
                    {
                        CommonView.BroadcastAsideMsg("排行数据更新完成！");

                        MonoSingleton<UIManager>.Instance.HideView(BaseView.Heros).ShowView<RankView>(BaseView.Main, BaseView.Rank);
                    }
                });
            }
            else
            {
                //暂未初始化玩家信息
                if (string.IsNullOrEmpty(DataManager.userData.GetAccessToken()))
                {
                    //尝试初始化
                    DataManager.userData.OnNetwork();
                }
                else
                {
                    // Token present and nothing to upload: open the rank view directly.
                    MonoSingleton<UIManager>.Instance.HideView(BaseView.Heros).ShowView<RankView>(BaseView.Main, BaseView.Rank);
                }
            }
        });
    }

    #endregion

    #region 日常任务

    public void BindDaily()
    {
        touchable = true;
        titleGTextField.visible = true;
        titleGTextField.text = UIManager.SetTextStyle_60_36("日常", "挑战Boss", "D9C921", "FFFFFF", "", "FFFFFF", "", "FFFFFF");
        onClick.Add(() =>
        {
            MonoSingleton<AudioManager>.Instance.PlayClick();
            MonoSingleton<UIManager>.Instance.ShowPopup("正在努力开发中!");
        });
    }

    #endregion

    #region 消息邮件

    public void BindEmail()
    {
        touchable = true;
        titleGTextField.visible = true;
        titleGTextField.text = UIManager.SetTextStyle_60_36("邮件", "官方消息", "D9C921", "FFFFFF", "", "FFFFFF", "", "FFFFFF");
        onClick.Add(() =>
        {
            MonoSingleton<AudioManager>.Instance.PlayClick();
            MonoSingleton<UIManager>.Instance.ShowPopup("正在努力开发中!");
        });
    }

    #endregion

    #region 在线对战

    public void BindGRID()
    {
        touchable = true;
        titleGTextField.visible = true;
        titleGTextField.text = UIManager.SetTextStyle_60_36("排位", "在线对战", "D9C921", "FFFFFF", "", "FFFFFF", "", "FFFFFF");
        onClick.Add(() =>
        {
            MonoSingleton<AudioManager>.Instance.PlayClick();
            MonoSingleton<UIManager>.Instance.ShowPopup("正在努力开发中!");
        });
    }

    #endregion

    #region 科技提升

    public void BindScience()
    {
        touchable = true;
        titleGTextField.visible = true;
        titleGTextField.text = UIManager.SetTextStyle_60_36("科技", "提升能力", "D9C921", "FFFFFF", "", "FFFFFF", "", "FFFFFF");
        onClick.Add(OnScience);
        // Locked science leaves the button touchable but grayed, so a click can explain how to
        // unlock it.
        bool unlock = DataManager.userData.IsUnLockScience();

        //总开关——各项科技解锁(允许查看各项科技信息)
        titleGTextField.grayed = !unlock;

        // The upgrade hint is refreshed every time the button is bound.
        FreshShakeGLabel();
    }

    private void OnScience()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();

        //满足条件
        if (DataManager.userData.IsUnLockScience())
        {
            //查看科技
            MonoSingleton<UIManager>.Instance.HideView(BaseView.Heros).ShowView<ScienceView>(BaseView.Main, BaseView.Science);
        }
        //不满足条件
        else
        {
            int unLockGate = DataManager.userData.UnLockScienceGate();
            // Shows the gate after UnLockScienceGate's value: a return of 9 displays 第10关.
            MonoSingleton<UIManager>.Instance.ShowPopup(string.Format("到达[color=#{0}]困难[/color][color=#{1}]第{2}关[/color]解锁", UIManager.colorRed, UIManager.colorYellow,unLockGate+1), this);
        }
    }

    private void FreshShakeGLabel()
    {
        // Created once and reused; Center() places it in the middle, then y is reset to 0 so it
        // sits at the top edge while staying horizontally centred.
        if (shakeGLabel == null)
        {
            shakeGLabel = MonoSingleton<UIManager>.Instance.GetGComponent<GLabel>(this, BaseView.Common,BaseView.Label_Action_Shake);
            shakeGLabel.Center();//居中
            shakeGLabel.y = 0;
        }

        // Visible, with a fixed text, only while some science can be upgraded.
        if (DataManager.userData.HasCanUpScience())
        {
            shakeGLabel.visible = true;
            shakeGLabel.text = "可升级科技!";
        }
        else
        {
            HideShakeGLabel();
        }
    }

    private void HideShakeGLabel()
    {
        // Null-guarded so it can be called before the label exists.
        if (shakeGLabel != null) { shakeGLabel.visible = false; }
    }

    #endregion

    #region 领取奖励

    public void BindAwardCode()
    {
        touchable = true;
        titleGTextField.visible = true;
        titleGTextField.text = UIManager.SetTextStyle_60_36("奖品", "礼包领取", "D9C921", "FFFFFF", "", "FFFFFF", "", "FFFFFF");
        onClick.Add(OnAwardCode);
    }

    private void OnAwardCode()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        // Opens InputView over the menu without hiding it, with an empty initial string and
        // SourceCodeChange as its event argument.
        MonoSingleton<UIManager>.Instance.ShowView<InputView, string, GameEvent>(BaseView.Main, BaseView.Input, "", GameEvent.SourceCodeChange);
    }


    #endregion

    #region 自定义英雄

    /// <summary>
    /// 刷新自定义英雄
    /// </summary>
    /// <param name="goOnTable"></param>
    public void FreshCustomHero(MapGoOnTable goOnTable, int _heroCustomSysId)
    {
        showTransition.Play();
        mapGoOnTable = goOnTable;
        heroCustomSysId = _heroCustomSysId;

        touchable = true;
        titleGTextField.visible = true;

        //创建英雄
        if (mapGoOnTable == null)
        {
            // Empty slot: show the tip and a 空白存档 subtitle; a click will open name input.
            tipGTextField.visible = true;
            titleGTextField.text = UIManager.SetTextStyle_60_36("自定义", "空白存档", "D9C921", "FFFFFF", "", "FFFFFF", "", "FFFFFF");
        }
        //已有存档
        else
        {
            tipGTextField.visible = false;
            // A lost game adds a red 失败 tag to the floor text.
            bool isDead = DataManager.userData.GameOver(mapGoOnTable);
            string death = "";
            if (isDead)
            {
                death = "[color=#F22425]失败[/color]";
            }
            int gate = DataManager.GetRoundGate(mapGoOnTable.mapTable);
            int round = DataManager.GetRound(mapGoOnTable.mapTable);
            // Round 0 gives one line, e.g. a lost game at gate 3 reads 第3层失败; otherwise a second
            // line is added, e.g. gate 3, round 2 reads 第3层失败 then 第2轮回.
            if (round == 0)
            {
                titleGTextField.text = UIManager.SetTextStyle_60_36(mapGoOnTable.mapTable.customHeroName, string.Format("第{0}层", gate) + death, "02E702", "FFFFFF", "", "FFFFFF", "", "FFFFFF");
            }
            else
            {
                titleGTextField.text = UIManager.SetTextStyle_60_36(mapGoOnTable.mapTable.customHeroName, string.Format("第{0}层{1}\n第{2}轮回", gate, death, round), "02E702", "FFFFFF", "", "FFFFFF", "", "FFFFFF");
            }
        }

        // The handler checks mapGoOnTable at click time, so it follows whatever this call stored.
        onClick.Add(OnCustomHeroClick);
    }

    private void OnCustomHeroClick()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        //创建英雄
        if (mapGoOnTable == null)
        {
            // No save: open name input with the slot id.
            MonoSingleton<UIManager>.Instance.ShowView<InputNameView, int>(BaseView.Main, BaseView.InputName, heroCustomSysId);
        }
        //已有存档
        else
        {
            OnStartGame();
        }
    }

    /// <summary>
    /// 已有地图 开始游戏
    /// </summary>
    private void OnStartGame()
    {
        //查看是否死亡
        bool isDead = DataManager.userData.GameOver(mapGoOnTable);
        // The second button's label depends on the outcome: view hero data after a loss, continue
        // otherwise.
        string btnDesc = null;
        if (isDead)
        {
            btnDesc = UIManager.SetTextStyle_60_36("查看", "英雄数据", "02E702", "FFFFFF", "", "FFFFFF", "", "FFFFFF");
        }
        else
        {
            btnDesc = UIManager.SetTextStyle_60_36("继续", "回到游戏", "02E702", "FFFFFF", "", "FFFFFF", "", "FFFFFF");
        }
        MonoSingleton<AudioManager>.Instance.PlayClick();
        // The first button leads to the restart confirmation and the second to OnGoOn; the
        // remaining arguments set the window colours and flags.
        MonoSingleton<UIManager>.Instance.ShowPopup_Select2Window("开始旅程", UIManager.SetTextStyle_60_36("重来", "重头开始", "2FFAE5", "FFFFFF", "", "FFFFFF", "", "FFFFFF"), btnDesc, OnRestartConfirm, OnGoOn, this, false, UIManager.colorBlue, UIManager.colorGreen, true);
    }

    private void OnRestartConfirm()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        // Opens the next popup through DelayDo with zero delay instead of directly inside the
        // current popup's callback.
        TweenerManager.DelayDo(0, () =>
        {
            // Confirm goes on to UsePreSolider; cancel only plays a click.
            MonoSingleton<UIManager>.Instance.ShowPopup_Select2Window("删除数据", UIManager.SetTextStyle_60_36("确定", "重头开始", "2FFAE5", "FFFFFF", "", "FFFFFF", "", "FFFFFF"),  UIManager.SetTextStyle_60_36("取消", "考虑一下", "02E702", "FFFFFF", "", "FFFFFF", "", "FFFFFF"), UsePreSolider, () =>
           {
               MonoSingleton<AudioManager>.Instance.PlayClick();
           }, this, false, UIManager.colorBlue, UIManager.colorGreen, true);
        });
    }

    /// <summary>
    /// Only past gate 0 does the player get to keep the old lineup: 是 restarts with a new lineup
    /// (false), 否 keeps it (true). At gate 0 it restarts without the old lineup and shows no popup.
    /// </summary>
    private void UsePreSolider()
    {
        //关卡大于0时可选择 继续上把阵容
        if ((int)mapGoOnTable.mapTable.gate > 0)
        {
            MonoSingleton<AudioManager>.Instance.PlayClick();
            TweenerManager.DelayDo(0, () =>
            {
                MonoSingleton<UIManager>.Instance.ShowPopup_Select2Window("是否变更阵容", UIManager.SetTextStyle_60_36("是", "重选阵容", "2FFAE5", "FFFFFF", "", "FFFFFF", "", "FFFFFF"),UIManager.SetTextStyle_60_36("否", "保持原样", "02E702", "FFFFFF", "", "FFFFFF", "", "FFFFFF"), () =>
               {
                   OnRestart(false);//不使用旧地图的阵容
               }, () =>
               {
                   OnRestart(true);//使用旧地图的阵容
               }, this, false, UIManager.colorBlue, UIManager.colorGreen, true);
            });
        }
        else
        {
            OnRestart(false);//不使用旧地图的阵容
        }
    }

    /// <summary>
    /// 重头开始
    /// </summary>
    /// <param name="isUsePre">使用旧地图阵容</param>
    private void OnRestart(bool isUsePre)
    {
        // Touch is disabled before the transition and turned back on by the second PlayGame
        // callback. Reading customHeroName needs mapGoOnTable, which is set on this path because
        // it is reached only from an existing save.
        MainView.Instance.OnStart();
        MonoSingleton<AudioManager>.Instance.PlayGame();
        MonoSingleton<UIManager>.Instance.SetTouchable(false);

        CFPManager.Instance.PlayGame(() =>
        {
            // Starts a new run for this slot with the stored hero name and lineup choice, hides
            // the menu, then opens the big map or the game-over screen.
            DataManager.PlayGame(heroCustomSysId, true, mapGoOnTable.mapTable.customHeroName, isUsePre);
            MonoSingleton<UIManager>.Instance.HideView(BaseView.Heros);

            DataManager.userData.OpenBigMapOrGameOver();
        }, () =>
        {
            MonoSingleton<UIManager>.Instance.SetTouchable(true);
        });
    }

    /// <summary>
    /// 继续游戏
    /// </summary>
    private void OnGoOn()
    {
        // A finished game is not resumed: the hero is marked Failer and HeroView opens with only
        // that hero and a null list.
        if (DataManager.userData.GameOver(mapGoOnTable))
        {
            MonoSingleton<AudioManager>.Instance.PlayClick();
            mapGoOnTable.mapTable.hero.type = HeroType.Failer;
            MonoSingleton<UIManager>.Instance.HideView(BaseView.Heros).ShowView<HeroView, HeroTable, List<HeroTable>>(BaseView.Main, BaseView.Hero, mapGoOnTable.mapTable.hero, null);
        }
        else
        {
            // Otherwise resume the saved run, with the same touch lock and callbacks as OnRestart.
            MainView.Instance.OnStart();
            MonoSingleton<AudioManager>.Instance.PlayGame();
            MonoSingleton<UIManager>.Instance.SetTouchable(false);

            CFPManager.Instance.PlayGame(() =>
            {
                DataManager.PlayGameByGoOn(heroCustomSysId);
                MonoSingleton<UIManager>.Instance.HideView(BaseView.Heros);

                DataManager.userData.OpenBigMapOrGameOver();

            }, () =>
            {
                MonoSingleton<UIManager>.Instance.SetTouchable(true);
            });
        }
    }

    #endregion
}
