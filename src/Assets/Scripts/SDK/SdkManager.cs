/*
 * Serves as the single scene-persistent entry point for the native SDK wrappers and as the
 * receiver of their events. The Instance property finds or creates a GameObject named SdkManager
 * and attaches this component, and the user, pay, ad and tool wrappers are created lazily on first
 * access. OnEventMsg decodes a JSON message and routes it by event type to the matching wrapper,
 * while OnFailEventMsg forwards failure details to one registered callback. The wrappers share a
 * UI lock with a frame-driven timeout: ShowUILock starts the timer, HideUILock stops it, and
 * Update fires the timeout callback once the interval elapses.
 */
using UnityEngine;

namespace EvdeRo
{
    public partial class SdkManager : MonoBehaviour
    {
        static string MonoSingletionName = "SdkManager";
        static GameObject sdkManagerGo;
        static SdkManager instance;
        

        public static SdkManager Instance
        {
            get
            {
                // A destroyed GameObject compares equal to null, so the lookup runs again; an
                // existing object with this name is reused before a new persistent one is created.
                if (sdkManagerGo == null)
                {
                    sdkManagerGo = GameObject.Find(MonoSingletionName);
                    if (sdkManagerGo == null)
                    {
                        sdkManagerGo = new GameObject();
                        sdkManagerGo.name = MonoSingletionName;
                        DontDestroyOnLoad(sdkManagerGo);
                    }
                }
                // The component is checked separately, so a scene object with this name but
                // without the component still gets one attached.
                if (instance == null)
                {
                    instance = sdkManagerGo.GetComponent<SdkManager>();
                    if (instance == null)
                    {
                        instance = sdkManagerGo.AddComponent<SdkManager>();
                    }
                }

                return instance;
            }
            
        }

        EvdeRoTools mEvdeRoTools;
        public EvdeRoTools evdeRoTools
        {
            get
            {
                if (mEvdeRoTools == null)
                {
                    mEvdeRoTools = new EvdeRoTools();
                }
                return mEvdeRoTools;
            }
        }

        UserSdkManager mUserSdk;
        public UserSdkManager userSdk
        {
            get
            {
                if (mUserSdk == null)
                {
                    mUserSdk = new UserSdkManager();
                }
                return mUserSdk;
            }
        }

        PaySdkManager mPaySdk;
        public PaySdkManager paySdk
        {
            get
            {
                if (mPaySdk == null)
                {
                    mPaySdk = new PaySdkManager();
                }
                return mPaySdk;
            }
        }

        AdSdkManager mAdSdk;
        public AdSdkManager adSdk
        {
            get
            {
                if (mAdSdk == null)
                {
                    mAdSdk = new AdSdkManager();
                }
                return mAdSdk;
            }
        }

        /// <summary>
        /// One instance is reused for every message, and FromJsonOverwrite keeps fields that are
        /// absent from the JSON, so a message missing a field inherits that field's value from the
        /// previous message.
        /// </summary>
        MessageInfo mMessageInfo = new MessageInfo();
        public void OnEventMsg(string json)
        {            
            JsonUtility.FromJsonOverwrite(json, mMessageInfo);
            int eventType = mMessageInfo.eventType;
            int eventFlag = mMessageInfo.eventFlag;
            string extend = mMessageInfo.extend;

            // Event types that match no listed case fall through and are dropped.
            switch ((EventType)eventType)
            {
                case EventType.User:
                    Instance.userSdk.OnEventMsg(eventFlag, extend);
                    break;
                case EventType.Pay:
                    Instance.paySdk.OnEventMsg(eventFlag, extend);
                    break;
                case EventType.Ad:
                    Instance.adSdk.OnEventMsg(eventFlag, extend);
                    break;
            }
            
        }


        /// <summary>
        /// Also reused between calls, so the callback receives the same object each time and must
        /// copy any values it wants to keep.
        /// </summary>
        FailInfo mFailInfo = new FailInfo();
        /// <summary>
        /// 失败事件回调
        /// </summary>
        public void OnFailEventMsg(string json)
        {
            
            JsonUtility.FromJsonOverwrite(json, mFailInfo);
            if (mFailEventCallBack != null)
            {
                mFailEventCallBack.Invoke(mFailInfo);
            }
        }

        System.Action<FailInfo> mFailEventCallBack;
        /// <summary>
        /// 设置失败事件回调
        /// </summary>
        public void SetFailEventCallBack(System.Action<FailInfo> failEventCallBack)
        {
            mFailEventCallBack = failEventCallBack;
        }

        System.Action mOpenUICallBack;
        System.Action mCloseUICallBack;
        System.Action mTimeoutCallBack;
        /// <summary>
        /// Counted in seconds of scaled game time, because Update adds Time.deltaTime; with a time
        /// scale of zero the countdown stops.
        /// </summary>
        float mTimeoutInterval;

        float mTime = 0;
        /// <summary>
        /// True while a countdown is running; Update checks it every frame.
        /// </summary>
        bool mIsTimeout = false;
        /// <summary>
        /// 设置UI锁打开与关闭回调
        /// </summary>
        public void SetUILock(System.Action open, System.Action close)
        {
            mOpenUICallBack = open;
            mCloseUICallBack = close;
        }

        /// <summary>
        /// Only one lock is tracked: a second call replaces the timeout callback and restarts the
        /// countdown, so the earlier request's timeout callback does not fire.
        /// </summary>
        public void ShowUILock(float timeoutInterval, System.Action timeoutCallBack)
        {
            mTimeoutInterval = timeoutInterval;
            mTimeoutCallBack = timeoutCallBack;
            if (mOpenUICallBack != null)
            {
                mOpenUICallBack.Invoke();
            }
            OpenTimer();
        }

        /// <summary>
        /// Restarts the countdown from zero with a new interval and leaves the callbacks untouched.
        /// </summary>
        public void ResetTimeoutInterval(float timeoutInterval)
        {
            mTimeoutInterval = timeoutInterval;
            mTime = 0;
        }

        public void HideUILock()
        {
            CloseTimer();
            if (mCloseUICallBack != null)
            {
                mCloseUICallBack.Invoke();
            }
        }

        void OpenTimer()
        {
            mTime = 0;
            mIsTimeout = true;
        }

        void CloseTimer()
        {
            mIsTimeout = false;
            mTime = 0;
            mTimeoutInterval = 0;
        }

        private void Update()
        {
            // Example: with an interval of 15 and frames of about 0.02 seconds, the lock is hidden
            // and the timeout callback runs on the frame where the accumulated time first reaches
            // 15.
            if (mIsTimeout)
            {
                mTime += Time.deltaTime;
                if (mTime >= mTimeoutInterval)
                {
                    // HideUILock stops the timer first, so this branch runs once per lock, and
                    // OnTimeOut then clears the callback.
                    HideUILock();
                    OnTimeOut();
                }
            }
            
        }

        void OnTimeOut()
        {
            if (mTimeoutCallBack != null)
            {
                mTimeoutCallBack.Invoke();
                mTimeoutCallBack = null;
            }
        }
    }

    [System.Serializable]
    internal class MessageInfo
    {
        public int eventType;
        public int eventFlag;
        public string extend;
    }

    [System.Serializable]
    public class FailInfo
    {
        public int eventType;
        public int eventFlag;
        public int code;
        public string message;
    }
}
