/*
 * Drives the buttons of the exchange screen: each instance is set up by Fresh as a hire slot, or
 * by one of the Bind methods as the return, buy or refresh button. Hire slots show a count, a
 * soldier name and a hire price. Clicking a slot opens its description and makes it the selection,
 * which is held in a static field shared by all instances. The buy button registers itself in a
 * second static field so that a new selection can reprice it through FreshGold, and OnBuy spends
 * gold against that same selection. The refresh button offers a Dia or gold reroll and, on
 * success, asks ExchangeView to rebuild its list.
 */
using FairyGUI;
using FairyGUI.Utils;

//GButton_Exchange
public partial class GButton_Exchange : GButton
{
    /// <summary>
    /// The hire slot currently chosen, or null when nothing is chosen; FreshGold and OnBuy price
    /// against it.
    /// </summary>
    private static GButton_Exchange selectedHire;
    /// <summary>
    /// The button last set up by BindBuy; OnSelected calls FreshGold on it, so BindBuy must run
    /// before any hire slot can be clicked.
    /// </summary>
    private static GButton_Exchange selectedBuy;
    /// <summary>
    /// Highlight overlay that is visible only while this slot is the selection; it is supplied by
    /// SetForeGObject.
    /// </summary>
    private GObject foreGObject;
    private GTextField titleGTextField;

    private GTextField raceGTextField;
    private Transition raceTransition;
    private Transition showTransition;

    /// <summary>
    /// Position in the hire list; GetHireGold uses it to look up this slot's price.
    /// </summary>
    private int hireIndex;
    /// <summary>
    /// A value of 0 marks an empty slot, which Fresh leaves blank and untouchable.
    /// </summary>
    private int soliderSysId;

    /// <summary>
    /// Only drops the static reference; the old slot's highlight stays as it is.
    /// </summary>
    public static void ClearSelected()
    {
        selectedHire = null;
    }

    /// <summary>
    /// Hides the previous highlight, shows the new one, then reprices the buy button so its label
    /// matches the new selection.
    /// </summary>
    private static void OnSelected(GButton_Exchange hire)
    {
        if (selectedHire != null)
        {
            selectedHire.UnSelected();
        }

        selectedHire = hire;
        selectedHire.Selected();
        selectedBuy.FreshGold();
    }

    protected override void ConstructExtension(ByteBuffer buffer)
    {
        base.ConstructExtension(buffer);

        // Every button starts with its title hidden and clicks disabled until a Fresh or Bind call
        // sets it up.
        _titleObject.visible = false;
        touchable = false;
        
        MonoSingleton<UIManager>.Instance.BindGObject(this, this);

        raceTransition = GetTransition("race");
        showTransition = GetTransition("show");

        raceGTextField.visible = false;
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
        // New overlays start hidden, so a slot is never highlighted before it is clicked.
        UnSelected();
    }

    public int GetIndex()
    {
        return hireIndex;
    }

    public int GetSoliderSysId()
    {
        return soliderSysId;
    }

    /// <summary>
    /// Fills a hire slot: sysId 0 blanks the slot and stops the looping tag animation; otherwise
    /// the slot becomes clickable, gets its text, and opens its description when clicked.
    /// </summary>
    public void Fresh(int index, int sysId, int num)
    {
        hireIndex = index;
        soliderSysId = sysId;
        if (soliderSysId == 0)
        {
            touchable = false;
            titleGTextField.visible = false;
            raceGTextField.visible = false;
            raceTransition.Stop();
            return;
        }
        showTransition.Play();
        touchable = true;
        titleGTextField.visible = true;
        
        SoliderSysConfig soliderTable = DataManager.gameConfig.GetSoliderConfigBySysId(soliderSysId);

        // At most one tag is shown, tested in this priority: HasSoliderBySysId, then IsSameRace,
        // then the config's _awesome flag. Each later test runs only while the label is still
        // hidden.
        raceGTextField.visible = DataManager.userData.HasSoliderBySysId(soliderSysId);
        if(raceGTextField.visible)
        {
            raceGTextField.text = "已上阵";
            raceGTextField.color = Utility.HexToColor("02E702");
            // In FairyGUI a times value of -1 loops the transition until it is stopped, here with
            // no delay.
            raceTransition.Play(-1, 0, null);
        }
        if(raceGTextField.visible == false && DataManager.userData.IsSameRace(soliderSysId))
        {
            raceGTextField.visible = true;
            raceGTextField.text = "同阵营";
            raceGTextField.color = Utility.HexToColor("D9C921");
            raceTransition.Play(-1, 0, null);
        }
        if(raceGTextField.visible == false && soliderTable._awesome)
        {
            raceGTextField.visible = true;
            raceGTextField.text = "超给力";
            raceGTextField.color = Utility.HexToColor("F22425");
            raceTransition.Play(-1, 0, null);
        }

        string qualityColor = DataManager.gameConfig.GetQualityColor(soliderTable.level);

        int gold = DataManager.userData.GetHireGold(hireIndex);
        // Three rows: count, name in its level's quality colour, and price. For example, num 3 and
        // gold 50 give the rows 3, the coloured name, and 50 followed by the currency word.
        titleGTextField.text = $"{num}\n[color=#{qualityColor}]{soliderTable.name}[/color]\n[size=36][color=#FEFE00]{gold}[/color]铜钱[/size]";
        onClick.Add(OnDesc);
    }

    private void OnDesc()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        MonoSingleton<UIManager>.Instance.ShowPopup_Solider(DataManager.userData.GetSoliderByConfigSysId(soliderSysId), this);
        OnSelected(this);
    }

    public void BindReturn()
    {
        touchable = true;
        onClick.Add(OnReturn);
        _titleObject.visible = true;
        // The return button uses the component's own title, not titleGTextField.
        _titleObject.text = UIManager.SetTextStyle_60_36("返回", "继续游戏", "D9C921", "FFFFFF");

        titleGTextField.visible = false;
    }

    private void OnReturn()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        MonoSingleton<UIManager>.Instance.HideView(BaseView.Exchange);
        // The exchange view is hidden before OpenBigMapOrGameOver decides which screen comes next.
        DataManager.userData.OpenBigMapOrGameOver();
    }

    public void BindBuy()
    {
        // Registers this button so that OnSelected can call FreshGold on it later.
        selectedBuy = this;

        touchable = true;
        _titleObject.visible = true;
        titleGTextField.visible = false;

        // With no selection this shows a price of 0.
        FreshGold();
        onClick.Add(OnBuy);
    }

    public void BindFresh()
    {
        touchable = true;
        _titleObject.visible = true;
        titleGTextField.visible = false;

        _titleObject.text = UIManager.SetTextStyle_60_36("刷新", "更换游侠", "D9C921", "FFFFFF");
        onClick.Add(() => OnFreshSoliders());
    }

    /// <summary>
    /// Opens a two-choice popup; the first label pairs with OnDiaFresh and the second with
    /// OnGoldFresh.
    /// </summary>
    private void OnFreshSoliders()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();

        MonoSingleton<UIManager>.Instance.ShowPopup_Select2Window("选择刷新方式",
            UIManager.SetTextStyle_60_36("玉石", $"{DataManager.GetFreshCostDia()}玉石", "2FFAE5", "FFFFFF"),
            UIManager.SetTextStyle_60_36("铜钱", $"{DataManager.GetFreshCostGold()}铜钱", "FEFE00", "FFFFFF"),
            OnDiaFresh,
            OnGoldFresh,
            this, false, "2FFAE5", "FEFE00", false);
    }

    private void OnGoldFresh()
    {
        // A false result plays the error sound and shows the collect-gold prompt instead of
        // rebuilding the list.
        if (DataManager.GoldFreshExchange() == false)
        {
            MonoSingleton<AudioManager>.Instance.PlayError();
            CommonView.BroadcastCollectGold(this);
            return;
        }

        MonoSingleton<AudioManager>.Instance.PlayClick();
        MonoSingleton<UIManager>.Instance.GetViewClass<ExchangeView>(BaseView.Exchange).FreshGList();
    }

    private void OnDiaFresh()
    {
        // Same flow as OnGoldFresh, but paid through DiaFreshExchange and followed by the diamond
        // prompt on failure.
        if (DataManager.DiaFreshExchange() == false)
        {
            MonoSingleton<AudioManager>.Instance.PlayError();
            CommonView.BroadcastCollectDiamond(this);
            return;
        }

        MonoSingleton<AudioManager>.Instance.PlayClick();
        MonoSingleton<UIManager>.Instance.GetViewClass<ExchangeView>(BaseView.Exchange).FreshGList();
    }

    /// <summary>
    /// The price is 0 when nothing is selected. For example, a selected price of 120 against 80
    /// owned gold grays the label and shows the shortage text; 80 against 120 shows the price
    /// normally.
    /// </summary>
    public void FreshGold()
    {
        int gold = 0;
        if (selectedHire != null)
        {
            gold = DataManager.userData.GetHireGold(selectedHire.GetIndex());
        }
        if (DataManager.userData.GetGoldNum() < gold)
        {
            _titleObject.text = UIManager.SetTextStyle_60_36("招募", "铜钱不足", "D9C921", "FFFFFF");
            _titleObject.grayed = true;
        }
        else
        {
            _titleObject.grayed = false;
            _titleObject.text = UIManager.SetTextStyle_60_36("招募", $"[color=#FEFE00]{gold}[/color]铜钱", "D9C921", "FFFFFF");
        }
    }

    /// <summary>
    /// Checks run in order: a selection exists, enough gold is held, then IsInsertSolider reports
    /// room. BuySolider runs only when all three pass.
    /// </summary>
    private void OnBuy()
    {
        int myGold = DataManager.userData.GetGoldNum();
        int costGold = 0;
        if (selectedHire == null)
        {
            MonoSingleton<AudioManager>.Instance.PlayError();
            MonoSingleton<UIManager>.Instance.ShowPopup("请选择一个游侠", this);
            return;
        }
        costGold = DataManager.userData.GetHireGold(selectedHire.GetIndex());
        if (myGold < costGold)
        {
            CommonView.BroadcastCollectGold(this);
            MonoSingleton<AudioManager>.Instance.PlayError();
            return;
        }
        if (DataManager.userData.IsInsertSolider(selectedHire.GetSoliderSysId()))
        {
            MonoSingleton<AudioManager>.Instance.PlayUpSolider();
            DataManager.BuySolider(selectedHire.GetIndex());
        }
        else
        {
            MonoSingleton<AudioManager>.Instance.PlayError();
            MonoSingleton<UIManager>.Instance.ShowPopup("[color=#F22425]没有空位[/color]安置新的游侠", this);
        }
    }
}
