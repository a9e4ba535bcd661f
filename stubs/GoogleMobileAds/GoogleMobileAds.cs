// Stand-in for the Google Mobile Ads SDK (namespaces GoogleMobileAds and GoogleMobileAds.Api):
// banners, interstitials and rewarded videos. Loading succeeds unless the setting STUB_AD_RESULT
// is "failed"; a shown ad closes at once. A rewarded video rewards when STUB_AD_RESULT is
// "rewarded" (the default) and is closed without reward when it is "closed". Events are raised
// synchronously from the call.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    static class AdNetwork
    {
        internal static string Result => StubSettings.Get("STUB_AD_RESULT", "rewarded");
        internal static bool LoadFails => Result == "failed";
        internal static AdFailedToLoadEventArgs NoFill() => new AdFailedToLoadEventArgs("No fill (STUB_AD_RESULT=failed)");
    }

    public class AdRequest
    {
        AdRequest() { }

        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdSize
    {
        AdSize() { }

        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition
    {
        Top
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        internal AdFailedToLoadEventArgs(string message) { Message = message; }

        public string Message { get; }
    }

    public class Reward : EventArgs
    {
        internal Reward(string type, double amount)
        {
            Type = type;
            Amount = amount;
        }

        public string Type { get; }
        public double Amount { get; }
    }

    public class BannerView
    {
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }

#pragma warning disable 67 // nobody taps a banner here
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;
#pragma warning restore 67
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public void LoadAd(AdRequest request)
        {
            // Raises the load event before LoadAd returns, whereas the SDK reports the result
            // later, once the network answers.
            if (AdNetwork.LoadFails) OnAdFailedToLoad?.Invoke(this, AdNetwork.NoFill());
            else OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Both do nothing here; in the SDK they hide and remove the banner.
        /// </summary>
        public void Hide() { }
        public void Destroy() { }
    }

    public class InterstitialAd
    {
        bool loaded;

        public InterstitialAd(string adUnitId) { }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;

        public void LoadAd(AdRequest request)
        {
            loaded = !AdNetwork.LoadFails;
            if (loaded) OnAdLoaded?.Invoke(this, EventArgs.Empty);
            else OnAdFailedToLoad?.Invoke(this, AdNetwork.NoFill());
        }

        public bool IsLoaded() => loaded;

        /// <summary>Shows a loaded ad, which closes at once.</summary>
        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            Console.WriteLine("interstitial ad shown");
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        public void Destroy() { loaded = false; }
    }

    public class RewardBasedVideoAd
    {
        static RewardBasedVideoAd instance;
        bool loaded;

        RewardBasedVideoAd() { }

        public static RewardBasedVideoAd Instance => instance ?? (instance = new RewardBasedVideoAd());

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
#pragma warning disable 67 // nobody taps the ad here
        public event EventHandler<EventArgs> OnAdLeavingApplication;
#pragma warning restore 67

        public void LoadAd(AdRequest request, string adUnitId)
        {
            loaded = !AdNetwork.LoadFails;
            if (loaded) OnAdLoaded?.Invoke(this, EventArgs.Empty);
            else OnAdFailedToLoad?.Invoke(this, AdNetwork.NoFill());
        }

        /// <summary>Plays a loaded video, which ends at once: rewarded, or closed early.</summary>
        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdStarted?.Invoke(this, EventArgs.Empty);
            // The reward is fixed at type "reward" and amount 1, where the SDK takes both from the
            // ad unit's settings.
            if (AdNetwork.Result != "closed") OnAdRewarded?.Invoke(this, new Reward("reward", 1));
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
