/*
 * A two-choice dialog. Init binds its children and hooks both buttons once. SetTexts fills the
 * title and labels and redraws each button's background. SetCallBacks and SetIsClose decide what a
 * click does. Init must run before SetTexts, because SetTexts uses the backgrounds and dark colour
 * that Init caches. A click runs the matching callback, if one is set, and removes the dialog only
 * when closing was enabled.
 */
using System;

using FairyGUI;
using UnityEngine;

public class GComponent_Select2Window : GComponent
{
    private GLabel titleGLabel;
    private GButton select1GButton;
    private GButton select2GButton;
    private GGraph bg1;
    private GGraph bg2;

    private Action select1Callback;
    private Action select2Callback;

    private bool init;
    // 默认比较安全
    private bool isCloseOnClick = false;
    private Color black;

    /// <summary>
    /// 直接类中初始化
    /// </summary>
    public void Init()
    {
        // The flag stops repeated Init calls from adding a second click handler to each button.
        if (init)
        {
            return;
        }
        init = true;
        // 注册事件委托 
        UIManager.Instance.BindGObject(this, this);
 
        select1GButton.onClick.Add(OnSelect1Click);
        select2GButton.onClick.Add(OnSelect2Click);

        // bg
        bg1 = select1GButton.GetChild("bg").asGraph;
        bg2 = select2GButton.GetChild("bg").asGraph;

        black = Utility.HexToColor("191B1D");
    }

    public void SetTexts(string title, string select1Title, string select2Title, string color1, string color2)
    {
        titleGLabel.title = title;
        select1GButton.title = select1Title;
        select2GButton.title = select2Title;

        // FairyGUI's DrawRect takes line width, line colour and fill colour, so each button gets a
        // 5-wide border in the given hex colour over the cached dark fill.
        bg1.shape.DrawRect(5, Utility.HexToColor(color1), black);
        bg2.shape.DrawRect(5, Utility.HexToColor(color2), black);
    }

    public void SetCallBacks(Action a1, Action a2)
    {
        this.select1Callback = a1;
        this.select2Callback = a2;
    }

    public void SetIsClose(bool isClose)
    {
        this.isCloseOnClick = isClose;
    }

    void OnSelect1Click()
    {
        if (select1Callback != null)
        {
            select1Callback();
        }

        if (isCloseOnClick == true)
        {
            RemoveFromParent();
        }
    }

    void OnSelect2Click()
    {
        if (select2Callback != null)
        {
            select2Callback();
        }

        if (isCloseOnClick == true)
        {
            RemoveFromParent();
        }
    }
}
