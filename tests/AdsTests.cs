/*
 * Checks through the running game when ads appear: an interstitial shows at a screen change only
 * after one has been loaded, ad calls made before the ads are set up log nothing and pay nothing,
 * and the Android client hands the SDK's initialize call the player activity and the app id.
 */
using System.Linq;
using System.Text.RegularExpressions;
using GoogleMobileAds.Android;
using UnityEngine;
using Xunit;
using static GameRun;

public class AdsTests
{
    /// <summary>
    /// Counts every occurrence of the line in all the output since the last Reset; the line is
    /// escaped so that its brackets match literally.
    /// </summary>
    static int Count(string line) => Regex.Matches(Log.ToString(), Regex.Escape(line)).Count;

    [Fact]
    public void AnInterstitialShowsAtATransitionOnlyWhenLoaded()
    {
        Boot();
        Do("click Shop");
        Assert.Equal(1, Count("[ad] interstitial shown"));
        // Opening the shop used up the loaded interstitial, so the next transition shows none
        // until LoadInterstitial is called again.
        Do("click Back", "click Next");
        Assert.Equal(1, Count("[ad] interstitial shown"));
        Do("click Back");
        AdManager.Instance.LoadInterstitial();
        Do("click Next");
        Assert.Equal(2, Count("[ad] interstitial shown"));
        Do("click Setting", "click BackSetting", "play");
        Assert.Contains("[ad] banner shown", Log.ToString());
    }

    [Fact]
    public void CallsBeforeInitDoNothing()
    {
        // Reset without Boot leaves the ads uninitialised, so every call below must return without
        // logging and the reward callback must not pay.
        Reset();
        var ads = AdManager.Instance;
        ads.LoadBanner();
        ads.ShowBanner();
        ads.LoadInterstitial();
        ads.ShowInterstitial();
        ads.LoadRewardVideo();
        ads.ShowRewardVideo();
        Assert.False(ads.isLoadReward());
        Assert.DoesNotContain("[ad]", Log.ToString());
        Assert.Equal(0, GameShop.mTotalCash);
    }

    [Fact]
    public void TheAndroidClientPassesTheActivityAndAppIdToTheSdk()
    {
        Reset();
        MobileAdsClient.Instance.Initialize("an app id");
        var call = AndroidJavaObject.Calls.Last();
        Assert.Equal("com.google.android.gms.ads.MobileAds", call.className);
        Assert.Equal("initialize", call.method);
        Assert.Equal("com.unity3d.player.UnityPlayer.currentActivity", ((AndroidJavaObject)call.args[0]).ClassName);
        Assert.Equal("an app id", call.args[1]);
    }
}
