/*
 * Drives rewarded video ads through a native Android object, with two setup stages before the
 * first show. The public ShowVideo stores the scene name and result callback, raises the shared UI
 * lock with a timeout, and then the private ShowVideo takes one step: init, then initVideo, then
 * showVideo. Native events arrive as integer flags through OnEventMsg, and each successful setup
 * event re-enters ShowVideo to take the next step, so one request can span several round trips.
 * Setup and show failures report false to the stored callback and hide the lock, reward events
 * report true or false once, and close hides the lock.
 */
using UnityEngine;

namespace EvdeRo
{
    public class AdSdkManager
    {
        /// <summary>
        /// Resolved in the field initializer, so the Java lookup runs when the wrapper is
        /// constructed, which happens on first access through SdkManager's adSdk property.
        /// </summary>
        AndroidJavaObject jo = new AndroidJavaClass("com.evdero.sdks.SdkManager").GetStatic<AndroidJavaObject>("adSdkManager");

        System.Action<bool> mAdCallBack;
        string mAdSceneName;
        bool mIsInit = false;
        bool mIsInitVideo = false;
        /// <summary>
        /// Set by the loading event and cleared by the loaded event or a timeout; it marks a show
        /// that is waiting for the video to finish loading.
        /// </summary>
        bool mIsPlayVideoOnLoaded = false;
        private void Init()
        {
            if (!mIsInit)
            {
                // The user id is read at call time, so user data must be available before the
                // first ad request.
                jo.Call("init", DataManager.userData.GetUserId());
            }
        }

        private void InitVideo()
        {
            if (!mIsInitVideo)
            {
                jo.Call("initVideo");
            }            
        }

        public void ShowVideo( string adSceneName, System.Action<bool> adCallBack, float timeoutInterval = 15f, System.Action timeoutCallBack = null)
        {
            // The timeout lambda clears the pending-show flag, so a video that finishes loading
            // after the lock expired is not shown automatically.
            SdkManager.Instance.ShowUILock(timeoutInterval, () =>
            {
                OnPlayVideoAdTimeOut();
                timeoutCallBack?.Invoke();
            });
            mAdSceneName = adSceneName;
            mAdCallBack = adCallBack;
            ShowVideo();
        }

        /// <summary>
        /// Each call performs only the first unfinished stage: on a fresh instance the first call
        /// sends init, InitSucc calls back in and sends initVideo, and InitVideoSucc calls back in
        /// again to send showVideo.
        /// </summary>
        private void ShowVideo()
        {
            if (!mIsInit)
            {
                Init();
            }
            else if (!mIsInitVideo)
            {
                InitVideo();
            }
            else
            {
                jo.Call("showVideo", mAdSceneName, DataManager.userData.GetUserId() );
            }
        }

        void OnPlayVideoAdTimeOut()
        {
            mIsPlayVideoOnLoaded = false;
        }

        void OnInitSucc()
        {
            mIsInit = true;
            ShowVideo();
        }

        void OnInitFail()
        {
            SdkManager.Instance.HideUILock();
            OnVideoRewardFail();
        }

        void OnInitVideoSucc()
        {
            mIsInitVideo = true;
            ShowVideo();
        }

        void OnInitVideoFail()
        {
            SdkManager.Instance.HideUILock();
            OnVideoRewardFail();
        }

        void OnVideoLoading()
        {            
            // A loading event means the show request was deferred; remembering that lets
            // OnVideoLoaded retry the show.
            mIsPlayVideoOnLoaded = true;
        }

        void OnVideoLoaded()
        {           
            if (mIsPlayVideoOnLoaded)
            {
                // Cleared before retrying so that a second loaded event does not start another
                // show.
                mIsPlayVideoOnLoaded = false;
                ShowVideo();
            }            
        }

        void OnVideoShowSucc()
        {

        }

        void OnVideoShowFail()
        {
            SdkManager.Instance.HideUILock();
            OnVideoRewardFail();
        }

        void OnVideoRewardSucc()
        {
            // The null check plus the clear below make the result fire at most once per request,
            // even if both a reward and a failure event arrive.
            if (mAdCallBack == null)
                return;
            mAdCallBack.Invoke(true);
            mAdCallBack = null;
        }

        void OnVideoRewardFail()
        {
            if (mAdCallBack == null)
                return;
            mAdCallBack.Invoke(false);
            mAdCallBack = null;
        }

        void OnVideoClose()
        {
            SdkManager.Instance.HideUILock();
        }

        public void OnEventMsg(int evetFlag, string extend)
        {            
            // Flags that match no listed case are ignored, and none of the ad handlers read
            // extend.
            switch ((SdkManager.AdEventFlag)evetFlag)
            {
                case SdkManager.AdEventFlag.InitSucc:
                    OnInitSucc();
                    break;
                case SdkManager.AdEventFlag.InitFail:
                    OnInitFail();
                    break;
                case SdkManager.AdEventFlag.InitVideoSucc:
                    OnInitVideoSucc();
                    break;
                case SdkManager.AdEventFlag.InitVideoFail:
                    OnInitVideoFail();
                    break;
                case SdkManager.AdEventFlag.VideoLoading:
                    OnVideoLoading();
                    break;
                case SdkManager.AdEventFlag.VideoLoaded:
                    OnVideoLoaded();
                    break;
                case SdkManager.AdEventFlag.VideoShowSucc:
                    OnVideoShowSucc();
                    break;
                case SdkManager.AdEventFlag.VideoShowFail:
                    OnVideoShowFail();
                    break;
                case SdkManager.AdEventFlag.VideoRewardSucc:
                    OnVideoRewardSucc();
                    break;
                case SdkManager.AdEventFlag.VideoRewardFail:
                    OnVideoRewardFail();
                    break;
                case SdkManager.AdEventFlag.VideoClose:
                    OnVideoClose();
                    break;
            }
        }

    }
}
