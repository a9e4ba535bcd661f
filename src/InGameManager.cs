/*
 * Runs one match scene of a kick-at-targets football game, in single-stage, mini-game or
 * multiplayer mode with an AI rival. Awake prepares shared state in Common, loads or finds the
 * stage, and sets flags and HUD. Start places the players and may run a timed tutorial. Each kick
 * then runs KickStartBall, and three seconds later KickEndBall either re-arms the player or calls
 * EndProcess. In multiplayer, Update fires a rival kick on a countdown and calls MultiEndProcess
 * when the timer runs out. The isEndGame flag guards every scoring and reset path, and ad
 * callbacks route through shared reward fields before granting gold or a continue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Util;

public class InGameManager : MonoBehaviour
{
    /// <summary>
    /// Backing field for Instance, assigned in Awake; it stays null until this scene's Awake has
    /// run.
    /// </summary>
    private static InGameManager _instance;
    public PlayerController playerController;
    public PlayerController rivalPlayerController;
    public Camera mainCamera;
    public Camera uiCamera;

    public UIRoot uiRoot;
    public UIAnchor topAnchor;
    public UIAnchor topLeftAnchor;
    public UIAnchor topRightAnchor;
    public UIAnchor bottomLeftAnchor;
    public UIAnchor multiTopInfotopLeftAnchor;
    public UIAnchor multiTopInfotoptopRightAnchor;


    /// <summary>
    /// Starts true so Update keeps the kick controller disabled until ReadyControl, or Start's
    /// non-tutorial branch, clears it.
    /// </summary>
    private bool isPlayTutorial = true;

    /// <summary>
    /// Set by EndProcess and MultiEndProcess; cleared by Start and by the continue paths. While
    /// set, scoring, kick handling, rival resets and Update's game logic all return early.
    /// </summary>
    public bool isEndGame;

    public SkinnedMeshRenderer[] home_flags;
    public SkinnedMeshRenderer[] away_flags;

    public StadiumBannerController stadiumBannerController;
    public Transform victoryPlayerPos;
    public Transform defeatPlayerPos;

    public GameObject multiResultObjectGroup;
    public GameObject multiPreScoreObjectGroup;
    public GameObject loadingUI;
    public TimmerController timmerController;
    public CareerTopInfoController topInfoController;
    public MovePlayerLimitUIController movePlayerLimitController;
    public GameObject movePlayerLimitTimeOutUI;
    public GameObject pauseGameGroup;
    public SingleResultController singleResultController;
    public MultiResultController multiResultController;

    public StageController stageController;
    public GameObject systemMessage;

    public GameObject pauseButton;
    public ChageDiaCoinController chargePopupController; // 팝업창

    public GameObject bonusAlret;

    public GameObject tutorial_basicKick;
    public GameObject tutorial_curveKick;
    public GameObject tutorial_cornerPoint;
    public GameObject tutorial_BreakRing;
    public GameObject tutorial_kickSpeed;

    public float curvedDistanceMulti = 1f;


    #region Rival AI

    /// <summary>
    /// Seconds between a rival kick and RivalReset; Awake sets it only for the multiplayer modes,
    /// so it stays 0 otherwise.
    /// </summary>
    private float rivalKickDelayTime;

    /// <summary>
    /// Countdown to the next rival kick, lowered every frame in Update and refilled to
    /// rivalKickDelayTime + 0.5 after each kick.
    /// </summary>
    private float remainKickTime = 2f;

    #endregion

    /// <summary>
    /// Failure text from the last rewarded-ad attempt, appended to the failure dialogs in
    /// AddRewardAds and RewardAdsEndCloudSave.
    /// </summary>
    string rewardAdsMsg = string.Empty;
    /// <summary>
    /// Shared between the rewarded-ad callbacks and the coroutines they start; it picks the success
    /// or failure dialog and is sent with the analytics event.
    /// </summary>
    bool isRewardAdsSuccess = false;
    /// <summary>
    /// Bonus gold to grant after the stage-clear reward ad. It is computed in OnRewardAdCallback
    /// and paid in AddRewardAds.
    /// </summary>
    int rewardVideoPrice = 0;

    public static InGameManager Instance
    {
        get
        {
            return _instance;
        }
        set
        {
            _instance = value;
        }
    }

    /// <summary>
    /// Runs before Start. It adjusts layout, fills Common with a default user, rival and stage when
    /// they are missing, and charges the multiplayer entry fee. It then finds or spawns the stage
    /// and sets the flags, HUD and time scale.
    /// </summary>
    void Awake()
    {
        // 아이폰 X Sied Margin
        if (PlatformToolsManager.Instance.isiPhoneXDevice)
        {
            // Scales the UI by width instead of height on that device, then pushes the top anchors
            // down and the bottom anchor up by 100 pixels.
            uiRoot.fitWidth = true;
            uiRoot.fitHeight = false;

            topAnchor.pixelOffset = new Vector2(0, -100);
            topLeftAnchor.pixelOffset = new Vector2(0, -100);
            topRightAnchor.pixelOffset = new Vector2(0, -100);
            bottomLeftAnchor.pixelOffset = new Vector2(0, 100);

            multiTopInfotopLeftAnchor.pixelOffset = new Vector2(0, -100);
            multiTopInfotoptopRightAnchor.pixelOffset = new Vector2(0, -100);


            //RUSA 튜토리얼 관련 UI 애니메이션 Y축 조정
            tutorial_basicKick.transform.localScale = new Vector3(1f, 1.2f, 1f);
            // Stretches the tutorial parent by 1.2 on Y and the Start/End children by 1.2 on X, so
            // each child ends up scaled 1.2 on both axes.
            tutorial_basicKick.transform.Find("Start").gameObject.transform.localScale = new Vector3(1.2f, 1f, 1f);
            tutorial_basicKick.transform.Find("End").gameObject.transform.localScale = new Vector3(1.2f, 1f, 1f);

            tutorial_curveKick.transform.localScale = new Vector3(1f, 1.2f, 1f);
            tutorial_curveKick.transform.Find("Start").gameObject.transform.localScale = new Vector3(1.2f, 1f, 1f);
            tutorial_curveKick.transform.Find("End").gameObject.transform.localScale = new Vector3(1.2f, 1f, 1f);

            tutorial_cornerPoint.transform.localScale = new Vector3(1f, 1.2f, 1f);
            tutorial_cornerPoint.transform.Find("Target").gameObject.transform.localScale = new Vector3(1.2f, 1f, 1f);
            tutorial_cornerPoint.transform.Find("CornerTargets").gameObject.transform.localScale = new Vector3(1f, 0.8f, 1f);
            tutorial_cornerPoint.transform.Find("CornerTargets").gameObject.transform.localPosition = new Vector3(0, 30f, 0f);

            tutorial_basicKick.transform.Find("Anchor").GetComponent<UIAnchor>().pixelOffset = new Vector2(0, 100);
            tutorial_curveKick.transform.Find("Anchor").GetComponent<UIAnchor>().pixelOffset = new Vector2(0, 100);
            tutorial_cornerPoint.transform.Find("Anchor").GetComponent<UIAnchor>().pixelOffset = new Vector2(0, 100);
            tutorial_BreakRing.transform.Find("Anchor").GetComponent<UIAnchor>().pixelOffset = new Vector2(0, 100);
            tutorial_kickSpeed.transform.Find("Anchor").GetComponent<UIAnchor>().pixelOffset = new Vector2(0, 100);
        }


        // With no user info loaded yet, this initializes prefs, strings and game data and builds a
        // local user, so the scene can run on its own.
        if (Common.mainUserInfo == null)
        {
            Application.targetFrameRate = 45;

            Prefs.Initialize();
            StringDatabase.Initialize();
            GameDataBase.GetInstance().Initialize();
            GameDataBase.GetInstance().LoadData();

            Common.mainUserInfo = new UserInfo();
            Common.mainUserInfo.LoadData();

            Common.mainUserInfo.userUUID = "Player1";
            Common.mainUserInfo.countryCode = "KR";
        }

        // Removes any banner ad and preloads an interstitial ad, which OnRestartButton and
        // OnNextStage may show later.
        AdMobMediationManager.Instance.DestroyBanner();
        AdMobMediationManager.Instance.LoadInterstitialAdx();

        switch (Common.gamePlayMode)
        {
            case GamePlayMode.Multi_0:
            case GamePlayMode.Multi_1:
            case GamePlayMode.Multi_2:
            case GamePlayMode.Multi_3:
            case GamePlayMode.Multi_4:
                // Rival kicks are spaced 3.5 s apart, and Update adds 0.5 s to get its 4 s
                // countdown.
                rivalKickDelayTime = 3.5f;
                break;
        }

        remainKickTime = 2f;

        // Takes the betting price from the player's gold as soon as a multiplayer match scene
        // loads, tagged with the mode name.
        if (Common.gamePlayMode >= GamePlayMode.Multi_0 && Common.gamePlayMode <= GamePlayMode.Multi_4)
        {
            Common.mainUserInfo.SetUserGold(NetworkManager.Instance.bettingPrice * -1, Common.gamePlayMode + "_BettingPrice");
            FacebookManager.Instance.LogAppEventBuyItem("MultiStartEntryFee", Common.gamePlayMode.ToString(), Common.gamePlayMode.ToString(), NetworkManager.Instance.bettingPrice);
        }

        // When no rival has been set for a multiplayer match, this builds a local opponent with
        // random cosmetics and a fixed three-unit stage.
        if (Common.rivalUserInfo == null && Common.gamePlayMode >= GamePlayMode.Multi_0 && Common.gamePlayMode <= GamePlayMode.Multi_4)
        {
            Common.rivalUserInfo = new UserInfo();
            Common.rivalUserInfo.userUUID = "Player2";
            Common.rivalUserInfo.countryCode = "North-Korea";

            ItemData[] items = GameDataBase.GetInstance().GetItemDatasByPartstype(PlayerPartsType.Ball);
            // Random.Range with int bounds excludes the maximum, so each index falls inside its
            // item list. An empty list would give index 0.
            Common.rivalUserInfo.equipItemIndexs[(int)PlayerPartsType.Ball] = UnityEngine.Random.Range(0, items.Length);
            items = GameDataBase.GetInstance().GetItemDatasByPartstype(PlayerPartsType.Hair);
            Common.rivalUserInfo.equipItemIndexs[(int)PlayerPartsType.Hair] = UnityEngine.Random.Range(0, items.Length);
            items = GameDataBase.GetInstance().GetItemDatasByPartstype(PlayerPartsType.Glasses);
            Common.rivalUserInfo.equipItemIndexs[(int)PlayerPartsType.Glasses] = UnityEngine.Random.Range(0, items.Length);
            items = GameDataBase.GetInstance().GetItemDatasByPartstype(PlayerPartsType.Top);
            Common.rivalUserInfo.equipItemIndexs[(int)PlayerPartsType.Top] = UnityEngine.Random.Range(0, items.Length);
            items = GameDataBase.GetInstance().GetItemDatasByPartstype(PlayerPartsType.Bottom);
            Common.rivalUserInfo.equipItemIndexs[(int)PlayerPartsType.Bottom] = UnityEngine.Random.Range(0, items.Length);
            items = GameDataBase.GetInstance().GetItemDatasByPartstype(PlayerPartsType.Socks);
            Common.rivalUserInfo.equipItemIndexs[(int)PlayerPartsType.Socks] = UnityEngine.Random.Range(0, items.Length);
            items = GameDataBase.GetInstance().GetItemDatasByPartstype(PlayerPartsType.Shoes);
            Common.rivalUserInfo.equipItemIndexs[(int)PlayerPartsType.Shoes] = UnityEngine.Random.Range(0, items.Length);
            Common.rivalUserInfo.equipItemIndexs[(int)PlayerPartsType.Body] = UnityEngine.Random.Range(0, Common.skinColors.Length);
            Common.rivalUserInfo.equipItemIndexs[(int)PlayerPartsType.HairColor] = UnityEngine.Random.Range(0, Common.hairColors.Length);

            Common.currentStageData = new StageData();
            // Forces the mode to Multi_0. The index formula below then yields 100000, which maps
            // to the Multi_0 stage prefab.
            Common.gamePlayMode = GamePlayMode.Multi_0;
            Common.currentStageData.limitTime = 3;
            Common.currentStageData.index = Common.gamePlayMode - GamePlayMode.Multi_0 + 100000;
            Common.currentStageData.score0 = 100000;
            Common.currentStageData.score1 = 200000;
            Common.currentStageData.score2 = 300000;
        }

        _instance = this;

        Common.currentScene = ScenePosition.InGame;

        // A stage already in the scene wins over loading one. Its object name must have the form
        // Prefix_N, for example "Stage_7", which gives index 7; in Single_Stage that index
        // replaces the current stage data.
        stageController = (StageController)FindObjectOfType(typeof(StageController));
        if (stageController != null)
        {
            var index = System.Int32.Parse(stageController.gameObject.name.Split('_')[1]);
            if (Common.gamePlayMode == GamePlayMode.Single_Stage)
            {
                Common.currentStageData = GameDataBase.GetInstance().stageDatase[index];
            }
        }
        else
        {
            GameObject selectStage = null;
            if (Common.gamePlayMode == GamePlayMode.Single_Stage)
            {
                // Each mode subtracts its own index offset to build the prefab path. For example,
                // mini index 10003 gives "Stage_Mini_3" and multiplayer index 100002 gives
                // "Multi_2".
                selectStage = Common.ResourceLoad("Prefabs/Stage/Stage_" + Common.currentStageData.index, FileType.prefab) as GameObject;
            }
            else if (Common.gamePlayMode == GamePlayMode.Single_Mini)
            {
                selectStage = Common.ResourceLoad("Prefabs/Stage/Stage_Mini_" + (Common.currentStageData.index - 10000), FileType.prefab) as GameObject;
            }
            else if (Common.gamePlayMode >= GamePlayMode.Multi_0 && Common.gamePlayMode <= GamePlayMode.Multi_4)
            {
                selectStage = Common.ResourceLoad("Prefabs/Stage/Multi_" + (Common.currentStageData.index - 100000), FileType.prefab) as GameObject;
            }
            // Swaps the prefab reference for the scene instance so that stageController belongs to
            // the live object.
            selectStage = Instantiate(selectStage, Vector3.zero, Quaternion.identity);

            stageController = selectStage.GetComponent<StageController>();
        }

        playerController.ResetCurrentData();

        string homeFlag = string.Empty;
        string awayFlag = string.Empty;

        // Multiplayer shows each player's country flag. Mini shows the user's flag on both sides.
        // Stages show the stage group's flag against the user's.
        if (Common.gamePlayMode >= GamePlayMode.Multi_0 && Common.gamePlayMode <= GamePlayMode.Multi_4)
        {
            homeFlag = CountryCodeDatabase.GetNationalFlagName(Common.mainUserInfo.countryCode);
            awayFlag = CountryCodeDatabase.GetNationalFlagName(Common.rivalUserInfo.countryCode);
        }
        else if (Common.gamePlayMode == GamePlayMode.Single_Mini)
        {
            awayFlag = homeFlag = CountryCodeDatabase.GetNationalFlagName(Common.userCountryCode);
        }
        else
        {
            homeFlag = GameDataBase.GetInstance().stageGroupDatase[Common.currentStageData.group].flagName;
            awayFlag = CountryCodeDatabase.GetNationalFlagName(Common.userCountryCode);
        }

        for (int i = 0; i < home_flags.Length; i++)
        {
            home_flags[i].material.mainTexture = Common.ResourceLoad("Graphics/Texture/WorldFlags/" + homeFlag, FileType.prefab) as Texture;
            // When the flag texture does not load, stages with index 14 or below fall back to
            // "Meltatix" and all others to "none". Note that this fallback path has no slash
            // before the file name, unlike the primary path.
            if (null == home_flags[i].material.mainTexture)
                home_flags[i].material.mainTexture = Common.ResourceLoad("Graphics/Texture/WorldFlags" + ((int)Common.currentStageData.index <= 14 ? "/Meltatix" : "/none"), FileType.prefab) as Texture;
        }

        for (int i = 0; i < away_flags.Length; i++)
        {
            away_flags[i].material.mainTexture = Common.ResourceLoad("Graphics/Texture/WorldFlags/" + awayFlag, FileType.prefab) as Texture;
            if (null == away_flags[i].material.mainTexture)
                away_flags[i].material.mainTexture = Common.ResourceLoad("Graphics/Texture/WorldFlags" + ((int)Common.currentStageData.index <= 14 ? "/Meltatix" : "/none"), FileType.prefab) as Texture;
        }

        // The HUD and timer are built from the stage data chosen above, so they must come after
        // the stage lookup that can replace Common.currentStageData.
        topInfoController.Initialize(Common.currentStageData);
        timmerController.Initialize(Common.currentStageData.limitTime);

        pauseGameGroup.SetActive(false);

        // Pausing is offered only in the two single modes; multiplayer has no pause button.
        pauseButton.SetActive(Common.gamePlayMode == GamePlayMode.Single_Mini || Common.gamePlayMode == GamePlayMode.Single_Stage);

        // Resets the time scale, since a pause or an earlier scene may have left it at 0, which
        // would freeze WaitForSeconds and Invoke timers.
        Time.timeScale = 1f;

        multiResultObjectGroup.SetActive(false);
    }

    /// <summary>
    /// Callback handed to movePlayerLimitController. It fires when the player runs out of time to
    /// kick, costs one ball like a real kick, and schedules the same 3 s KickEndBall check.
    /// </summary>
    private void EndLimitTimeout()
    {
        // 제한 시간 초과.

        playerController.kickController.isEnableController = false;

        playerController.animator.Play("Defeat_MoveLimit");

        UIHelper.ResetForwardTweener(movePlayerLimitTimeOutUI, true);
        movePlayerLimitTimeOutUI.SetActive(true);

        // Only lowers the count while it is positive, so the remaining balls never go below zero.
        if (playerController.remainBall > 0)
            topInfoController.SetRemainBallCount(--playerController.remainBall);

        playerController.kickController.KickControllCancel();

        Invoke("KickEndBall", 3);

    }

    /// <summary>
    /// Runs after every Awake. It starts the ambient sound, resets the targets, places and
    /// initializes the players for the mode, and chooses the tutorial for fixed stage indexes. It
    /// also sets the interstitial ad threshold.
    /// </summary>
    void Start()
    {
        SoundManager.Instance.StopBGM();
        SoundManager.Instance.PlaySFX("Env_Stadium", 0f, true);

        AdMobMediationManager.Instance.DestroyBanner();


        loadingUI.SetActive(false);

        isEndGame = false;

        stageController.OnResetTarget();

        // The move-limit UI follows the current target that OnResetTarget just chose, so the reset
        // has to come first.
        movePlayerLimitController.Initilaize(stageController.currentTargetControler, playerController, EndLimitTimeout);


        if (Common.gamePlayMode == GamePlayMode.Single_Stage || Common.gamePlayMode == GamePlayMode.Single_Mini)
        {
            playerController.transform.position = stageController.GetPlayerPosition();

            playerController.Initialize(Common.mainUserInfo);

            stageController.ResetGoalKeeper(playerController.transform.position);

            // Stage indexes 0, 18, 15, 30 and 6 each show one tutorial animation. Control is given
            // back by ReadyControl after that animation's delay, or sooner through OnSkipTutorial.
            if (Common.currentStageData.index == 0)
            {//Basic Kick
                tutorial_basicKick.SetActive(true);
                Invoke("ReadyControl", 10.8f);
            }
            else if (Common.currentStageData.index == 18)
            {//Curve Kick
                tutorial_curveKick.SetActive(true);
                Invoke("ReadyControl", 6f);
            }
            else if (Common.currentStageData.index == 15)
            {//Corner Shoot
                tutorial_cornerPoint.SetActive(true);
                Invoke("ReadyControl", 7.9f);
            }
            else if (Common.currentStageData.index == 30)
            {//Break Reeng
                tutorial_BreakRing.SetActive(true);
                Invoke("ReadyControl", 6.43f);
            }
            else if (Common.currentStageData.index == 6)
            {//Speed Count Count
                tutorial_kickSpeed.SetActive(true);
                Invoke("ReadyControl", 19.5f);
            }
            else
            {
                tutorial_basicKick.SetActive(false);
                tutorial_curveKick.SetActive(false);
                tutorial_cornerPoint.SetActive(false);
                tutorial_kickSpeed.SetActive(false);
                tutorial_BreakRing.SetActive(false);

                // No tutorial here, so control is enabled at once and the camera field of view is
                // set right away.
                playerController.kickController.isEnableController = true;
                isPlayTutorial = false;
                ChangeCameraFieldView();
            }
            rivalPlayerController.gameObject.SetActive(false);

            
        }
        else if (Common.gamePlayMode >= GamePlayMode.Multi_0 && Common.gamePlayMode <= GamePlayMode.Multi_4)
        {
            playerController.transform.position = stageController.GetPlayerPosition();
            rivalPlayerController.transform.position = stageController.GetRivalPlayerPosition();

            rivalPlayerController.gameObject.SetActive(true);

            playerController.Initialize(Common.mainUserInfo);
            rivalPlayerController.Initialize(Common.rivalUserInfo);

            // Multiplayer never runs a tutorial, so control is not blocked by Update's tutorial
            // check.
            isPlayTutorial = false;

        }

        SoundManager.Instance.PlaySFX("Whistle");

        // Counts games toward the interstitial threshold that OnRestartButton and OnNextStage
        // compare against.
        GameManager.Instance.showedInterstitialAdCount++;


        // When the network layer reports the player has left the room, the match is forfeited at
        // once. The player's score drops to 0, the rival gets 10–50 if it has nothing, the timer
        // is zeroed and a notice is shown.
        if (NetworkManager.Instance.isLeftRoom == true && Common.gamePlayMode >= GamePlayMode.Multi_0 && Common.gamePlayMode <= GamePlayMode.Multi_4)
        {
            playerController.currentScore = 0;
            if (rivalPlayerController.currentScore <= 0)
                rivalPlayerController.currentScore = new int[] { 10, 20, 30, 40, 50 }[UnityEngine.Random.Range(0, 5)];
            timmerController.currentRemainTime = 0f;


            DialogController.CreateDialog(StringDatabase.GetString("UI_DialogTitleMessage"), StringDatabase.GetString("SYSTEM_MSG_BattleRoomOut"), DialogController.DialogType.CONFIRM);
        }


        //Single 모드의 Interstitial AD Show Count 값 변경

        if (Common.currentStageData.index >= 30)
        {
            // Stages from index 30 up show an interstitial from the first counted game; earlier
            // stages wait for two.
            GameDataBase.GetInstance().interstitialAdGameCount = 1; // 클리어 스테이지 이후, 대기(1)
        }
        else
        {
            GameDataBase.GetInstance().interstitialAdGameCount = 2; // 클리어 스테이지까지, (2)
        }
    }

    //RUSA 튜토리얼(시작 터치 함수)
    void ReadyControl()
    {
        // Cancels any other pending ReadyControl calls, so a skip followed by the original timer
        // does not run this twice.
        CancelInvoke("ReadyControl");
        isPlayTutorial = false;
        playerController.kickController.isEnableController = true;
        ChangeCameraFieldView();
    }

    /// <summary>
    /// Widens the view on tall screens. For example, 2340/1080 ≈ 2.17 is above 17/9 ≈ 1.89, so it
    /// uses 70; 1920/1080 ≈ 1.78 uses 60.
    /// </summary>
    void ChangeCameraFieldView()
    {
        if (((float)Screen.height / (float)Screen.width) > (17.0f / 9.0f))
        {
            mainCamera.fieldOfView = 70;
        }
        else
        {
            mainCamera.fieldOfView = 60;
        }
    }

    /// <summary>
    /// Toggles the pause panel and stops or restarts game time with it. Kicking is turned off while
    /// paused and back on when resuming, even if it was off before the pause.
    /// </summary>
    public void OnPauseButton()
    {
        if (!pauseGameGroup.activeInHierarchy)
        {
            pauseGameGroup.SetActive(true);
            // A time scale of 0 freezes the timer, Invoke-scheduled calls and scaled
            // WaitForSeconds until the game resumes.
            Time.timeScale = 0f;
            //RUSA 슛 모드 중지 체크 추가.
            playerController.kickController.isEnableController = false;
        }
        else
        {
            pauseGameGroup.SetActive(false);
            Time.timeScale = 1f;
            //RUSA 슛 모드 비활성화시 체크 해제.
            playerController.kickController.isEnableController = true;
        }
        playerController.playerBall.StopShakeCamera();
    }

    /// <summary>
    /// Mini always shows an interstitial before restarting. Stages show one only when the game
    /// count has reached the threshold and the review popup count is positive; otherwise the
    /// restart happens at once.
    /// </summary>
    public void OnRestartButton()
    {
        if (Common.gamePlayMode == GamePlayMode.Single_Mini || (GameManager.Instance.showedInterstitialAdCount >= GameDataBase.GetInstance().interstitialAdGameCount && Prefs.GetInt(PrefsKeys.ReviewPopupShowCount) > 0))
        {
            loadingUI.SetActive(true);
            // Time is unpaused before the ad so the scene-loading coroutine in the callback can
            // run.
            Time.timeScale = 1f;

            // Uses the Adx interstitial when one has been loaded, and the standard one otherwise.
            // Both call EndAdmobGameRestart when they finish.
            if (AdMobMediationManager.Instance._Interstitial_Adx != null)
                AdMobMediationManager.Instance.ShowInterstitialAdx(EndAdmobGameRestart);
            else
                AdMobMediationManager.Instance.ShowInterstitial(EndAdmobGameRestart);
            Debug.Log(">>>>>>>>>>>>>>>>>>>>>>>>>>>> Restart Stage Show Interstitial");
        }
        else
        {
            EndAdmobGameRestart();
        }
    }

    public void EndAdmobGameRestart()
    {
        StartCoroutine(RestartGame());
    }

    public void OnExitGame()
    {
        StartCoroutine(ExitGame());
    }

    /// <summary>
    /// Hides every tutorial and hands control back after 0.2 s through ReadyControl, which also
    /// cancels the original delayed call.
    /// </summary>
    public void OnSkipTutorial()
    {
        tutorial_basicKick.SetActive(false);
        tutorial_curveKick.SetActive(false);
        tutorial_cornerPoint.SetActive(false);
        tutorial_BreakRing.SetActive(false);
        tutorial_kickSpeed.SetActive(false);
        Invoke("ReadyControl", 0.2f);
    }

    /// <summary>
    /// Paid continue after a result screen. Lacking enough cash, the player is offered the charge
    /// popup; otherwise a confirm dialog describes the added balls, plus time for timed stages, and
    /// runs the continue on confirm.
    /// </summary>
    public void OnSpecialContinueGame()
    {
        if (Common.stageContinueCashValue > Common.mainUserInfo.GetUserCash())
        {
            DialogController.CreateDialog(StringDatabase.GetString("UI_DialogTitleMessage"), StringDatabase.GetString("UI_NotEnoughCashDesc"), DialogController.DialogType.CONFIRM_CANCEL, () => {
                UIHelper.ResetForwardTweener(chargePopupController.gameObject, true);
                chargePopupController.gameObject.SetActive(true);
            });
            return;
        }

        System.Action confirmEvent = () =>
        {
			// Cash is taken only after the player confirms, not when the dialog opens.
			Common.mainUserInfo.SetUserCash(Common.stageContinueCashValue * -1, "StageContinueGame");

			FacebookManager.Instance.LogAppEvent("Dia_Continue_Game", "ContinueGame", "ContinueGame", true);

			playerController.remainBall += Common.stageContinueAddBall;
			topInfoController.SetRemainBallCount(playerController.remainBall);

			// A stage with limitTime 0 is untimed, so its timer is left alone; a timed stage
			// restarts its timer with the continue's time.
			if (Common.currentStageData.limitTime > 0)
				timmerController.Initialize(Common.stageContinueAddTime);

			singleResultController.CloseResult();
			playerController.kickController.isEnableController = true;
			// Clearing the end flag re-enables the checks in Update, KickEndBall and AddScore; the
			// targets, move limit and player position are then reset as in KickEndBall.
			isEndGame = false;
			playerController.KickReadyPlayer();
			stageController.OnResetTarget();
			movePlayerLimitController.Initilaize(stageController.currentTargetControler, playerController, EndLimitTimeout);
			playerController.transform.position = stageController.GetPlayerPosition();

			playerController.kickController.isEnableController = true;
			movePlayerLimitTimeOutUI.SetActive(false);
			movePlayerLimitController.ResetLimitUIController();

		};

		string message = string.Empty;
		if (Common.currentStageData.limitTime > 0)
		{
			message = string.Format(StringDatabase.GetString("UI_GameContinueDescAddTime"), Common.stageContinueAddBall, Common.stageContinueAddTime);
		}
		else
		{
			message = string.Format(StringDatabase.GetString("UI_GameContinueDesc"), Common.stageContinueAddBall);
		}
        DialogController.CreateDialog(StringDatabase.GetString("UI_DialogTitleMessage"), message, DialogController.DialogType.CONFIRM_CANCEL, confirmEvent);
    }

    /// <summary>
    /// Ad-funded continue. After the player confirms, a rewarded video plays; SetLoading is the ad
    /// manager's second callback, and OnContinueGameAdCallback decides the outcome.
    /// </summary>
    public void OnSpecialViewADContinueGame()
    {
        System.Action confirmEvent = () =>
        {
            loadingUI.SetActive(true);

            isRewardAdsSuccess = false;
            AdMobMediationManager.Instance.ShowRewardBasedVideo(OnContinueGameAdCallback, SetLoading);
        };

        string message = string.Empty;
        if (Common.currentStageData.limitTime > 0)
        {
            message = string.Format(StringDatabase.GetString("UI_GameContinueDescAddTime"), Common.ad_stageContinueAddBall, Common.ad_stageContinueAddTime);
        }
        else
        {
            message = string.Format(StringDatabase.GetString("UI_GameContinueDesc"), Common.ad_stageContinueAddBall);
        }
        DialogController.CreateDialog(StringDatabase.GetString("UI_DialogTitleMessage"), message, DialogController.DialogType.CONFIRM_CANCEL, confirmEvent);
    }
    /// <summary>
    /// Only a Rewarded result grants the continue. Closed and any other result hide the loading UI,
    /// and only other results show a failure dialog with the ad message.
    /// </summary>
    public void OnContinueGameAdCallback(AdMobMediationManager.AdsResult adResult, string msg)
    {
        if (adResult == AdMobMediationManager.AdsResult.Rewarded)
        {
            isRewardAdsSuccess = true;
            StartCoroutine(ContinueGameAds());
        }
        else if (adResult == AdMobMediationManager.AdsResult.Closed)
        {
            loadingUI.SetActive(false);
            isRewardAdsSuccess = false;
            RewardAdsEndBGMCheck();
        }
        else
        {
            loadingUI.SetActive(false);
            isRewardAdsSuccess = false;
            RewardAdsEndBGMCheck();
            DialogController.CreateDialog(StringDatabase.GetString("UI_VideoAdFailTitle"), StringDatabase.GetString("UI_VideoAdFailContinueGameDesc") + "\n\n" + msg, DialogController.DialogType.CONFIRM);
        }
    }
    /// <summary>
    /// Applies the ad continue after a 0.5 s scaled wait, with the same steps as the paid continue
    /// but using the ad ball and time amounts.
    /// </summary>
    public IEnumerator ContinueGameAds()
    {
        yield return new WaitForSeconds(0.5f);

        loadingUI.SetActive(false);

        RewardAdsEndBGMCheck();
		FacebookManager.Instance.LogAppEvent("AD_Continue_Game", "ContinueGame", "ContinueGame", isRewardAdsSuccess);

        playerController.remainBall += Common.ad_stageContinueAddBall;
        topInfoController.SetRemainBallCount(playerController.remainBall);

        if (Common.currentStageData.limitTime > 0)
            timmerController.Initialize(Common.ad_stageContinueAddTime);

        singleResultController.CloseResult();
        playerController.kickController.isEnableController = true;
        isEndGame = false;
        playerController.KickReadyPlayer();
        stageController.OnResetTarget();
        movePlayerLimitController.Initilaize(stageController.currentTargetControler, playerController, EndLimitTimeout);
        playerController.transform.position = stageController.GetPlayerPosition();

        playerController.kickController.isEnableController = true;
        movePlayerLimitTimeOutUI.SetActive(false);
        movePlayerLimitController.ResetLimitUIController();
    }

    /// <summary>
    /// Same interstitial rule as OnRestartButton, without Mini's always-show case, before moving to
    /// the next stage.
    /// </summary>
    public void OnNextStage()
    {
        if (GameManager.Instance.showedInterstitialAdCount >= GameDataBase.GetInstance().interstitialAdGameCount && Prefs.GetInt(PrefsKeys.ReviewPopupShowCount) > 0)
        {
            loadingUI.SetActive(true);
            Time.timeScale = 1f;

            if (AdMobMediationManager.Instance._Interstitial_Adx != null)
                AdMobMediationManager.Instance.ShowInterstitialAdx(EndAdmobNextStage);
            else
                AdMobMediationManager.Instance.ShowInterstitial(EndAdmobNextStage);
            Debug.Log(">>>>>>>>>>>>>>>>>>>>>>>>>>>> NextStage Stage Show Interstitial");
        }
        else
        {
            EndAdmobNextStage();
        }
    }

    /// <summary>
    /// Moves to the next stage record by index. The index + 1 entry must exist in stageDatase, or
    /// the lookup fails.
    /// </summary>
    public void EndAdmobNextStage()
    {
        Common.currentStageData = GameDataBase.GetInstance().stageDatase[Common.currentStageData.index + 1];
        StartCoroutine(RestartGame());
    }

    /// <summary>
    /// Leaves a multiplayer match by clearing the battle info, then unpauses, stops the stadium
    /// sound and loads the lobby in the background.
    /// </summary>
    IEnumerator ExitGame()
    {
        if (Common.gamePlayMode >= GamePlayMode.Multi_0 && Common.gamePlayMode <= GamePlayMode.Multi_4)
        {
            NetworkManager.Instance.ResetBattleInfo();
        }

        Time.timeScale = 1f;

        loadingUI.SetActive(true);

        SoundManager.Instance.StopSFX("Env_Stadium");

        AsyncOperation async = Application.LoadLevelAsync("MainLobby");
        async.allowSceneActivation = false;
        // With scene activation held off, progress stops at 0.9 until activation is allowed, so
        // this loop waits for loading to finish before switching.
        while (async.progress < 0.9f)
        {
            yield return null;
        }
        async.allowSceneActivation = true;
    }

    /// <summary>
    /// Reloads this scene so that Awake and Start rebuild everything from Common's stage data.
    /// </summary>
    IEnumerator RestartGame()
    {
        if (Common.gamePlayMode == GamePlayMode.Single_Mini)
        {
            // Mini picks a fresh random stage, index 10000 to 10004, since the int form of
            // Random.Range excludes 5.
            Common.currentStageData.index = 10000 + UnityEngine.Random.Range(0, 5);
        }

        loadingUI.SetActive(true);

        AsyncOperation async = Application.LoadLevelAsync("InGame");
        async.allowSceneActivation = false;
        while (async.progress < 0.9f)
        {
            yield return null;
        }
        async.allowSceneActivation = true;
    }

    public void ResetStage()
    {
    }

    /// <summary>
    /// Called when the player's ball is kicked. It spends one ball, schedules KickEndBall after 3
    /// s, tells the stage a kick started, hides the move-limit UI and shows a speed number.
    /// </summary>
    public void KickStartBall()
    {
        if (isEndGame)
            return;

        if (playerController.remainBall > 0)
            topInfoController.SetRemainBallCount(--playerController.remainBall);

        Invoke("KickEndBall", 3f);

        stageController.OnStartKick(playerController);

        movePlayerLimitController.gameObject.SetActive(false);

        // Shows (1.7 − shotPower) × 100, so a lower shot power shows a higher speed. For example,
        // 0.7 shows 100 and 1.2 shows 50.
        topInfoController.ShowBallSpeed((int)((1.2f - playerController.kickController.shotPower + 0.5f) * 100));
    }

    /// <summary>
    /// Runs 3 s after each kick or move-limit timeout. It ends the game or re-arms the player for
    /// another kick.
    /// </summary>
    public void KickEndBall()
    {
        if (isEndGame)
            return;

        // Ends on any one of three cases: a single mode whose timer has gone below zero, no balls
        // left, or a score at or above the top threshold score2.
        if (((Common.gamePlayMode == GamePlayMode.Single_Stage ||
            Common.gamePlayMode == GamePlayMode.Single_Mini) && timmerController.currentRemainTime < 0f)
            || playerController.remainBall <= 0
            || playerController.currentScore >= Common.currentStageData.score2
            )
        {
            EndProcess();
            return;
        }

        stageController.OnResetTarget();

        playerController.KickReadyPlayer();
        movePlayerLimitController.Initilaize(stageController.currentTargetControler, playerController, EndLimitTimeout);
        playerController.transform.position = stageController.GetPlayerPosition();

        playerController.kickController.isEnableController = true;

        stageController.ResetGoalKeeper(playerController.transform.position);

        // After the targets are reset, a stage with no active target left also ends the game.
        if (StageController._instance.GetActiveTargetCount() <= 0)
        {
            EndProcess();
            return;
        }

        movePlayerLimitTimeOutUI.SetActive(false);
        movePlayerLimitController.ResetLimitUIController();

        // 아직 슈팅1회 정확도 0%안된 경우
        if (!Common.mainUserInfo.achievementFirstMiss && playerController.currentScore <= 0)
        {
            Common.mainUserInfo.achievementFirstMiss = true;
            SocialManager.Instance.UpdateAchievementDatas(SocialAchievementType.FirstMiss);
        }
    }

    /// <summary>
    /// Adds points for either player unless the game has ended. Only the main player's goals
    /// trigger the banner and goal sound.
    /// </summary>
    public void AddScore(bool isMainPlayer, int addScore)
    {
        if (isEndGame)
            return;

        if (isMainPlayer)
        {
            playerController.currentScore += addScore;

            stadiumBannerController.OnGoalBanner();
            SoundManager.Instance.PlaySFX("Env_Goal");
        }
        else
        {
            rivalPlayerController.currentScore += addScore;
        }

        if (Common.gamePlayMode >= GamePlayMode.Multi_0 && Common.gamePlayMode <= GamePlayMode.Multi_4)
        {
            // The multiplayer HUD is updated only on the side that scored, with that player's
            // total.
            topInfoController.SetScoreMulti((!isMainPlayer) ? rivalPlayerController.currentScore : playerController.currentScore, isMainPlayer);
        }
        else // single 모드일때만 호출되야함
        {
            topInfoController.SetScore(playerController.currentScore);
        }
    }

    /// <summary>
    /// Handles the back key, then runs the frame's match logic: multiplayer end and network loss,
    /// rival kick timing, timer expiry and the tutorial lock.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // The back key is ignored while loading or while an interstitial plays.
            if (loadingUI.activeInHierarchy || AdMobMediationManager.Instance.isPlayInterstitial) return;

            DialogController dialog = FindObjectOfType<DialogController>();
            // Priority order: close an open dialog; else leave the match from whichever result
            // screen is up, but only when its lobby button is visible; else pause in the single
            // modes.
            if (dialog != null)
            {
                SoundManager.Instance.PlaySFX("sys_back_button");
                dialog.AndroidBackKey();
            }
            else if (singleResultController.winResultObject.activeInHierarchy)
            {
                if (singleResultController.winResultObject.transform.Find("ButtonGrid/GoToLobbyButton").gameObject.activeInHierarchy)
                {
                    OnExitGame();
                    SoundManager.Instance.PlaySFX("sys_back_button");
                }
            }
            else if (singleResultController.loseResultObject.activeInHierarchy)
            {
                if (singleResultController.loseResultObject.transform.Find("ButtonGrid/GoToLobbyButton").gameObject.activeInHierarchy)
                {
                    OnExitGame();
                    SoundManager.Instance.PlaySFX("sys_back_button");
                }
            }
            else if (singleResultController.minigameResult.activeInHierarchy)
            {
                if (singleResultController.minigameResult.transform.Find("ButtonGrid/GoToLobbyButton").gameObject.activeInHierarchy)
                {
                    OnExitGame();
                    SoundManager.Instance.PlaySFX("sys_back_button");
                }
            }
            else if (multiResultController.gameObject.activeInHierarchy)
            {
                if (multiResultController.transform.Find("InfoGroup/GoToLobbyButton").gameObject.activeInHierarchy)
                {
                    OnExitGame();
                    SoundManager.Instance.PlaySFX("sys_back_button");
                }
            }
            else if (Common.gamePlayMode == GamePlayMode.Single_Stage || Common.gamePlayMode == GamePlayMode.Single_Mini)
            {
                OnPauseButton();
                SoundManager.Instance.PlaySFX("sys_back_button");
            }
        }


        if (isEndGame)
            return;

        //	멀티 경기종료.
        if (Common.gamePlayMode >= GamePlayMode.Multi_0 && Common.gamePlayMode <= GamePlayMode.Multi_4 && timmerController.currentRemainTime < 0f)
        {
            MultiEndProcess();
            return;
        }
        else if (Common.gamePlayMode >= GamePlayMode.Multi_0 && Common.gamePlayMode <= GamePlayMode.Multi_4 && timmerController.currentRemainTime > 0f && Application.internetReachability == NetworkReachability.NotReachable)
        {
            playerController.currentScore = 0;
            if (rivalPlayerController.currentScore <= 0)
                rivalPlayerController.currentScore = new int[] { 10, 20, 30, 40, 50 }[UnityEngine.Random.Range(0, 5)];
            timmerController.currentRemainTime = 0f;


            DialogController.CreateDialog(StringDatabase.GetString("UI_DialogTitleMessage"), StringDatabase.GetString("SYSTEM_MSG_BattleRoomOut"), DialogController.DialogType.CONFIRM);
        }

        // Counts down in every mode, but only multiplayer uses it. After the first kick at 2 s,
        // kicks come every 4 s while RivalReset runs 3.5 s after each, so the rival is reset 0.5 s
        // before its next kick.
        remainKickTime -= Time.deltaTime;
        if (Common.gamePlayMode >= GamePlayMode.Multi_0 && Common.gamePlayMode <= GamePlayMode.Multi_4 && remainKickTime <= 0)
        {
            remainKickTime = rivalKickDelayTime + 0.5f;
            RivalKickStart();
        }

        // Time-out ends a single game only while kicking is enabled, so the end waits until a
        // running kick has finished and the controller is turned back on.
        if (timmerController.currentRemainTime < 0f && playerController.kickController.isEnableController == true)
        {
            EndProcess();
            return;
        }

        if (isPlayTutorial == true)
        {
            // Forced off every frame during a tutorial, so nothing else can enable kicking before
            // ReadyControl.
            playerController.kickController.isEnableController = false;
        }
    }

    /// <summary>
    /// Ends a single game once. A score at or above score0 counts as a win; for example, with
    /// score0 = 100, 120 points wins and 99 loses.
    /// </summary>
    void EndProcess()
    {
        if (isEndGame)
            return;

        isEndGame = true;

        singleResultController.OpenResult(playerController.currentScore >= Common.currentStageData.score0);

        playerController.kickController.isEnableController = false;
    }

    /// <summary>
    /// Ends a multiplayer match once. It stops control, shows both names and scores on the
    /// pre-result panel, plays the result music, and opens the full result after 3 s.
    /// </summary>
    void MultiEndProcess()
    {
        if (isEndGame)
            return;

        isEndGame = true;

        playerController.kickController.isEnableController = false;

        SoundManager.Instance.PlaySFX("ResultWhistle");

        multiPreScoreObjectGroup.transform.Find("LeftAnchor/P1_Name").GetComponent<UILabel>().text = Common.mainUserInfo.userUUID;
        multiPreScoreObjectGroup.transform.Find("RightAnchor/P2_Name").GetComponent<UILabel>().text = Common.rivalUserInfo.userUUID;
        multiPreScoreObjectGroup.transform.Find("P1_ScoreLabel").GetComponent<UILabel>().text = playerController.currentScore.ToString("#,##0");
        multiPreScoreObjectGroup.transform.Find("P2_ScoreLabel").GetComponent<UILabel>().text = rivalPlayerController.currentScore.ToString("#,##0");

        multiPreScoreObjectGroup.SetActive(true);

        SoundManager.Instance.PlayBGM(BGMSound.MULTI_RESULT);

        Invoke("_delayMultiEnd", 3);
    }

    /// <summary>
    /// Swaps the match view for the result stage, places the winner and loser at their marked
    /// spots, and plays their animations.
    /// </summary>
    void _delayMultiEnd()
    {
        multiPreScoreObjectGroup.SetActive(false);

        mainCamera.gameObject.SetActive(false);
        multiResultObjectGroup.SetActive(true);

        topInfoController.gameObject.SetActive(false);
        timmerController.gameObject.SetActive(false);

        PlayerController winPlayer, losePlayer;
        bool isDraw = false;

        // A tie is handled first, so the >= below only ever sees a strict win. On a tie both
        // players play Defeat and the main player is passed as the winner.
        if (playerController.currentScore == rivalPlayerController.currentScore)
        {
            isDraw = true;
            winPlayer = playerController;
            losePlayer = rivalPlayerController;
        }
        else if (playerController.currentScore >= rivalPlayerController.currentScore)
        {
            winPlayer = playerController;
            losePlayer = rivalPlayerController;
        }
        else
        {
            winPlayer = rivalPlayerController;
            losePlayer = playerController;
        }

        stageController.gameObject.SetActive(false);
        winPlayer.playerBall.gameObject.SetActive(false);
        losePlayer.playerBall.gameObject.SetActive(false);

        winPlayer.isTargetLookat = false;
        losePlayer.isTargetLookat = false;

        // Animators are frozen while the players are moved and rebound, then restarted, so each
        // clip starts from the beginning at the new pose.
        losePlayer.animator.speed = 0f;
        winPlayer.animator.speed = 0f;

        winPlayer.transform.position = victoryPlayerPos.position;
        winPlayer.transform.rotation = victoryPlayerPos.rotation;

        losePlayer.transform.position = defeatPlayerPos.position;
        losePlayer.transform.rotation = defeatPlayerPos.rotation;

        winPlayer.animator.Rebind();
        losePlayer.animator.Rebind();

        if (isDraw)
        {
            winPlayer.animator.Play("Defeat", 0);
            losePlayer.animator.Play("Defeat", 0);
        }
        else
        {
            winPlayer.animator.Play("Victory", 0);
            losePlayer.animator.Play("Defeat", 0);
        }

        losePlayer.animator.speed = 1f;
        winPlayer.animator.speed = 1f;

        multiResultController.OpenResult(winPlayer, isDraw);
    }

    /// <summary>
    /// Shows a text message through its tween, which can start after delayTime.
    /// </summary>
    public void SystemMessage(string message, float delayTime = 0f)
    {
        systemMessage.GetComponent<UILabel>().text = message;
        FMUtil.ResetTweener(systemMessage, delayTime);
        systemMessage.SetActive(true);
    }

    /// <summary>
    /// Aims and fires the rival's kick. It defaults to the rival's goal position, then picks the
    /// first enabled target in a random order and adds a random offset of up to ±fudgeFactor on
    /// each axis.
    /// </summary>
    public void RivalKick(float shotPower, float spinPower, float fudgeFactor = 0)
    {
        Vector3 targetPosition = rivalPlayerController.goalPosition.position;
        GameObject[] targetList = stageController.targetObjects;

        // 타겟 순서 변경
        System.Random rng = new System.Random((int)Time.time);
        int n = targetList.Length;

        // Fisher–Yates shuffle: each step swaps the last unshuffled slot with a random slot at or
        // before it.
        while (n > 1)
        {
            int k = rng.Next(n--);
            GameObject temp = targetList[n];
            targetList[n] = targetList[k];
            targetList[k] = temp;

        }

        // 타겟 순차적으로 체크해서 조준가능하면 조준하기
        // 조준할수있는 타겟이 없거나 마지막으로 실패하면 골키퍼 덮어씌우기
        for (int i = 0; i < targetList.Length; i++)
        {
            // The center child is aimed at when one exists; otherwise the target's own position is
            // used.
            if (targetList[i].GetComponent<TargetController>().IsEnableTarget())
            {
                if (null != targetList[i].GetComponent<TargetController>().targetCenter)
                {
                    targetPosition = targetList[i].GetComponent<TargetController>().targetCenter.transform.position;
                }
                else
                {
                    targetPosition = targetList[i].transform.position;
                }
                break;
            }
        }

        // Kick direction uses the same random value for x and y, within ±20 × shotPower; for
        // example, a power of 0.5 gives a value between −10 and 10.
        float temp_direction = UnityEngine.Random.Range(-shotPower * 20f, shotPower * 20f);
        rivalPlayerController.kickController.kickDirection = new Vector3(temp_direction, temp_direction, 0f);

        rivalPlayerController.kickController.spinPower = spinPower;
        rivalPlayerController.kickController.ballEndPosition = targetPosition + new Vector3(
            UnityEngine.Random.Range(-fudgeFactor, fudgeFactor),
            UnityEngine.Random.Range(-fudgeFactor, fudgeFactor),
            UnityEngine.Random.Range(-fudgeFactor, fudgeFactor));
        rivalPlayerController.kickController.shotPower = shotPower;
        rivalPlayerController.StartKick();
    }

    /// <summary>
    /// Picks shot power, spin and aim error from the mode's difficulty band, kicks, and schedules
    /// RivalReset. Higher modes raise power and spin and shrink the error, reaching zero error at
    /// Multi_4.
    /// </summary>
    public void RivalKickStart()
    {
        RivalDebugResetPosition();

        float shotPower = 0;
        float spinPower = 0;
        float fudgeFactor = 0;

        switch (Common.gamePlayMode)
        {
            case GamePlayMode.Multi_0:
                spinPower = UnityEngine.Random.Range(0.1f, 0.5f);
                shotPower = UnityEngine.Random.Range(0.1f, 0.5f);
                fudgeFactor = UnityEngine.Random.Range(0.1f, 0.4f);
                break;
            case GamePlayMode.Multi_1:
                spinPower = UnityEngine.Random.Range(0.3f, 0.8f);
                shotPower = UnityEngine.Random.Range(0.3f, 0.8f);
                fudgeFactor = UnityEngine.Random.Range(0.1f, 0.3f);
                break;
            case GamePlayMode.Multi_2:
                spinPower = UnityEngine.Random.Range(0.5f, 1f);
                shotPower = UnityEngine.Random.Range(0.5f, 1f);
                fudgeFactor = UnityEngine.Random.Range(0f, 0.2f);
                break;
            case GamePlayMode.Multi_3:
                spinPower = UnityEngine.Random.Range(0.7f, 1.2f);
                shotPower = UnityEngine.Random.Range(0.7f, 1.2f);
                fudgeFactor = UnityEngine.Random.Range(0f, 0.2f);
                break;
            case GamePlayMode.Multi_4:
                spinPower = UnityEngine.Random.Range(0.9f, 1.5f);
                shotPower = UnityEngine.Random.Range(0.9f, 1.5f);
                fudgeFactor = 0;
                break;
        }

        RivalKick(shotPower, spinPower, fudgeFactor);
        Invoke("RivalReset", rivalKickDelayTime);
    }

    /// <summary>
    /// Test kick whose power comes from the selected object's name divided by 10; for example, "7"
    /// gives 0.7. The name must parse as an integer.
    /// </summary>
    public void RivalDebugKick(GameObject selecteObject)
    {
        RivalDebugResetPosition();

        float shotPower = int.Parse(selecteObject.name) / 10f;

        RivalKick(shotPower, 0, 0);
        Invoke("RivalReset", 3f);
    }

    /// <summary>
    /// Returns the rival to its kick spot unless the game has ended. It also resets the stage
    /// targets, which are shared with the main player.
    /// </summary>
    public void RivalReset()
    {
        if (isEndGame)
            return;

        rivalPlayerController.KickReadyPlayer();
        rivalPlayerController.transform.position = stageController.GetRivalPlayerPosition();
        stageController.OnResetTarget();
    }

    public void RivalDebugResetPosition()
    {
        rivalPlayerController.KickReadyPlayer();
    }

    /// <summary>
    /// Flips the loading UI on or off; the ad manager receives it as a callback.
    /// </summary>
    public void SetLoading()
    {
        if (loadingUI.gameObject.activeInHierarchy)
        {
            loadingUI.SetActive(false);
        }
        else
        {
            loadingUI.SetActive(true);
        }
    }

    /// <summary>
    /// Needs a network connection, then asks the player to confirm before the bonus-coin reward
    /// video starts.
    /// </summary>
    public void OnClickStageClearBonusCoinReward()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            DialogController.CreateDialog(StringDatabase.GetString("UI_DialogTitleMessage"),
                StringDatabase.GetString("SYSTEM_MSG_UnableConnectNetwork"), DialogController.DialogType.CONFIRM);
            return;
        }

        DialogController.CreateDialog(StringDatabase.GetString("UI_DialogTitleMessage"),
            string.Format(StringDatabase.GetString("UI_StageClearBonusCoinDesc"), FMUtil.FormatComma(Common.stageClearBonusCoinReward)), DialogController.DialogType.CONFIRM_CANCEL,
            StartStageClearBonusCoinReward);
    }

    /// <summary>
    /// Clears the pending bonus and shows a rewarded video; OnRewardAdCallback handles the outcome.
    /// </summary>
    public void StartStageClearBonusCoinReward()
    {
        rewardVideoPrice = 0;
        loadingUI.SetActive(true);

        isRewardAdsSuccess = false;
        AdMobMediationManager.Instance.ShowRewardBasedVideo(OnRewardAdCallback, SetLoading);
    }

    /// <summary>
    /// Sets the bonus as finalRewardGold × multiplier − finalRewardGold. For example, 200 gold with
    /// a multiplier of 2 gives 200 more. Closing the ad gives nothing, and any other result gives
    /// half (100) and keeps the ad's message for the dialog.
    /// </summary>
    public void OnRewardAdCallback(AdMobMediationManager.AdsResult adResult, string msg)
    {
        rewardAdsMsg = string.Empty;

        if (adResult == AdMobMediationManager.AdsResult.Rewarded)
        {
            rewardVideoPrice = (singleResultController.finalRewardGold * Common.stageClearBonusCoinReward) - singleResultController.finalRewardGold;
            isRewardAdsSuccess = true;
            StartCoroutine(AddRewardAds());
        }
        else if (adResult == AdMobMediationManager.AdsResult.Closed)
        {
            isRewardAdsSuccess = false;
            rewardVideoPrice = 0;
            loadingUI.SetActive(false);
            RewardAdsEndBGMCheck();
        }
        else
        {
            rewardAdsMsg = msg;

            rewardVideoPrice = (singleResultController.finalRewardGold * Common.stageClearBonusCoinReward) - singleResultController.finalRewardGold;
            isRewardAdsSuccess = false;
            rewardVideoPrice /= 2;
            StartCoroutine(AddRewardAds());
        }
    }

    /// <summary>
    /// After a 0.5 s scaled wait, pays the bonus, updates the label for the current mode, and logs
    /// it. Without a game-service connection it shows the result at once; otherwise it saves to the
    /// cloud first.
    /// </summary>
    public IEnumerator AddRewardAds()
    {
        yield return new WaitForSeconds(0.5f);

        Common.mainUserInfo.SetUserGold(rewardVideoPrice, "ShowGoldRewardVideoStage");

        if (Common.gamePlayMode == GamePlayMode.Single_Stage)
        {
            singleResultController.rewardCoinLabel.text = (singleResultController.finalRewardGold + rewardVideoPrice).ToString("#,##0");
        }
        else if (Common.gamePlayMode == GamePlayMode.Single_Mini)
        {
            singleResultController.miniRewardCoinLabel.text = (singleResultController.finalRewardGold + rewardVideoPrice).ToString("#,##0");
        }

		FacebookManager.Instance.LogAppEvent("AD_Reward", "Stage Clear Reward X2", "Coin " + rewardVideoPrice.ToString(), isRewardAdsSuccess);

        if (SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.ConnectionSate != UM_ConnectionState.SUCCESS)
        {
            loadingUI.SetActive(false);
            if (isRewardAdsSuccess)
            {
                DialogController.CreateDialog(StringDatabase.GetString("UI_AdRewardSuccessTitle"), StringDatabase.GetString("UI_AdRewardSuccessDesc"), DialogController.DialogType.CONFIRM, RewardAdsEndBGMCheck);
            }
            else
            {
                DialogController.CreateDialog(StringDatabase.GetString("UI_VideoAdFailTitle"), string.Format(StringDatabase.GetString("UI_VideoAdFailDesc"), FMUtil.FormatComma(rewardVideoPrice)) + "\n\n" + rewardAdsMsg, DialogController.DialogType.CONFIRM, RewardAdsEndBGMCheck);
            }
        }
        else
        {
            // The method name passed here matches RewardAdsEndCloudSave, which shows the dialog
            // with the save result text.
            GameCloudSaveManager.Instance.SaveToCloud(gameObject, "RewardAdsEndCloudSave", true);
        }
    }

    /// <summary>
    /// Ends the cloud-save step of the ad reward. It hides the loading UI and shows the success or
    /// failure dialog with the save result appended.
    /// </summary>
    public void RewardAdsEndCloudSave(string endCloudSaveResultDesc)
    {
        loadingUI.SetActive(false);

        if (isRewardAdsSuccess)
        {
            DialogController.CreateDialog(StringDatabase.GetString("UI_AdRewardSuccessTitle"), StringDatabase.GetString("UI_AdRewardSuccessDesc") + " \n" + endCloudSaveResultDesc, DialogController.DialogType.CONFIRM, RewardAdsEndBGMCheck);
        }
        else
        {
            DialogController.CreateDialog(StringDatabase.GetString("UI_VideoAdFailTitle"), string.Format(StringDatabase.GetString("UI_VideoAdFailDesc"), FMUtil.FormatComma(rewardVideoPrice)) + " \n" + endCloudSaveResultDesc + "\n\n" + rewardAdsMsg, DialogController.DialogType.CONFIRM, RewardAdsEndBGMCheck);
        }
    }

    public void RewardAdsEndBGMCheck()
    {
    }

    /// <summary>
    /// The bonus type's numeric value indexes the four icon names, so it must be 0 to 3. The count
    /// is shown with a leading plus sign.
    /// </summary>
    public void ViewGetBonusAlret(AddEventType bonusType, int value)
    {

        string[] iconSpritName = new string[] { "coin", "cash", "SoccerBall", "timmerIcon" };
        bonusAlret.transform.Find("ICON").GetComponent<UISprite>().spriteName = iconSpritName[(int)bonusType];
        bonusAlret.transform.Find("COUNT").GetComponent<UILabel>().text = value.ToString("+#,##0");

        UIHelper.ResetForwardTweener(bonusAlret, true);
        bonusAlret.SetActive(true);
    }

    public void ResetBallPosition()
    {
        playerController.KickReadyPlayer();
    }

    /// <summary>
    /// Sets the camera controller's shake amount to 0.025.
    /// </summary>
    public void ShakeCamera()
    {
        mainCamera.gameObject.GetComponent<CameraController>().shake = 0.025f;
    }

    /// <summary>
    /// Test shortcut that sets the score to a threshold and opens the win screen directly, without
    /// setting isEndGame.
    /// </summary>
    public void DebugClearStage0()
    {
        playerController.currentScore = Common.currentStageData.score0;
        singleResultController.OpenResult(true);
        playerController.kickController.isEnableController = false;


    }
    public void DebugClearStage1()
    {
        playerController.currentScore = Common.currentStageData.score1;
        singleResultController.OpenResult(true);
        playerController.kickController.isEnableController = false;
    }
    public void DebugClearStage2()
    {
        playerController.currentScore = Common.currentStageData.score2;
        singleResultController.OpenResult(true);
        playerController.kickController.isEnableController = false;
    }

    public void DebugChangeBanner()
    {
        stadiumBannerController.OnChangeBanner();
    }

    public void DebugChangeGoalBanner()
    {
        stadiumBannerController.OnGoalBanner();
    }

    /// <summary>
    /// When the app goes to the background, nothing happens if a pause panel, dialog or result
    /// screen is already up. Otherwise multiplayer forfeits as when connection is lost, and the
    /// single modes pause.
    /// </summary>
    void OnApplicationPause(bool flag)
    {
        DialogController dialog = FindObjectOfType<DialogController>();

        if (flag)
        {
            if (pauseGameGroup.activeInHierarchy || dialog != null)
                return;
        }

        if (flag)
        {
            if (singleResultController.winResultObject.activeInHierarchy
                || singleResultController.loseResultObject.activeInHierarchy
                || singleResultController.minigameResult.activeInHierarchy
                || multiResultController.gameObject.activeInHierarchy
                || multiPreScoreObjectGroup.activeInHierarchy)
                return;
        }

        // Forfeit values match those used on room exit or network loss: player 0, rival 10–50 if
        // it has no score yet, and the timer zeroed.
        if (flag && Common.gamePlayMode >= GamePlayMode.Multi_0 && Common.gamePlayMode <= GamePlayMode.Multi_4)
        {
            playerController.currentScore = 0;
            if (rivalPlayerController.currentScore <= 0)
                rivalPlayerController.currentScore = new int[] { 10, 20, 30, 40, 50 }[UnityEngine.Random.Range(0, 5)];
            timmerController.currentRemainTime = 0f;


            DialogController.CreateDialog(StringDatabase.GetString("UI_DialogTitleMessage"), StringDatabase.GetString("SYSTEM_MSG_BattleRoomOut"), DialogController.DialogType.CONFIRM);
        }
        else if (flag)
        {
            if (Common.gamePlayMode == GamePlayMode.Single_Stage || Common.gamePlayMode == GamePlayMode.Single_Mini)
            {
                // OnPauseButton toggles, but earlier checks return when the pause panel is already
                // open, so this path always opens it.
                OnPauseButton();
            }
        }
    }
}
