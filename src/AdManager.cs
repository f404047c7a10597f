/*
 * Keeps one shared banner, interstitial and rewarded video ad for the game. Init must run first,
 * because every load, show and hide call does nothing while its ad is null. Interstitial and
 * rewarded loads are skipped if an ad is already loaded, and shows happen only once one is. A
 * granted reward adds 5000 to GameShop.mTotalCash and saves it, and closing the video requests the
 * next one.
 */
using GoogleMobileAds.Api;
using System;
using UnityEngine;

public class AdManager
{
    /// <summary>
    /// This is created when the class is first used, so Instance is never null.
    /// </summary>
    private static AdManager sInstance = new AdManager();
    public static AdManager Instance => sInstance;

    private InterstitialAd mInterstitial;
    private BannerView mBanner;
    private RewardBasedVideoAd mRewardVideo;

    /// <summary>
    /// Each ad is created only while it is still null, so a second call keeps the existing objects
    /// and does not attach the reward handlers twice.
    /// </summary>
    public void Init ()
    {
        if(mBanner == null)
        {
            mBanner = new BannerView("YOUR_BANNER_AD_UNIT_ID", AdSize.Banner, AdPosition.Top);
        }

        if (mInterstitial == null)
        {
            mInterstitial = new InterstitialAd("YOUR_INTERSTITIAL_AD_UNIT_ID");
        }

        if (mRewardVideo == null)
        {
            // The rewarded video is the plugin's shared instance, so its unit ID is passed with
            // each load instead.
            mRewardVideo = RewardBasedVideoAd.Instance;
            mRewardVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
            mRewardVideo.OnAdClosed += HandleRewardBasedVideoClosed;
        }
    }

    /// <summary>
    /// This has no loaded check, so each call sends a new request.
    /// </summary>
    public void LoadBanner()
    {
        if(mBanner != null)
        {
            AdRequest requestBanner = new AdRequest.Builder().Build();
            mBanner.LoadAd(requestBanner);
        }
    }
    public void ShowBanner ()
    {
        if(mBanner != null)
        {
            mBanner.Show();
        }    
    }
    public void HideBanner()
    {
        if (mBanner != null)
        {
            mBanner.Hide();
        }
    }
    public void LoadInterstitial()
    {
        if(mInterstitial != null)
        {
            if (!mInterstitial.IsLoaded())
            {
                // Create an empty ad request.
                AdRequest request = new AdRequest.Builder().Build();
                // Load the interstitial ad with the request.
                mInterstitial.LoadAd(request);
            }       
        }
    }

    public void ShowInterstitial ()
    {
        if (mInterstitial != null)
        {
            if (mInterstitial.IsLoaded())
            {
                mInterstitial.Show();
            }
        }
    }
    public void LoadRewardVideo()
    {
        if(mRewardVideo != null)
        {
            if (!mRewardVideo.IsLoaded())
            {
                // Create an empty ad request.
                AdRequest request = new AdRequest.Builder().Build();
                // Load the rewarded video ad with the request.
                this.mRewardVideo.LoadAd(request, "YOUR_REWARDED_VIDEO_AD_UNIT_ID");
            }
        }

    }

    public bool isLoadReward()
    {
        if(mRewardVideo != null)
        {
            return mRewardVideo.IsLoaded();
        }
        return false;
    }

    public void ShowRewardVideo()
    {
        if (mRewardVideo != null)
        {
            if (mRewardVideo.IsLoaded())
            {
                mRewardVideo.Show();
            }
        }
    }

    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        string type = args.Type;
        double amount = args.Amount;
        // The 5000 is fixed, and the type and amount read from args are not used.
        GameShop.mTotalCash += 5000;
        GameShop.SaveData();
    }

    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        // Reloading here keeps a video ready for the next ShowRewardVideo.
        LoadRewardVideo();
    }
}
