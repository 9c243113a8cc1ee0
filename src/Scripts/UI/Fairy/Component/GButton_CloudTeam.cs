/*
 * Shows one soldier slot of a hero's team, or acts as a back button out of the cloud team view.
 * FreshSoliderInfo stores the hero table and soldier id and hides the slot for id 0. For any other
 * id it looks up the soldier's info and config to fill a one-letter kind label and a styled title,
 * graying everything out when the soldier count is zero. SetForeGObject supplies the highlight
 * object that Selected and UnSelected toggle. BindReturn keeps the hero table so that leaving this
 * view reopens the hero view for the same hero.
 */
using FairyGUI;
using FairyGUI.Utils;

/// <summary>
/// 云端武器库按钮。
/// </summary>
public class GButton_CloudTeam : GButton
{
    private GObject foreGObject;
    private GTextField titleGTextField;
    private GTextField kindGTextField;
    private GTextField peizhiGTextField;
    private SoliderSysConfig soliderSysConfig;
    /// <summary>
    /// Passed to HeroView by OnReturn, and used by FreshSoliderInfo to resolve soldier data and
    /// daily production.
    /// </summary>
    private HeroTable heroTable;
    private int soliderId;

    private Transition showTransition;

    protected override void ConstructExtension(ByteBuffer buffer)
    {
        base.ConstructExtension(buffer);

        // The base title and the kind and config labels start hidden, and touches stay off until a
        // Fresh or Bind call enables them.
        this._titleObject.visible = false;
        touchable = false;

        MonoSingleton<UIManager>.Instance.BindGObject(this, this);

        kindGTextField.visible = false;
        peizhiGTextField.visible = false;

        showTransition = this.GetTransition("show");
    }
    private SoliderSysConfig GetConfig()
    {
        return soliderSysConfig;
    }

    /// <summary>
    /// 选中。
    /// </summary>
    public void Selected()
    {
        foreGObject.visible = true;
    }
    /// <summary>
    /// 重置状态。
    /// </summary>
    public void UnSelected()
    {
        foreGObject.visible = false;
    }
    public void SetForeGObject(GObject fore)
    {
        foreGObject = fore;
        // The new highlight starts hidden; this must run before Selected or UnSelected, since both
        // write to foreGObject directly.
        UnSelected();
    }

    /// <summary>
    /// 隐藏。
    /// </summary>
    public void Hide()
    {
        touchable = false;
        titleGTextField.visible = false;
        kindGTextField.visible = false;
        peizhiGTextField.visible = false;
    }
    /// <summary>
    /// 刷新配置。
    /// </summary>
    /// <param name="config"></param>
    public void FreshConfig(SoliderSysConfig config)
    {
        soliderSysConfig = config;
    }


    /// <summary>
    /// 绑定返回。
    /// </summary>
    public void BindReturn(HeroTable table)
    {
        heroTable = table;
        touchable = true;
        titleGTextField.text = UIManager.SetTextStyle_60_36("返回", "英雄信息", UIManager.Color_Orange, UIManager.Color_White);
        onClick.Add(OnReturn);
    }
    private void OnReturn()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        // HideView returns an object that ShowView chains on, so this closes the cloud team view
        // and opens the hero view on the main layer with the stored table.
        MonoSingleton<UIManager>.Instance.HideView(BaseView.CloudTeam).ShowView<HeroView,HeroTable>(BaseView.Main,BaseView.Hero,heroTable);
    }

    /// <summary>
    /// 绑定返回主页面。
    /// </summary>
    public void BindReturnMain()
    {
        touchable = true;
        onClick.Add(OnReturnMain);
        titleGTextField.text = UIManager.SetTextStyle_60_36("继续", "返回游戏", UIManager.Color_Orange, UIManager.Color_White);
    }
    private void OnReturnMain()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        MonoSingleton<UIManager>.Instance.HideView(BaseView.CloudTeam);
        DataManager.userData.OpenBigMapOrGameOver();
    }

    /// <summary>
    /// 刷新士兵信息。
    /// </summary>
    /// <param name="id"></param>
    public void FreshSoliderInfo(HeroTable table,int id)
    {
        heroTable = table;
        soliderId = id;
        // An id of 0 marks an empty slot: the labels are hidden and no click handler is added.
        if (id == 0)
        {
            Hide();
            return;
        }

        showTransition.Play();

        touchable = true;
        titleGTextField.visible = true;
        SoliderInfo info = DataManager.userData.GetSoliderInfo(table, id);
        // The config comes from the soldier info's sysId, not from the slot id.
        SoliderSysConfig config = DataManager.gameConfig.GetSoliderConfigBySysId(info.sysId);

        kindGTextField.visible = true;
        // Only the first character of the kind's string form is shown; a kind whose string is
        // "Archer" would show "A".
        kindGTextField.text = config.kind.ToString()[0].ToString();
        peizhiGTextField.visible = true;
        string tag = DataManager.userData.GetSoliderTag(info);
        DataManager.userData.GetSoliderDayProduction(heroTable, info);

        // With a positive count, the name takes its quality color; with a count of 0, the count,
        // name and tag are all drawn in gray.
        if (info.num > 0)
        {
            string color = DataManager.gameConfig.GetQualityColor(config.level);
            titleGTextField.text = UIManager.SetTextStyle_48_48($"{info.num}", config.name, UIManager.Color_White, color,
                "", UIManager.Color_Green,
                tag, UIManager.Color_White);
        }
        else
        {
            titleGTextField.text = UIManager.SetTextStyle_48_48($"{info.num}", config.name, UIManager.Color_Gray, UIManager.Color_Gray,
            "", UIManager.Color_Gray,
            tag, UIManager.Color_Gray);
        }

        onClick.Add(OnSoliderClick);
    }
    private void OnSoliderClick()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
    }
}
