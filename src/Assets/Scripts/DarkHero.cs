/*
 * The startup entry point. Start silences logging outside the editor, loads resource paths, shows
 * the login view and installs loading-screen lock callbacks for the SDK and network managers. It
 * then hooks error logging and initialises the anti-addiction kit. Each error or exception that
 * reaches the log handler is uploaded as a DebugTable row. In the editor it also adds DivHelper
 * for debug keys.
 */
using EvdeRo;
using Plugins.AntiAddictionUIKit;
using UnityEngine;
using UnityEngine.Events;
using cn.bmob.api;
using cn.bmob.io;
using cn.bmob.response;
using cn.bmob.http;
using cn.bmob.exception;

public class DarkHero : MonoBehaviour
{
    //调试使用
    BmobUnity bmobUnity;

    // Start is called before the first frame update
    void Start()
    {
        Debug.unityLogger.logEnabled = Utility.IsEditor();

        Pooler.LoadResourcesPath();

        MonoSingleton<UIManager>.Instance.ShowView<LoginView>(BaseView.Main, BaseView.Login);

        SdkManager.Instance.SetUILock(() => {
            // The SDK lock shows the loading view with Play(false) and muted, the network lock
            // with Play(true); both unlocks hide the same Loading view.
            MonoSingleton<UIManager>.Instance.ShowView<LoadingView>(BaseView.Main, BaseView.Loading).Play(false).SetMute();
        }, () => {
            MonoSingleton<UIManager>.Instance.HideView(BaseView.Loading);
        });
        MonoSingleton<NetManager>.Instance.SetUILock(() => {
            MonoSingleton<UIManager>.Instance.ShowView<LoadingView>(BaseView.Main, BaseView.Loading).Play(true);
        }, () => {
            MonoSingleton<UIManager>.Instance.HideView(BaseView.Loading);
        });

        //注册日志回调函数
        Application.logMessageReceived += OnDebugCallBackHandler;
        // BmobUnity must be on this same GameObject, because the log handler uploads through it.
        bmobUnity = gameObject.GetComponent<BmobUnity>();
        TapTap();

        if (Utility.IsEditor())
        {
            gameObject.AddComponent<DivHelper>();
        }
    }

    void TapTap()
    {
        AntiAddictionUIKit.Init(TapClient.ClientId, false, false, true, antiAddictionCallbackData =>
        {
            int code = antiAddictionCallbackData.code;
            string extra = antiAddictionCallbackData.extras;
            // Code 500 broadcasts onEnterGame; 1000, 1030 and 1095 do nothing here, 9002 asks the
            // player to complete real-name verification, and any other code is ignored.
            switch (code)
            {
                case 500:
                    EventCenter.Broadcast(GameEvent.onEnterGame);
                    break;
                case 1000:
                case 1030: // 未成年宵禁限制, 从当前时间开始已经不允许游戏了
                case 1095: // 切断游戏时长超过5小时
                    break;
                case 9002:
                    SdkManager.Instance.evdeRoTools.ShowMsg("请完成实名认证");
                    break;
            }
        }, (exception) => {
            SdkManager.Instance.evdeRoTools.ShowMsg(exception);
        });
    }

    #region 调试使用

    private void OnDebugCallBackHandler(string condition, string stackTrace, LogType type)
    {
        // Only errors and exceptions are uploaded, tagged with MainView.ver; the create response
        // is not inspected.
        if (type == LogType.Error || type == LogType.Exception)
        {
            DebugTable debug = new DebugTable();
            debug.stackTrace = stackTrace;
            debug.condition = condition;
            debug.ver = MainView.ver;
            //异步创建
            bmobUnity.Create("Debug", debug, (CreateCallbackData resp, BmobException exception) =>
            {
            });
        }
    }

    #endregion
}
