// Stands in for the Google Mobile Ads plug-in: the client interface that the Android client implements.
namespace GoogleMobileAds.Common
{
    public interface IMobileAdsClient
    {
        void Initialize(string appId);
    }
}
