/*
 * A FairyGUI button for the treasure screen that serves as a treasure entry showing its
 * description, a return button, or a page selector. Entries and returns store the id or hero their
 * click handler reads later. Page buttons broadcast GameEvent.TreasurePageChange with their stored
 * page number instead of opening a view, so whichever view listens decides what to display.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

/// <summary>
/// 宝物
/// </summary>
public class GButton_Treasures : GButton
{
    private GTextField titleGTextField;
    private HeroTable heroTable;
    private int treasureId;
    private int page;
    private Transition showTransition;

    protected override void ConstructExtension(ByteBuffer buffer)
    {
        base.ConstructExtension(buffer);
        _titleObject.visible = false;
        MonoSingleton<UIManager>.Instance.BindGObject(this, this);

        this.showTransition = GetTransition("show");
    }

    public void Hide()
    {
        this.titleGTextField.visible = false;
        this.touchable = false;
    }

    /// <summary>
    /// Uses a single-line style coloured by treasure level. Only the id is kept, so the click
    /// handler looks the config up again.
    /// </summary>
    public void FreshTreasure(int sysId)
    {
        showTransition.Play();
        this.touchable = true;
        this.treasureId = sysId;
        TreasureSysConfig config = DataManager.gameConfig.GetTreasureConfigBySysId(sysId);
        string color = DataManager.gameConfig.GetTreasureLevelColor(config.level);
        titleGTextField.visible = true;
        string name = config.name;
        titleGTextField.text = UIManager.SetTextStyle_48(name, color, "", "FFFFFF");
        this.onClick.Add(OnTreasureClick);
    }

    private void OnTreasureClick()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        TreasureSysConfig config = DataManager.gameConfig.GetTreasureConfigBySysId(treasureId);
        MonoSingleton<UIManager>.Instance.ShowPopup(config.desc, this, false);
    }

    public void BindReturn(HeroTable table)
    {
        heroTable = table;
        this.touchable = true;
        this.titleGTextField.text = UIManager.SetTextStyle_60_36("返回", "英雄信息", "D9C921", "FFFFFF", "", "FFFFFF", "", "FFFFFF");
        this.onClick.Add(OnReturn);
    }

    /// <summary>
    /// Reopens the hero view for the table stored by BindReturn.
    /// </summary>
    private void OnReturn()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        MonoSingleton<UIManager>.Instance.HideView(BaseView.Treasures).ShowView<HeroView, HeroTable>(BaseView.Main, BaseView.Hero, heroTable);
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
    /// Inside a game, it closes the treasure view and defers to OpenBigMapOrGameOver; otherwise it
    /// returns to the heroes list.
    /// </summary>
    private void OnReturnMain()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        if (DataManager.userData.Playing())
        {
            MonoSingleton<UIManager>.Instance.HideView(BaseView.Treasures);
            DataManager.userData.OpenBigMapOrGameOver();
        }
        else
        {
            MonoSingleton<UIManager>.Instance.HideView(BaseView.Treasures).ShowView<HerosView>(BaseView.Main, BaseView.Heros);
        }
    }

    /// <summary>
    /// The subtitle is a "page/pages" counter; for example, page 2 of 3 shows 2/3. onClick is
    /// cleared first, so rebinding keeps a single handler.
    /// </summary>
    public void BindPage(HeroTable table, string title, int _page, int pages)
    {
        page = _page;
        this.touchable = true;
        this.titleGTextField.visible = true;
        this.titleGTextField.text = UIManager.SetTextStyle_60_36(title, string.Format("{0}/{1}", page, pages), "D9C921", "FFFFFF", "", "FFFFFF", "", "FFFFFF");
        this.onClick.Clear();
        this.onClick.Add(OnChangeTreasurePage);
    }

    private void OnChangeTreasurePage()
    {
        MonoSingleton<AudioManager>.Instance.PlaySwitch();
        // Sends the page stored at bind time, not a value computed on click.
        EventCenter.Broadcast<int>(GameEvent.TreasurePageChange, page);
    }
}
