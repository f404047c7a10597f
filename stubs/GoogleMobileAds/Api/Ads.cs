// Stands in for the Google Mobile Ads plug-in (there is no ad network here): an ad loads when asked,
// a shown interstitial or reward video is used up until the next load, the banner keeps whether it
// is shown, and each show, hide and reward is printed.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public enum AdPosition { Top, Bottom }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public class BannerView
    {
        public string AdUnitId { get; }
        public bool IsLoaded { get; private set; }
        public bool IsShown { get; private set; }

        public BannerView(string adUnitId, AdSize size, AdPosition position) { AdUnitId = adUnitId; }
        public void LoadAd(AdRequest request) => IsLoaded = true;
        public void Show() { IsShown = true; Debug.Log("[ad] banner shown"); }
        public void Hide() { IsShown = false; Debug.Log("[ad] banner hidden"); }
    }

    public class InterstitialAd
    {
        bool mLoaded;
        public string AdUnitId { get; }
        public int Shown { get; private set; }

        public InterstitialAd(string adUnitId) { AdUnitId = adUnitId; }
        public void LoadAd(AdRequest request) => mLoaded = true;
        public bool IsLoaded() => mLoaded;
        public void Show()
        {
            if (!mLoaded) return;
            mLoaded = false;
            Shown++;
            Debug.Log("[ad] interstitial shown");
        }
    }

    public class RewardBasedVideoAd
    {
        public static RewardBasedVideoAd Instance { get; private set; } = new RewardBasedVideoAd();
        bool mLoaded;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;

        public void LoadAd(AdRequest request, string adUnitId) => mLoaded = true;
        public bool IsLoaded() => mLoaded;

        /// <summary>Plays the video through: the reward, then the close.</summary>
        public void Show()
        {
            if (!mLoaded) return;
            mLoaded = false;
            Debug.Log("[ad] reward video shown");
            var reward = new Reward { Type = "coins", Amount = 1 };
            Debug.Log("[ad] rewarded " + reward.Amount + " " + reward.Type);
            OnAdRewarded?.Invoke(this, reward);
            Debug.Log("[ad] reward video closed");
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
