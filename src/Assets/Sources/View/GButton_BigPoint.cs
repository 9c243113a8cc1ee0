/*
 * A stage point button: stage slots show a config's name and difficulty, and other slots are
 * rebound as return, home and start buttons. A static field holds the one selected stage across
 * all instances and lights its overlay. The start button reads that selection and, when one
 * exists, plays the start transition and opens the map.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

public class GButton_BigPoint : GButton
{
    /// <summary>
    /// Shared by every point, so selecting one unselects the previous one.
    /// </summary>
    private static GButton_BigPoint selectedBigPoint;

    private HeroTable heroTable;

    private GObject foreGObject;

    private GTextField titleGTextField;
    private BigPointConfig config;

    private static void OnSelected(GButton_BigPoint bigPoint)
    {
        if (selectedBigPoint != null)
        {
            selectedBigPoint.UnSelected();
        }
        selectedBigPoint = bigPoint;
        selectedBigPoint.Selected();
    }

    protected override void ConstructExtension(ByteBuffer buffer)
    {
        // Set before base construction so the button ignores touches until FreshUI or a Bind
        // method enables it.
        this.touchable = false;
        base.ConstructExtension(buffer);
        _titleObject.visible = false;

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
        foreGObject = fore;
        // Overlays start hidden until their point is selected.
        foreGObject.visible = false;
    }

    public void FreshConfig(BigPointConfig config)
    {
        this.config = config;
    }

    public BigPointConfig GetConfig()
    {
        return config;
    }

    public void FreshUI()
    {
        // A slot with no config becomes an inert blank.
        if (config == null)
        {
            touchable = false;
            titleGTextField.visible = false;
            return;
        }
        // The difficulty text and its colour both come from config.diff.
        var diff = DataManager.gameConfig.GetDiffDesc(config.diff);
        var color = DataManager.gameConfig.GetDiffDescColor(config.diff);
        titleGTextField.text = UIManager.SetTextStyle_60_36(config.name, diff, "D9C921", color);

        touchable = true;
        onClick.Add(OnDesc);
    }

    private void OnDesc()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        OnSelected(this);
    }

    public void BindReturn(HeroTable table)
    {
        heroTable = table;
        touchable = true;
        titleGTextField.text = UIManager.SetTextStyle_60_36("返回", "英雄信息", "D9C921", "FFFFFF", "", "FFFFFF", "", "FFFFFF");
        onClick.Add(OnReturn);
    }

    private void OnReturn()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        // Returns to the hero view for the hero that BindReturn stored.
        MonoSingleton<UIManager>.Instance.HideView(BaseView.BigPoint).ShowView<HeroView, HeroTable>(BaseView.Main, BaseView.Hero, heroTable);
    }

    public void BindReturnMain()
    {
        touchable = true;
        onClick.Add(OnReturnMain);
        titleGTextField.text = UIManager.SetTextStyle_60_36("主页", "英雄小屋", "D9C921", "FFFFFF", "", "FFFFFF", "", "FFFFFF");
    }

    private void OnReturnMain()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        MonoSingleton<UIManager>.Instance.HideView(BaseView.BigPoint).ShowView<HerosView>(BaseView.Main, BaseView.Heros);
    }

    public void BindStartGame(HeroTable table)
    {
        titleGTextField.visible = true;
        heroTable = table;
        touchable = true;
        titleGTextField.text = UIManager.SetTextStyle_60_36("冒险", "选择关卡", "D9C921", "FFFFFF", "", "FFFFFF", "", "FFFFFF");

        onClick.Add(OnStartGame);
    }

    private void OnStartGame()
    {
        // Starting needs a selected stage; otherwise an error sound and a prompt play.
        if (selectedBigPoint == null)
        {
            MonoSingleton<AudioManager>.Instance.PlayError();
            MonoSingleton<UIManager>.Instance.ShowPopup("请选择一个关卡");
            return;
        }
        selectedBigPoint.GetConfig();

        MonoSingleton<AudioManager>.Instance.PlayGame();
        // Touch stays off during the transition: the first callback hides this view and calls
        // OpenBigMapOrGameOver, and the second restores touch.
        MonoSingleton<UIManager>.Instance.SetTouchable(false);
        CFPManager.Instance.PlayGame(() =>
        {
            MonoSingleton<UIManager>.Instance.HideView(BaseView.BigPoint);
            DataManager.userData.OpenBigMapOrGameOver();
        }, () =>
        {
            MonoSingleton<UIManager>.Instance.SetTouchable(true);
        });
    }
}
