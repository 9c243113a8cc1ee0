/*
 * Handles channel login, logout and exit through a native Android user object and tracks whether a
 * login is active. Login raises the UI lock and sends the login type as an integer, and the native
 * side answers through OnEventMsg. On success the extend JSON is parsed into a kept LoginRet, the
 * stored callback runs once, the lock is hidden and the user is marked logged in. Logout is sent
 * only while logged in, and its success clears the login data and the flag; each entry point shows
 * a toast and returns when the current state does not allow it.
 */
using UnityEngine;

namespace EvdeRo
{
    public class UserSdkManager
    {
        AndroidJavaObject jo = new AndroidJavaClass("com.evdero.sdks.SdkManager").GetStatic<AndroidJavaObject>("userSdkManager");
        
        /// <summary>
        /// Set only by a login success event and cleared only by a logout success event, so a
        /// failed or cancelled login leaves it false.
        /// </summary>
        public bool logined { get; private set; }

        #region 登录
        LoginRet mLoginRet;        
        System.Action<LoginRet> mLoginCallBack;
        /// <summary>
        /// 渠道登录
        /// </summary>
        /// <param name="type">0-快速登录,1-6(登录类型)1-OPPO,2-vivo,3-xiaomi,4-yyb,5-quick,6-facebook</param>
        /// <param name="loginCallBack">登录成功回调,回传LoginRet,失败或取消会有FailInfo回调</param>
        public void Login( LoginType type, System.Action<LoginRet> loginCallBack, float timeoutInterval = 60f, System.Action timeoutCallBack = null)
        {
            // A repeat login shows a toast and returns before the UI lock is raised, so no
            // callback runs for that call.
            if (logined)
            {
                SdkManager.Instance.evdeRoTools.ShowMsg("已登录!");
                return;
            }
            SdkManager.Instance.ShowUILock(timeoutInterval, () =>
            {
                timeoutCallBack?.Invoke();
            });
            mLoginCallBack = loginCallBack;
            // Only the enum's integer value crosses to the native side.
            int intValue = (int)type;
            jo.Call("login", intValue);
        }


        #endregion

        #region 退出登录
        System.Action mLogoutCallBack;        
        /// <summary>
        /// 渠道登出
        /// </summary>
        /// <param name="logoutCallBack">退出成功回调</param>
        public void Logout(System.Action logoutCallBack)
        {
            if (!logined)
            {
                SdkManager.Instance.evdeRoTools.ShowMsg("未登录!");
                return;
            }
            mLogoutCallBack = logoutCallBack;
            jo.Call("logout");
        }

        #endregion

        public void Exit()
        {
            jo.Call("exit");
        }

        void OnLoginSucc(string extend)
        {
            if (mLoginRet == null)
            {
                mLoginRet = new LoginRet();
            }
            // The result object is created once and overwritten in place, so fields missing from a
            // later extend JSON keep their earlier values, and any caller holding the object sees
            // the changes.
            JsonUtility.FromJsonOverwrite(extend, mLoginRet);
            if (mLoginCallBack != null)
            {
                mLoginCallBack.Invoke(mLoginRet);
                mLoginCallBack = null;
            }
            SdkManager.Instance.HideUILock();
            // The flag is set after the callback, so code running inside the callback still sees
            // logined as false.
            logined = true;
        }
        /// <summary>       
        /// 登录失败
        /// </summary>
        void OnLoginFail()
        {
            SdkManager.Instance.HideUILock();
        }
        /// <summary>       
        /// 渠道登录取消
        /// </summary>
        void OnLoginCancel()
        {  
            SdkManager.Instance.HideUILock();
        }
        /// <summary>       
        /// 退出成功
        /// </summary>
        void OnLogoutSucc()
        {
            // Clearing the shared result also empties any LoginRet reference that the login
            // callback kept.
            mLoginRet.Clear();
            logined = false;
            if (mLogoutCallBack != null)
            {
                mLogoutCallBack.Invoke();
            }
            mLogoutCallBack = null;
        }
        /// <summary>       
        /// 退出失败
        /// </summary>
        void OnLogoutFail()
        {
            
        }        
        
        public void OnEventMsg(int evetFlag, string extend)
        {            
            // Only login success reads extend; the fail, cancel and logout handlers ignore it.
            switch ((SdkManager.UserEventFlag)evetFlag)
            {
                case SdkManager.UserEventFlag.LoginSucc:
                    OnLoginSucc(extend);
                    break;
                case SdkManager.UserEventFlag.LoginFail:
                    OnLoginFail();
                    break;
                case SdkManager.UserEventFlag.LoginCancel:
                    OnLoginCancel();
                    break;
                case SdkManager.UserEventFlag.LogoutSucc:
                    OnLogoutSucc();
                    break;
                case SdkManager.UserEventFlag.LogoutFail:
                    OnLogoutFail();
                    break;
            }
        }

        
    }
    [System.Serializable]
    public class LoginRet
    {
        public int loginType;//登录方式,1-OPPO,2-vivo,3-小米,4-应用宝,5-quick,6-facebook
        public string name;//显示名
        public string openId;//平台唯一识别码,通过Quick登录获得Id 值可能会变化
        public string accessToken;//访问标致,通过Quick登录获得token 值可能会变化

        public void Clear()
        {
            loginType = 0;
            name = null;
            openId = null;
            accessToken = null;
        }
    }
}
