/*
 * Base class for controllers of FairyGUI components. A controller is attached through SetView,
 * which stores the component and has UIManager bind this controller to it. Subclasses can then
 * receive arguments through the SetData overloads. The protected helpers forward to the UIManager
 * singleton, so showing, hiding, pooling and popups all go through that one manager. The public
 * static strings are fixed names available to every subclass.
 */
using UnityEngine;
using FairyGUI;
using System;
public class BaseView : MonoBehaviour
{
    public static readonly string Tip_Num = "Label_Num";
    public static readonly string Tip_Status = "Label_Status";
    public static readonly string Tip_Magic_Big = "Label_Magic_Big";
    public static readonly string Disable = "Disable";
    public static readonly string Common = "Common";
    public static readonly string Guide = "Guide";
    public static readonly string CloudTeam = "CloudTeam";
    public static readonly string Debug = "Debug";
    public static readonly string Rank = "Rank";
    public static readonly string RankSort = "RankSort";
    public static readonly string Science = "Science";
    public static readonly string Loading = "Loading";
    public static readonly string Login = "Login";
    public static readonly string Main = "Main";
    public static readonly string Heros = "Heros";
    public static readonly string Hero = "Hero";
    public static readonly string Array = "Array";
    public static readonly string Solider = "Solider";
    public static readonly string Magics = "Magics";
    public static readonly string Talents = "Talents";
    public static readonly string BigMap = "BigMap";
    public static readonly string TalentGet = "TalentGet";
    public static readonly string NewDay = "NewDay";
    public static readonly string Treasures = "Treasures";
    public static readonly string Boxs = "Boxs";
    public static readonly string Exchange = "Exchange";
    public static readonly string Resurgence = "Resurgence";
    public static readonly string ReportData = "ReportData";
    public static readonly string Setting = "Setting";
    public static readonly string BigPoint = "BigPoint";
    public static readonly string Contract = "Contract";
    public static readonly string InputName = "InputName";
    public static readonly string InputRoleName = "InputRoleName";
    public static readonly string FightArray = "FightArray";
    public static readonly string Fight = "Fight";
    public static readonly string FightLook = "FightLook";
    public static readonly string MagicSelect = "MagicSelect";
    public static readonly string MagicUse = "MagicUse";
    public static readonly string Report = "Report";
    public static readonly string Buff_Add_Hp = "Buff_Add_Hp";
    public static readonly string Input = "Input";
    public static readonly string Div = "Div";
    public static readonly string DivMenu = "DivMenu";
    public static readonly string DivSave = "DivSave";
    public static readonly string Copy = "Copy";
    public static readonly string Label_Popup = "Label_Popup";
    public static readonly string Label_Popup_Probe = "Label_Popup_Probe";
    public static readonly string Label_Popup_Solider = "Label_SoliderProperty";
    public static readonly string Label_Action_Shake = "Label_Action_Shake";
    public static readonly string Label_Action_HighScore = "Label_Action_HighScore";
    public static readonly string Button_ConfirmWindow = "Button_ConfirmWindow";

    public static readonly string Button_ConfirmWindow2 = "Button_ConfirmWindow2";
    public static readonly string Component_Select2Window = "Component_Select2Window";

    public static readonly string SHOW = "show";
    public static readonly string SHOW2 = "show2";
    public static readonly string HIDE = "hide";

    public static readonly string BTNSLOCK = "BTNSLCOK_";


    /// <summary>
    /// Null until SetView runs; MakeFullScreenAndCenter and Close act on this component.
    /// </summary>
    public GComponent view { get; protected set; }

    /// <summary>
    /// An override that skips this base call leaves view unset and the component unbound.
    /// </summary>
    public virtual void SetView(GComponent view)
    {
        this.view = view;
        this.BindGObject(view);
    }

    /// <summary>
    /// Empty virtual hooks that subclasses override to take one or two typed arguments; the base
    /// versions ignore their arguments.
    /// </summary>
    public virtual void SetData<T1>(T1 arg1)
    {

    }
    public virtual void SetData<T1,T2>(T1 arg1, T2 arg2)
    {

    }

    /// <summary>
    /// Runs arg through Convert.ChangeType to its own static type T and returns the result as an
    /// object; a null reference argument comes back as null.
    /// </summary>
    protected object GetArgValue<T>(T arg)
    {
        return Convert.ChangeType(arg, typeof(T));
    }

    protected void BindGObject(GComponent gcom)
    {
        UIManager.Instance.BindGObject(this, gcom);
    }

    /// <summary>
    /// Does nothing until a view has been set.
    /// </summary>
    protected void MakeFullScreenAndCenter()
    {
        if (view != null)
        {
            view.MakeFullScreen();
            view.Center();
        }
    }

    /// <summary>
    /// item and downward are optional and are passed to UIManager.ShowPopup unchanged.
    /// </summary>
    protected void ShowPopup(string msg, GObject item = null, bool downward = false)
    {
        UIManager.Instance.ShowPopup(msg, item, downward);
    }

    protected void ShowPopup_Num(int value, GObject target, string preStr = null, string preHex = "D9C921")
    {
        UIManager.Instance.ShowTip_Num(value, target, preStr, preHex);
    }

    /// <summary>
    /// This and the helpers below only forward to UIManager.Instance, passing their arguments
    /// unchanged, so each one behaves like the matching UIManager method.
    /// </summary>
    protected T GetViewClass<T>(string gcomName) where T : BaseView,new()
    {
        return UIManager.Instance.GetViewClass<T>(gcomName);
    }

    protected GComponent GetView(string gcomName)
    {
       return UIManager.Instance.GetView(gcomName);
    }

    protected T ShowMain<T>() where T : BaseView, new()
    {
        return UIManager.Instance.ShowMain<T>();
    }

    protected T ShowView<T>(string packName, string gcomName) where T : BaseView, new()
    {
        return UIManager.Instance.ShowView<T>(packName, gcomName);
    }

    /// <summary>
    /// The extra arguments keep their static types T1 and T2 when forwarded, so they reach
    /// UIManager without being boxed to object.
    /// </summary>
    protected T ShowView<T, T1>(string packName, string gcomName, T1 arg1) where T : BaseView, new()
    {
        return UIManager.Instance.ShowView<T, T1>(packName, gcomName, arg1);
    }

    protected T ShowView<T, T1, T2>(string packName, string gcomName, T1 arg1, T2 arg2) where T : BaseView, new()
    {
        return UIManager.Instance.ShowView<T,T1,T2>(packName, gcomName, arg1, arg2);
    }

    /// <summary>
    /// Hides this controller's own component through the GComponent overload of HideView.
    /// </summary>
    protected void Close()
    {
        HideView(this.view);
    }

    protected void HideView(string gcomName)
    {
        UIManager.Instance.HideView(gcomName);
    }

    protected void HideView(GComponent view)
    {
        UIManager.Instance.HideView(view);
    }

    protected void HideAllView()
    {
        UIManager.Instance.HideAllView();
    }

    /// <summary>
    /// poolName is optional and is forwarded as given, which is null when the caller leaves it out.
    /// </summary>
    protected T GetGComponent<T>(GComponent parent,string pkgName,string gcomName,string poolName = null) where T : GComponent
    {
        return UIManager.Instance.GetGComponent<T>(parent, pkgName, gcomName, poolName);
    }

    /// <summary>
    /// These overloads also name a BaseView subclass T1 that must have a parameterless constructor,
    /// and forward it, together with any extra arguments, to the matching UIManager overload.
    /// </summary>
    protected T GetGComponent<T,T1>(GComponent parent, string pkgName, string gcomName, string poolName = null) where T : GComponent where T1 : BaseView, new()
    {
        return UIManager.Instance.GetGComponent<T, T1>(parent, pkgName, gcomName, poolName);
    }

    protected T GetGComponent<T,T1, T2>(GComponent parent, string pkgName, string gcomName,T2 arg1, string poolName = null) where T : GComponent where T1 : BaseView, new()
    {
        return UIManager.Instance.GetGComponent<T,T1, T2>(parent, pkgName, gcomName, arg1, poolName);
    }

    protected T GetGComponent<T, T1,T2,T3>(GComponent parent, string pkgName, string gcomName, T2 arg1, T3 arg2, string poolName = null) where T : GComponent where T1 : BaseView, new()
    {
        return UIManager.Instance.GetGComponent<T, T1, T2, T3>(parent, pkgName, gcomName, arg1, arg2, poolName);
    }

    /// <summary>
    /// Hands the component to UIManager.PutGComponet; it pairs with the GetGComponent helpers
    /// above.
    /// </summary>
    protected void PutGComponet(GComponent gcom)
    {
        UIManager.Instance.PutGComponet(gcom);
    }
}
