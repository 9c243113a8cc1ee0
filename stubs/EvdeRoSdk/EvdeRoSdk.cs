// Stand-in for the Android side of the EvdeRo SDK (Java class com.evdero.sdks.SdkManager): tools, toast, login, billing and ads, answering through UnitySendMessage("SdkManager", "OnEventMsg", json).
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace EvdeRoSdk
{
    /// <summary>The device's state that tests read or set.</summary>
    public static class JavaSdk
    {
        /// <summary>false: payByProduct answers Fail (nothing is paid). Only a test sets it to make payments answer Succ.</summary>
        public static bool PaySucceeds;

        internal static readonly IJavaObject SdkManagerClass = new SdkManagerClass();

        // SdkManager.EventType and the *EventFlag values of the C# side
        internal const int User = 1, Pay = 2, Ad = 3;

        /// <summary>UnitySendMessage("SdkManager", "OnEventMsg", MessageInfo json), delivered at once.</summary>
        internal static void Answer(int eventType, int eventFlag, string extend = "")
        {
            string json = JsonConvert.SerializeObject(new { eventType, eventFlag, extend = extend ?? "" });
            var go = GameObject.Find("SdkManager");
            if (go == null)
            {
                Debug.LogWarning("SendMessage: object SdkManager not found");
                return;
            }
            // The message is delivered synchronously inside the SDK call, whereas Android's
            // UnitySendMessage queues it for the Unity main thread, so code after the call here
            // already sees the answer.
            go.SendMessage("OnEventMsg", json);
        }

        internal static string Arg(object[] args, int i)
        {
            return args != null && i < args.Length ? Convert.ToString(args[i]) : null;
        }
    }

    abstract class JavaObject : IJavaObject
    {
        public virtual object GetStatic(string fieldName)
        {
            throw new InvalidOperationException("java.lang.NoSuchFieldError: " + fieldName);
        }

        public abstract object Call(string methodName, object[] args);

        protected Exception NoSuchMethod(string methodName)
        {
            return new InvalidOperationException("java.lang.NoSuchMethodError: " + GetType().Name + "." + methodName);
        }
    }

    /// <summary>com.evdero.sdks.SdkManager with its static fields.</summary>
    sealed class SdkManagerClass : JavaObject
    {
        readonly IJavaObject evdeRoTools = new EvdeRoTools(), userSdkManager = new UserSdkManager(),
            paySdkManager = new PaySdkManager(), adSdkManager = new AdSdkManager();

        public override object GetStatic(string fieldName)
        {
            switch (fieldName)
            {
                case "evdeRoTools": return evdeRoTools;
                case "userSdkManager": return userSdkManager;
                case "paySdkManager": return paySdkManager;
                case "adSdkManager": return adSdkManager;
                default: return base.GetStatic(fieldName);
            }
        }

        public override object Call(string methodName, object[] args) { throw NoSuchMethod(methodName); }
    }

    sealed class EvdeRoTools : JavaObject
    {
        public override object Call(string methodName, object[] args)
        {
            switch (methodName)
            {
                case "showToast":
                    string text = JavaSdk.Arg(args, 0);
                    Console.WriteLine("toast: " + text);
                    return null;
                case "getDeviceId": return ""; // none: the game makes its own
                case "getMetaDataValue": return "";
                case "shareImg": return null;
                default: throw NoSuchMethod(methodName);
            }
        }
    }

    sealed class UserSdkManager : JavaObject
    {
        const int LoginSucc = 1, LogoutSucc = 4;

        public override object Call(string methodName, object[] args)
        {
            switch (methodName)
            {
                case "login":
                    int type = args != null && args.Length > 0 ? Convert.ToInt32(args[0]) : 0;
                    string ret = JsonConvert.SerializeObject(new { loginType = type, name = "Player", openId = "local_player", accessToken = "local_token" });
                    JavaSdk.Answer(JavaSdk.User, LoginSucc, ret);
                    return null;
                case "logout":
                    JavaSdk.Answer(JavaSdk.User, LogoutSucc);
                    return null;
                case "exit":
                    Application.Quit();
                    return null;
                default: throw NoSuchMethod(methodName);
            }
        }
    }

    sealed class PaySdkManager : JavaObject
    {
        const int Succ = 1, Fail = 2;

        public override object Call(string methodName, object[] args)
        {
            if (methodName != "payByProduct") throw NoSuchMethod(methodName);
            JavaSdk.Answer(JavaSdk.Pay, JavaSdk.PaySucceeds ? Succ : Fail, JavaSdk.Arg(args, 0));
            return null;
        }
    }

    sealed class AdSdkManager : JavaObject
    {
        const int InitSucc = 1, InitVideoSucc = 3, VideoLoaded = 6, VideoRewardSucc = 9, VideoClose = 11;

        public override object Call(string methodName, object[] args)
        {
            switch (methodName)
            {
                case "init":
                    JavaSdk.Answer(JavaSdk.Ad, InitSucc);
                    return null;
                case "initVideo":
                    JavaSdk.Answer(JavaSdk.Ad, InitVideoSucc);
                    return null;
                case "showVideo":
                    // the video was loaded, watched to the end, then closed
                    JavaSdk.Answer(JavaSdk.Ad, VideoLoaded);
                    JavaSdk.Answer(JavaSdk.Ad, VideoRewardSucc);
                    JavaSdk.Answer(JavaSdk.Ad, VideoClose);
                    return null;
                default: throw NoSuchMethod(methodName);
            }
        }
    }
}
