/*
 * Drives one treasure-chest button. It starts hidden and ignores touches. Fresh stores the box
 * index, and FreshBoxInfo either hides the button for BoxType.None or shows a numbered title and
 * hooks up the click handler. A click checks whether the user can open a box for free or at a
 * cost, then opens one of three popups. The free, one-diamond and watched-video paths all end in
 * Open, which asks DataManager to draw this box and then hides the button. BindReturn turns the
 * same button into a back button that closes the box view.
 */
using FairyGUI;
using FairyGUI.Utils;

/// <summary>
/// 宝箱按钮。
/// </summary>
public class GButton_Boxs : GButton
{
    private GTextField titleGTextField;
    /// <summary>
    /// Index passed to DataManager.DrawBox; the title shows it one-based, so an id of 0 is
    /// displayed as (1).
    /// </summary>
    private int boxId;
    private BoxType boxType;

    private Transition showTransition;

    protected override void ConstructExtension(ByteBuffer buffer)
    {
        base.ConstructExtension(buffer);
        // The base title is hidden, and the button takes no touches until FreshBoxInfo or
        // BindReturn enables it.
        this._titleObject.visible = false;
        touchable = false;

        MonoSingleton<UIManager>.Instance.BindGObject(this, this);
        // Cached once so that FreshBoxInfo can loop it and StopShow can halt it.
        showTransition = this.GetTransition(BaseView.SHOW);
    }
    /// <summary>
    /// 刷新。
    /// </summary>
    /// <param name="id"></param>
    public void Fresh(int id)
    {
        // Must run before FreshBoxInfo, because the title number and the later DrawBox call both
        // read this id.
        boxId = id;
    }
    /// <summary>
    /// 隐藏。
    /// </summary>
    public void Hide()
    {
        touchable = false;
        titleGTextField.visible = false;
        StopShow();
    }
    public void StopShow()
    {
        showTransition.Stop();
    }

    /// <summary>
    /// 刷新宝箱信息。
    /// </summary>
    /// <param name="type"></param>
    public void FreshBoxInfo(BoxType type)
    {
        boxType = type;

        // None means there is no box here, so the button is hidden and no click handler is
        // attached.
        if (type == BoxType.None)
        {
            Hide();
            return;
        }

        touchable = true;
        titleGTextField.visible = true;

        // With boxId 2, the title reads 宝箱 in orange followed by (3) in white.
        titleGTextField.text = UIManager.SetTextStyle_48("宝箱", UIManager.Color_Orange, $"({boxId + 1})", UIManager.Color_White);

        onClick.Add(OnClick);

        if (DataManager.userData.IsFreeOpenBox())
        {
            // Play(-1, 0.2f) loops the transition without end after a 0.2 s delay, marking the box
            // as free to open; otherwise the loop is stopped.
            showTransition.Play(-1, 0.2f);
        }
        else
        {
            StopShow();
        }
    }

    /// <summary>
    /// 点击按钮。
    /// </summary>
    private void OnClick()
    {
        // The free check comes first, so the paid offer appears only when no free open remains.
        if (DataManager.userData.IsFreeOpenBox())
        {
            MonoSingleton<AudioManager>.Instance.PlayClickBox();
            // The popup reuses the current title text, so FreshBoxInfo must already have set it.
            MonoSingleton<UIManager>.Instance.ShowPopup_ConfirmWindow2($"[size=60]{titleGTextField.text}[/size]\n[color=#02E702]免费[/color]开启", OnFree);
            return;
        }

        if (DataManager.userData.IsCostOpenBox())
        {
            MonoSingleton<AudioManager>.Instance.PlayClickBox();
            MonoSingleton<UIManager>.Instance.ShowPopup_Select2Window(
                $"开启{titleGTextField.text}", 
                UIManager.SetTextStyle_60_36("玉石", "消耗[color=#D9C921]1[/color]个", UIManager.Color_Diamond, UIManager.Color_White),
                UIManager.SetTextStyle_60_36("广告", "观看[color=#F22425]视频[/color]\n[color=#02E702]免费[/color]获取", UIManager.Color_Green, UIManager.Color_White),
                CostDiamond, WatchAD, null,
                false, UIManager.Color_Diamond, UIManager.Color_Green);
        }
        else
        {
            // Neither a free nor a paid open is allowed, so the user gets an error sound and a
            // notice instead.
            MonoSingleton<AudioManager>.Instance.PlayError();
            MonoSingleton<UIManager>.Instance.ShowPopup("你已经打开两个宝箱了\n下次有缘再来吧", this);
        }
    }

    /// <summary>
    /// 打开宝箱。
    /// </summary>
    /// <param name="cost"></param>
    private void Open(int cost)
    {
        // The cost is 0 for the free and video paths and 1 for the diamond path.
        DataManager.DrawBox(boxId, cost);
        Hide();
    }
    private void OnFree()
    {
        Open(0);
    }
    private void CostDiamond()
    {
        int costNum = 1;
        // Opens only if the user holds at least one diamond; otherwise it plays an error and
        // broadcasts a prompt to collect diamonds, and the box stays closed.
        if (DataManager.userData.GetDiamondNum() >= costNum)
        {
            Open(costNum);
            return;
        }
        MonoSingleton<AudioManager>.Instance.PlayError();
        CommonView.BroadcastCollectDiamond();
    }
    private void WatchAD()
    {
        // Open runs only when the video callback reports success; on failure a popup appears and
        // the box stays available.
        EvdeRo.SdkManager.Instance.adSdk.ShowVideo("openBox", (isOk) => 
        {
            if (isOk)
            {
                Open(0);
            }
            else
            {
                MonoSingleton<AudioManager>.Instance.PlayError();
                MonoSingleton<UIManager>.Instance.ShowPopup("广告播放失败", this);
            }
        });
    }

    /// <summary>
    /// 绑定返回按钮。
    /// </summary>
    public void BindReturn()
    {
        // Enables touches by itself, without FreshBoxInfo, so the button works as a standalone
        // back button.
        touchable = true;
        onClick.Add(OnReturn);
        titleGTextField.visible = true;
        titleGTextField.text = UIManager.SetTextStyle_60_36("返回", "继续游戏", UIManager.Color_Orange, UIManager.Color_White);
    }
    private void OnReturn()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        // The box view is hidden first; user data then decides whether the big map or the
        // game-over flow follows.
        MonoSingleton<UIManager>.Instance.HideView(BaseView.Boxs);
        DataManager.userData.OpenBigMapOrGameOver();
    }
}
