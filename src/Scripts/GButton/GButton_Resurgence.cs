/*
 * Configures the buttons of the defeat screen. One labels a soldier type with a count, one ends
 * the run, and one revives the team after a rewarded video. Ending the run and reviving each ask
 * for confirmation first. Ending calls DataManager.ExitGame before closing the view. Reviving
 * waits for the video result, then for CFPManager.Resurgence, before DataManager.Resurgence runs.
 * Both paths finish in OpenBigMapOrGameOver, which picks the next screen.
 */
using UnityEngine;
using FairyGUI;
using DG.Tweening;

public class GButton_Resurgence : GButton
{
    private GTextField titleGTextField;
    private Transition showTransition;


    override protected void ConstructExtension(FairyGUI.Utils.ByteBuffer buffer)
    {
        base.ConstructExtension(buffer);
        _titleObject.visible = false;
        touchable = false;
        MonoSingleton<UIManager>.Instance.BindGObject(this, this);
        showTransition = GetTransition("show");
    }

    public void Hide()
    {
        touchable = false;
        titleGTextField.visible = false;
    }

    public void FreshSoliderInfo(int sysId, int resurgenceNum)
    {
        showTransition.Play();
        titleGTextField.visible = true;
        SoliderSysConfig soliderSysConfig = DataManager.gameConfig.GetSoliderConfigBySysId(sysId);
        string color = DataManager.gameConfig.GetQualityColor(soliderSysConfig.level);
        titleGTextField.text = UIManager.SetTextStyle_48_48(resurgenceNum.ToString(), soliderSysConfig.name, "FFFFFF", color);
    }

    public void FreshText(string title, string hex)
    {
        titleGTextField.visible = true;
        titleGTextField.text = UIManager.SetTextStyle_48(title, hex);
    }

    public void BindGiveUp()
    {
        touchable = true;
        titleGTextField.visible = true;
        titleGTextField.text = UIManager.SetTextStyle_60_36("放弃", "结束旅程", "D9C921");
        onClick.Add(OnGiveUp);
    }

    private void OnGiveUp()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        MonoSingleton<UIManager>.Instance.ShowPopup_ConfirmWindow("[color=#F22425]结束旅程[/color]", () =>
        {
            MonoSingleton<AudioManager>.Instance.PlayClick();
            // ExitGame runs before the view hides and before OpenBigMapOrGameOver picks the next
            // screen.
            DataManager.ExitGame();
            MonoSingleton<UIManager>.Instance.HideView(BaseView.Resurgence);
            DataManager.userData.OpenBigMapOrGameOver();
        }, this, false);
    }

    public void BindResurgence()
    {
        touchable = true;
        titleGTextField.visible = true;
        titleGTextField.text = UIManager.SetTextStyle_60_36("复活", "时光倒流", "D9C921");
        onClick.Add(OnResurgence);
    }

    private void OnResurgence()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();

        MonoSingleton<UIManager>.Instance.ShowPopup_ConfirmWindow2("[size=60][color=#02E702]广告[/color][/size]\n观看[color=#F22425]视频[/color]\n复活队伍", OnWatchAD, this, false);
    }

    private void OnWatchAD()
    {
        // Shows a rewarded video keyed "resurgence"; only the success flag from the callback is
        // used.
        EvdeRo.SdkManager.Instance.adSdk.ShowVideo("resurgence", (bool isOk) =>
        {
            if (isOk)
            {
                MonoSingleton<AudioManager>.Instance.PlayResurgence();
                // Touch on the whole UI is turned off while CFPManager.Resurgence runs; the second
                // callback is the only place in this file where it is turned back on.
                MonoSingleton<UIManager>.Instance.SetTouchable(false);
                CFPManager.Instance.Resurgence(() =>
                {
                    DataManager.Resurgence();
                    MonoSingleton<UIManager>.Instance.HideView(BaseView.Resurgence);
                    DataManager.userData.OpenBigMapOrGameOver();
                }, () =>
                {
                    MonoSingleton<UIManager>.Instance.SetTouchable(true);
                });
            }
            else
            {
                // A failed video plays an error sound and shows a popup; the view stays open, so
                // the player can try again or give up.
                MonoSingleton<AudioManager>.Instance.PlayError();
                MonoSingleton<UIManager>.Instance.ShowPopup("视频播放失败", this, false);
            }
        }, 15f, null);
    }
}
