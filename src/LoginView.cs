/*
 * Runs the login screen. Enter initializes data and then shows the disable screen or starts the
 * anti-addiction kit with the user id. While enabled, the view listens for onEnterGame, which
 * hides every view and shows the main view. Exit quits the application.
 */
using FairyGUI;
using MyTools;
using Plugins;
using UnityEngine;

public class LoginView : BaseView
{
    private GButton enterGButton;
    private GButton exitGButton;

    public override void SetView(GComponent view)
    {
        base.SetView(view);
        enterGButton.onClick.Add(EnterGButtonOnClick);
        exitGButton.onClick.Add(OnExit);
    }

    private void OnEnable()
    {
        // The listener is added on enable and removed on disable, so only a visible login screen
        // reacts to onEnterGame.
        EventCenter.AddListener(GameEvent.onEnterGame, OnEnterGame);
    }

    private void OnDisable()
    {
        EventCenter.RemoveListener(GameEvent.onEnterGame, OnEnterGame);
    }

    private void EnterGButtonOnClick()
    {
        // Init must run before the IsDisable and GetUserId reads below.
        DataManager.Init();        
        MonoSingleton<AudioManager>.Instance.PlayClick();
        if (DataManager.userData.IsDisable())
        {
            HideAllView();
            ShowView<DisableView>(Main, Disable);
        }
        else
        {
            Plugins.AntiAddictionUIKit.AntiAddictionUIKit.Startup(false, DataManager.userData.GetUserId());
        }
    }

    private void OnEnterGame()
    {
        HideAllView();
        ShowMain<MainView>();
    }

    private void OnExit()
    {
        Application.Quit();
    }
}
