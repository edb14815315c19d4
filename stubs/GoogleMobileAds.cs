// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api): no network and no ads are shown.
// A load succeeds at once; a shown rewarded video counts as watched to the end.
using System;

namespace GoogleMobileAds.Api
{
    public enum AdPosition { Top, Bottom, TopLeft, TopRight, BottomLeft, BottomRight, Center }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; } = "";
    }

    public static class MobileAds
    {
        public static void Initialize(string appId) => UnityEngine.Debug.Log("ADS: INITIALIZED " + appId);
    }

    public class BannerView
    {
        public event EventHandler<EventArgs> OnAdOpening = delegate { };
        public event EventHandler<EventArgs> OnAdLeavingApplication = delegate { };
        private readonly string adUnitId;

        public BannerView(string adUnitId, AdSize size, AdPosition position) { this.adUnitId = adUnitId; }

        public void LoadAd(AdRequest request) => UnityEngine.Debug.Log("ADS: BANNER LOADED " + adUnitId);
        public void Show() => UnityEngine.Debug.Log("ADS: BANNER SHOWN " + adUnitId);
        public void Destroy() => UnityEngine.Debug.Log("ADS: BANNER DESTROYED " + adUnitId);
    }

    public class InterstitialAd
    {
        private bool loaded;

        public InterstitialAd(string adUnitId) { }

        public void LoadAd(AdRequest request) { loaded = true; }
        public bool IsLoaded() => loaded;
        public void Show() { loaded = false; UnityEngine.Debug.Log("ADS: INTERSTITIAL SHOWN"); }
        public void Destroy() { loaded = false; }
    }

    public class RewardBasedVideoAd
    {
        private static RewardBasedVideoAd instance;

        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad = delegate { };
        public event EventHandler<EventArgs> OnAdLoaded = delegate { };
        public event EventHandler<EventArgs> OnAdRewarded = delegate { };
        public event EventHandler<EventArgs> OnAdClosed = delegate { };

        private bool loaded;

        public static RewardBasedVideoAd Instance => instance ?? (instance = new RewardBasedVideoAd());

        // A new host run starts with a new ad object and no handlers.
        internal static void Reset() { instance = null; }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            loaded = true;
            // OnAdLoaded is raised inside LoadAd, before it returns. The real SDK raises it later,
            // after the ad request completes.
            OnAdLoaded(this, EventArgs.Empty);
        }

        public bool IsLoaded() => loaded;

        public void Show()
        {
            if (!loaded)
                return;
            loaded = false;
            // OnAdRewarded and then OnAdClosed are raised at once, without showing any video.
            OnAdRewarded(this, EventArgs.Empty);
            OnAdClosed(this, EventArgs.Empty);
        }
    }
}
