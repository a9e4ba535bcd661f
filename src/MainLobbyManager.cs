/*
 * Runs the lobby scene: on load it sizes the NGUI root for the screen shape and initializes shared
 * data once per process. EnterLobby then refreshes balances, menu locks, cross-promotion and
 * interstitial ads, and selects the starting menu. Menu buttons route through OnClickedMainButton,
 * which parses the clicked object's name into a MainMenu and enables one group from
 * mainMenuGroups. The rewarded-video cooldown is polled in FixedUpdate while
 * isPossibleShowRewardVideo is false; a finished ad grants currency in AddRewardAds, restarts the
 * cooldown, and reports either directly or after a cloud save. Update maps the back key onto
 * whichever overlay is on top, falling back to a quit dialog.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Advertisements;
using System.Collections.Generic;
using Assets.Scripts.Util;
using System.Diagnostics;

public class MainLobbyManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake with no check, so if two instances ever exist the one that woke last wins.
    /// </summary>
    public static MainLobbyManager _instance;

    public UIRoot uiRoot;
    public UIAnchor topLeftAnchor;
    public UIAnchor topRightAnchor;
    public UIAnchor admobButtomAnchor;

    public GameObject introUIGroup;
    public GameObject lobbyUIGroup;

    public GameObject loadingUI;
    public SettingContainer settingContainer;

    public HomePlayerInfoController homePlayerInfoController;

    public PackageShopContainer packageShopContainer;
    public UILabel cashLabel;
    public UILabel goldLabel;
    public GameObject chargeShopPopup;

    public GameObject fadeIN;
    public GameObject fadeOUT;

    /// <summary>
    /// Indexed by (int)MainMenu throughout, so the array order must match the enum order, and its
    /// length must cover every menu value used.
    /// </summary>
    public GameObject[] mainMenuGroups;

    /// <summary>
    /// SIZE means no menu is selected yet; OnClickedMainButton compares against this to skip
    /// reselecting the same menu.
    /// </summary>
    MainMenu selectedMainMenu = MainMenu.SIZE;

    /// <summary>
    /// Holds the method name handed to LoginManager.LoginCheck, kept alongside
    /// moveSocialMenuAction, which is the delegate form of the same target.
    /// </summary>
    string moveSocialMenu = string.Empty;

    public UIPanel crossPromotionBannerPanel;
    public UITexture crossPromotionBannerTexture;

    /// <summary>
    /// True once the cooldown has passed; while false, FixedUpdate keeps recomputing the countdown
    /// label and button visibility.
    /// </summary>
    bool isPossibleShowRewardVideo = false;
    public UILabel rewardVideoRemainTimeLabel;

    public GameObject freeCoinButton;
    public GameObject miniGameButton;

    /// <summary>
    /// These three carry one ad result from OnAdCallback through the AddRewardAds delay to the
    /// final dialog, so a second ad must not start before that finishes; ShowRewardedVideoAd resets
    /// them.
    /// </summary>
    string rewardAdsMsg = string.Empty;
    bool isRewardAdsSuccess = false;
    int rewardVideoPrice = 0;

    /// <summary>
    /// Run by the confirm button of the dialog in EndSocialCloudSave; it stays null until
    /// OnShowLeaderboard or OnShowAchievement takes the login path.
    /// </summary>
    System.Action moveSocialMenuAction = null;

    public GameObject multiUnlock;
    public GameObject shopUnlock;

    void Awake()
    {
        _instance = this;

        // Portrait aspect test: 1920/1080 = 1.7778 is not above the 16:9 limit, so it fits height;
        // 2340/1080 = 2.1667 is above, so it fits width to keep the sides on screen.
        if (PlatformToolsManager.Instance.isiPhoneXDevice == true)// iPhone X 노치 해상도 대응
        {
            uiRoot.fitWidth = true;
            uiRoot.fitHeight = false;
            topLeftAnchor.pixelOffset = new Vector2(0, -100);
            topRightAnchor.pixelOffset = new Vector2(0, -100);
        }
        else if (Screen.height / (float)Screen.width > 1.7777778f)
        {
            uiRoot.fitWidth = true;
            uiRoot.fitHeight = false;
        }
        else
        {
            uiRoot.fitWidth = false;
            uiRoot.fitHeight = true;
        }

        crossPromotionBannerPanel.gameObject.SetActive(false);

        // The Android subtitle is always the one shown, whatever the platform.
        introUIGroup.transform.Find("Logo/SubTitle_AOS").gameObject.SetActive(true);
        introUIGroup.transform.Find("Logo/SubTitle_IOS").gameObject.SetActive(false);

        introUIGroup.SetActive(true);
        lobbyUIGroup.SetActive(false);
        loadingUI.SetActive(false);

        // Common.mainUserInfo is static and survives scene reloads, so this block runs only on the
        // first lobby load of the process; returning from a game skips reinitialization.
        // GameDataBase must be loaded before UserInfo.LoadData and before anything below reads
        // thresholds.
        if (Common.mainUserInfo == null)
        {
            // Initialize systems.
            Application.targetFrameRate = 45;

            Prefs.Initialize();
            StringDatabase.Initialize();
            GameDataBase.GetInstance().Initialize();
            GameDataBase.GetInstance().LoadData();

            Common.mainUserInfo = new UserInfo();
            Common.mainUserInfo.LoadData();
        }

        admobButtomAnchor.gameObject.SetActive(false);
        // Rewarded ads are requested here so one may be ready by the time the free-coin button
        // becomes usable.
        AdMobMediationManager.Instance.LoadRewarded();
    }

    // Use this for initialization
    void Start()
    {
        // A null stage means no game has been played this session. Unity runs OnEnable, and so
        // EnterLobby, before Start; if EnterLobby already picked the same menu, this call returns
        // early.
        if (Common.currentStageData == null)
        {
            OnClickedMainButton(new GameObject("HOME"));

            Common.gamePlayMode = GamePlayMode.Size;
        }
        else
        {
            // A pending jump menu makes OnClickedMainButton ignore the name passed and use
            // jumpSelectedLobbyMenuType instead, so the name chosen here by play mode only matters
            // when the jump value is not honored.
            if (GameManager.Instance.jumpSelectedLobbyMenuType != MainMenu.SIZE)
            {
                if (Common.gamePlayMode == GamePlayMode.Single_Stage)
                    OnClickedMainButton(new GameObject("STAGE"));
                else if (Common.gamePlayMode == GamePlayMode.Single_Mini)
                    OnClickedMainButton(new GameObject("HOME"));
                else if (Common.gamePlayMode >= GamePlayMode.Multi_0 && Common.gamePlayMode <= GamePlayMode.Multi_4)
                    OnClickedMainButton(new GameObject("MULTI"));
            }

            Common.currentScene = ScenePosition.MainLobby;
        }

        // Exactly one of the two groups ends up active, decided by the scene flag that EnterLobby
        // may already have set.
        introUIGroup.SetActive(Common.currentScene == ScenePosition.Intro);
        lobbyUIGroup.SetActive(Common.currentScene == ScenePosition.MainLobby);

        SoundManager.Instance.PlaySFX("Whistle");

        if (Common.currentScene == ScenePosition.Intro)
        {
            SoundManager.Instance.PlayBGM(BGMSound.INTRO);
        }
        else
        {
            SoundManager.Instance.PlayBGM(BGMSound.LOBBY);
        }
    }

    void OnEnable()
    {
        StartCoroutine(EnterLobby());
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // While the loading overlay is up, the back key does nothing, so an ad or scene load
            // cannot be interrupted.
            if (loadingUI.activeInHierarchy == true)
                return;
            
            // The chain below is a priority order, topmost overlay first: dialog, more-games,
            // banner, package shop, GDPR quit, GDPR check, language select, settings, charge shop,
            // stage detail, match wait. Adding an overlay means inserting it at the right depth or
            // it will be closed in the wrong order.
            DialogController dialog = FindObjectOfType<DialogController>();
            MoreGameContainer moreGame = FindObjectOfType<MoreGameContainer>();
            SelectedStageController selectedStage = FindObjectOfType<SelectedStageController>();
            if (dialog != null)
            {
                SoundManager.Instance.PlaySFX("sys_back_button");
                dialog.AndroidBackKey();
            }
            else if (moreGame != null)
            {
                SoundManager.Instance.PlaySFX("sys_back_button");
                moreGame.OnClose();
            }
            else if (crossPromotionBannerPanel.gameObject.activeInHierarchy == true)
            {
                SoundManager.Instance.PlaySFX("sys_back_button");
                OnClickCrossPromotionBannerClose();
            }
            else if (packageShopContainer.gameObject.activeInHierarchy == true)
            {
                SoundManager.Instance.PlaySFX("sys_back_button");
                packageShopContainer.OnClose();
            }
            else if (settingContainer.gdprController.settingGDPRAppCloseObject.activeInHierarchy == true)
            {
                SoundManager.Instance.PlaySFX("sys_back_button");
                settingContainer.gdprController.OnClickCloseAppQuit();
            }
            else if (settingContainer.gdprController.settingGDPRCheckObject.activeInHierarchy == true)
            {
                SoundManager.Instance.PlaySFX("sys_back_button");
                settingContainer.gdprController.OnCloseSettingGDPRCheckObject();
            }
            else if (settingContainer.languageTypeSelect.gameObject.activeInHierarchy == true)
            {
                SoundManager.Instance.PlaySFX("sys_back_button");
                settingContainer.OnCloseLanguageTypeSelect();
            }
            else if (settingContainer.gameObject.activeInHierarchy == true)
            {
                SoundManager.Instance.PlaySFX("sys_back_button");
                settingContainer.OnClickCloseSetting();
            }
            else if (chargeShopPopup.activeInHierarchy == true)
            {
                SoundManager.Instance.PlaySFX("sys_back_button");
                chargeShopPopup.SetActive(false);
            }
            else if (selectedStage != null && selectedStage.gameObject.activeInHierarchy == true)
            {
                SoundManager.Instance.PlaySFX("sys_back_button");
                selectedStage.OnCloseButton();
            }
            else if(mainMenuGroups[(int)MainMenu.MULTI].GetComponent<MultiMenuController>().matchWaitPanel.activeInHierarchy == true)
            {
                if(mainMenuGroups[(int)MainMenu.MULTI].GetComponent<MultiMenuController>().cancelObject.activeInHierarchy == true)
                {
                    mainMenuGroups[(int)MainMenu.MULTI].GetComponent<MultiMenuController>().OnCancelMatch();
                }
            }
            
            else
            {
                SoundManager.Instance.PlaySFX("sys_back_button");
                DialogController.CreateDialog(StringDatabase.GetString("UI_ApplicationQuitTitle"), StringDatabase.GetString("UI_ApplicationQuitMsg"), DialogController.DialogType.CONFIRM_CANCEL, OnConfirmApplicationQuit, null);
            }
        }
    }

    /// <summary>
    /// Polling stops once the cooldown has passed, and resumes after AddRewardAds clears the flag.
    /// </summary>
    void FixedUpdate()
    {
        if (isPossibleShowRewardVideo == false)
            UpdateRewardAdsTime();
    }

    void UpdateRewardAdsTime()
    {
        System.DateTime showRewarVideoTime = Common.mainUserInfo.GetShowRewardVideoTime();
        // Example: last view at 10:00 UTC with timePerRewardVideo 30 gives 10:30; at 10:12:45 the
        // remainder is 17:15, which the label shows as "17:15".
        System.DateTime nextShowRewardVideoTime = showRewarVideoTime.AddMinutes(GameDataBase.GetInstance().timePerRewardVideo);

        System.TimeSpan remainRewardVideoTime = nextShowRewardVideoTime - System.DateTime.UtcNow;

        // Both components must be zero or negative, which happens once the TimeSpan is zero or
        // negative; the buttons then swap so the free-coin button replaces the mini-game button.
        if (remainRewardVideoTime.Minutes <= 0 && remainRewardVideoTime.Seconds <= 0)
        {
            isPossibleShowRewardVideo = true;
            rewardVideoRemainTimeLabel.gameObject.SetActive(false);

            miniGameButton.gameObject.SetActive(false);

            freeCoinButton.gameObject.SetActive(true);
        }
        else
        {
            isPossibleShowRewardVideo = false;
            // D2 pads single digits, so 5 minutes 7 seconds shows as "05:07".
            rewardVideoRemainTimeLabel.text = string.Format("{0:D2}:{1:D2}", remainRewardVideoTime.Minutes, remainRewardVideoTime.Seconds);
            rewardVideoRemainTimeLabel.gameObject.SetActive(true);

            miniGameButton.gameObject.SetActive(true);

            freeCoinButton.gameObject.SetActive(false);
        }
    }

    IEnumerator EnterLobby()
    {
        // Started from OnEnable, so this runs on every activation of the component, not only on
        // scene load.
        SoundManager.Instance.PlayBGM(BGMSound.LOBBY);

        UpdateGoldCashMenu();

        CheckButtomMenuUnLock();

        //로비 입장 시 1번만 하는 팝업 체크
        CheckFirstShowMoreGame();

        //리워드 표시 코인 갯수
        freeCoinButton.transform.Find("TitleLabel").GetComponent<UILabel>().text
                    = string.Format(StringDatabase.GetString("UI_FreeCoinDesc")
                    , Assets.Scripts.Util.FMUtil.FormatComma(GameDataBase.GetInstance().rewardVideoPrice));

        // MinValue means a reward video has never been watched, so the button is offered at once
        // without waiting for the first FixedUpdate.
        if (Common.mainUserInfo.GetShowRewardVideoTime() == System.DateTime.MinValue)
        {
            isPossibleShowRewardVideo = true;
            rewardVideoRemainTimeLabel.gameObject.SetActive(false);

            freeCoinButton.gameObject.SetActive(true);
            miniGameButton.gameObject.SetActive(false);
        }
        else
        {
            isPossibleShowRewardVideo = false;
        }


        if (Prefs.GetBoolean(PrefsKeys.isFirstPlay, true) == true)
        {
            Prefs.SetBoolean(PrefsKeys.isFirstPlay, false);
        }
        
        // A player still at stage index 0 lands on the stage list; anyone else lands on home.
        if (Common.mainUserInfo.currentStageIndex == 0)
        {
            OnClickedMainButton(new GameObject("STAGE"));
        }
        else
        {
            OnClickedMainButton(new GameObject("HOME"));
        }

        Common.currentScene = ScenePosition.MainLobby;

        // The scene flag is set just before this test, so it reads the value assigned on the line
        // above.
        if (Common.currentScene == ScenePosition.Intro)
        {
            fadeOUT.SetActive(false);
            FMUtil.ResetTweener(fadeOUT);
            fadeOUT.SetActive(true);
            yield return new WaitForSeconds(1f);
        }

        introUIGroup.SetActive(false);

        fadeOUT.SetActive(false);
        fadeIN.SetActive (false);
        // The tween is reset while the object is inactive so that reactivating it replays the fade
        // from its start.
        FMUtil.ResetTweener(fadeIN);
        fadeIN.SetActive (true);

        lobbyUIGroup.SetActive (true);

        // SIZE takes the non-shop branch of ShowPackage, which initializes the package shop only
        // when currentStageIndex is not 0.
        ShowPackage(MainMenu.SIZE);


        bool isShowInterstitialAd = false;

        // Three rules apply in order: enough games since the last interstitial plus at least one
        // review popup shown; or a return from mini-game or multiplayer; but never while no review
        // popup has been shown. For example, a return from Multi_Easy with ReviewPopupShowCount 0
        // ends with no ad.
        if (GameManager.Instance.showedInterstitialAdCount >= GameDataBase.GetInstance().interstitialAdGameCount
            && Prefs.GetInt(PrefsKeys.ReviewPopupShowCount, 0) > 0)
        {
            isShowInterstitialAd = true;
        }

        //MINIGAME, MULTI 로비 진입은 항상 광고 출력
        if (Common.gamePlayMode == GamePlayMode.Single_Mini
            || (Common.gamePlayMode >= GamePlayMode.Multi_0 && Common.gamePlayMode <= GamePlayMode.Multi_4))
        {
            isShowInterstitialAd = true;
        }

        //리뷰 및 GDPR 팝업 표시 순서로 인한 광고 표시 안함
        if(Prefs.GetInt(PrefsKeys.ReviewPopupShowCount, 0) <= 0)
        {
            isShowInterstitialAd = false;
        }

        if (isShowInterstitialAd == true)
        {
            // The loading overlay blocks input and the back key until CloseInterstitial hides it.
            loadingUI.SetActive(true);

            // The AdX interstitial is preferred when that object exists; otherwise the mediated
            // interstitial is used, and both report through CloseInterstitial.
            if (AdMobMediationManager.Instance._Interstitial_Adx != null)
            {
                AdMobMediationManager.Instance.ShowInterstitialAdx(CloseInterstitial);
            }
            else
            {
                AdMobMediationManager.Instance.ShowInterstitial(CloseInterstitial);
            }

            UnityEngine.Debug.Log(">>>>>>>>>>>>>>>>>>>>>>>>>>>> Show Interstitial");
        }

    }

    public void OnClickedMainButton(GameObject selecteButton)
    {
        // The clicked object's name must exactly match a MainMenu member, such as "HOME", "STAGE",
        // "MULTI" or "SHOP".
        MainMenu menuType = Assets.Scripts.Util.EnumUtil<MainMenu>.Parse(selecteButton.name);

        // A jump request from the game scene overrides the clicked menu once and is then cleared,
        // so it affects only the first selection after returning.
        if(GameManager.Instance.jumpSelectedLobbyMenuType != MainMenu.SIZE)
        {
            menuType = GameManager.Instance.jumpSelectedLobbyMenuType;
            GameManager.Instance.jumpSelectedLobbyMenuType = MainMenu.SIZE;
        }

        if (menuType == selectedMainMenu)
        {
            return;
        }

        // Locked menus return without changing the current selection; the lock overlays are set up
        // by CheckButtomMenuUnLock with the same thresholds.
        if (menuType == MainMenu.MULTI)
        {
            if (Common.mainUserInfo.currentStageIndex < GameDataBase.GetInstance().multiEasyUnLockStageIndex)
            {
                return;
            }
        }

        if(menuType == MainMenu.SHOP)
        {
            if (Common.mainUserInfo.currentStageIndex < GameDataBase.GetInstance().shopMenuUnLockStageIndex)
            {
                return;
            }
        }

        for (int i = 0; i < mainMenuGroups.Length; ++i)
        {
            mainMenuGroups[i].SetActive(false);
        }

        if (selectedMainMenu != MainMenu.SIZE)
        {
            mainMenuGroups[(int)selectedMainMenu].SetActive(false);
        }
        selectedMainMenu = menuType;

        mainMenuGroups[(int)selectedMainMenu].SetActive(true);
        
        // Opening the shop hands ShopMenuController.BuyPackageReset to the package shop as its
        // callback.
        if(selectedMainMenu == MainMenu.SHOP)
        {
            ShowPackage(selectedMainMenu);
         }
        
    }

    void ShowPackage(MainMenu selectedMainMenu = MainMenu.SIZE)
    {
        if (selectedMainMenu == MainMenu.SHOP)
            packageShopContainer.PackageShopInitialize(true, false, mainMenuGroups[(int)MainMenu.SHOP].GetComponent<ShopMenuController>().BuyPackageReset);
        else
        {
            if (Common.mainUserInfo.currentStageIndex != 0)
            {
                packageShopContainer.PackageShopInitialize(false, false);

            }
        }
    }

    public void UpdateGoldCashMenu()
    {
        // "#,##0" groups thousands and shows zero as "0"; for example 1234567 becomes "1,234,567"
        // under an English culture.
        cashLabel.text = Common.mainUserInfo.cash.ToString("#,##0");
        goldLabel.text = Common.mainUserInfo.gold.ToString("#,##0");
    }

    public void OnClickedChargeShop()
    {
        chargeShopPopup.gameObject.SetActive(true);
    }

    void ConfirmTest()
    {
        UnityEngine.Debug.Log("Confirm");
    }

    void CancelTest()
    {
        UnityEngine.Debug.Log("Cancel");
    }

    public void OnClickedPopup()
    {
        DialogController.CreateDialog("Title", "Context", DialogController.DialogType.CONFIRM_CANCEL, ConfirmTest, CancelTest);
    }

    /// <summary>
    /// Sets the mode before loading so the game scene starts as a mini-game, and shows the loading
    /// overlay found through the scene object named MainLobbyManager.
    /// </summary>
    IEnumerator MiniGameLoad()
    {
        Common.gamePlayMode = GamePlayMode.Single_Mini;
        GameObject.Find("MainLobbyManager").GetComponent<MainLobbyManager>().loadingUI.SetActive(true);

        AsyncOperation async = Application.LoadLevelAsync("InGame");
        // With activation held off, Unity stops reported progress at 0.9 until the flag is set
        // true, so the loop waits for the load to finish before switching scenes.
        async.allowSceneActivation = false;

        while (async.progress < 0.9f)
            yield return null;

        async.allowSceneActivation = true;
    }

    public void OnStartMinigame()
    {
        StageData stageData = new StageData();
        // Random.Range with ints excludes the upper bound, so the index is one of 10000 to 10004.
        stageData.index = 10000 + UnityEngine.Random.Range(0, 5);
        stageData.limitBall = 1;
        stageData.limitTime = 0;
        stageData.group = 0;
        stageData.score0 = 9997;
        stageData.score1 = 9998;
        stageData.score2 = 9999;

        // The stage data is stored before the scene load starts, because the load reads it from
        // Common.
        Common.currentStageData = stageData;

        FacebookManager.Instance.LogAppEventMini();

        StartCoroutine(MiniGameLoad());
    }

    public void CheckFirstShowMoreGame()
    {
        // On a first play, or while no review popup has been shown, cross-promotion is closed for
        // the session through the banner close path, which also requests the AdX banner.
        if(Prefs.GetBoolean(PrefsKeys.isFirstPlay, true) == true || Prefs.GetInt(PrefsKeys.ReviewPopupShowCount, 0) <= 0)
        {
            GameManager.Instance.isFirstShowMoreGame = true;
            OnClickCrossPromotionBannerClose();
            Prefs.SetBoolean(PrefsKeys.isFirstPlay, false);
        }
        else
        {
            // The more-games panel opens once per session, since GameManager keeps
            // isFirstShowMoreGame across lobby entries. Its banner state is cleared first, so the
            // single banner cannot also appear later.
            if (MoreGameManager.Instance.moreGamePackages.Count > 0 && GameManager.Instance.isFirstShowMoreGame == false)
            {
                GameManager.Instance.crossPromotionBannerShowed = true;
                GameManager.Instance.crossPromotionBannerImage_url = string.Empty;
                GameManager.Instance.crossPromotionBannerImage = null;
                GameManager.Instance.crossPromotionBannerLink_url = string.Empty;

                GameManager.Instance.isFirstShowMoreGame = true;

                GameObject centerAnchor = lobbyUIGroup.transform.Find("CenterAnchor").gameObject;
                GameObject moreGameContainer = (GameObject)Instantiate(Common.ResourceLoad("Prefabs/UI/MoreGameContainer", FileType.prefab), Vector3.zero, Quaternion.identity, centerAnchor.transform);
                moreGameContainer.transform.localScale = new Vector3(1f, 1f, 1f);
                moreGameContainer.transform.localPosition = Vector3.zero;
                // The container gets this object and a method name, and is given "OnCloseMoreGame"
                // as the method to run when it closes.
                moreGameContainer.GetComponent<MoreGameContainer>().SetMoreGame(gameObject, "OnCloseMoreGame");
            }
            else
            {
                GameManager.Instance.isFirstShowMoreGame = true;
                // This path runs on every later lobby entry once the panel has been handled.
                CrossPromotionBanner();
            }
        }
    }

    /// <summary>
    /// Restores the AdX banner that MoreGame destroyed before showing the panel.
    /// </summary>
    public void OnCloseMoreGame()
    {
        GameManager.Instance.isFirstShowMoreGame = true;
        AdMobMediationManager.Instance.LoadBannerAdx();
    }

    public void OnClickMoreGame()
    {
        loadingUI.SetActive(true);
        StartCoroutine(MoreGame());
    }

    public IEnumerator MoreGame()
    {
        // Waits for the package list to load before choosing a path; an empty list falls back to
        // the platform's own more-games page.
        yield return StartCoroutine(MoreGameManager.Instance.Initialize());
        loadingUI.SetActive(false);

        if (MoreGameManager.Instance.moreGamePackages.Count <= 0)
            PlatformToolsManager.Instance.OpenMoregame();
        else
        {
            // The banner is removed while the panel covers the screen and is requested again in
            // OnCloseMoreGame.
            AdMobMediationManager.Instance.DestroyBanner();

            GameObject centerAnchor = lobbyUIGroup.transform.Find("CenterAnchor").gameObject;
            GameObject moreGameContainer = (GameObject)Instantiate(Common.ResourceLoad("Prefabs/UI/MoreGameContainer", FileType.prefab), Vector3.zero, Quaternion.identity, centerAnchor.transform);
            moreGameContainer.transform.localScale = new Vector3(1f, 1f, 1f);
            moreGameContainer.transform.localPosition = Vector3.zero;
            moreGameContainer.GetComponent<MoreGameContainer>().SetMoreGame(gameObject, "OnCloseMoreGame");
        }
    }

    void CrossPromotionBanner()
    {
        // The banner shows only when an image is loaded, it is not yet marked shown, and a URL
        // exists. Showing it does not set crossPromotionBannerShowed, so it reappears on later
        // calls until the close path marks it.
        if (null != GameManager.Instance.crossPromotionBannerImage && false == GameManager.Instance.crossPromotionBannerShowed && GameManager.Instance.crossPromotionBannerImage_url != string.Empty)
        {
            crossPromotionBannerTexture.mainTexture = GameManager.Instance.crossPromotionBannerImage;
            crossPromotionBannerPanel.gameObject.SetActive(true);
        }
        else
        {
            crossPromotionBannerPanel.gameObject.SetActive(false);
            AdMobMediationManager.Instance.LoadBannerAdx();
        }
    }

    public void OnClickCrossPromotionBanner()
    {
        // Opens the link before the close call clears it from GameManager.
        Application.OpenURL(GameManager.Instance.crossPromotionBannerLink_url);
        OnClickCrossPromotionBannerClose();
    }

    /// <summary>
    /// Marks the banner shown and drops its image and URLs, so CrossPromotionBanner will not show
    /// it again this session; the AdX banner takes its place.
    /// </summary>
    public void OnClickCrossPromotionBannerClose()
    {
        crossPromotionBannerPanel.gameObject.SetActive(false);

        GameManager.Instance.crossPromotionBannerShowed = true;
        GameManager.Instance.crossPromotionBannerImage_url = string.Empty;
        GameManager.Instance.crossPromotionBannerImage = null;
        GameManager.Instance.crossPromotionBannerLink_url = string.Empty;

        AdMobMediationManager.Instance.LoadBannerAdx();
    }


    public void OnClickSetting()
    {
        settingContainer.Initialize(loadingUI);
    }

    public void StartSocialCloudSave()
    {
        // Does nothing unless the game service is already connected.
        if (SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.ConnectionSate != UM_ConnectionState.CONNECTED)
        {
            return;
        }

        loadingUI.SetActive(true);
        // The result is delivered by method name to EndSocialCloudSave on this object.
        GameCloudSaveManager.Instance.SaveToCloud(gameObject, "EndSocialCloudSave", true);
    }

    public void EndSocialCloudSave(string endCloudSaveResultDesc)
    {
        loadingUI.SetActive(false);
        // Confirming the dialog continues to whichever social screen was requested before login,
        // via moveSocialMenuAction.
        DialogController.CreateDialog(StringDatabase.GetString("UI_DialogTitleMessage"), endCloudSaveResultDesc, DialogController.DialogType.CONFIRM, moveSocialMenuAction);
    }

    public void OnShowLeaderboard()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            DialogController.CreateDialog(StringDatabase.GetString("UI_DialogTitleMessage"), StringDatabase.GetString("SYSTEM_MSG_UnableConnectNetwork"), DialogController.DialogType.CONFIRM);
            return;
        }

        // When not connected, the target is stored both as a method name for LoginManager and as a
        // delegate for the dialog after the cloud save.
        if (SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.ConnectionSate == UM_ConnectionState.CONNECTED)
        {
            StartShowLeaderboard();
        }
        else
        {
            moveSocialMenu = "StartShowLeaderboard";
            moveSocialMenuAction = StartShowLeaderboard;
            LoginManager.Instance.LoginCheck(loadingUI, gameObject, moveSocialMenu);
        }
    }

    public void StartShowLeaderboard()
    {
        SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.ShowLeaderBoardsUI();
    }

    public void OnShowAchievement()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            DialogController.CreateDialog(StringDatabase.GetString("UI_DialogTitleMessage"), StringDatabase.GetString("SYSTEM_MSG_UnableConnectNetwork"), DialogController.DialogType.CONFIRM);
            return;
        }

        if (SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.ConnectionSate == UM_ConnectionState.CONNECTED)
        {
            StartShowAchievement();
        }
        else
        {
            moveSocialMenu = "StartShowAchievement";
            moveSocialMenuAction = StartShowAchievement;
            LoginManager.Instance.LoginCheck(loadingUI, gameObject, moveSocialMenu);
        }
    }

    public void StartShowAchievement()
    {
        SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.ShowAchievementsUI();
    }

    /// <summary>
    /// Offline use shows a message and starts no ad; the cooldown flag gates the rest.
    /// </summary>
    public void ShowRewardedVideoAd()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            DialogController.CreateDialog(StringDatabase.GetString("UI_DialogTitleMessage"), StringDatabase.GetString("SYSTEM_MSG_UnableConnectNetwork"), DialogController.DialogType.CONFIRM);
            return;
        }

        if (isPossibleShowRewardVideo == false)
            return;


        loadingUI.SetActive(true);

        // The result fields are cleared so that a leftover success or price from an earlier ad
        // cannot be granted again.
        isRewardAdsSuccess = false;
        rewardVideoPrice = 0;

        // SetLoading is passed as a second callback; each call to it flips the overlay, so calls
        // must come in pairs to leave it in the state it started in.
        AdMobMediationManager.Instance.ShowRewardBasedVideo(OnAdCallback, SetLoading);
    }
    public void OnAdCallback(AdMobMediationManager.AdsResult adResult, string msg)
    {
        rewardAdsMsg = string.Empty;

        // A full view grants rewardVideoPrice as cash. A close without reward grants nothing and
        // leaves the cooldown untouched, so the button stays usable. Any other result counts as a
        // failure and grants rewardVideoFailPrice as gold, with the message saved for the dialog.
        if (adResult == AdMobMediationManager.AdsResult.Rewarded)
        {
            isRewardAdsSuccess = true;
            rewardVideoPrice = GameDataBase.GetInstance().rewardVideoPrice;

            StartCoroutine(AddRewardAds());
        }
        else if (adResult == AdMobMediationManager.AdsResult.Closed)
        {
            isRewardAdsSuccess = false;
            rewardVideoPrice = 0;
            loadingUI.SetActive(false);
        }
        else
        {
            rewardAdsMsg = msg;
            isRewardAdsSuccess = false;
            rewardVideoPrice = GameDataBase.GetInstance().rewardVideoFailPrice;

            StartCoroutine(AddRewardAds());
        }

        RewardAdsEndBGMCheck();
    }


    public IEnumerator AddRewardAds()
    {
        // The half-second pause runs before the cooldown is set and the balances change.
        yield return new WaitForSeconds(0.5f);

        isPossibleShowRewardVideo = false;

        // Restarting the cooldown here makes FixedUpdate resume, which swaps the free-coin button
        // back to the mini-game button.
        Common.mainUserInfo.SetShowRewardVideoTime(System.DateTime.UtcNow);

        if (isRewardAdsSuccess)
        {
            Common.mainUserInfo.SetUserCash(rewardVideoPrice, "ShowRewardVideoCash");
            FacebookManager.Instance.LogAppEvent("AD_Reward", "Free Reward", "Dia " + rewardVideoPrice.ToString(), isRewardAdsSuccess);
        }
        else if (!isRewardAdsSuccess && rewardVideoPrice > 0)
        {
            Common.mainUserInfo.SetUserGold(rewardVideoPrice, "ShowRewardVideoFailCoin");
            FacebookManager.Instance.LogAppEvent("AD_Reward", "Free Reward", "Coin " + rewardVideoPrice.ToString(), isRewardAdsSuccess);
        }

        UpdateGoldCashMenu();

        // Offline from the game service, the result dialog appears at once; when connected, the
        // new balance is saved to the cloud first and RewardAdsEndCloudSave shows the dialog with
        // the save result appended.
        if (SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.ConnectionSate != UM_ConnectionState.CONNECTED)
        {
            loadingUI.SetActive(false);

            if (isRewardAdsSuccess)
            {
                DialogController.CreateDialog(StringDatabase.GetString("UI_AdRewardSuccessTitle")
                                    , string.Format(StringDatabase.GetString("UI_AdRewardSuccessCashDesc")
                                    , Assets.Scripts.Util.FMUtil.FormatComma(rewardVideoPrice))
                                    , DialogController.DialogType.CONFIRM);
            }
            else if ((!isRewardAdsSuccess) && (rewardVideoPrice > 0))
            {
                DialogController.CreateDialog(StringDatabase.GetString("UI_VideoAdFailTitle")
                                , string.Format(StringDatabase.GetString("UI_VideoAdFailDesc")
                                , Assets.Scripts.Util.FMUtil.FormatComma(rewardVideoPrice))
                                + "\n\n" + rewardAdsMsg
                                , DialogController.DialogType.CONFIRM);
            }
        }
        else
        {
            GameCloudSaveManager.Instance.SaveToCloud(gameObject, "RewardAdsEndCloudSave", true);
        }
    }

    public void RewardAdsEndCloudSave(string endCloudSaveResultDesc)
    {
        loadingUI.SetActive(false);

        // The else branch covers every non-success result, including a failure price of 0, and
        // appends the saved ad message.
        if (isRewardAdsSuccess)
        {
            DialogController.CreateDialog(StringDatabase.GetString("UI_AdRewardSuccessTitle")
                        , string.Format(StringDatabase.GetString("UI_AdRewardSuccessCashDesc")
                        , Assets.Scripts.Util.FMUtil.FormatComma(rewardVideoPrice)) + " \n" + endCloudSaveResultDesc
                        , DialogController.DialogType.CONFIRM);
        }
        else
        {
            DialogController.CreateDialog(StringDatabase.GetString("UI_VideoAdFailTitle")
                        , string.Format(StringDatabase.GetString("UI_VideoAdFailDesc")
                        , Assets.Scripts.Util.FMUtil.FormatComma(rewardVideoPrice)) + " \n" + endCloudSaveResultDesc
                        + "\n\n" + rewardAdsMsg
                        , DialogController.DialogType.CONFIRM);
        }
    }

    public void RewardAdsEndBGMCheck()
    {
    }

    public void SetLoading()
    {
        if (loadingUI.gameObject.activeInHierarchy == true)
        {
            loadingUI.SetActive(false);
        }
        else
        {
            loadingUI.SetActive(true);
        }
        
    }

    void OnConfirmApplicationQuit()
    {
        // Disposes each thread object of the current process, then Kill ends the process at once.
        foreach (ProcessThread thread in System.Diagnostics.Process.GetCurrentProcess().Threads)
        {
            thread.Dispose();
        }

        System.Diagnostics.Process.GetCurrentProcess().Kill();

        Application.Quit();
    }

#region ADMOB

    #region ADMOB_INTERSTITIAL

    /// <summary>
    /// Runs when an interstitial started in EnterLobby finishes; it removes the overlay that was
    /// blocking input meanwhile.
    /// </summary>
    public void CloseInterstitial()
    {

        loadingUI.SetActive(false);
    }

    #endregion

#endregion

    //Lobby Menu UnLock

    public void CheckButtomMenuUnLock()
    {
        // Uses the same thresholds as OnClickedMainButton, so a visible lock overlay matches a
        // refused click. For example, with multiEasyUnLockStageIndex 5 and currentStageIndex 3,
        // the overlay stays and its label reads the localized stage word followed by " 5".
        if(Common.mainUserInfo.currentStageIndex >= GameDataBase.GetInstance().multiEasyUnLockStageIndex)
        {
            multiUnlock.SetActive(false);
        }
        else
        {
            multiUnlock.SetActive(true);
            multiUnlock.transform.Find("UnLockStageLabel").GetComponent<UILabel>().text = StringDatabase.GetString("UI_Stage") + " "
                                                                        + GameDataBase.GetInstance().multiEasyUnLockStageIndex;
        }
        
        if (Common.mainUserInfo.currentStageIndex >= GameDataBase.GetInstance().shopMenuUnLockStageIndex)
        {
            shopUnlock.SetActive(false);
        }
        else
        {
            shopUnlock.SetActive(true);
            shopUnlock.transform.Find("UnLockStageLabel").GetComponent<UILabel>().text = StringDatabase.GetString("UI_Stage") + " "
                                                                        + GameDataBase.GetInstance().shopMenuUnLockStageIndex;
        }

    }
}
