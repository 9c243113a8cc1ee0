/*
 * Starts a purchase on the native payment object and reports success back to the caller.
 * PayByProduct raises the UI lock, keeps the product and callback, and sends the product
 * serialized with JsonUtility; the native side answers through OnEventMsg with a success or
 * failure flag. Success hands the stored product back once, and both outcomes hide the lock.
 */
using UnityEngine;

namespace EvdeRo
{
    public class PaySdkManager
    {
        AndroidJavaObject jo = new AndroidJavaClass("com.evdero.sdks.SdkManager").GetStatic<AndroidJavaObject>("paySdkManager");

        ProductInfo mProductInfo;
        System.Action<ProductInfo> mPayCallBack;

        public void PayByProduct(ProductInfo productInfo, System.Action<ProductInfo> payCallBack, float timeoutInterval = 60f, System.Action timeoutCallBack = null)
        {
            SdkManager.Instance.ShowUILock(timeoutInterval, () =>
            {
                timeoutCallBack?.Invoke();
            });
            mProductInfo = productInfo;
            mPayCallBack = payCallBack;
            // JsonUtility writes the public fields of the serializable ProductInfo below, so those
            // field names become the keys of the payload.
            string productInfoStr = JsonUtility.ToJson(productInfo);
            jo.Call("payByProduct", productInfoStr);
        }

        void OnPaySucc()
        {
            if (mPayCallBack != null)
            {                
                mPayCallBack.Invoke(mProductInfo);
                mPayCallBack = null;
            }
            SdkManager.Instance.HideUILock();
        }

        void OnPayFail()
        {
            // The pay callback is called only on success; a failure is not passed to it.
            SdkManager.Instance.HideUILock();
        }

        public void OnEventMsg(int evetFlag, string extend)
        {
            switch ((SdkManager.PayEventFlag)evetFlag)
            {
                case SdkManager.PayEventFlag.Succ:
                    OnPaySucc();
                    break;
                case SdkManager.PayEventFlag.Fail:
                    OnPayFail();
                    break;
            }
        }
    }
    [System.Serializable]
    public class ProductInfo
    {
        public string productId;//游戏商品Id
        public string productName;//商品名,限16个中英文字符
        public string productDes;//商品描述,限16个中英文字符
        public string transNo;//商户流水号,保证唯一性
        public string accessKey;//商户相关识别信息
        public string productPrice;//商品价格,单位:元
        public int payType;
    }
}
