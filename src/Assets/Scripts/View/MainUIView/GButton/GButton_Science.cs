/*
 * A FairyGUI button for the science screen that acts as a science entry, a return button, a help
 * button, or the single upgrade button. Two static fields tie instances together: selectedScience
 * is the entry last clicked, and upScience is the button registered by BindUpScience. Selecting an
 * entry or clearing the selection refreshes upScience's cost label, so BindUpScience must run
 * before either happens. The upgrade button reads the selected entry's config and info to check
 * max level, pay energy through DataManager.UpScience, and reshow the description.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

/// <summary>
/// 科技
/// </summary>
public class GButton_Science : GButton
{
    /// <summary>
    /// The entry whose cost and upgrade the upgrade button acts on; null means nothing is chosen.
    /// </summary>
    private static GButton_Science selectedScience;
    /// <summary>
    /// Set only by BindUpScience; ClearSelected and OnSelected call FreshCost on it without a null
    /// check.
    /// </summary>
    private static GButton_Science upScience;
    private GObject foreGObject;
    private GTextField titleGTextField;
    private ScienceSysConfig scienceSysConfig;
    private ScienceInfo scienceInfo;
    private GLabel shakeGLabel;

    /// <summary>
    /// Drops the selection and returns the upgrade button to its zero-cost label.
    /// </summary>
    public static void ClearSelected()
    {
        selectedScience = null;
        upScience.FreshCost();
    }

    /// <summary>
    /// Moves the highlight to s, then refreshes the upgrade button so its cost matches the new
    /// choice.
    /// </summary>
    private static void OnSelected(GButton_Science s)
    {
        if (selectedScience != null)
        {
            selectedScience.UnSelected();
        }
        selectedScience = s;
        selectedScience.Selected();
        upScience.FreshCost();
    }

    protected override void ConstructExtension(ByteBuffer buffer)
    {
        base.ConstructExtension(buffer);
        _titleObject.visible = false;
        this.touchable = false;
        MonoSingleton<UIManager>.Instance.BindGObject(this, this);
    }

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

    public void Hide()
    {
        this.touchable = false;
        this.titleGTextField.visible = false;
    }

    public ScienceSysConfig GetConfig()
    {
        return scienceSysConfig;
    }

    public ScienceInfo GetInfo()
    {
        return scienceInfo;
    }

    /// <summary>
    /// Stores the config and info that later clicks read; info may be null for a science not yet
    /// learned.
    /// </summary>
    public void FreshData(ScienceSysConfig config, ScienceInfo info)
    {
        this.scienceSysConfig = config;
        this.scienceInfo = info;
        this.onClick.Add(OnDesc);
        this.FreshUI();
    }

    private void FreshUI()
    {
        // A null info counts as level 0, so an unlearned science is shown at level 0.
        int level = scienceInfo == null ? 0 : scienceInfo.level;
        this.touchable = true;
        titleGTextField.visible = true;
        titleGTextField.text = UIManager.SetTextStyle_48_48(scienceSysConfig.name, string.Format("{0}级", level), "D9C921", "FFFFFF", "", "FFFFFF", "", "FFFFFF");

        FreshShakeGLabel();
    }

    private void OnDesc()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        ShowDesc();
        OnSelected(this);
    }

    /// <summary>
    /// The current effect is config.value times the level, formatted into nextDesc and then into
    /// desc. For example, value 5 at level 2 gives 10 now and 15 for the next level. It then
    /// appends either a max-level note or the next value, and, based on alwaysTake, whether the
    /// effect always applies or only after a restart.
    /// </summary>
    private void ShowDesc()
    {
        int level = scienceInfo == null ? 0 : scienceInfo.level;
        int value = scienceSysConfig.value * level;
        string nextDesc = string.Format(scienceSysConfig.nextDesc, value);
        string descript = string.Format(scienceSysConfig.desc, nextDesc);

        if (DataManager.userData.IsMaxLevelScience(scienceSysConfig, scienceInfo))
        {
            descript += "\n[color=#F22425](已满级)[/color]";
        }
        else
        {
            int nextValue = value + scienceSysConfig.value;
            string nextStr = string.Format(scienceSysConfig.nextDesc, nextValue);
            descript += "\n(下一级提升至:" + nextStr + ")";
        }

        if (scienceSysConfig.alwaysTake)
        {
            descript += "\n[color=#F22425](始终生效)[/color]";
        }
        else
        {
            descript += "\n[color=#F22425](仅在游戏重新开始时生效)[/color]";
        }

        MonoSingleton<UIManager>.Instance.ShowPopup(descript, this, false);
    }

    /// <summary>
    /// Creates the shake label on first use, centred with y reset to 0, and shows it only while
    /// CanUpScience holds.
    /// </summary>
    private void FreshShakeGLabel()
    {
        if (shakeGLabel == null)
        {
            shakeGLabel = MonoSingleton<UIManager>.Instance.GetGComponent<GLabel>(this, BaseView.Common, BaseView.Label_Action_Shake, null);
            shakeGLabel.Center();
            shakeGLabel.y = 0;
        }
        if (DataManager.userData.CanUpScience(scienceSysConfig, scienceInfo))
        {
            shakeGLabel.visible = true;
            shakeGLabel.text = "可升级!";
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

    public void BindReturn()
    {
        this.touchable = true;
        this.titleGTextField.visible = true;
        this.titleGTextField.text = UIManager.SetTextStyle_60_36("返回", "英雄小屋", "D9C921", "FFFFFF", "", "FFFFFF", "", "FFFFFF");
        this.onClick.Add(OnReturn);
    }

    private void OnReturn()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        MonoSingleton<UIManager>.Instance.HideView(BaseView.Science).ShowView<HerosView>(BaseView.Main, BaseView.Heros);
    }

    public void BindGetDesc()
    {
        this.touchable = true;
        this.titleGTextField.visible = true;
        this.titleGTextField.text = UIManager.SetTextStyle_60_36("说明", "如何获取", "D9C921", "FFFFFF", "", "FFFFFF", "", "FFFFFF");
        this.onClick.Add(OnGetDesc);
    }

    /// <summary>
    /// Pops up the energy explanation text provided by user data.
    /// </summary>
    private void OnGetDesc()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        string str = DataManager.userData.GetEnergyDesc();
        MonoSingleton<UIManager>.Instance.ShowPopup(str, this, false);
    }

    /// <summary>
    /// Registers this instance as the shared upScience, so selection changes refresh its cost.
    /// </summary>
    public void BindUpScience()
    {
        this.touchable = true;
        this.titleGTextField.visible = true;
        upScience = this;

        FreshCost();

        this.onClick.Add(OnUpScience);
    }

    /// <summary>
    /// With no selection the cost stays 0, so the label reads 0 energy and is grayed only when
    /// energy is below 0. A maxed selection grays the title and returns early without checking
    /// energy. Otherwise the title is grayed when energy is below the cost, for example 30 energy
    /// against a cost of 40.
    /// </summary>
    public void FreshCost()
    {
        int cost = 0;
        if (selectedScience != null)
        {
            ScienceSysConfig config = selectedScience.GetConfig();
            ScienceInfo info = selectedScience.GetInfo();
            cost = DataManager.userData.CostEnergy(config, info);
            if (DataManager.userData.IsMaxLevelScience(config, info))
            {
                titleGTextField.grayed = true;
                this.titleGTextField.text = UIManager.SetTextStyle_60_36("升级", "已满级", "D9C921", "FFFFFF", "", "FFFFFF", "", "FFFFFF");
                return;
            }
        }

        if (DataManager.userData.GetEnergy() < cost)
        {
            titleGTextField.grayed = true;
        }
        else
        {
            titleGTextField.grayed = false;
        }
        this.titleGTextField.text = UIManager.SetTextStyle_60_36("升级", string.Format("[color=#{0}]{1}[/color]能源", "02E702", cost), "D9C921", "FFFFFF", "", "FFFFFF", "", "FFFFFF");

    }

    /// <summary>
    /// Checks the selection, then max level, before calling DataManager.UpScience. A false return
    /// is reported as a lack of energy. On success it plays the upgrade sound and pops up the
    /// selected entry's description again.
    /// </summary>
    private void OnUpScience()
    {
        if (selectedScience == null)
        {
            MonoSingleton<AudioManager>.Instance.PlayError();
            MonoSingleton<UIManager>.Instance.ShowPopup("请选择一项科技", this, false);
        }
        else
        {
            ScienceSysConfig config = selectedScience.GetConfig();
            ScienceInfo info = selectedScience.GetInfo();

            if (DataManager.userData.IsMaxLevelScience(config, info))
            {
                MonoSingleton<AudioManager>.Instance.PlayError();
                MonoSingleton<UIManager>.Instance.ShowPopup("已满级!!", this, false);
                return;
            }

            if (DataManager.UpScience(config, info))
            {
                MonoSingleton<AudioManager>.Instance.PlayUpSolider();
                info = DataManager.userData.GetScienceInfo(config.sysId);
                selectedScience.ShowDesc();
            }
            else
            {
                MonoSingleton<AudioManager>.Instance.PlayError();
                MonoSingleton<UIManager>.Instance.ShowPopup("能源不足!!", this, false);
            }
        }
    }

}
