/*
 * A FairyGUI button that plays several roles on the soldier screen: showing a title, popping up a
 * description, returning to the hero or main view, upgrading a soldier, switching to another
 * soldier page, or dissolving a unit. Each Bind or Fresh method sets the rich title text,
 * touchability and a click handler. The handlers later read fields stored at bind time (heroTable,
 * soliderInfo, soliderSysId, descript), so a bind must run before its click. BindUpLevel and
 * BindDissolve clear onClick before adding, so rebinding replaces their handler; the other binds
 * only add one. Upgrade availability is also shown through a shake label created on first use.
 */
using DG.Tweening;
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

/// <summary>
/// 英雄士兵
/// </summary>
public class GButton_Solider : GButton
{
    private GTextField titleGTextField;
    private string descript;
    private HeroTable heroTable;
    private SoliderInfo soliderInfo;
    private int heroId;
    private int soliderId;
    private int soliderSysId;
    private GLabel shakeGLabel;
    private Transition showTransition;

    /// <summary>
    /// Runs when FairyGUI builds the component: hides the built-in title object so only
    /// titleGTextField shows text, keeps the button non-touchable until a bind enables it, and
    /// caches the "show" transition that FreshText and FreshDesc play.
    /// </summary>
    protected override void ConstructExtension(ByteBuffer buffer)
    {
        base.ConstructExtension(buffer);
        _titleObject.visible = false;
        this.touchable = false;
        MonoSingleton<UIManager>.Instance.BindGObject(this, this);
        this.showTransition = GetTransition("show");
    }

    /// <summary>
    /// Plays the entrance transition, then shows the title; returns this so calls can be chained.
    /// </summary>
    public GButton_Solider FreshText(string title)
    {
        showTransition.Play();
        titleGTextField.visible = true;
        titleGTextField.text = title;
        return this;
    }

    /// <summary>
    /// Same as FreshText but without the show transition, for text that should appear without
    /// animation.
    /// </summary>
    public GButton_Solider FreshTextNoneAction(string title)
    {
        titleGTextField.visible = true;
        titleGTextField.text = title;
        return this;
    }

    /// <summary>
    /// Stores the text that OnDesc pops up and makes the button clickable; the title text is left
    /// unchanged.
    /// </summary>
    public GButton_Solider FreshDesc(string desc)
    {
        showTransition.Play();
        this.descript = desc;
        this.touchable = true;
        this.onClick.Add(OnDesc);
        return this;
    }

    public void Hide()
    {
        titleGTextField.visible = false;
        this.touchable = false;
    }

    /// <summary>
    /// The table is kept so OnReturn can reopen the hero view for the same hero.
    /// </summary>
    public void BindReturn(HeroTable table)
    {
        this.heroTable = table;
        this.touchable = true;
        // SetTextStyle_60_36 builds the two-part title from two texts and their hex colours; every
        // bind below follows the same pattern.
        this.titleGTextField.text = UIManager.SetTextStyle_60_36("返回", "英雄信息", "D9C921", "FFFFFF", "", "FFFFFF", "", "FFFFFF");
        this.onClick.Add(OnReturn);
    }

    /// <summary>
    /// The label is chosen from Playing() at bind time, and OnReturnMain checks Playing() again at
    /// click time.
    /// </summary>
    public void BindReturnMain()
    {
        this.touchable = true;
        this.onClick.Add(OnReturnMain);
        if (DataManager.userData.Playing())
        {
            this.titleGTextField.text = UIManager.SetTextStyle_60_36("继续", "返回游戏", "D9C921", "FFFFFF", "", "FFFFFF", "", "FFFFFF");
        }
        else
        {
            this.titleGTextField.text = UIManager.SetTextStyle_60_36("主页", "英雄小屋", "D9C921", "FFFFFF", "", "FFFFFF", "", "FFFFFF");
        }
    }

    public void BindUpLevel(HeroTable table, SoliderInfo info)
    {
        // Clearing first matters because this is rebound after each upgrade; without it every
        // rebind would stack another OnUpLevel.
        this.onClick.Clear();
        // Outside a game, or for a hired soldier, the button is hidden, non-clickable and without
        // a shake label.
        if (!DataManager.userData.Playing() || info.hire)
        {
            this.touchable = false;
            this.titleGTextField.visible = false;
            HideShakeGLabel();
            return;
        }
        else
        {
            this.titleGTextField.visible = true;
        }
        // These fields are only updated on the visible path, so after an early return they still
        // hold the previous soldier.
        this.heroTable = table;
        this.soliderInfo = info;

        this.touchable = true;
        // A maxed soldier keeps the button clickable so OnUpLevel can explain why nothing happens.
        if (DataManager.userData.IsSoliderMaxLevel(soliderInfo))
        {
            this.titleGTextField.text = UIManager.SetTextStyle_60_36("已满级", "不可继续", "D9C921", "FFFFFF", "", "FFFFFF", "", "FFFFFF");
        }
        else
        {
            // The cost shown here comes from GetSoliderUpLevelCostGold; OnUpLevel itself does not
            // reread it.
            int goldNum = DataManager.userData.GetSoliderUpLevelCostGold(heroTable, soliderInfo);
            this.titleGTextField.text = UIManager.SetTextStyle_60_36("升级", string.Format("{0}", goldNum), "D9C921", "FEFE00", "", "FFFFFF", "铜钱", "FFFFFF");
        }

        FreshShakeGLabel(soliderInfo);

        this.onClick.Add(OnUpLevel);
    }

    /// <summary>
    /// Creates the shake label on first call, centred on this button with y reset to 0. When an
    /// upgrade is available the label shows and the title is un-grayed, with the text marking
    /// recommended upgrades; otherwise the title is grayed and the label hidden.
    /// </summary>
    private void FreshShakeGLabel(SoliderInfo soliderInfo)
    {
        if (shakeGLabel == null)
        {
            shakeGLabel = MonoSingleton<UIManager>.Instance.GetGComponent<GLabel>(this, BaseView.Common, BaseView.Label_Action_Shake, null);
            shakeGLabel.Center();
            shakeGLabel.y = 0;
        }
        if (DataManager.userData.HasUplevelSolider(soliderInfo))
        {
            shakeGLabel.visible = true;
            titleGTextField.grayed = false;
            if (DataManager.userData.IsRecommendSoliderUpLevel(soliderInfo.sysId))
            {
                shakeGLabel.text = "[color=#FEFE00]推荐[/color]升级!";
            }
            else
            {
                shakeGLabel.text = "可升级!";
            }
        }
        else
        {
            titleGTextField.grayed = true;
            HideShakeGLabel();
        }
    }

    /// <summary>
    /// Does nothing if the label has not been created yet.
    /// </summary>
    private void HideShakeGLabel()
    {
        if (shakeGLabel != null)
        {
            shakeGLabel.visible = false;
        }
    }

    /// <summary>
    /// A null info leaves the button hidden and non-clickable. Otherwise the title shows the given
    /// caption and the soldier's config name in its quality colour, plus a tag from user data.
    /// </summary>
    public void BindPage(HeroTable table, SoliderInfo info, string title)
    {
        this.heroTable = table;
        this.soliderInfo = info;
        if (soliderInfo == null)
        {
            this.touchable = false;
            this.titleGTextField.visible = false;
            return;
        }
        this.touchable = true;
        this.titleGTextField.visible = true;

        SoliderSysConfig config = DataManager.gameConfig.GetSoliderConfigBySysId(soliderInfo.sysId);
        string color = DataManager.gameConfig.GetQualityColor(config.level);
        string tag = DataManager.userData.GetSoliderTag(soliderInfo);
        this.titleGTextField.text = UIManager.SetTextStyle_60_36(title, config.name, "D9C921", color, "", "FFFFFF", tag, "FFFFFF");
        this.onClick.Add(OnChangeSolider);
    }

    private void OnDesc()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        MonoSingleton<UIManager>.Instance.ShowPopup(descript, this, false);
    }

    private void OnReturn()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        MonoSingleton<UIManager>.Instance.HideView(BaseView.Solider).ShowView<HeroView, HeroTable>(BaseView.Main, BaseView.Hero, heroTable);
    }

    /// <summary>
    /// Outside a game, it returns to the heroes list. Inside one, it closes the soldier view and
    /// lets OpenBigMapOrGameOver choose the next screen.
    /// </summary>
    private void OnReturnMain()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        if (DataManager.userData.Playing())
        {
            MonoSingleton<UIManager>.Instance.HideView(BaseView.Solider);
            DataManager.userData.OpenBigMapOrGameOver();
        }
        else
        {
            MonoSingleton<UIManager>.Instance.HideView(BaseView.Solider).ShowView<HerosView>(BaseView.Main, BaseView.Heros);
        }
    }

    /// <summary>
    /// A maxed soldier gets the error sound and a popup with its coloured name. Otherwise
    /// DataManager.UpSolider attempts the upgrade. On success, the popup prints soliderInfo.level,
    /// read after the call. On failure, CommonView.BroadcastCollectGold is raised with the error
    /// sound.
    /// </summary>
    private void OnUpLevel()
    {
        if (DataManager.userData.IsSoliderMaxLevel(soliderInfo))
        {
            MonoSingleton<AudioManager>.Instance.PlayError();
            SoliderSysConfig config = DataManager.gameConfig.GetSoliderConfigBySysId(soliderInfo.sysId);
            string color = DataManager.gameConfig.GetQualityColor(config.level);
            MonoSingleton<UIManager>.Instance.ShowPopup("[color=#" + color + "]" + config.name + "[/color]已达最大等级", this, false);
            return;
        }
        else
        {
            if (DataManager.UpSolider(heroTable, soliderInfo))
            {
                MonoSingleton<AudioManager>.Instance.PlayUpSolider();
                SoliderSysConfig config = DataManager.gameConfig.GetSoliderConfigBySysId(soliderInfo.sysId);
                string color = DataManager.gameConfig.GetQualityColor(config.level);
                MonoSingleton<UIManager>.Instance.ShowPopup(string.Format("[color=#{0}]{1}[/color]已升级至{2}级", color, config.name, soliderInfo.level), this, false);
            }
            else
            {
                CommonView.BroadcastCollectGold(this);
                MonoSingleton<AudioManager>.Instance.PlayError();
            }
        }
    }

    /// <summary>
    /// Reopens the soldier view on the same hero with the bound soldier's id; this is how page
    /// buttons switch soldiers.
    /// </summary>
    private void OnChangeSolider()
    {
        MonoSingleton<AudioManager>.Instance.PlaySwitch();
        MonoSingleton<UIManager>.Instance.HideView(BaseView.Solider).ShowView<SoliderView, HeroTable, int>(BaseView.Main, BaseView.Solider, heroTable, soliderInfo.id);
    }

    /// <summary>
    /// Removes earlier handlers and the shake label, and un-grays the title, which BindUpLevel may
    /// have grayed. It then stores the sysId used on confirmation.
    /// </summary>
    public void BindDissolve(int sysId)
    {
        HideShakeGLabel();
        this.onClick.Clear();
        this.touchable = true;
        this.titleGTextField.grayed = false;
        this.soliderSysId = sysId;
        this.titleGTextField.text = UIManager.SetTextStyle_60_36("解散", "移除队伍", "D9C921", "FFFFFF", "", "FFFFFF", "", "FFFFFF");
        this.onClick.Add(OnDissolve);
    }

    /// <summary>
    /// Dissolve runs inside the confirm window's callback, not directly on click.
    /// </summary>
    private void OnDissolve()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        MonoSingleton<UIManager>.Instance.ShowPopup_ConfirmWindow("[color=#F22425]解散[/color]队伍", () =>
        {
            DataManager.Dissolve(soliderSysId);
        }, this, false);
    }

}
