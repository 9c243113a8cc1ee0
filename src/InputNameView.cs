/*
 * Asks for a hero name before starting a game with the hero id given to SetData. An empty name
 * shows a hint and keeps the dialog open. Otherwise the dialog closes and PlayGame starts the run
 * with two callbacks: one starts the game and one restores input.
 */
using DG.Tweening;
using FairyGUI;

public class InputNameView : BaseView
{
    private GButton closeGButton;
    private GButton getGButton;
    private GTextInput textGTextInput;

    private int heroSysId;

    public override void SetView(GComponent view)
    {
        base.SetView(view);
        closeGButton.onClick.Add(OnClose);
        getGButton.onClick.Add(OnSubmit);
    }

    public override void SetData<T1>(T1 arg1)
    {
        // The input is cleared on every open, so a name from an earlier attempt does not carry
        // over.
        heroSysId = (int) GetArgValue(arg1);
        textGTextInput.text = "";
    }

    private void OnClose()
    {
        Close();
        MonoSingleton<AudioManager>.Instance.PlayClick();
    }

    private void OnSubmit()
    {
        var text = textGTextInput.text;
        // Only null or empty is rejected; a name made of spaces passes.
        if (string.IsNullOrEmpty(text))
        {
            MonoSingleton<UIManager>.Instance.ShowPopup_Probe("请输入名字", true, 150f);
            return;
        }

        Close();
        OnStart(text);
    }

    private void OnStart(string heroName)
    {
        MainView.Instance.OnStart();
        MonoSingleton<AudioManager>.Instance.PlayGame();
        // Input is disabled until CFPManager calls the second callback. The first callback starts
        // the game, hides the Heros view and opens the big map or the game-over screen.
        MonoSingleton<UIManager>.Instance.SetTouchable(false);
        CFPManager.Instance.PlayGame(() =>
        {
            DataManager.PlayGame(heroSysId, true, heroName, false);
            MonoSingleton<UIManager>.Instance.HideView(Heros);
            DataManager.userData.OpenBigMapOrGameOver();
        }, () =>
        {
            MonoSingleton<UIManager>.Instance.SetTouchable(true);
        });
    }
}
