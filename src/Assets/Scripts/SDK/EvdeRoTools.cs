/*
 * Wraps a native Android helper for manifest metadata lookup, toast messages and image sharing,
 * and supplies a device id that stays the same across runs. The id comes from PlayerPrefs first,
 * then from the native side, and is generated locally only when both are empty; whichever value is
 * chosen is written back to PlayerPrefs.
 */
using UnityEngine;

namespace EvdeRo
{
    /// <summary>
    /// 工具类
    /// </summary>
    public class EvdeRoTools
    {
        AndroidJavaObject jo = new AndroidJavaClass("com.evdero.sdks.SdkManager").GetStatic<AndroidJavaObject>("evdeRoTools");    

        /// <summary>
        /// Androidmanifest.xml获取参数
        /// </summary>
        public string GetDataValueByKey(string key)
        {
            return jo.Call<string>("getMetaDataValue", key);
        }
        /// <summary>
        /// 提示信息
        /// </summary>
        public void ShowMsg(string msg)
        {
            jo.Call("showToast", msg);
        }
        /// <summary>
        /// 分享
        /// </summary>
        public void ShareImg(string imgPath)
        {
            jo.Call("shareImg", imgPath);
        }

        /// <summary>
        /// 获取deviceId
        /// </summary>
        public string GetDeviceId()
        {            
            // A stored id takes priority, so the native lookup runs only on the first call or
            // after the saved value is removed.
            string deviceId = GetLocalDeviceId();
            if (!string.IsNullOrEmpty(deviceId))
            {                
                return deviceId;
            }

            deviceId = jo.Call<string>("getDeviceId");
            if (string.IsNullOrEmpty(deviceId))
            {
                deviceId = CreateRandomDeviceId();
            }
            SaveLocalDeviceId(deviceId);
            return deviceId;
        }

        string GetLocalDeviceId()
        {
            return PlayerPrefs.GetString("deviceId");
        }

        void SaveLocalDeviceId(string value)
        {
            PlayerPrefs.SetString("deviceId", value);
        }

        string CreateRandomDeviceId()
        {
            string deviceIdFlag = null;
            if (Utility.IsAndroid())
                deviceIdFlag = "android";
            else if (Utility.IsIOS())
                deviceIdFlag = "ios";
            else
                deviceIdFlag = "pc";

            long nowTime = Utility.GetNowTime(false);
            // Unity's integer Random.Range excludes its upper bound, so this yields 1 to 99999,
            // giving ids shaped like android_<time>_<number>.
            int randomNum = Random.Range(1, 100000);

            return string.Format("{0}_{1}_{2}", deviceIdFlag, nowTime, randomNum);
        }
    }
}
