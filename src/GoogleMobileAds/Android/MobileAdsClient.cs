#if UNITY_ANDROID
using UnityEngine;

namespace GoogleMobileAds.Android
{
    public class MobileAdsClient : GoogleMobileAds.Common.IMobileAdsClient
    {
        private static MobileAdsClient instance = new MobileAdsClient();

        public static MobileAdsClient Instance
        {
            get { return MobileAdsClient.instance; }
        }

        private MobileAdsClient()
        {
        }

        #region IMobileAdsClient implementation

        public void Initialize(string appId)
        {
            AndroidJavaClass activityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = activityClass.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaClass googleMobileAdsClass = new AndroidJavaClass(
                "com.google.android.gms.ads.MobileAds");
            googleMobileAdsClass.CallStatic("initialize", activity, appId);
        }

        #endregion
    }
}
#endif
