/*
 * Buttons for the map-save view. BindReturn and BindReturnMain go back to the Div view or the
 * heroes view, and BindSave asks DataManager to save the current map. The three input bindings
 * open the shared Input view, prefilled with the map's name, sysId or tag, together with the
 * GameEvent it is given for the edited value. FreshText lets the owning view write any label.
 */
using FairyGUI;
using FairyGUI.Utils;

public class GButton_DivSave : GButton
{
    private GTextField titleGTextField;
    protected override void ConstructExtension(ByteBuffer buffer)
    {
        // Touches are turned off before the base construction runs; each Bind method turns them
        // back on.
        touchable = false;
        base.ConstructExtension(buffer);
        this._titleObject.visible = false;
        MonoSingleton<UIManager>.Instance.BindGObject(this, this);
    }
    /// <summary>
    /// 刷新文本。
    /// </summary>
    /// <param name="text"></param>
    public void FreshText(string text)
    {
        // Replaces the whole title, including any style set by a Bind method.
        titleGTextField.text = text;
    }

    /// <summary>
    /// 绑定名称输入。
    /// </summary>
    public void BindInputName()
    {
        touchable = true;
        onClick.Add(OnInputName);
    }
    /// <summary>
    /// 绑定返回按钮。
    /// </summary>
    public void BindReturn()
    {
        touchable = true;
        titleGTextField.text = UIManager.SetTextStyle_60_36("返回", "Div地图", UIManager.Color_Orange, UIManager.Color_White);
        onClick.Add(OnReturn);
    }
    /// <summary>
    /// 绑定返回主页按钮。
    /// </summary>
    public void BindReturnMain()
    {
        touchable = true;
        titleGTextField.text = UIManager.SetTextStyle_60_36("主页", "英雄小屋", UIManager.Color_Orange, UIManager.Color_White);
        onClick.Add(OnReturnMain);
    }
    /// <summary>
    /// 绑定保存按钮。
    /// </summary>
    public void BindSave()
    {
        touchable = true;
        titleGTextField.text = UIManager.SetTextStyle_60_36("保存", "缓存数据", UIManager.Color_Orange, UIManager.Color_White);
        onClick.Add(OnSave);
    }
    private void OnReturnMain()
    {
        MonoSingleton<UIManager>.Instance.HideView(BaseView.DivSave).ShowView<HerosView>(BaseView.Main, BaseView.Heros);
    }
    private void OnReturn()
    {
        MonoSingleton<UIManager>.Instance.HideView(BaseView.DivSave).ShowView<DivView>(BaseView.Main, BaseView.Div);
    }
    private void OnSave()
    {       
        // Saves the current map data; the view stays open.
        DataManager.DivSaveMapData();
    }

    private void OnInputName()
    {
        // The current name prefills the input, and DivMapNameChange is the event handed to the
        // Input view for the edited name.
        MonoSingleton<UIManager>.Instance.ShowView<InputView,string,GameEvent>(BaseView.Main,BaseView.Input, DataManager.divData.GetName(),GameEvent.DivMapNameChange);
    }

    /// <summary>
    /// 绑定Sysid 输入。
    /// </summary>
    public void BindInputSysId()
    {
        touchable = true;
        onClick.Add(OnInputSysId);
    }
    private void OnInputSysId()
    {
        // The numeric sysId is converted to a string for the text input and paired with
        // DivMapSysIdChange.
        MonoSingleton<UIManager>.Instance.ShowView<InputView, string, GameEvent>(BaseView.Main, BaseView.Input, DataManager.divData.GetSysId().ToString(), GameEvent.DivMapSysIdChange);
    }
    /// <summary>
    /// 绑定标签输入。
    /// </summary>
    public void BindInputTag()
    {
        touchable = true;
        onClick.Add(OnInputTag);
    }
    private void OnInputTag()
    {
        // Prefills the current tag and pairs it with DivMapTagChange.
        MonoSingleton<UIManager>.Instance.ShowView<InputView, string, GameEvent>(BaseView.Main, BaseView.Input, DataManager.divData.GetTag(), GameEvent.DivMapTagChange);
    }
}
