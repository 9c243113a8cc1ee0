/*
 * Numeric codes for login channels and for the user, pay and ad events the Android side reports.
 * Each value is explicit or counted from an explicit start, so the numbers stay fixed as long as
 * member order does.
 */
namespace EvdeRo
{
    /// <summary>
    /// 登录类型 0:快速登录 1:OPPO 2:vivo 3:小米 4:应用宝 5:quick 6:facebook
    /// </summary>
    public enum LoginType
    {
        Quick = 0, OPPO = 1, Vivo = 2, Xiaomi = 3, Yyb = 4, QuickSdk = 5, Facebook = 6,
    }

    public partial class SdkManager
    {
        /// <summary>
        /// 安卓端回调的事件类型
        /// </summary>
        public enum EventType
        {
            User = 1, Pay = 2, Ad = 3,
        }

        public enum AdEventFlag
        {
            /// <summary>
            /// Counted from 1, so VideoClose = 11.
            /// </summary>
            InitSucc = 1, InitFail, InitVideoSucc, InitVideoFail, VideoLoading, VideoLoaded, VideoShowSucc, VideoShowFail, VideoRewardSucc, VideoRewardFail, VideoClose,
        }

        public enum UserEventFlag
        {
            /// <summary>
            /// Counted from 1, so LogoutFail = 5.
            /// </summary>
            LoginSucc = 1, LoginFail, LoginCancel, LogoutSucc, LogoutFail,
        }

        public enum PayEventFlag
        {
            Succ = 1, Fail = 2,
        }
    }
}
