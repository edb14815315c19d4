using UnityEngine;
using GoogleMobileAds.Api;
using System;

public class AdManager : MonoBehaviour
{
    public static AdManager instance;

    public delegate void AdWatched();
    public AdWatched adWatched = () => { return; };

    [Header("Android")]
    public string andAppID;
    public string andBannerID;
    public string andInterID;
    public string andVideoID;

    [Header("IOS")]
    public string iosAppID;
    public string iosBannerID;
    public string iosInterID;
    public string iosVideoID;

    private string appID;
    private string bannerID;
    private string interID;
    private string videoID;

    private BannerView bannerAd;
    private InterstitialAd interAd;
    private RewardBasedVideoAd videoAd;

    [Header("Config")]
    public AdPosition bannerPosition = AdPosition.Bottom;
    public string unknownPlatformID = "unexpected_platform";
    public float requestTimeout = 4f;

    private bool videoRequested = false;
    private bool videoLoaded = false;
    private float videoTimer = 0f;

    void Awake()
    {
        // Keeps one instance across scenes; later copies destroy themselves.
        if(instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this);
        }
        else
        {
            Destroy(gameObject);
        }
    }
    void Start()
    {
        // iOS builds use the iOS IDs; every other platform uses the Android ones.
#if UNITY_IOS
        appID = iosAppID;
        bannerID = iosBannerID;
        interID = iosInterID;
        videoID = iosVideoID;
#else
        appID = andAppID;
        bannerID = andBannerID;
        interID = andInterID;
        videoID = andVideoID;
#endif

        MobileAds.Initialize(appID);

        // The rewarded video object is shared, so its handlers are attached once and a first load
        // starts at once.
        videoAd = RewardBasedVideoAd.Instance;
        videoAd.OnAdFailedToLoad += VideoFailed;
        videoAd.OnAdLoaded += VideoLoaded;
        videoAd.OnAdRewarded += AdRewarded;
        videoAd.OnAdClosed += AdClosed;

        RequestVideo();
    }

    void Update()
    {
        // Counts down to the retry of a failed video load, on unscaled time so a paused level
        // still retries.
        if(videoRequested)
        {
            videoTimer += Time.unscaledDeltaTime;
            if(videoTimer >= requestTimeout)
            {
                videoRequested = false;
                RequestVideo();
            }
        }
    }

    public void ShowBanner()
    {
        if(bannerAd == null)
            CreateBanner();

        AdRequest request = new AdRequest.Builder().Build();
        // Every call issues a fresh load before showing.
        bannerAd.LoadAd(request);

        bannerAd.Show();
    }

    public void DestroyBanner()
    {
        if(bannerAd != null)
            bannerAd.Destroy();
        // Cleared so the next ShowBanner creates a new banner.
        bannerAd = null;
    }

    public bool ShowInter()
    {
        if(interAd == null)
            CreateInter();

        // Returns false when no interstitial is ready; nothing here requests one, so callers must
        // call RequestInter first.
        if(interAd.IsLoaded())
        {
            interAd.Show();
            return true;
        }

        return false;
    }

    public void DestroyInter()
    {
        if(interAd != null)
            interAd.Destroy();
        // Cleared so the next request creates a new interstitial.
        interAd = null;
    }

    public bool ShowVideo()
    {
        Debug.Log("ADMOB: SHOWING VIDEO AD...");

        if(videoAd == null)
            videoAd = RewardBasedVideoAd.Instance;

        // Returns false if not yet loaded; the caller decides what to do without a reward.
        if(videoAd.IsLoaded())
        {
            Debug.Log("ADMOB: VIDEO AD LOADED, SHOWING...");
            videoAd.Show();
            return true;
        }

        Debug.Log("ADMOB: VIDEO AD NOT LOADED...");
        return false;
    }

    public void RequestInter()
    {
        if(interAd == null)
            CreateInter();

        AdRequest request = new AdRequest.Builder().Build();
        interAd.LoadAd(request);
    }

    public void RequestVideo()
    {
        Debug.Log("ADMOB: REQUESTING VIDEO AD...");

        if(videoAd == null)
        {
            Debug.Log("ADMOB: GETTING VIDEO AD INSTANCE...");
            videoAd = RewardBasedVideoAd.Instance;
        }

        AdRequest request = new AdRequest.Builder().Build();

        videoAd.LoadAd(request, videoID);

        Debug.Log("ADMOB: VIDEO AD REQUESTED...");
    }

    private void CreateBanner()
    {
        bannerAd = new BannerView(bannerID, AdSize.SmartBanner, bannerPosition);

        bannerAd.OnAdOpening += AdPause;
        bannerAd.OnAdLeavingApplication += AdLeave;
    }

    private void CreateInter()
    {
        interAd = new InterstitialAd(interID);
    }

    private void VideoFailed(object sender, AdFailedToLoadEventArgs args)
    {
        print("ISLAND: VIDEO AD FAILED TO LOAD: " + args.Message);

        // A failed load is retried after requestTimeout seconds (see Update), not at once.
        videoRequested = true;
        videoTimer = 0f;
    }

    private void VideoLoaded(object sender, EventArgs args)
    {
        print("ISLAND: VIDEO AD LOADED SUCCESSFULLY!");
    }

    private void AdPause(object sender, EventArgs args)
    {
        // Pauses only a running level, so opening an ad during a pause does not toggle it.
        if(GameManager.instance.playing)
            GameManager.instance.PauseLevel();
    }

    private void AdLeave(object sender, EventArgs args)
    {
        // Progress is saved when the ad sends the player out of the app.
        PlayerDataManager.instance.SaveData();
    }

    private void AdRewarded(object sender, EventArgs args)
    {
        // The reward fires before the close handler, which then fetches the next video.
        adWatched();
    }

    private void AdClosed(object sender, EventArgs args)
    {
        RequestVideo();
    }
}
