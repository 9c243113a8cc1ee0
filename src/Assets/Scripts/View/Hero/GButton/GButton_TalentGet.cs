/*
 * A FairyGUI button for the talent-pick screen that works either as one talent choice or as a
 * command: return, view hero, learn the chosen talent, or reset the offered talents. Choice
 * buttons share one static selection. Clicking a talent shows its description and, through
 * OnSelected, moves the highlight from the previous choice to this one. The learn button reads
 * that static selection, which persists across instances until ClearSelected resets it. Reset
 * costs one diamond or a rewarded video, and both paths end in DataManager.ResetTalent.
 */
using FairyGUI;
using FairyGUI.Utils;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// 获得天赋
/// </summary>
public class GButton_TalentGet : GButton
{
    /// <summary>
    /// Shared by all instances, so only one talent is highlighted at a time.
    /// </summary>
    private static GButton_TalentGet selectedTalent;
    private GObject foreGObject;
    private GTextField titleGTextField;
    private TalentType talentSysId;
    private GLabel shakeGLabel;
    private Transition showTransition;
    private int talentLevel;

    public static void ClearSelected()
    {
        selectedTalent = null;
    }

    /// <summary>
    /// Unhighlights the previous choice before storing and highlighting the new one. Clicking the
    /// same button twice unselects it and then reselects it, so it stays highlighted.
    /// </summary>
    private static void OnSelected(GButton_TalentGet talentGet)
    {
        if (selectedTalent != null)
        {
            selectedTalent.UnSelected();
        }
        selectedTalent = talentGet;
        selectedTalent.Selected();
    }

    /// <summary>
    /// Starts hidden and non-touchable; FreshTalent or a bind enables it, and the cached "show"
    /// transition is played by FreshTalent.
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
    /// foreGObject comes only from SetForeGObject, so that must be called before the button can be
    /// selected.
    /// </summary>
    public void Selected()
    {
        foreGObject.visible = true;
    }

    public void UnSelected()
    {
        foreGObject.visible = false;
    }

    public void SetForeGObject(GObject fore)
    {
        this.foreGObject = fore;
    }

    public TalentType GetTalentType()
    {
        return talentSysId;
    }

    public int GetTalentLevel()
    {
        return talentLevel;
    }

    /// <summary>
    /// Stores the type and level read by OnDesc and by the learn button, then shows the name and
    /// level text in the level colour. The shake label stays hidden until the show transition
    /// completes. The recommendation check runs in the transition's completion callback, so the
    /// badge appears after the entrance animation.
    /// </summary>
    public void FreshTalent(TalentType sysId, int level)
    {
        talentSysId = sysId;
        talentLevel = level;

        titleGTextField.visible = true;
        this.touchable = true;
        TalentSysConfig config = DataManager.gameConfig.GetTalentSysConfigBySysId(talentSysId);
        string levelDesc = DataManager.gameConfig.GetTalentDesc(talentLevel);
        string color = DataManager.gameConfig.GetTalentLevelColor(level);
        titleGTextField.text = UIManager.SetTextStyle_36_60(config.name, levelDesc, "D9C921", color, "", "FFFFFF", "", "FFFFFF");
        this.onClick.Add(OnDesc);
        HideShakeGLabel();
        showTransition.Play(() =>
        {
            bool isShow = DataManager.userData.IsRecommendTalent(sysId);
            FreshShakeGLabel(isShow);
        });
    }

    /// <summary>
    /// Creates the shake label on first use, centred with y reset to 0, then shows or hides it
    /// according to isShow.
    /// </summary>
    private void FreshShakeGLabel(bool isShow)
    {
        if (shakeGLabel == null)
        {
            shakeGLabel = MonoSingleton<UIManager>.Instance.GetGComponent<GLabel>(this, BaseView.Common, BaseView.Label_Action_Shake, null);
            shakeGLabel.Center();
            shakeGLabel.y = 0;
        }
        if (isShow)
        {
            shakeGLabel.visible = true;
            shakeGLabel.text = "成长推荐!";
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

    public void Hide()
    {
        HideShakeGLabel();
        this.titleGTextField.visible = false;
        this.touchable = false;
    }

    /// <summary>
    /// Pops up the description first, then makes this button the selection the learn button will
    /// use.
    /// </summary>
    private void OnDesc()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        MonoSingleton<UIManager>.Instance.ShowPopup(DataManager.gameConfig.GetTalentDesc(talentSysId, talentLevel), this, false);
        OnSelected(this);
    }

    public void BindReturn()
    {
        this.touchable = true;
        this.onClick.Add(OnReturn);
        this.titleGTextField.text = UIManager.SetTextStyle_60_36("返回", "继续游戏", "D9C921", "FFFFFF", "", "FFFFFF", "", "FFFFFF");
    }

    private void OnReturn()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        MonoSingleton<UIManager>.Instance.HideView(BaseView.TalentGet);
        DataManager.userData.OpenBigMapOrGameOver();
    }

    public void BindHero()
    {
        this.touchable = true;
        this.titleGTextField.text = UIManager.SetTextStyle_60_36(DataManager.userData.GetHeroNameByGame(), "查看信息", "D9C921", "FFFFFF", "", "FFFFFF", "", "FFFFFF");
        this.onClick.Add(OnLookHero);
    }

    private void OnLookHero()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        HeroTable table = DataManager.userData.GetMapHero();
        List<HeroTable> list = new List<HeroTable>() { table };
        MonoSingleton<UIManager>.Instance.HideView(BaseView.TalentGet).ShowView<HeroView, HeroTable, List<HeroTable>>(BaseView.Main, BaseView.Hero, table, list);
    }

    public void BindUpTalent()
    {
        this.touchable = true;
        this.titleGTextField.text = UIManager.SetTextStyle_60_36("学习", "确定选择", "D9C921", "FFFFFF", "", "FFFFFF", "", "FFFFFF");
        this.onClick.Add(OnUpTalent);
    }

    /// <summary>
    /// With no selection, it warns and plays the error sound. Otherwise it calls UpTalent with the
    /// selected type, reports the learned talent in a popup, and picks the next screen.
    /// </summary>
    private void OnUpTalent()
    {
        if (selectedTalent == null)
        {
            MonoSingleton<UIManager>.Instance.ShowPopup("请选择一个天赋", this, false);
            MonoSingleton<AudioManager>.Instance.PlayError();
        }
        else
        {
            MonoSingleton<AudioManager>.Instance.PlayUpSolider();
            TalentType talent = selectedTalent.GetTalentType();
            DataManager.UpTalent(talent);
            // This local shadows the field; it holds the selected button's level, not this learn
            // button's.
            int talentLevel = selectedTalent.GetTalentLevel();
            TalentSysConfig config = DataManager.gameConfig.GetTalentSysConfigBySysId(talent);
            string levelDesc = DataManager.gameConfig.GetTalentDesc(talentLevel);
            string color = DataManager.gameConfig.GetTalentLevelColor(talentLevel);
            MonoSingleton<UIManager>.Instance.ShowPopup("已习得[color=#" + color + "]" + levelDesc + "[/color][color=#D9C921]" + config.name + "[/color]", this, false);

            // Checked after UpTalent: a positive point count reopens the pick view for another
            // choice, and zero leads to the hero view.
            if (DataManager.userData.GetHeroTalentPoint() > 0)
            {
                MonoSingleton<UIManager>.Instance.HideView(BaseView.TalentGet).ShowView<TalentGetView>(BaseView.Main, BaseView.TalentGet);
            }
            else
            {
                HeroTable table = DataManager.userData.GetMapHero();
                // The hero view receives a one-item list containing only the map hero.
                List<HeroTable> list = new List<HeroTable>() { table };
                MonoSingleton<UIManager>.Instance.HideView(BaseView.TalentGet).ShowView<HeroView, HeroTable, List<HeroTable>>(BaseView.Main, BaseView.Hero, table, list);
            }
        }
    }

    /// <summary>
    /// Offered only when IsResetGetTalent allows it; otherwise Hide leaves the button invisible and
    /// adds no handler.
    /// </summary>
    public void BindResetTalent()
    {
        if (DataManager.userData.IsResetGetTalent())
        {
            this.touchable = true;
            this.titleGTextField.visible = true;
            this.titleGTextField.text = UIManager.SetTextStyle_60_36("重置", "刷新天赋", "D9C921", "FFFFFF", "", "FFFFFF", "", "FFFFFF");
            this.onClick.Add(OnResetTalent);
        }
        else
        {
            Hide();
        }
    }

    private void OnResetTalent()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        // Two choices whose callbacks are CostDiamond and WatchAD.
        MonoSingleton<UIManager>.Instance.ShowPopup_Select2Window("重置[color=#D9C921]天赋[/color]", UIManager.SetTextStyle_60_36("玉石", "(消耗[color=#D9C921]1[/color]个)", "2FFAE5", "FFFFFF", "", "FFFFFF", "", "FFFFFF"), UIManager.SetTextStyle_60_36("广告", "观看[color=#F22425]视频[/color]\n[color=#02E702]免费[/color]获取", "02E702", "FFFFFF", "", "FFFFFF", "", "FFFFFF"),
            CostDiamond, WatchAD, this, false, "2FFAE5", "02E702", true);
    }

    private void ResetTalent(int cost)
    {
        MonoSingleton<AudioManager>.Instance.PlayFresh();
        DataManager.ResetTalent(cost);
    }

    /// <summary>
    /// Charges one diamond only when the balance covers it; otherwise it plays an error and
    /// broadcasts the collect-diamond prompt.
    /// </summary>
    private void CostDiamond()
    {
        int needNum = 1;
        if (DataManager.userData.GetDiamondNum() >= needNum)
        {
            ResetTalent(needNum);
        }
        else
        {
            MonoSingleton<AudioManager>.Instance.PlayError();
            CommonView.BroadcastCollectDiamond(this);
        }
    }

    /// <summary>
    /// Shows a rewarded video through the SDK. A successful result resets at cost 0; any failure
    /// plays an error and pops up a failure message.
    /// </summary>
    private void WatchAD()
    {
        EvdeRo.SdkManager.Instance.adSdk.ShowVideo("resetTalent", (isOk) =>
        {
            if(isOk)
            {
                ResetTalent(0);
            }
            else
            {
                MonoSingleton<AudioManager>.Instance.PlayError();
                MonoSingleton<UIManager>.Instance.ShowPopup("视频播放失败", this, false);
            }
        }, 15f, null);
    }

}
