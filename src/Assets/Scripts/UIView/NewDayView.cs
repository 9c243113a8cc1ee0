/*
 * Runs the new-day popup: when the close button's SHOW transition reaches its "complete" hook,
 * TriggerNewDay advances the day through DataManager, reveals and animates the day label with the
 * day's added-event text, and only then lets the close button close the view.
 */
using DG.Tweening;
using FairyGUI;
using UnityEngine;

public class NewDayView : BaseView
{
    private GButton closeGButton;
    private Transition showTransition;
    private Transition showDayTransition;
    private GLabel dayDescGLabel;

    private bool isClose;
    public override void SetView(GComponent view)
    {
        base.SetView(view);
        MonoSingleton<UIManager>.Instance.BindGObject(this, dayDescGLabel);
        showTransition = closeGButton.GetTransition(SHOW);
        showTransition.SetHook("complete", TriggerNewDay);

        showDayTransition = dayDescGLabel.GetTransition("t0");
        closeGButton.onClick.Add(OnClose);
    }

    void OnEnable()
    {
        isClose = false;
        dayDescGLabel.visible = false;
    }

    void TriggerNewDay()
    {
        DataManager.NewDay();
        // Unlocks OnClose; until this runs, clicks on the close button do nothing.
        isClose = true;

        dayDescGLabel.visible = true;
        showDayTransition.Play();

        string str = DataManager.userData.GetDayAddEvent();
        dayDescGLabel.title = str;
    }

    void OnClose()
    {
        if (isClose)
        {
            Close();
            MonoSingleton<AudioManager>.Instance.PlayClick();
        }
    }
}
