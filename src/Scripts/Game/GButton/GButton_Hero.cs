/*
 * Drives a single FairyGUI button that is reused for many roles on the hero screens. Each Bind or
 * Fresh method sets the title text, whether the button is touchable, and the click handler,
 * reading player state from DataManager. Those methods store heroTable, heroTables, soliderId and
 * descript, and the private click handlers later read them, so a binder must run before its
 * handler can fire. Most handlers play a sound, then hide the Hero view and open another view
 * through UIManager, passing the stored hero data along.
 */
using DG.Tweening;
using FairyGUI;
using UnityEngine;

/// <summary>
/// Which role the button plays depends on the Bind or Fresh method called last; ConstructExtension
/// leaves it inert until one of them runs.
/// </summary>
public class GButton_Hero:GButton
{
    //标题
    private GTextField titleGTextField;
    //服务端数据
    private HeroTable heroTable;
    //开局携带的英雄
    private System.Collections.Generic.List<HeroTable> heroTables;
    //兵种id
    private int soliderId;
    //系统Id
    private int heroSysId;
    //描述
    private string descript;

    /// <summary>
    /// Created lazily by FreshShakeGLabel the first time a non-empty soldier slot is shown, so
    /// HideShakeGLabel has to allow null.
    /// </summary>
    private GLabel shakeGLabel;

    /// <summary>
    /// Played whenever a binder fills the title, as an entrance effect.
    /// </summary>
    private Transition showTransition;
    //指引动画
    private Transition guideTransition;

    /// <summary>
    /// Hides the default title object and turns off touch, so nothing reacts until a binder enables
    /// it. The transitions are looked up by name once here and cached for every later call.
    /// </summary>
    protected override void ConstructExtension(FairyGUI.Utils.ByteBuffer buffer)
    {
        base.ConstructExtension(buffer);
        _titleObject.visible=false;
        this.touchable=false;
        MonoSingleton<UIManager>.Instance.BindGObject(this,this);
        showTransition=GetTransition("show");
        guideTransition=GetTransition("guide");
    }
    /// <summary>
    /// Returns this so calls can chain, for example FreshText(t).FreshDesc(d), which also enables
    /// touch and attaches the popup.
    /// </summary>
    public GButton_Hero FreshText(string title)
    {
        showTransition.Play();
        titleGTextField.visible=true;
        titleGTextField.text=title;
        return this;
    }
    public GButton_Hero FreshDesc(string desc) {
        descript=desc;
        this.touchable=true;
        // Clearing first leaves OnDesc as the only handler, even if this button had another role
        // before.
        this.onClick.Clear();
        this.onClick.Add(OnDesc);
        return this;
    }
    private void OnDesc() {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        MonoSingleton<UIManager>.Instance.ShowPopup(descript,this);
    }
    public GButton_Hero FreshMagicValue(int needNum) {
        // The count is copied into a local, and the lambda closes over that value. The popup
        // therefore reflects needNum as it was at bind time, not at click time.
        int num=needNum;
        this.touchable=true;
        this.onClick.Clear();
        this.onClick.Add(()=>{
            MonoSingleton<AudioManager>.Instance.PlayClick();
            // A positive need opens a two-choice popup whose confirm goes to CostDiamond and whose
            // second option goes to WatchAD. A need of 0 or less only reports that mana is already
            // full.
            if(num>0) {
                MonoSingleton<UIManager>.Instance.ShowPopup_Select2Window(
                    string.Format("恢复{0}点[color=#{1}]法力值[/color]",num,"D9C921"),
                    UIManager.SetTextStyle_60_36("玉石","(消耗[color=#D9C921]1[/color]个)","2FFAE5","FFFFFF"),
                    UIManager.SetTextStyle_60_36("广告","观看[color=#F22425]视频[/color]\n[color=#02E702]免费[/color]回复","02E702","FFFFFF"),
                    CostDiamond,
                    WatchAD,
                    this,false,
                    "2FFAE5","02E702",true);
            }else
            {
                MonoSingleton<UIManager>.Instance.ShowPopup("法力值已满无需恢复!");
            }
        });
        return this;
    }
    /// <summary>
    /// Fixed price of one diamond. With a balance of 0 the check 0 &gt;= 1 fails, so an error sound
    /// plays and the collect-diamond broadcast fires; with a balance of 1 or more, mana is restored
    /// and HeroView redraws its mana display.
    /// </summary>
    private void CostDiamond()
    {
        int diamondNum=1;
        if(DataManager.userData.GetDiamondNum()>=diamondNum)
        {
            MonoSingleton<AudioManager>.Instance.PlayFresh();
            DataManager.RecoverMagicValue(diamondNum);
            MonoSingleton<UIManager>.Instance.GetViewClass<HeroView>(BaseView.Hero).FreshMagicValue();
        }else
        {
            MonoSingleton<AudioManager>.Instance.PlayError();
            CommonView.BroadcastCollectDiamond(this);
        }
    }
        /// <summary>
        /// Plays a video ad through the SDK with the string key and the 15f value as given. On
        /// success it follows the same restore-and-refresh path as CostDiamond, but passes 0 as the
        /// cost instead of 1.
        /// </summary>
        private void WatchAD() {
            EvdeRo.SdkManager.Instance.adSdk.ShowVideo("resetTalent", (isOk) => {
                if(isOk) {
                    MonoSingleton<AudioManager>.Instance.PlayFresh();
                    DataManager.RecoverMagicValue(0);
                    MonoSingleton<UIManager>.Instance.GetViewClass<HeroView>(BaseView.Hero).FreshMagicValue();
                } else {
                    MonoSingleton<AudioManager>.Instance.PlayError();
                    MonoSingleton<UIManager>.Instance.ShowPopup("视频播放失败", this);
                }
            }, 15f);
        }
    /// <summary>
    /// Removes the mana handler and disables touch, undoing FreshMagicValue.
    /// </summary>
    public GButton_Hero HideFreshMagicValue() {
        this.touchable=false;
        this.onClick.Clear();
        return this;
    }
    /// <summary>
    /// Only disables touch and hides the title; click handlers stay attached, but touchable=false
    /// keeps them from firing.
    /// </summary>
    public void Hide() {
        this.touchable=false;
        titleGTextField.visible=false;
    }
    /// <summary>
    /// Id 0 empties the slot and hides any upgrade label. Any other id looks up the soldier and its
    /// config and draws a four-part title.
    /// </summary>
    public void FreshSoliderInfo(HeroTable table,int id ) {
        heroTable=table;
        this.soliderId=id;
        if(id==0)
        {
            titleGTextField.visible=false;
            this.touchable=false;
            HideShakeGLabel();
        }else
        {
            showTransition.Play();
            this.touchable=true;
            titleGTextField.visible=true;
            var solider=DataManager.userData.GetSoliderInfo(table,id);
            var soliderSysConfig=DataManager.gameConfig.GetSoliderConfigBySysId(solider.sysId);
            string type=DataManager.userData.GetSoliderTag(solider);
            DataManager.userData.GetSoliderDayProduction(heroTable,solider);
            // A soldier with a count above 0 is colored by the quality of its config level. A
            // count of 0 draws every part in the same grey, so unowned soldiers read as disabled.
            if(solider.num>0)
            {
                string qualityColor=DataManager.gameConfig.GetQualityColor(soliderSysConfig.level);
                titleGTextField.text=UIManager.SetTextStyle_48_48(string.Format("{0}",solider.num),
                    soliderSysConfig.name,"FFFFFF",qualityColor,
                    "","02E702",
                    type,"FFFFFF");
            }else
            {
                titleGTextField.text=UIManager.SetTextStyle_48_48(string.Format("{0}",solider.num),
                soliderSysConfig.name,"666666","666666",
                "","666666",
                type,"666666");
            }
            FreshShakeGLabel(solider);
            // Handler is added without clearing, and the click opens SoliderView for the stored
            // heroTable and soliderId.
            this.onClick.Add(OnSoliderClick);
        }

    }
    /// <summary>
    /// Shows the floating upgrade hint over a soldier slot. When the soldier can be upgraded, the
    /// text depends on whether that upgrade is recommended; otherwise the hint is hidden.
    /// </summary>
    private void FreshShakeGLabel(SoliderInfo soliderInfo)
    {
        if(shakeGLabel==null)
        {
            // Built only once per button. It is centered, then y is set to 0 so it sits at the top
            // edge of this button.
            shakeGLabel=MonoSingleton<UIManager>.Instance.GetGComponent<GLabel>(this,BaseView.Common,BaseView.Label_Action_Shake);
            shakeGLabel.Center();
            shakeGLabel.y=0;
        }
        if(DataManager.userData.HasUplevelSolider(soliderInfo))
        {
            shakeGLabel.visible=true;
            if(DataManager.userData.IsRecommendSoliderUpLevel(soliderInfo.sysId))
            {
                shakeGLabel.text="[color=#FEFE00]推荐[/color]升级!";
            }else
            {
                shakeGLabel.text="可升级!";
            }
        }else
        {
            HideShakeGLabel();
        }
    }
    private void HideShakeGLabel()
    {
        if(shakeGLabel!=null)
        {
            shakeGLabel.visible=false;
        }
    }
    /// <summary>
    /// Title shows the number of learned talents; for example, a hero with 3 entries in talents
    /// shows that count of 3.
    /// </summary>
    public void BindTalent(HeroTable table,System.Collections.Generic.List<HeroTable> heroes)
    {
        showTransition.Play();
        heroTables=heroes;
        heroTable=table;
        this.touchable=true;
        int num=heroTable.talents.Count;
        titleGTextField.text=UIManager.SetTextStyle_60_36("天赋",string.Format("已学{0}种",num),
            "D9C921","FFFFFF");
        this.onClick.Add(OnTalent);
    }
    /// <summary>
    /// Same pattern as BindTalent, but counts heroTable.magics and routes the click to OnMagic.
    /// </summary>
    public void BindMagic(HeroTable table,System.Collections.Generic.List<HeroTable> heroes)
    {
        showTransition.Play();
        heroTables=heroes;
        heroTable=table;
        this.touchable=true;
        int num=heroTable.magics.Count;
        titleGTextField.text=UIManager.SetTextStyle_60_36("法术",string.Format("掌握{0}种",num),
            "D9C921","FFFFFF");
        this.onClick.Add(OnMagic);
    }
    /// <summary>
    /// Counts treasures and opens TreasuresView. No hero list is stored because TreasuresView takes
    /// only the HeroTable.
    /// </summary>
    public void BindTreasure(HeroTable table)
    {
        showTransition.Play();
        heroTable=table;
        this.touchable=true;
        int num=heroTable.treasures.Count;
        titleGTextField.text=UIManager.SetTextStyle_60_36("宝物",string.Format("拥有{0}个",num),
            "D9C921","FFFFFF");
        this.onClick.Add(OnTreasure);
    }
    /// <summary>
    /// The conditions are checked in the order rank, data, failer, playing, then default. OnReturn
    /// uses the same order, so the label always names the view that the click will open.
    /// </summary>
    public void BindReturn(HeroTable table)
    {
        heroTable=table;
        this.touchable=true;
        this.onClick.Add(OnReturn);
        if(DataManager.userData.RankHero(table))
        {
            titleGTextField.text=UIManager.SetTextStyle_60_36("返回","排行榜","D9C921","FFFFFF");
        }else if (DataManager.userData.DataHero(table))
        {
            titleGTextField.text=UIManager.SetTextStyle_60_36("返回","数据统计","D9C921","FFFFFF");
        }else if(DataManager.userData.FailerHero(table))
        {
            titleGTextField.text=UIManager.SetTextStyle_60_36("返回","英雄小屋","D9C921","FFFFFF");
        }
        else if(DataManager.userData.Playing())
        {
            titleGTextField.text=UIManager.SetTextStyle_60_36("返回","继续游戏","D9C921","FFFFFF");
        }else
        {
            titleGTextField.text=UIManager.SetTextStyle_60_36("返回","英雄小屋","D9C921","FFFFFF");
        }
    }
    /// <summary>
    /// In any of the four special states the normal start button is replaced. During play with a
    /// draw available, it becomes the 10-draw button; otherwise it is hidden.
    /// </summary>
    public void BindStartGame(HeroTable table)
    {
        if(DataManager.userData.Playing()||DataManager.userData.DataHero(table)||DataManager.userData.RankHero(table)||DataManager.userData.FailerHero(table))
        {
            // Both conditions must hold. For example, a rank hero that is not in play falls
            // through to the hidden branch, even if CanDraw would be true.
            if(DataManager.userData.Playing()&&DataManager.userData.CanDraw())
            {
                Bind10Take(table);
            }else
            {
                // Stopping the guide transition and resetting the title scale avoids leaving a
                // half-animated title on a hidden button.
                titleGTextField.scale=Vector2.one;
                guideTransition.Stop();
                this.touchable=false;
                titleGTextField.visible=false;
            }
        }else
        {
            titleGTextField.visible=true;
            this.touchable=true;
            heroTable=table;
            if(DataManager.userData.UnlockHero(table.sysId))
            {
                // Playing with -1 makes the guide animation loop until Stop is called, which draws
                // attention to the start button of an unlocked hero.
                guideTransition.Play(-1);
                titleGTextField.text=UIManager.SetTextStyle_60_36("冒险","开始旅程","D9C921","FFFFFF");
            }else
            {
                guideTransition.Stop();
                titleGTextField.scale=Vector2.one;
                // A locked hero shows its unlock cost read from the hero system config, and the
                // label is styled as a currency amount.
                var heroSysConfig=DataManager.gameConfig.GetHeroSysConfigBySysId(table.sysId);
                titleGTextField.text=UIManager.SetTextStyle_60_36("解锁",string.Format("[color=#{0}]玉石x{1}[/color]","2FFAE5",heroSysConfig.cost),
                    "D9C921","FFFFFF");
            }
            // Clearing ensures a single OnStartGame handler, because this method is called again
            // after a successful unlock.
            this.onClick.Clear();
            this.onClick.Add(OnStartGame);
        }
    }
    /// <summary>
    /// Always enabled. The click hides the Hero view and opens CloudTeamView for the stored hero.
    /// </summary>
    public void BindCloudTeam(HeroTable table)
    {
        heroTable=table;
        this.touchable=true;
        titleGTextField.visible=true;
        titleGTextField.text=UIManager.SetTextStyle_60_36("云队","调整阵容","D9C921","FFFFFF");
        this.onClick.Clear();
        this.onClick.Add(OnCloudTeam);
    }
    private void OnCloudTeam()
    {
        MonoSingleton<UIManager>.Instance.HideView(BaseView.Hero).ShowView<CloudTeamView,HeroTable>(BaseView.Main, BaseView.CloudTeam,heroTable);
    }
    /// <summary>
    /// Hidden for failer heroes. Data and rank heroes get a label that leads home, and the rest get
    /// the formation label; OnArray makes the same split.
    /// </summary>
    public void BindArray(HeroTable table)
    {
        if(DataManager.userData.FailerHero(table))
        {
            this.touchable=false;
            titleGTextField.visible=false;
        }else
        {
            heroTable=table;
            this.touchable=true;
            titleGTextField.visible=true;
            if(DataManager.userData.DataHero(table)||DataManager.userData.RankHero(table))
            {
                titleGTextField.text=UIManager.SetTextStyle_60_36("主页","英雄小屋","D9C921","FFFFFF");
            }else
            {
                titleGTextField.text=UIManager.SetTextStyle_60_36("布阵","改变阵容","D9C921","FFFFFF");
            }
            this.onClick.Add(OnArray);
        }

    }
    /// <summary>
    /// Passing a null table hides and disables the button. Otherwise the hero name is colored by
    /// the hero's highest property growth, and the click reopens HeroView for that hero.
    /// </summary>
    public void BindPage(HeroTable table,string title)
    {
        heroTable=table;
        this.onClick.Clear();
        if(heroTable!=null)
        {
            this.touchable=true;
            titleGTextField.visible=true;
            var heroSysConfig=DataManager.gameConfig.GetHeroSysConfigBySysId(heroTable.sysId);
            int heroGrow=DataManager.userData.GetHighPropertyGrow(heroTable);
            string heroGrowColor=DataManager.gameConfig.GetPropertyGrowColor(heroGrow);
            titleGTextField.text=UIManager.SetTextStyle_60_36(title,heroSysConfig.name,
                "D9C921",heroGrowColor,
                "","FFFFFF",
                "","FFFFFF");
            this.onClick.Add(OnChangeHero);
        }else
        {
            this.touchable=false;
            titleGTextField.visible=false;
        }
    }

    /// <summary>
    /// Hides the Hero view first, then picks the destination with the same priority order that
    /// BindReturn used for the label. While the game is running, control goes back to the map or
    /// game-over flow.
    /// </summary>
    private void OnReturn()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        MonoSingleton<UIManager>.Instance.HideView(BaseView.Hero);
        if(DataManager.userData.RankHero(heroTable))
        {
            MonoSingleton<UIManager>.Instance.ShowView<RankSortView>(BaseView.Main, BaseView.RankSort).Fresh();
        }else if(DataManager.userData.DataHero(heroTable))
        {
            MonoSingleton<UIManager>.Instance.ShowView<ReportDataView,int>(BaseView.Main, BaseView.ReportData,ReportDataView.highGameData);
        }else if(DataManager.userData.FailerHero(heroTable))
        {
            MonoSingleton<UIManager>.Instance.ShowView<HerosView>(BaseView.Main, BaseView.Heros);
        }else if(DataManager.userData.Playing())
        {
            DataManager.userData.OpenBigMapOrGameOver();
        }else
        {
            MonoSingleton<UIManager>.Instance.ShowView<HerosView>(BaseView.Main, BaseView.Heros);
        }
    }
    /// <summary>
    /// Data and rank heroes return to the hero list.
    /// </summary>
    private void OnArray()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        if(DataManager.userData.DataHero(heroTable)||DataManager.userData.RankHero(heroTable))
        {
            MonoSingleton<UIManager>.Instance.HideView(BaseView.Hero).ShowView<HerosView>(BaseView.Main, BaseView.Heros);
        }else
        {
            // The static field must be set before ArrayView is shown so that the array buttons
            // know which hero they belong to.
            GButton_Array.heroSysId=heroTable.sysId;
            MonoSingleton<UIManager>.Instance.ShowView<ArrayView>(BaseView.Main, BaseView.Array);
        }
    }
    private void OnStartGame()
    {
        // Advances the guide on every click, before any branch runs.
        GuideView.NextStep(1);
        // Three outcomes follow. An unlocked hero with a saved map gets a restart-or-continue
        // choice. An unlocked hero without one restarts straight away. A locked hero gets an
        // unlock confirmation.
        if(DataManager.userData.UnlockHero(heroTable.sysId))
        {
            if(DataManager.userData.HasMapGoOnBySysId(heroTable.sysId))
            {
                MonoSingleton<AudioManager>.Instance.PlayClick();
                MonoSingleton<UIManager>.Instance.ShowPopup_Select2Window("开始旅程",
                    UIManager.SetTextStyle_60_36("重来","重头开始","2FFAE5","FFFFFF",
                    "","FFFFFF",
                    "","FFFFFF"),
                    UIManager.SetTextStyle_60_36("继续","回到游戏","02E702","FFFFFF",
                    "","FFFFFF",
                    "","FFFFFF"),
                    OnRestartConfirm,OnGoOn,this,false,"2FFAE5","02E702",true);
            }else
            {
                OnRestart();
            }
        }else
        {
            MonoSingleton<AudioManager>.Instance.PlayClick();
            var heroConfig=DataManager.gameConfig.GetHeroSysConfigBySysId(heroTable.sysId);
            int heroGrow=DataManager.userData.GetHighPropertyGrow(heroTable);
            string heroGrowColor=DataManager.gameConfig.GetPropertyGrowColor(heroGrow);
            MonoSingleton<UIManager>.Instance.ShowPopup_ConfirmWindow(
                string.Format("消耗[color=#{0}]{1}玉石[/color]\n解锁[color=#{2}]{3}[/color]","2FFAE5",heroConfig.cost,heroGrowColor,heroConfig.name),
                ()=>{
                    // GetHero returns whether the unlock went through. On success the button is
                    // rebound with BindStartGame, so it switches from the cost label to the start
                    // label; on failure the collect-diamond prompt is shown instead.
                    if(DataManager.GetHero(heroTable.sysId))
                    {
                        MonoSingleton<UIManager>.Instance.ShowPopup("成功解锁!"+string.Format("[color=#{0}]{1}[/color]",heroGrowColor,heroConfig.name),this);
                        BindStartGame(heroTable);
                        MonoSingleton<AudioManager>.Instance.PlayUnlock();
                    }else
                    {
                        CommonView.BroadcastCollectDiamond(this);
                        MonoSingleton<AudioManager>.Instance.PlayError();
                    }
                },this
            );
        }
    }
    /// <summary>
    /// Restarting over a saved map asks a second time, because restarting replaces that save. The
    /// cancel slot is null, so cancelling just closes the popup.
    /// </summary>
    private void OnRestartConfirm()
    {
        if(DataManager.userData.HasMapGoOnBySysId(heroTable.sysId))
        {
            MonoSingleton<AudioManager>.Instance.PlayClick();
            // The second popup is opened through DelayDo with zero delay instead of inline.
            TweenerManager.DelayDo(0,()=>{
                MonoSingleton<UIManager>.Instance.ShowPopup_Select2Window("删除数据",
                    UIManager.SetTextStyle_60_36("确定","重头开始","2FFAE5","FFFFFF",
                    "","FFFFFF",
                    "","FFFFFF"),
                    UIManager.SetTextStyle_60_36("取消","考虑一下","02E702","FFFFFF",
                    "","FFFFFF",
                    "","FFFFFF"),
                    OnRestart,null,this,false,"2FFAE5","02E702",true);
            },false);
        }else
        {
            OnRestart();
        }
    }
        /// <summary>
        /// Input is disabled while CFPManager.PlayGame runs. The first callback starts a new game
        /// from heroTable.id and opens the map, and the second callback turns input back on.
        /// </summary>
        private void OnRestart()     {
            MainView.Instance.OnStart();
            MonoSingleton<AudioManager>.Instance.PlayGame();
            MonoSingleton<UIManager>.Instance.SetTouchable(false);
            CFPManager.Instance.PlayGame(() => {
                DataManager.PlayGame(heroTable.id);
                MonoSingleton<UIManager>.Instance.HideView(BaseView.Hero);
                DataManager.userData.OpenBigMapOrGameOver();
            }, () => {
                MonoSingleton<UIManager>.Instance.SetTouchable(true);
            });
        }

        /// <summary>
        /// Mirrors OnRestart, but resumes the saved map by heroTable.sysId instead of starting a
        /// new game from heroTable.id.
        /// </summary>
        private void OnGoOn() {
            MainView.Instance.OnStart();
            MonoSingleton<AudioManager>.Instance.PlayGame();
            MonoSingleton<UIManager>.Instance.SetTouchable(false);
            CFPManager.Instance.PlayGame(() => {
                DataManager.PlayGameByGoOn(heroTable.sysId);
                MonoSingleton<UIManager>.Instance.HideView(BaseView.Hero);
                DataManager.userData.OpenBigMapOrGameOver();
            }, () => {
                MonoSingleton<UIManager>.Instance.SetTouchable(true);
            });
        }
    /// <summary>
    /// Passes both the hero and the stored heroTables list, so BindTalent must have run for this
    /// button.
    /// </summary>
    private void OnTalent()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        MonoSingleton<UIManager>.Instance.HideView(BaseView.Hero).ShowView<TalentsView,HeroTable,System.Collections.Generic.List<HeroTable>>(BaseView.Main, BaseView.Talents,heroTable,heroTables);
    }
    private void OnTreasure()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        MonoSingleton<UIManager>.Instance.HideView(BaseView.Hero).ShowView<TreasuresView,HeroTable>(BaseView.Main, BaseView.Treasures,heroTable);
    }
    private void OnMagic()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        MonoSingleton<UIManager>.Instance.HideView(BaseView.Hero).ShowView<MagicsView,HeroTable,System.Collections.Generic.List<HeroTable>>(BaseView.Main, BaseView.Magics,heroTable,heroTables);
    }
    /// <summary>
    /// Opens the soldier detail view with the slot id stored by FreshSoliderInfo.
    /// </summary>
    private void OnSoliderClick()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        MonoSingleton<UIManager>.Instance.HideView(BaseView.Hero).ShowView<SoliderView,HeroTable,int>(BaseView.Main, BaseView.Solider,heroTable,soliderId);
    }
    /// <summary>
    /// Uses the switch sound instead of the click sound. It reloads HeroView with the hero stored
    /// by BindPage.
    /// </summary>
    private void OnChangeHero()
    {
        MonoSingleton<AudioManager>.Instance.PlaySwitch();
        MonoSingleton<UIManager>.Instance.HideView(BaseView.Hero).ShowView<HeroView,HeroTable>(BaseView.Main, BaseView.Hero,heroTable);
    }
    /// <summary>
    /// Unlike the other binders, this one sets no title text; it only attaches the popup handler.
    /// </summary>
    public void BindGraduate()
    {
        this.touchable=true;
        this.onClick.Clear();
        this.onClick.Add(OnGraduate);
    }
    private void OnGraduate()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        MonoSingleton<UIManager>.Instance.ShowPopup(DataManager.userData.GetGraduate(),this);
    }

    /// <summary>
    /// Called directly, or from BindStartGame during play when a draw is available. It resets the
    /// title scale in case the guide animation had changed it.
    /// </summary>
    public void Bind10Take(HeroTable table)
    {
        heroTable=table;
        titleGTextField.scale=Vector2.one;
        titleGTextField.visible=true;
        this.touchable=true;
        titleGTextField.text=UIManager.SetTextStyle_60_36("10连抽","大量士兵","D9C921","FFFFFF");
        this.onClick.Clear();
        this.onClick.Add(On10Take);
    }
    /// <summary>
    /// Both costs are read from DataManager when the popup opens. The diamond option is wired to
    /// OnDia10Take and the gold option to OnGold10Take.
    /// </summary>
    private void On10Take()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        MonoSingleton<UIManager>.Instance.ShowPopup_Select2Window("选择抽取方式",
            UIManager.SetTextStyle_60_36("玉石",string.Format("{0}玉石",DataManager.GetDrawCostDia()),"2FFAE5","FFFFFF",
            "","FFFFFF",
            "","FFFFFF"),
            UIManager.SetTextStyle_60_36("铜钱",string.Format("{0}铜钱",DataManager.GetDrawCostGold()),"FEFE00","FFFFFF",
            "","FFFFFF",
            "","FFFFFF"),
            OnDia10Take,OnGold10Take,this,false,"2FFAE5","FEFE00",false);
    }
    /// <summary>
    /// A false return from Gold10Take means the draw did not happen, which leads to an error sound
    /// and the collect-gold prompt.
    /// </summary>
    private void OnGold10Take()
    {
        if(!DataManager.Gold10Take())
        {
            MonoSingleton<AudioManager>.Instance.PlayError();
            CommonView.BroadcastCollectGold(this);
        }else
        {
            MonoSingleton<AudioManager>.Instance.PlayUpSolider();
        }
    }
    /// <summary>
    /// Same as OnGold10Take, but uses diamonds and the collect-diamond prompt.
    /// </summary>
    private void OnDia10Take()
    {
        if(!DataManager.Dia10Take())
        {
            MonoSingleton<AudioManager>.Instance.PlayError();
            CommonView.BroadcastCollectDiamond(this);
        }else
        {
            MonoSingleton<AudioManager>.Instance.PlayUpSolider();
        }
    }
}
