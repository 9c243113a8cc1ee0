/*
 * A FairyGUI button for the talent-tree screen. It acts as a talent entry that pops up its
 * description, a return button to the hero view or main screen, or a page button that switches to
 * another hero's talents. Each bind sets text and touchability, stores the hero or talent fields
 * its handler later reads, and adds a click handler. Unlike the talent-pick button, it keeps no
 * selection and plays its show transition only when a talent is shown.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

/// <summary>
/// 天赋树
/// </summary>
public class GButton_Talents : GButton
{
    private GTextField titleGTextField;
    private TalentType talentSysId;
    private int talentLevel;
    private HeroTable heroTable;
    private Transition showTransition;

    /// <summary>
    /// Hides the built-in title and caches the "show" transition; unlike the other buttons here,
    /// touchable is not set to false.
    /// </summary>
    protected override void ConstructExtension(ByteBuffer buffer)
    {
        base.ConstructExtension(buffer);
        _titleObject.visible = false;
        MonoSingleton<UIManager>.Instance.BindGObject(this, this);

        this.showTransition = GetTransition("show");
    }

    /// <summary>
    /// Uses the 48/48 text style and stores sysId and level for OnDesc to look up the description.
    /// </summary>
    public void FreshTalent(TalentType sysId, int level)
    {
        showTransition.Play();
        talentSysId = sysId;
        talentLevel = level;

        titleGTextField.visible = true;
        this.touchable = true;
        TalentSysConfig config = DataManager.gameConfig.GetTalentSysConfigBySysId(talentSysId);
        string levelDesc = DataManager.gameConfig.GetTalentDesc(talentLevel);
        string color = DataManager.gameConfig.GetTalentLevelColor(level);
        titleGTextField.text = UIManager.SetTextStyle_48_48(config.name, levelDesc, "D9C921", color, "", "FFFFFF", "", "FFFFFF");
        this.onClick.Add(OnDesc);
    }

    public void Hide()
    {
        this.titleGTextField.visible = false;
        this.touchable = false;
    }

    public void BindReturn(HeroTable table)
    {
        heroTable = table;
        this.touchable = true;
        this.titleGTextField.text = UIManager.SetTextStyle_60_36("返回", "英雄信息", "D9C921", "FFFFFF", "", "FFFFFF", "", "FFFFFF");
        this.onClick.Add(OnReturn);
    }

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

    /// <summary>
    /// A null table hides the button. Otherwise the hero name is coloured by its highest property
    /// growth: GetHighPropertyGrow's value is mapped through GetPropertyGrowColor.
    /// </summary>
    public void BindPage(HeroTable table, string title)
    {
        this.heroTable = table;
        if (heroTable == null)
        {
            this.touchable = false;
            this.titleGTextField.visible = false;
            return;
        }
        this.touchable = true;
        this.titleGTextField.visible = true;

        HeroSysConfig config = DataManager.gameConfig.GetHeroSysConfigBySysId(heroTable.sysId);
        int maxProperty = DataManager.userData.GetHighPropertyGrow(heroTable);
        string color = DataManager.gameConfig.GetPropertyGrowColor(maxProperty);

        this.titleGTextField.text = UIManager.SetTextStyle_60_36(title, config.name, "D9C921", color, "", "FFFFFF", "", "FFFFFF");
        this.onClick.Add(OnChangeHero);
    }

    private void OnDesc()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        MonoSingleton<UIManager>.Instance.ShowPopup(DataManager.gameConfig.GetTalentDesc(talentSysId, talentLevel), this, false);
    }

    private void OnReturn()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        MonoSingleton<UIManager>.Instance.HideView(BaseView.Talents).ShowView<HeroView, HeroTable>(BaseView.Main, BaseView.Hero, heroTable);
    }

    /// <summary>
    /// Inside a game, it closes the talents view and defers to OpenBigMapOrGameOver; otherwise it
    /// returns to the heroes list.
    /// </summary>
    private void OnReturnMain()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        if (DataManager.userData.Playing())
        {
            MonoSingleton<UIManager>.Instance.HideView(BaseView.Talents);
            DataManager.userData.OpenBigMapOrGameOver();
        }
        else
        {
            MonoSingleton<UIManager>.Instance.HideView(BaseView.Talents).ShowView<HerosView>(BaseView.Main, BaseView.Heros);
        }
    }

    /// <summary>
    /// Reopens the talents view for the hero bound to this page button.
    /// </summary>
    private void OnChangeHero()
    {
        MonoSingleton<AudioManager>.Instance.PlaySwitch();
        MonoSingleton<UIManager>.Instance.HideView(BaseView.Talents).ShowView<TalentsView, HeroTable>(BaseView.Main, BaseView.Talents, heroTable);
    }
}
