/*
 * Each instance is either a soldier entry in a contract list or the single confirm button, linked
 * through two statics. selectedContract holds the entry currently picked, and selectContract holds
 * the confirm button. Clicking an unlocked entry goes through OnSelected, which moves the
 * highlight and makes the confirm button redraw its title with the picked name; a locked entry
 * only shows which hero unlocks it. Confirming with a selection closes the view, resumes the map
 * flow and asks DataManager to grant that soldier on ContractView.tileId. FreshConfig must run
 * before FreshUI or FreshSoliderInfo, since both read the stored config.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;
/// <summary>
/// 队伍按钮。
/// </summary>
public class GButton_Contract : GButton
{
    /// <summary>
    /// The entry highlighted now, shared by all instances; null when nothing is picked.
    /// </summary>
    private static GButton_Contract selectedContract;
    /// <summary>
    /// The confirm button registered by BindSelect; ClearSelected and OnSelected call FreshSelect
    /// on it, so BindSelect must have run first.
    /// </summary>
    private static GButton_Contract selectContract;

    private GObject foreGObject;
    private GTextField titleGTextField;
    private GTextField kindGTextField;
    private GTextField peizhiGTextField;
    private SoliderSysConfig soliderSysConfig;

    private Transition showTransition;

    public static void ClearSelected()
    {
        if (selectedContract != null)
        {           
            // Unhighlights the previous entry before clearing the pick; the confirm button then
            // redraws as 未选择.
            selectedContract.UnSelected();
        }
        selectedContract = null;
        selectContract.FreshSelect();
    }
    private static void OnSelected(GButton_Contract s)
    {
        if (selectedContract != null)
        {            
            // Keeps a single highlighted entry: the previous one is unhighlighted before the new
            // one is stored and highlighted.
            selectedContract.UnSelected();
        }
        selectedContract = s;
        selectedContract.Selected();
        selectContract.FreshSelect();
    }

    protected override void ConstructExtension(ByteBuffer buffer)
    {
        base.ConstructExtension(buffer);
      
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
    /// 刷新UI。
    /// </summary>
    public void FreshUI()
    {
        // The show transition replays on every refresh.
        showTransition.Play();

        touchable = true;

        // Unlocking is checked per race, so all entries of one race share the same lock state.
        bool unlocked = DataManager.userData.IsUnlockSolider(soliderSysConfig.race);
        string color = DataManager.gameConfig.GetQualityColor(soliderSysConfig.level);

        kindGTextField.visible = true;
        kindGTextField.text = soliderSysConfig.kind.ToString()[0].ToString();

        titleGTextField.visible = true;
        if (unlocked)
        {
            titleGTextField.text = UIManager.SetTextStyle_60_36(soliderSysConfig.name, soliderSysConfig.race ?? "", color, UIManager.Color_White); 
        }
        else
        {
            // A locked entry draws both its name and its race in gray.
            titleGTextField.text = UIManager.SetTextStyle_60_36(soliderSysConfig.name, soliderSysConfig.race ?? "", UIManager.Color_Gray, UIManager.Color_Gray, "", UIManager.Color_White);
        }

        // Clearing before adding leaves exactly one click handler, however often FreshUI runs.
        onClick.Clear();
        onClick.Add(OnDesc);
    }
    /// <summary>
    /// 描述。
    /// </summary>
    private void OnDesc()
    {      
        // For a locked entry, the popup names the hero whose race matches, and the selection does
        // not change.
        if (!DataManager.userData.IsUnlockSolider(soliderSysConfig.race))
        {
            MonoSingleton<AudioManager>.Instance.PlayError();
            HeroSysConfig hero = DataManager.gameConfig.GetHeroSysConfigByRace(soliderSysConfig.race);
            MonoSingleton<UIManager>.Instance.ShowPopup($"未解锁[color=#{UIManager.Color_Green}]{hero.name}[/color]", this);
            return;
        }

        // The selection and the confirm text are updated before the description popup opens.
        OnSelected(this);
        ShowDesc();
    }
    private void ShowDesc()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        // The popup shows the user's soldier found by this config's sysId.
        MonoSingleton<UIManager>.Instance.ShowPopup_Solider(DataManager.userData.GetSoliderByConfigSysId(soliderSysConfig.sysId), this);
    }

    /// <summary>
    /// 刷新士兵信息。
    /// </summary>
    public void FreshSoliderInfo()
    {
        // This variant skips the lock check and always uses quality colors; a click only opens the
        // description and leaves the selection unchanged.
        touchable = true;
     
        string color = DataManager.gameConfig.GetQualityColor(soliderSysConfig.level);

        kindGTextField.visible = true;
        kindGTextField.text = soliderSysConfig.kind.ToString()[0].ToString();

        titleGTextField.visible = true;      
        titleGTextField.text = UIManager.SetTextStyle_60_36(soliderSysConfig.name, soliderSysConfig.race ?? "", color, UIManager.Color_White);

        onClick.Clear();
        onClick.Add(ShowDesc);
    }

    /// <summary>
    /// 绑定选择。
    /// </summary>
    public void BindSelect()
    {
        touchable = true;
        titleGTextField.visible = true;
        // Registers this instance as the confirm button that every later selection change redraws.
        selectContract = this;
        FreshSelect();
 
        onClick.Add(OnSelect);
    }
    private void FreshSelect()
    {
        if (selectedContract == null)
        {
            titleGTextField.text = UIManager.SetTextStyle_60_36("确定", "未选择", UIManager.Color_Orange, UIManager.Color_White); return;
        }

        // This local shadows the field, so it reads the selected entry's config, not this
        // button's.
        SoliderSysConfig soliderSysConfig = selectedContract.GetConfig();
        string color = DataManager.gameConfig.GetQualityColor(soliderSysConfig.level);
        // Picking an entry named X shows 确定 above X, drawn in X's quality color.
        titleGTextField.text = UIManager.SetTextStyle_60_36("确定", soliderSysConfig.name ?? "", UIManager.Color_Orange, color);
    }
    private void OnSelect()
    {
        // With nothing picked, the user gets an error popup and no soldier is granted.
        if (selectedContract == null)
        {
            MonoSingleton<AudioManager>.Instance.PlayError();
            MonoSingleton<UIManager>.Instance.ShowPopup("请选择一个队伍", this);
            return;           
        }

        MonoSingleton<AudioManager>.Instance.PlayUpSolider();
        MonoSingleton<UIManager>.Instance.HideView(BaseView.Contract);
        DataManager.userData.OpenBigMapOrGameOver();
        // GetSolider receives the picked config's sysId and the tile id held by ContractView.
        DataManager.GetSolider(selectedContract.GetConfig().sysId, ContractView.tileId);
    }

    /// <summary>
    /// 绑定返回。
    /// </summary>
    public void BindReturn()
    {
        touchable = true;
        titleGTextField.text = UIManager.SetTextStyle_60_36("返回", "继续游戏", UIManager.Color_Orange, UIManager.Color_White);
        onClick.Add(OnReturn);
    }
    private void OnReturn()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        MonoSingleton<UIManager>.Instance.HideView(BaseView.Contract);
        DataManager.userData.OpenBigMapOrGameOver();
    }
}
