using Facebook.Unity;
using GoogleMobileAds;
using GoogleMobileAds.Api;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SocialPlatforms;

public class AdMobMediationManager : MonoBehaviour
{
    public enum AdsResult
    {
        LoadFail,
        Rewarded,
        Closed,
    }

    private static AdMobMediationManager _instance;

    public static AdMobMediationManager Instance
    {
        get
        {
            if (null == _instance)
            {
                _instance = UnityEngine.Object.FindObjectOfType<AdMobMediationManager>();

                if (!_instance)
                {
                    GameObject obj = new GameObject("AdMobMediationManager");

                    _instance = obj.AddComponent(typeof(AdMobMediationManager)) as AdMobMediationManager;

                    DontDestroyOnLoad(obj);
                }
            }

            return _instance;
        }
    }

    private int stansAssetBaanerId = 0;

    private bool isShowStansAssetBaaner = false;

    private float timer = 0.0f;                              // A timer to store previously passed time.
    private int waitingTime = 5;

    private bool isInitialized = false;

    private System.Action<AdsResult, string> resultCallback;        // The hand back event
    private System.Action closeCallback;

    private string bannerId = string.Empty;

    private string vidioAdLoadFailMsg = string.Empty;

    public bool isPlayInterstitial = false;
    public bool isLoadedInterstitial = false;
    public bool isInterstitialLoading = false;

    public bool IsPlayingBGM = false;
    public bool IsPlayingSFX = false;

    #region INTERNAL

    private BannerView _SmallBannerView_Adx;
    private BannerView _SmallBannerView;
    public InterstitialAd _Interstitial_Adx;
    public InterstitialAd _Interstitial;
    private RewardBasedVideoAd _RewardBasedVideo;

    private bool isPlayReward = false;
    private bool isRewardVideoLoadStart = false;
    private bool isRewardVideoLoadLoaded = false;

    //Small banner ID 
    private string _strAdSmallBannerUnitID_Adx = string.Empty;
    private string _strAdSmallBannerUnitID = string.Empty;
    private string _strAdMiddleBannerUnitID = string.Empty;

    //Interstitial ID
    private string _strAdInterstitialUnitID_Adx = string.Empty;
    private string _strAdInterstitialUnitID = string.Empty;

    //Rewarded ID 
    private string _strAdRewardedUnitID = string.Empty;

    #endregion

    #region INIT, LOAD - ADD COMPONENT
    public void Initialize()
    {
        timer = 0;
        waitingTime = 5;

        if (!isInitialized)
        {
            Debug.Log("INITIALIZING AD SYSTEM");

            isPlayReward = false;
            isInitialized = true;

            DontDestroyOnLoad(this.gameObject);

#if UNITY_ANDROID
            _strAdSmallBannerUnitID_Adx = GameDataBase.GetInstance().admob_Android_Banner_Adx;
            _strAdSmallBannerUnitID = GameDataBase.GetInstance().admob_Android_Banner;
            _strAdMiddleBannerUnitID = string.Empty;
            _strAdInterstitialUnitID_Adx = GameDataBase.GetInstance().admob_Android_Interstitial_Adx;
            _strAdInterstitialUnitID = GameDataBase.GetInstance().admob_Android_Interstitial;
            _strAdRewardedUnitID = GameDataBase.GetInstance().admob_Android_Reward;
#endif
            //Get singleton reward based video ad reference.
            _RewardBasedVideo = RewardBasedVideoAd.Instance;

            // RewardBasedVideoAd is a singleton, so handlers should only be registered once.   
            _RewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
            _RewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
            _RewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
            _RewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
            _RewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
            _RewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
            _RewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;
        }

        LoadRewarded();
    }

    private AdRequest CreateAdRequest()
    {
        return new AdRequest.Builder().Build();
    }
    #endregion

    #region BANNER

    public void LoadBannerAdx()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable) { return; }

        // Create the small Adx Banner at the top of the screen.
        _SmallBannerView_Adx = new BannerView(_strAdSmallBannerUnitID_Adx, AdSize.Banner, AdPosition.Top);

        _SmallBannerView_Adx.OnAdLoaded += this.HandleAdLoadedAdx;
        _SmallBannerView_Adx.OnAdFailedToLoad += this.HandleAdFailedToLoadAdx;
        _SmallBannerView_Adx.OnAdOpening += this.HandleAdOpenedAdx;
        _SmallBannerView_Adx.OnAdClosed += this.HandleAdClosedAdx;
        _SmallBannerView_Adx.OnAdLeavingApplication += this.HandleAdLeftApplicationAdx;

        _SmallBannerView_Adx.LoadAd(CreateAdRequest());

        Debug.Log("Request Small Banner.");
    }
    public void LoadBanner()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable) { return; }

        // Create the small Admob Banner at the top of the screen.
        _SmallBannerView = new BannerView(_strAdSmallBannerUnitID, AdSize.Banner, AdPosition.Top);

        _SmallBannerView.OnAdLoaded += this.HandleAdLoaded;
        _SmallBannerView.OnAdFailedToLoad += this.HandleAdFailedToLoad;
        _SmallBannerView.OnAdOpening += this.HandleAdOpened;
        _SmallBannerView.OnAdClosed += this.HandleAdClosed;
        _SmallBannerView.OnAdLeavingApplication += this.HandleAdLeftApplication;

        _SmallBannerView.LoadAd(CreateAdRequest());

        Debug.Log("Request Small Banner.");
    }

    public void HideBanner()
    {
        if (_SmallBannerView_Adx != null) { _SmallBannerView_Adx.Hide(); }
        if (_SmallBannerView != null) { _SmallBannerView.Hide(); }

        Debug.Log("Hide Banner.");
    }
    public void DestroyBanner()
    {
        if (_SmallBannerView_Adx != null) { _SmallBannerView_Adx.Destroy(); }
        if (_SmallBannerView != null) { _SmallBannerView.Destroy(); }
        if (_Interstitial != null) { _Interstitial.Destroy(); _Interstitial = null; isLoadedInterstitial = _Interstitial_Adx != null && _Interstitial_Adx.IsLoaded(); }

        Debug.Log("Destroy Banner.");
    }
    #endregion

    #region INTERSTITIAL

    public void LoadInterstitialAdx()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable) { return; }

        if (isLoadedInterstitial || isInterstitialLoading) { return; }

        isLoadedInterstitial = false;
        isInterstitialLoading = true;

        if (_Interstitial_Adx != null) { _Interstitial_Adx.Destroy(); }
        _Interstitial_Adx = null;

        _Interstitial_Adx = new InterstitialAd(_strAdInterstitialUnitID_Adx);

        _Interstitial_Adx.OnAdLoaded += this.HandleInterstitialLoadedAdx;
        _Interstitial_Adx.OnAdFailedToLoad += this.HandleInterstitialFailedToLoadAdx;

        _Interstitial_Adx.LoadAd(CreateAdRequest());

        Debug.Log("Request Interstitial Adx.");
    }

    public void ShowInterstitialAdx(System.Action closeCallback)
    {
        isPlayInterstitial = true;

        this.closeCallback = closeCallback;

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            OnCloseInterstitialAdx();
            return;
        }

        if (_Interstitial_Adx != null)
        {
            _Interstitial_Adx.OnAdClosed += OnCloseInterstitialAdx;
        }

        GameManager.Instance.showedInterstitialAdCount = 0;

        IsPlayingBGM = false;
        IsPlayingSFX = false;

        IsPlayingBGM = SoundManager.Instance.IsPlayBGM();
        IsPlayingSFX = Prefs.GetBoolean(PrefsKeys.SettingSFX, true);

        if (IsPlayingBGM)
        {
            SoundManager.Instance.SetEnableBGM(false);
        }

        if (IsPlayingSFX)
        {
            SoundManager.Instance.SetEnableSFX(false);
        }

        if (isLoadedInterstitial && Application.internetReachability != NetworkReachability.NotReachable && _Interstitial_Adx != null && _Interstitial_Adx.IsLoaded())
        {
            _Interstitial_Adx.Show();
        }
        else
        {
            OnCloseInterstitialAdx();
        }
    }

    public void OnCloseInterstitialAdx(object sender = null, EventArgs args = null)
    {
        if (!isPlayInterstitial)
        {
            return;
        }

        Debug.Log("OnCloseInterstitialAdx");

        isPlayInterstitial = false;
        isLoadedInterstitial = false;

        if (_Interstitial_Adx != null)
        {
            _Interstitial_Adx.OnAdClosed -= OnCloseInterstitialAdx;
        }

        StartCoroutine(CloseInterstitialAdx());
    }

    public IEnumerator CloseInterstitialAdx()
    {
        Debug.Log("CloseInterstitialAdx");
        yield return new WaitForSeconds(0.5f);

        if (IsPlayingBGM) { SoundManager.Instance.SetEnableBGM(Prefs.GetBoolean(PrefsKeys.SettingBGM, true)); }
        if (IsPlayingSFX) { SoundManager.Instance.SetEnableSFX(Prefs.GetBoolean(PrefsKeys.SettingSFX, true)); }

        IsPlayingBGM = false;
        IsPlayingSFX = false;

        if (closeCallback != null)
        {
            closeCallback();
            closeCallback = null;
        }

        LoadInterstitialAdx();
    }





    public void LoadInterstitial()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable) { return; }

        if (isLoadedInterstitial || isInterstitialLoading) { return; }

        isLoadedInterstitial = false;
        isInterstitialLoading = true;

        if (_Interstitial != null) { _Interstitial.Destroy(); }
        _Interstitial = null;

        _Interstitial = new InterstitialAd(_strAdInterstitialUnitID);

        _Interstitial.OnAdLoaded += this.HandleInterstitialLoaded;
        _Interstitial.OnAdFailedToLoad += this.HandleInterstitialFailedToLoad;

        _Interstitial.LoadAd(CreateAdRequest());

        Debug.Log("Request Interstitial.");
    }

    public void ShowInterstitial(System.Action closeCallback)
    {
        isPlayInterstitial = true;

        this.closeCallback = closeCallback;

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            OnCloseInterstitial();
            return;
        }

        if (_Interstitial != null)
        {
            _Interstitial.OnAdClosed += OnCloseInterstitial;
        }

        GameManager.Instance.showedInterstitialAdCount = 0;

        IsPlayingBGM = false;
        IsPlayingSFX = false;

        IsPlayingBGM = SoundManager.Instance.IsPlayBGM();
        IsPlayingSFX = Prefs.GetBoolean(PrefsKeys.SettingSFX, true);

        if (IsPlayingBGM)
        {
            SoundManager.Instance.SetEnableBGM(false);
        }

        if (IsPlayingSFX)
        {
            SoundManager.Instance.SetEnableSFX(false);
        }

        if (isLoadedInterstitial && Application.internetReachability != NetworkReachability.NotReachable && _Interstitial != null && _Interstitial.IsLoaded())
        {
            _Interstitial.Show();
        }
        else
        {
            OnCloseInterstitial();
        }
    }

    public void OnCloseInterstitial(object sender = null, EventArgs args = null)
    {
        if (!isPlayInterstitial)
        {
            return;
        }

        Debug.Log("OnCloseInterstitial");

        isPlayInterstitial = false;
        isLoadedInterstitial = false;

        if (_Interstitial != null)
        {
            _Interstitial.OnAdClosed -= OnCloseInterstitial;
        }

        StartCoroutine(CloseInterstitial());
    }

    public IEnumerator CloseInterstitial()
    {
        Debug.Log("CloseInterstitial");
        yield return new WaitForSeconds(0.5f);

        if (IsPlayingBGM) { SoundManager.Instance.SetEnableBGM(Prefs.GetBoolean(PrefsKeys.SettingBGM, true)); }
        if (IsPlayingSFX) { SoundManager.Instance.SetEnableSFX(Prefs.GetBoolean(PrefsKeys.SettingSFX, true)); }

        IsPlayingBGM = false;
        IsPlayingSFX = false;

        if (closeCallback != null)
        {
            closeCallback();
            closeCallback = null;
        }

        LoadInterstitialAdx();
    }
    #endregion

    #region HANDLE EVENT - BANNER

    public void HandleBannerFailedToLoadAdx()
    {
        UM_AdManager.OnBannerFailedToLoad -= HandleBannerFailedToLoadAdx;

        DestroyBanner();
        LoadBanner();

        Debug.Log("Banner Failed To Load Adx");
        ISN_Logger.Log("Banner Failed To Load Adx", LogType.Log);
    }
    public void HandleAdLoadedAdx(object sender, EventArgs args)
    {
        Debug.Log("HandleAdLoaded event received Adx : " + args.ToString());
    }
    public void HandleAdFailedToLoadAdx(object sender, AdFailedToLoadEventArgs args)
    {
        if (_SmallBannerView_Adx != null)
        {
            DestroyBanner();
        }

        LoadBanner();

        Debug.Log("HandleFailedToReceiveAd event received with message Adx : " + args.Message);
    }
    public void HandleAdOpenedAdx(object sender, EventArgs args)
    {
        Debug.Log("HandleAdOpened event received Adx : " + args.ToString());
    }
    public void HandleAdClosedAdx(object sender, EventArgs args)
    {
        Debug.Log("HandleAdClosed event received Adx");
    }
    public void HandleAdLeftApplicationAdx(object sender, EventArgs args)
    {
        Debug.Log("HandleAdLeftApplication event received Adx");
    }

    public void HandleBannerFailedToLoad()
    {
        UM_AdManager.OnBannerFailedToLoad -= HandleBannerFailedToLoad;

        DestroyBanner();

        Debug.Log("Banner Failed To Load");
        ISN_Logger.Log("Banner Failed To Load", LogType.Log);
    }
    public void HandleAdLoaded(object sender, EventArgs args)
    {
        Debug.Log("HandleAdLoaded event received : " + args.ToString());
    }
    public void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.Log("HandleFailedToReceiveAd event received with message: " + args.Message);
    }
    public void HandleAdOpened(object sender, EventArgs args)
    {
        Debug.Log("HandleAdOpened event received : " + args.ToString());
    }
    public void HandleAdClosed(object sender, EventArgs args)
    {
        Debug.Log("HandleAdClosed event received");
    }
    public void HandleAdLeftApplication(object sender, EventArgs args)
    {
        Debug.Log("HandleAdLeftApplication event received");
    }

    public void HandleNativeExpressAdLoaded(object sender, EventArgs args)
    {
        Debug.Log("HandleNativeExpressAdAdLoaded event received");
    }

    public void HandleNativeExpresseAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.Log("HandleNativeExpressAdFailedToReceiveAd event received with message: " + args.Message);
    }

    public void HandleNativeExpressAdOpened(object sender, EventArgs args)
    {
        Debug.Log("HandleNativeExpressAdAdOpened event received");
    }

    public void HandleNativeExpressAdClosed(object sender, EventArgs args)
    {
        Debug.Log("HandleNativeExpressAdAdClosed event received");
    }

    public void HandleNativeExpressAdLeftApplication(object sender, EventArgs args)
    {
        Debug.Log("HandleNativeExpressAdAdLeftApplication event received");
    }
    #endregion

    #region HANDLE EVENT - INTERSTITIAL
    public void HandleInterstitialLoadedAdx(object sender, EventArgs args)
    {
        isLoadedInterstitial = true;
        isInterstitialLoading = false;

        _Interstitial_Adx.OnAdLoaded -= this.HandleInterstitialLoadedAdx;
        _Interstitial_Adx.OnAdFailedToLoad -= this.HandleInterstitialFailedToLoadAdx;

        Debug.Log("HandleInterstitialLoaded event received Adx : " + args.ToString());
    }
    public void HandleInterstitialFailedToLoadAdx(object sender, AdFailedToLoadEventArgs args)
    {
        isLoadedInterstitial = false;
        isInterstitialLoading = false;

        _Interstitial_Adx.OnAdLoaded -= this.HandleInterstitialLoadedAdx;
        _Interstitial_Adx.OnAdFailedToLoad -= this.HandleInterstitialFailedToLoadAdx;

        if (_Interstitial_Adx != null) { _Interstitial_Adx.Destroy(); _Interstitial_Adx = null; }

        LoadInterstitial();

        Debug.Log("HandleInterstitialFailedToLoad event received with message Adx : " + args.Message);
    }
    public void HandleInterstitialOpenedAdx(object sender, EventArgs args)
    {
        Debug.Log("HandleInterstitialOpened event received Adx : " + args.ToString());
    }
    public void HandleInterstitialClosedAdx(object sender, EventArgs args)
    {
        Debug.Log("HandleInterstitialClosed event received Adx");
    }
    public void HandleInterstitialLeftApplicationAdx(object sender, EventArgs args)
    {
        Debug.Log("HandleInterstitialLeftApplication event received Adx");
    }

    public void HandleInterstitialLoaded(object sender, EventArgs args)
    {
        isLoadedInterstitial = true;
        isInterstitialLoading = false;

        _Interstitial.OnAdLoaded -= this.HandleInterstitialLoaded;
        _Interstitial.OnAdFailedToLoad -= this.HandleInterstitialFailedToLoad;

        Debug.Log("HandleInterstitialLoaded event received : " + args.ToString());
    }
    public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        isLoadedInterstitial = false;
        isInterstitialLoading = false;

        _Interstitial.OnAdLoaded -= this.HandleInterstitialLoaded;
        _Interstitial.OnAdFailedToLoad -= this.HandleInterstitialFailedToLoad;

        Debug.Log("HandleInterstitialFailedToLoad event received with message: " + args.Message);
    }
    public void HandleInterstitialOpened(object sender, EventArgs args)
    {
        Debug.Log("HandleInterstitialOpened event received : " + args.ToString());
    }
    public void HandleInterstitialClosed(object sender, EventArgs args)
    {
        Debug.Log("HandleInterstitialClosed event received");
    }
    public void HandleInterstitialLeftApplication(object sender, EventArgs args)
    {
        Debug.Log("HandleInterstitialLeftApplication event received");
    }
    #endregion

    #region REWARD VEDIO - LOAD / SHOW 

    public void LoadRewarded()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable || isPlayReward) { return; }

        if ((isRewardVideoLoadStart && !isRewardVideoLoadLoaded) || (!isRewardVideoLoadStart && isRewardVideoLoadLoaded))
        {
            return;
        }

        isRewardVideoLoadStart = true;
        isRewardVideoLoadLoaded = false;

        AdRequest request = new AdRequest.Builder().Build();
        this._RewardBasedVideo.LoadAd(request, this._strAdRewardedUnitID);

        Debug.Log(">>>>>>>>>>>>>>>>>>>>>>>>>>>>> REQUEST REWARDED!");
    }

    public void ShowRewardBasedVideo(System.Action<AdsResult, string> resultCallback, System.Action closeCallback)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            if (closeCallback != null) { closeCallback(); }
            return;
        }

        this.resultCallback = resultCallback;
        this.closeCallback = closeCallback;

        isPlayReward = false;

        LoadRewarded();

        Debug.Log(">>>>>>>>>>>>>>>>>>>>>>>>>>>>> ShowRewardBasedVideo");

        StartCoroutine(StartShowAd());
    }

    public IEnumerator StartShowAd()
    {
        timer = 0.0f;

        while (isRewardVideoLoadStart && !isRewardVideoLoadLoaded && !isPlayReward)
        {
            timer += Time.deltaTime;

            if (timer > waitingTime)
            {
                Debug.Log(">>>>>>>>>>>>>>>>>>>>>>>>>>>>> Waiting OnVideoAdFailedToLoad");

                if (resultCallback != null && !isPlayReward)
                {
                    OnVideoAdFailedToLoad();
                }

                timer = 0;
                break;
            }

            yield return new WaitForEndOfFrame();
        }


        if (!isRewardVideoLoadStart && isRewardVideoLoadLoaded && !isPlayReward)
        {
            isPlayReward = true;
            this._RewardBasedVideo.Show();
            Debug.Log(">>>>>>>>>>>>>>>>>>>>>>>>>>>>> Reward based video ad is ready");
        }
        else
        {
            if (resultCallback != null && !isPlayReward)
            {
                OnVideoAdFailedToLoad();
            }

            Debug.Log(">>>>>>>>>>>>>>>>>>>>>>>>>>>>> Reward based video ad is not ready yet Reload Start");
        }
    }

    public void OnVideoAdFailedToLoad()
    {
        Debug.Log(">>>>>>>>>>>>>>>>>>>>>>>>>>>>> OnVideoAdFailedToLoad");

        resultCallback(AdsResult.LoadFail, "Waiting TimeOut " + waitingTime + "Sec");
        resultCallback = null;
        closeCallback = null;
        LoadRewarded();
    }

    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
        isRewardVideoLoadStart = false;
        isRewardVideoLoadLoaded = true;

        if (resultCallback != null)
        {
            isPlayReward = true;
            this._RewardBasedVideo.Show();
        }

        Debug.Log(">>>>>>>>>>>>>>>>>>>>>>>>>>>>> HandleRewardBasedVideoLoaded event received " + args.ToString());
    }

    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        isRewardVideoLoadStart = false;
        isRewardVideoLoadLoaded = false;

        if (resultCallback != null && !isPlayReward)
        {
            resultCallback(AdsResult.LoadFail, args.Message);
            resultCallback = null;
            closeCallback = null;
            LoadRewarded();
        }

        Debug.Log(">>>>>>>>>>>>>>>>>>>>>>>>>>>>> HandleRewardBasedVideoFailedToLoad event received with message: " + args.Message);
    }

    public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
        Debug.Log(">>>>>>>>>>>>>>>>>>>>>>>>>>>>> HandleRewardBasedVideoOpened event received");
    }

    public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
        Debug.Log(">>>>>>>>>>>>>>>>>>>>>>>>>>>>> HandleRewardBasedVideoStarted event received");
    }

    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        Debug.Log(">>>>>>>>>>>>>>>>>>>>>>>>>>>>> HandleRewardBasedVideoClosed event received");

        if (resultCallback != null)
        {
            Debug.Log(">>>>>>>>>>>>>>>>>>>>>>>>>>>>> Callback HandleRewardBasedVideoClosed");
            resultCallback(AdsResult.Closed, null);
            resultCallback = null;
            closeCallback = null;
            
        }

        isPlayReward = false;
        isRewardVideoLoadStart = false;
        isRewardVideoLoadLoaded = false;

        Debug.Log(">>>>>>>>>>>>>>>>>>>>>>>>>>>>> HandleRewardBasedVideoClosed");

        StartCoroutine(RewardedDone());
    }

    IEnumerator RewardedDone()
    {
        yield return new WaitForSeconds(1f);

        LoadRewarded();
    }


    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        string type = args.Type;
        double amount = args.Amount;

        if (resultCallback != null)
        {
            Debug.Log(">>>>>>>>>>>>>>>>>>>>>>>>>>>>> Callback HandleRewardBasedVideoRewarded");
            resultCallback(AdsResult.Rewarded, null);
            resultCallback = null;
            closeCallback = null;
            StartCoroutine(RewardedDone());
        }

        Debug.Log(">>>>>>>>>>>>>>>>>>>>>>>>>>>>> HandleRewardBasedVideoRewarded");
    }

    public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
        Debug.Log(">>>>>>>>>>>>>>>>>>>>>>>>>>>>> HandleRewardBasedVideoLeftApplication event received");
    }

    #endregion
}
