/*
 * Drives one FairyGUI button in the magics screen that can play several roles: a magic entry that
 * opens a description popup, a return button to a hero or to the heroes list, or a page or hero
 * switch that reopens the magics view. Each Bind or Fresh method sets the label through
 * UIManager.SetTextStyle_60_36, sets touchable and adds a click handler. That handler later reads
 * the field the same call stored: heroTable, magicId, heroMagic or page. ConstructExtension must
 * run first, because it hides the built-in title and fetches the show transition that FreshMagic
 * plays.
 */
using UnityEngine;
using DG.Tweening;
using FairyGUI;

public class GButton_Magics : GButton
{
    private GTextField titleGTextField;
    private HeroTable heroTable;
    private int heroMagic;
    private int magicId;
    private int page;
    private Transition showTransition;

    override protected void ConstructExtension(FairyGUI.Utils.ByteBuffer buffer)
    {
        base.ConstructExtension(buffer);
        _titleObject.visible = false;
        // Passes this button to UIManager.BindGObject; titleGTextField is read by every method
        // below but is never assigned within this class.
        MonoSingleton<UIManager>.Instance.BindGObject(this, this);
        showTransition = GetTransition("show");
    }

    /// <summary>
    /// Plays the show transition and stores id and _magic for OnDesc. It then labels the button
    /// with the magic's name, a kind abbreviation and the colour for the magic's level.
    /// </summary>
    public void FreshMagic(int id, int _magic)
    {
        showTransition.Play();

        magicId = id;
        heroMagic = _magic;

        titleGTextField.visible = true;
        touchable = true;

        MagicSysConfig magicSysConfig = DataManager.gameConfig.GetMagicSysConfigBySysId(magicId);
        string color = DataManager.gameConfig.GetMagicLevelColor(magicSysConfig.level);

        string magicKind = "";
        // Builds the abbreviation from the first character of each MagicType enum name, in array
        // order; for example, kinds named Alpha and Beta give "AB", and an empty kinds array gives
        // an empty string.
        for (int index = 0; index < magicSysConfig.kinds.Length; index++)
        {
            MagicType kind = magicSysConfig.kinds[index];
            magicKind += kind.ToString()[0];
        }
        titleGTextField.text = UIManager.SetTextStyle_60_36(magicSysConfig.name, magicKind, color);
        onClick.Add(OnDesc);
    }

    public void Hide()
    {
        titleGTextField.visible = false;
        touchable = false;
    }

    public void BindReturn(HeroTable table)
    {
        heroTable = table;
        touchable = true;
        titleGTextField.text = UIManager.SetTextStyle_60_36("返回", "英雄信息", "D9C921");
        onClick.Add(OnReturn);
    }

    public void BindReturnMain()
    {
        touchable = true;
        onClick.Add(OnReturnMain);
        // The label depends on whether a run is in progress; OnReturnMain checks Playing() again
        // at click time to decide where to go.
        if (DataManager.userData.Playing())
        {
            titleGTextField.text = UIManager.SetTextStyle_60_36("继续", "返回游戏", "D9C921");
        }
        else
        {
            titleGTextField.text = UIManager.SetTextStyle_60_36("主页", "英雄小屋", "D9C921");
        }
    }

    public void BindPageMagics(HeroTable table, string title, int _page, int pages)
    {
        page = _page;
        touchable = true;
        titleGTextField.visible = true;
        titleGTextField.text = UIManager.SetTextStyle_60_36(title, $"{page}/{pages}", "D9C921");
        // Clearing before Adding keeps a single handler when the same button is rebound for
        // another page.
        onClick.Clear();
        onClick.Add(OnChangeMagicPage);
    }

    public void BindPage(HeroTable table, string title)
    {
        heroTable = table;
        // A null table disables and hides the label but keeps the button in place.
        if (heroTable == null)
        {
            touchable = false;
            titleGTextField.visible = false;
            return;
        }

        touchable = true;
        titleGTextField.visible = true;
        HeroSysConfig heroSysConfig = DataManager.gameConfig.GetHeroSysConfigBySysId(heroTable.sysId);

        // The hero name in the title is coloured by the hero's highest property growth, mapped
        // through GetPropertyGrowColor.
        int high = DataManager.userData.GetHighPropertyGrow(heroTable);
        string color = DataManager.gameConfig.GetPropertyGrowColor(high);
        titleGTextField.text = UIManager.SetTextStyle_60_36(title, heroSysConfig.name, "D9C921", color);
        onClick.Clear();
        onClick.Add(OnChangeHero);
    }

    private void OnDesc()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        MonoSingleton<UIManager>.Instance.ShowPopup(DataManager.userData.GetMagicDesc(magicId, heroMagic), this, false);
    }

    private void OnReturn()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        // HideView returns an object on which ShowView is chained, reopening the hero view for the
        // stored heroTable.
        MonoSingleton<UIManager>.Instance.HideView(BaseView.Magics).ShowView<HeroView, HeroTable>(BaseView.Main, BaseView.Hero, heroTable);
    }

    private void OnReturnMain()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        if (DataManager.userData.Playing())
        {
            MonoSingleton<UIManager>.Instance.HideView(BaseView.Magics);
            // During a run, closing the magics view passes control to OpenBigMapOrGameOver instead
            // of opening the heroes list.
            DataManager.userData.OpenBigMapOrGameOver();
        }
        else
        {
            MonoSingleton<UIManager>.Instance.HideView(BaseView.Magics).ShowView<HerosView>(BaseView.Main, BaseView.Heros);
        }
    }

    private void OnChangeHero()
    {
        MonoSingleton<AudioManager>.Instance.PlaySwitch();
        MonoSingleton<UIManager>.Instance.HideView(BaseView.Magics).ShowView<MagicsView, HeroTable>(BaseView.Main, BaseView.Magics, heroTable);
    }
    private void OnChangeMagicPage()
    {
        MonoSingleton<AudioManager>.Instance.PlaySwitch();
        // Reopens the magics view with the page number stored by BindPageMagics.
        MonoSingleton<UIManager>.Instance.HideView(BaseView.Magics).ShowView<MagicsView, int>(BaseView.Main, BaseView.Magics, page);
    }
}
