/*
 * Loads the Main and Common FairyGUI packages and maps GComponent subclasses onto package items.
 * It then shows and hides full views, hands out pooled child components with BaseView behaviours
 * attached, opens popups and floating tips, and builds size/colour markup. Each full view is a
 * BaseView on its own GameObject, cached in viewMap by component name, created on first show, and
 * added to GRoot and activated when shown. Pooled components are tagged with a pool name when
 * created, so PutGComponet can push them back and GetGComponent can reuse them with their view.
 * Awake must run before these components are created, so that CreateObject builds the extension
 * classes.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using FairyGUI;
using UnityEngine;

/// <summary>
/// 界面管理 加载包、注册扩展、显示隐藏界面、弹窗与飘字
/// </summary>
public class UIManager : MonoSingleton<UIManager>
{
    /// <summary>
    /// Colours are six-digit hex strings without '#', because the markup builders below and the tip
    /// methods write "[color=#" in front of them.
    /// </summary>
    public static string Color_White = "FFFFFF";
    public static string Color_Orange = "D9C921";
    public static string Color_Green = "02E702";
    public static string Color_Gray = "666666";
    public static string Color_Diamond = "2FFAE5";
    public static string colorBlue = "2FFAE5";
    public static string colorGreen = "02E702";
    public static string colorRed = "F22425";
    public static string colorYellow = "FEFE00";

    /// <summary>
    /// Keyed by component name only, not by package, so the same component name in two packages
    /// shares one cached view; entries stay after hiding and are reused on the next show.
    /// </summary>
    private Dictionary<string, BaseView> viewMap = new Dictionary<string, BaseView>();
    /// <summary>
    /// Stacks of returned components, one per pool name; a stack is created the first time a
    /// component of that pool is put back.
    /// </summary>
    private Dictionary<string, Stack<GComponent>> poolMap = new Dictionary<string, Stack<GComponent>>();
    /// <summary>
    /// Set only for components created with a pool name; PutGComponet pushes just these, and any
    /// other component is merely removed from its parent.
    /// </summary>
    private Dictionary<GComponent, string> poolNameMap = new Dictionary<GComponent, string>();
    /// <summary>
    /// The BaseView attached to a pooled component, so taking it from the pool again does not
    /// create a second GameObject and view.
    /// </summary>
    private Dictionary<GComponent, BaseView> poolViewMap = new Dictionary<GComponent, BaseView>();
    /// <summary>
    /// The most recently opened popup, kept for SetDayDescPopup; it is not cleared when that popup
    /// closes.
    /// </summary>
    private GObject lastPopup;

    private void Awake()
    {
        //扩展类 GButton_X -> Button_X, GComponent_X -> Component_X
        foreach (Type type in typeof(UIManager).Assembly.GetTypes())
        {
            // Keeps types derived from GComponent whose name starts with G and contains an
            // underscore, so GComponent and GButton themselves are skipped; GButton_Close, for
            // example, is registered as the item Button_Close.
            if (!typeof(GComponent).IsAssignableFrom(type) || !type.Name.StartsWith("G") || !type.Name.Contains("_"))
                continue;
            RegisterExtension(type.Name.Substring(1), type);
        }
        // Button_ConfirmWindow2 has no class of its own; it reuses GButton_ConfirmWindow, which
        // the scan registered only under Button_ConfirmWindow.
        RegisterExtension(BaseView.Button_ConfirmWindow2, typeof(GButton_ConfirmWindow));
        UIPackage.AddPackage("UI/" + BaseView.Main);
        UIPackage.AddPackage("UI/" + BaseView.Common);
    }

    private void RegisterExtension(string gcomName, Type type)
    {
        // The name is registered in both packages, so an item with that name in either package is
        // created as the given type.
        UIObjectFactory.SetPackageItemExtension("ui://" + BaseView.Main + "/" + gcomName, type);
        UIObjectFactory.SetPackageItemExtension("ui://" + BaseView.Common + "/" + gcomName, type);
    }

    #region 界面

    private T GetOrCreateView<T>(string packName, string gcomName) where T : BaseView, new()
    {
        // A cached entry that compares equal to null, as a destroyed Unity object does, is
        // replaced by a new view.
        if (viewMap.TryGetValue(gcomName, out BaseView baseView) && baseView != null)
        {
            // The cast throws if this name was cached earlier with a different BaseView type.
            return (T)baseView;
        }
        GameObject go = new GameObject(gcomName);
        // The GameObject is deactivated before AddComponent, so the view's Awake and OnEnable wait
        // until Show activates it, after SetView and any SetData have run.
        go.SetActive(false);
        T view = go.AddComponent<T>();
        view.SetView((GComponent)UIPackage.CreateObject(packName, gcomName));
        viewMap[gcomName] = view;
        return view;
    }

    private T Show<T>(T view) where T : BaseView
    {
        // An already active view is switched off first, so activating it again re-runs OnDisable
        // and OnEnable and a repeated show refreshes it.
        if (view.gameObject.activeSelf)
        {
            view.gameObject.SetActive(false);
        }
        // AddChild puts the view at the end of GRoot's unsorted children, moving it if it is
        // already there, so it lies above views shown earlier.
        GRoot.inst.AddChild(view.view);
        view.gameObject.SetActive(true);
        return view;
    }

    public T ShowView<T>(string packName, string gcomName) where T : BaseView, new()
    {
        return Show(GetOrCreateView<T>(packName, gcomName));
    }

    public T ShowView<T, T1>(string packName, string gcomName, T1 arg1) where T : BaseView, new()
    {
        T view = GetOrCreateView<T>(packName, gcomName);
        // The data is set before Show turns the GameObject on, so OnEnable sees the new data even
        // when the view was already showing.
        view.SetData<T1>(arg1);
        return Show(view);
    }

    public T ShowView<T, T1, T2>(string packName, string gcomName, T1 arg1, T2 arg2) where T : BaseView, new()
    {
        T view = GetOrCreateView<T>(packName, gcomName);
        view.SetData<T1, T2>(arg1, arg2);
        return Show(view);
    }

    public T ShowMain<T>() where T : BaseView, new()
    {
        return ShowView<T>(BaseView.Main, BaseView.Main);
    }

    public UIManager HideView(string gcomName)
    {
        // Only an active view is hidden; an unknown or already hidden name does nothing, and the
        // manager is returned for chaining.
        if (viewMap.TryGetValue(gcomName, out BaseView view) && view != null && view.gameObject.activeSelf)
        {
            view.view.RemoveFromParent();
            view.gameObject.SetActive(false);
        }
        return this;
    }

    public UIManager HideView(GComponent view)
    {
        // Linear search for the cached view that wraps this component; a component not shown
        // through ShowView is ignored.
        foreach (var pair in viewMap)
        {
            if (pair.Value != null && pair.Value.view == view)
            {
                return HideView(pair.Key);
            }
        }
        return this;
    }

    public void HideAllView()
    {
        // Iterates over a copy of the keys, so a view whose OnDisable shows another view does not
        // change viewMap during the loop.
        foreach (string gcomName in new List<string>(viewMap.Keys))
        {
            HideView(gcomName);
        }
    }

    public GComponent GetView(string gcomName)
    {
        return viewMap.TryGetValue(gcomName, out BaseView view) && view != null ? view.view : null;
    }

    public T GetViewClass<T>(string gcomName) where T : BaseView, new()
    {
        // A name cached with another BaseView type gives null through the 'as' cast.
        return viewMap.TryGetValue(gcomName, out BaseView view) ? view as T : null;
    }

    /// <summary>
    /// 字段<子节点名><类型名> 绑定同名子节点或动效 不存在的跳过
    /// </summary>
    public void BindGObject(object target, GComponent gcom)
    {
        if (target == null || gcom == null)
            return;
        // Walks from the runtime type up through its base classes while they belong to this
        // assembly, so base classes from other assemblies are not scanned; DeclaredOnly keeps each
        // field to the class that declares it.
        for (Type type = target.GetType(); type != null && type.Assembly == typeof(UIManager).Assembly; type = type.BaseType)
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                object value = null;
                if (field.FieldType == typeof(Transition) && field.Name.EndsWith("Transition"))
                {
                    // A Transition field named showTransition, for example, receives
                    // gcom.GetTransition("show").
                    value = gcom.GetTransition(field.Name.Substring(0, field.Name.Length - "Transition".Length));
                }
                else if (typeof(GObject).IsAssignableFrom(field.FieldType))
                {
                    // The suffix comes from the field's name, not its type: a field named
                    // closeGButton looks for a child named close, and so does one named
                    // closeGObject.
                    string suffix = GetTypeSuffix(field.Name);
                    // 同名子对象取最后一个：按钮自带的 title 是第一个，titleGTextField 可绑定第二个 title
                    if (suffix != null)
                        value = Array.FindLast(gcom.GetChildren(), c => c.name == field.Name.Substring(0, field.Name.Length - suffix.Length));
                }
                // The found object must fit the field's type, so a child of the wrong class leaves
                // the field unchanged instead of throwing.
                if (value != null && field.FieldType.IsInstanceOfType(value))
                {
                    field.SetValue(target, value);
                }
            }
        }
    }

    private static readonly string[] typeSuffixes = { "GButton", "GTextField", "GTextInput", "GList", "GLabel", "GGraph", "GComponent", "GObject" };

    private static string GetTypeSuffix(string fieldName)
    {
        foreach (string suffix in typeSuffixes)
        {
            // The length check rejects a field named exactly like a suffix, such as GList, which
            // would leave no child name.
            if (fieldName.EndsWith(suffix) && fieldName.Length > suffix.Length)
                return suffix;
        }
        return null;
    }

    #endregion

    #region 组件池

    public T GetGComponent<T>(GComponent parent, string pkgName, string gcomName, string poolName = null) where T : GComponent
    {
        GComponent gcom = null;
        // Only a named pool that already holds components is drawn from; without a pool name a new
        // component is created on every call.
        if (poolName != null && poolMap.TryGetValue(poolName, out Stack<GComponent> pool) && pool.Count > 0)
        {
            gcom = pool.Pop();
        }
        if (gcom == null)
        {
            gcom = (GComponent)UIPackage.CreateObject(pkgName, gcomName);
            // Tagging happens at creation, even before the pool's stack exists, so the first
            // PutGComponet of this component creates the stack.
            if (poolName != null)
                poolNameMap[gcom] = poolName;
        }
        // A reused component is made visible again and re-parented; the cast to T throws if the
        // item is of another class.
        gcom.visible = true;
        parent.AddChild(gcom);
        return (T)gcom;
    }

    public T GetGComponent<T, T1>(GComponent parent, string pkgName, string gcomName, string poolName = null) where T : GComponent where T1 : BaseView, new()
    {
        T gcom = GetGComponent<T>(parent, pkgName, gcomName, poolName);
        // Attaches or reuses a BaseView but does not return it; the overloads with arguments also
        // pass data to it.
        GetView<T1>(gcom, gcomName);
        return gcom;
    }

    /// <summary>
    /// 组件的界面 池里取回的组件沿用已挂的界面
    /// </summary>
    private T1 GetView<T1>(GComponent gcom, string gcomName) where T1 : BaseView, new()
    {
        // The view is reused only when the component is pooled and its remembered view has the
        // requested type; otherwise each call creates a new GameObject and view.
        if (poolViewMap.TryGetValue(gcom, out BaseView baseView) && baseView is T1)
            return (T1)baseView;
        GameObject go = new GameObject(gcomName);
        T1 view = go.AddComponent<T1>();
        view.SetView(gcom);
        // Only pooled components are remembered; views of unpooled components are not tracked by
        // the manager.
        if (poolNameMap.ContainsKey(gcom))
            poolViewMap[gcom] = view;
        return view;
    }

    public T GetGComponent<T, T1, T2>(GComponent parent, string pkgName, string gcomName, T2 arg1, string poolName = null) where T : GComponent where T1 : BaseView, new()
    {
        T gcom = GetGComponent<T>(parent, pkgName, gcomName, poolName);
        T1 view = GetView<T1>(gcom, gcomName);
        view.SetData<T2>(arg1);
        return gcom;
    }

    public T GetGComponent<T, T1, T2, T3>(GComponent parent, string pkgName, string gcomName, T2 arg1, T3 arg2, string poolName = null) where T : GComponent where T1 : BaseView, new()
    {
        T gcom = GetGComponent<T>(parent, pkgName, gcomName, poolName);
        T1 view = GetView<T1>(gcom, gcomName);
        view.SetData<T2, T3>(arg1, arg2);
        return gcom;
    }

    public void PutGComponet(GComponent gcom)
    {
        // The component is always detached; it stays in the pool with its current visibility and
        // data until GetGComponent makes it visible again.
        gcom.RemoveFromParent();
        if (poolNameMap.TryGetValue(gcom, out string poolName))
        {
            if (!poolMap.ContainsKey(poolName))
                poolMap[poolName] = new Stack<GComponent>();
            poolMap[poolName].Push(gcom);
        }
    }

    #endregion

    #region 弹窗

    private GObject CreatePopup(string gcomName, string msg)
    {
        // Popups always come from the Common package.
        GObject popup = UIPackage.CreateObject(BaseView.Common, gcomName);
        popup.text = msg;
        return popup;
    }

    /// <summary>
    /// 弹出 点击其它地方关闭
    /// </summary>
    private void Popup(GObject popup, GObject item, bool isCenter)
    {
        lastPopup = popup;
        // Order 150 keeps the popup above unsorted children of GRoot and below tips, which use
        // 160.
        popup.sortingOrder = 150;
        GRoot.inst.ShowPopup(popup);
        // With an item, the popup's top-left goes to the item's top-left in root coordinates; with
        // no item it is centred, whatever isCenter says.
        if (isCenter || item == null)
            popup.Center();
        else
            popup.xy = item.LocalToRoot(Vector2.zero, GRoot.inst);
    }

    public void ShowPopup(string msg, GObject item = null, bool downward = false)
    {
        Popup(CreatePopup(BaseView.Label_Popup, msg), item, false);
    }

    public void ShowPopup_Probe(string msg, bool isCenter = true, float offset = 0)
    {
        GObject popup = CreatePopup(BaseView.Label_Popup_Probe, msg);
        Popup(popup, null, isCenter);
        // The offset is added after centring or placement, so a positive value moves the popup
        // down.
        popup.y += offset;
    }

    public void ShowPopup_ProbeMultiple(string msg, bool isCenter, float offset)
    {
        ShowPopup_Probe(msg, isCenter, offset);
    }

    public void ShowPopup_Solider(string desc, GObject item)
    {
        Popup(CreatePopup(BaseView.Label_Popup_Solider, desc), item, false);
    }

    /// <summary>
    /// 每日事件说明 居中显示刚弹出的窗口
    /// </summary>
    public void SetDayDescPopup()
    {
        // Centres the last popup opened through this manager, even if that popup has already been
        // closed.
        if (lastPopup != null)
            lastPopup.Center();
    }

    public void ShowPopup_ConfirmWindow(string msg, Action callback, GObject item, bool downward = false)
    {
        // The cast relies on the extension registered in Awake for this item.
        GButton_ConfirmWindow window = (GButton_ConfirmWindow)CreatePopup(BaseView.Button_ConfirmWindow, msg);
        window.SetCallBack(callback);
        Popup(window, item, false);
    }

    public void ShowPopup_ConfirmWindow2(string msg, Action callback, GObject item = null, bool downward = false)
    {
        GButton_ConfirmWindow window = (GButton_ConfirmWindow)CreatePopup(BaseView.Button_ConfirmWindow2, msg);
        window.SetCallBack(callback);
        Popup(window, item, item == null);
    }

    public void ShowPopup_Select2Window(string title, string select1Title, string select2Title, Action select1, Action select2, GObject item, bool downward, string color1, string color2, bool isCloseOnClick = false)
    {
        GComponent_Select2Window window = (GComponent_Select2Window)UIPackage.CreateObject(BaseView.Common, BaseView.Component_Select2Window);
        window.Init();
        window.SetTexts(title, select1Title, select2Title, color1, color2);
        window.SetCallBacks(select1, select2);
        window.SetIsClose(isCloseOnClick);
        Popup(window, item, item == null);
    }

    public void SetTouchable(bool touchable)
    {
        GRoot.inst.touchable = touchable;
    }

    #endregion

    #region 飘字

    /// <summary>
    /// 显示一段时间后移除 有show动效时按动效时长
    /// </summary>
    private void ShowTip(string gcomName, string msg, GObject target, Action onDone = null)
    {
        // Each tip is a new component, not pooled, and its order of 160 places it above popups.
        GComponent tip = (GComponent)UIPackage.CreateObject(BaseView.Common, gcomName);
        tip.text = msg;
        tip.sortingOrder = 160;
        GRoot.inst.AddChild(tip);
        if (target != null)
            tip.xy = target.LocalToRoot(Vector2.zero, GRoot.inst);
        else
            tip.Center();
        Transition show = tip.GetTransition(BaseView.SHOW);
        // The callback disposes the tip before calling onDone.
        PlayCompleteCallback done = () =>
        {
            tip.Dispose();
            onDone?.Invoke();
        };
        // With a show transition the tip lives as long as the transition plays; without one it is
        // removed after a fixed 1 second.
        if (show != null)
            show.Play(done);
        else
            TweenerManager.DelayDo(1f, () => done());
    }

    public void ShowTip_Num(int value, GObject target, string preStr = null, string preHex = "D9C921")
    {
        // For example, value 25 with preStr "+" and the default colour gives
        // [color=#D9C921]+25[/color]; a null preStr formats as nothing.
        ShowTip(BaseView.Tip_Num, string.Format("[color=#{0}]{1}{2}[/color]", preHex, preStr, value), target);
    }

    public void ShowTip_Num(string msg, GObject target)
    {
        ShowTip(BaseView.Tip_Num, msg, target);
    }

    public void ShowTip_Msg(GObject target, string status, string hex)
    {
        ShowTip(BaseView.Tip_Status, string.Format("[color=#{0}]{1}[/color]", hex, status), target);
    }

    public void ShowTip_Magic_Big(string text, Action callback)
    {
        // Always centred, since no target is passed; callback runs after the tip is disposed.
        ShowTip(BaseView.Tip_Magic_Big, text, null, callback);
    }

    #endregion

    #region 文本样式

    private static string Style(int size, string text, string color)
    {
        // Empty or null text gives no markup at all, so an unused part leaves no empty tags; a
        // null colour falls back to white.
        if (string.IsNullOrEmpty(text))
            return "";
        // Example: Style(36, "Hi", null) gives [size=36][color=#FFFFFF]Hi[/color][/size].
        return string.Format("[size={0}][color=#{1}]{2}[/color][/size]", size, color ?? Color_White, text);
    }

    private static string Style(int titleSize, int descSize, int midSize, string title, string desc, string titleColor, string descColor, string mid, string midColor, string tags, string tagsColor)
    {
        // Title and mid share the first line, desc and tags share the second, and tags use the
        // desc size; the newline is always added, even when desc and tags are empty.
        return Style(titleSize, title, titleColor) + Style(midSize, mid, midColor) + "\n" + Style(descSize, desc, descColor) + Style(descSize, tags, tagsColor);
    }

    /// <summary>
    /// The numbers in these names give the title size, then the desc size; the mid size is named
    /// only in SetTextStyle_48_60_36.
    /// </summary>
    public static string SetTextStyle_36_36(string title, string desc, string titleColor)
    {
        return Style(36, 36, 36, title, desc, titleColor, null, null, null, null, null);
    }

    public static string SetTextStyle_36_60(string title, string desc, string titleColor, string descColor = null, string mid = null, string midColor = null, string tags = null, string tagsColor = null)
    {
        return Style(36, 60, 36, title, desc, titleColor, descColor, mid, midColor, tags, tagsColor);
    }

    public static string SetTextStyle_48(string title, string titleColor, string desc = null, string descColor = null)
    {
        // Unlike the other builders, this puts title and desc on one line, with no newline between
        // them.
        return Style(48, title, titleColor) + Style(48, desc, descColor);
    }

    public static string SetTextStyle_48_36(string title, string desc, string titleColor, string descColor, string mid, string midColor, string tags, string tagsColor)
    {
        return Style(48, 36, 36, title, desc, titleColor, descColor, mid, midColor, tags, tagsColor);
    }

    public static string SetTextStyle_48_48(string title, string desc, string titleColor, string descColor = null, string mid = null, string midColor = null, string tags = null, string tagsColor = null)
    {
        return Style(48, 48, 48, title, desc, titleColor, descColor, mid, midColor, tags, tagsColor);
    }

    public static string SetTextStyle_48_60_36(string title, string desc, string titleColor, string descColor, string mid, string midColor, string tags, string tagsColor)
    {
        return Style(48, 60, 36, title, desc, titleColor, descColor, mid, midColor, tags, tagsColor);
    }

    public static string SetTextStyle_60_36(string title, string desc, string titleColor, string descColor = null, string mid = null, string midColor = null, string tags = null, string tagsColor = null)
    {
        return Style(60, 36, 36, title, desc, titleColor, descColor, mid, midColor, tags, tagsColor);
    }

    /// <summary>
    /// 主标题 通知MainView
    /// </summary>
    public static void SetMainTitle(string title, string desc = null, string titleColor = null, string descColor = null)
    {
        // With no desc and no titleColor, the title is sent unchanged even if descColor is set;
        // otherwise it is styled. For example, SetMainTitle("Day 3", null, "FEFE00") sends
        // [size=60][color=#FEFE00]Day 3[/color][/size] followed by a newline.
        string text = desc == null && titleColor == null ? title : Style(60, 36, 36, title, desc, titleColor, descColor, null, null, null, null);
        EventCenter.Broadcast(GameEvent.MainTitleChange, text);
    }

    #endregion
}
