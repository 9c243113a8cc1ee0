// Stand-in for TapTap's AntiAddiction UIKit: Init keeps the callbacks, Startup answers "may play" (code 500).
using System;

namespace Plugins { }

namespace Plugins.AntiAddictionUIKit
{
    public class AntiAddictionCallbackData
    {
        public int code;
        public string extras;
    }

    public static class AntiAddictionUIKit
    {
        static Action<AntiAddictionCallbackData> onMsg;
        static Action<string> onException;

        public static void Init(string gameIdentifier, bool useTimeLimit, bool usePaymentLimit, bool showSwitchAccount,
            Action<AntiAddictionCallbackData> handleAsyncAntiAddictionMsg, Action<string> handleAsyncAntiAddictionMsgException)
        {
            onMsg = handleAsyncAntiAddictionMsg;
            onException = handleAsyncAntiAddictionMsgException;
        }

        /// <summary>Answers the callback given to Init with code 500 (the player may enter); nothing happens before Init.</summary>
        public static void Startup(bool useTapLogin, string userIdentifier)
        {
            onMsg?.Invoke(new AntiAddictionCallbackData { code = 500, extras = "" });
        }
    }
}
