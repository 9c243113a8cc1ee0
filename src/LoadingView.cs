/*
 * Shows a loading overlay at sorting order 200. Play either runs the t0 transition or dims the
 * background to half alpha, and returns the view so calls can be chained. SetMute silences audio
 * while the overlay is up, and OnDisable unmutes only if SetMute did the muting.
 */
using DG.Tweening;
using FairyGUI;

public class LoadingView : BaseView
{
    private bool mute;
    private bool isSetMute = false;
    
    private Transition t0;

    private GGraph bg;

    public override void SetView(GComponent view)
    {
        base.SetView(view);
        view.sortingOrder = 200;
        t0 = view.GetTransition("t0");
        bg = view.GetChild("bg").asGraph;      
    }

    public LoadingView Play(bool isPlay)
    {
        if (isPlay)
        {
            t0.Play();
        }
        else
        {
            bg.alpha = 0.5f;
        }
        return this;
    }

    public void SetMute()
    {
        isSetMute = true;
        // Records whether the user's music was already muted; if so, nothing is changed.
        mute = DataManager.userData.MusicMute();
        if (mute)
            return;
        MonoSingleton<AudioManager>.Instance.SetMute(true, false);
    }

    private void OnDisable()
    {
        // If music was already muted or SetMute was never called, there is nothing to restore.
        if (mute || !isSetMute)
            return;
        isSetMute = false;
        MonoSingleton<AudioManager>.Instance.SetMute(false, false);
    }
}
