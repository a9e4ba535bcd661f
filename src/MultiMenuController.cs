/*
 * Runs the multiplayer lobby screen. Tier buttons show their fees and unlock state. Pressing one
 * is checked against stage progress, gold, network and game-service login before the match-wait
 * panel opens and NetworkManager looks for a room. While the panel is open, FixedUpdate either
 * finds a two-player room and exchanges player info, or after a timeout fills in a generated
 * rival; both routes end in StartMulti, which loads the InGame scene. State is shared through
 * NetworkManager's flags and through Common's gamePlayMode, isMultiAIStart and rivalUserInfo, so
 * the start and cancel paths each reset them.
 */
using UnityEngine;
using System.Collections;
using SA.Common.Pattern;
using System.Collections.Generic;
using Assets.Scripts.Util;
using Assets.Scripts;

/// <summary>
/// The inspector arrays are wired in the scene. In playerNameLabels, playerFlags and playerIcons,
/// slot 0 is the local player and slot 1 the rival. multiButtons position i is paired with
/// Common.multiPrize[i], Common.multiPrizeRentalFee[i] and the unlock tier for i. OnStartMatch
/// instead reads the tier from the button's GameObject name, which must parse as an integer.
/// </summary>
public class MultiMenuController : MonoBehaviour {

    public UILabel[] playerNameLabels;
    public UITexture[] playerFlags;
    public UITexture[] playerIcons;
    /// <summary>
    /// Shown together with cancelObject while a rival is being searched for, and hidden once a real
    /// or generated rival is settled.
    /// </summary>
    public GameObject waittingGroup;
    public GameObject cancelObject;
    public GameObject[] multiButtons;

    /// <summary>
    /// Most polling in Update, FixedUpdate and OnApplicationPause only acts while this panel is
    /// active in the hierarchy, so hiding it stops the matchmaking checks.
    /// </summary>
    public GameObject matchWaitPanel;

    /// <summary>
    /// Becomes true once the rival is shown or an AI match is entered. Together with isMatched it
    /// tells the searching state apart from the matched state in Update and OnApplicationPause.
    /// </summary>
    public bool isReadyStart = false;

    /// <summary>
    /// Seconds spent searching without a rival. FixedUpdate adds to it and compares it with
    /// Common.multiAIWaitingTime; every start, match and cancel path puts it back to zero.
    /// </summary>
    private float WaitingAITimer = 0.0f;

    /// <summary>
    /// Set when a two-player room is seen or an AI match is entered. While false, a lost connection
    /// cancels the search instead of only flagging isLeftRoom.
    /// </summary>
    bool isMatched = false;

    /// <summary>
    /// Tier chosen in OnStartMatch, or -1 until the gold check passes. OnStartMultiPlay builds the
    /// mode name from it, even when it runs later from the login and cloud-save callbacks.
    /// </summary>
    private int selectedIndex = -1;

    private void Awake()
    {
        // Clearing these lets OnSendPlayerInfo and the player-info receive paths each run once
        // more for the next match.
        NetworkManager.Instance.isSendData = false;
        NetworkManager.Instance.isRecvData = false;
        // Hidden at load so the panel-dependent checks in Update and FixedUpdate stay idle until
        // OnStartMultiPlay opens it.
        matchWaitPanel.SetActive(false);
    }

    private void OnDestroy()
    {
        // The event is static on UM_GameServiceManager, so it would keep calling this destroyed
        // component unless the handler is removed here.
        UM_GameServiceManager.OnPlayerDisconnected -= OnPlayerDisconnected;
    }

    private void Start () {
        NetworkManager.Instance.isSendData = false;
        NetworkManager.Instance.isRecvData = false;
        for (int i = 0; i < multiButtons.Length; ++i)
        {
            // The percent sign in the format multiplies by 100, so a fee of 0.1 is shown as "10%
            // OF PRIZE".
            multiButtons[i].transform.Find("RentalFeeLabel").GetComponent<UILabel>().text = Common.multiPrizeRentalFee[i].ToString("#,##0% OF PRIZE");
            // The entry fee label is half the prize: a prize of 10000 shows "5,000".
            multiButtons[i].transform.Find("EntryFeeLabel").GetComponent<UILabel>().text = (Common.multiPrize[i] * 0.5f).ToString("#,##0");
            multiButtons[i].transform.Find("PrizeLabel").GetComponent<UILabel>().text = Common.multiPrize[i].ToString("#,##0");
        }
        // Runs after the labels so every button ends with its lock overlay matching the player's
        // current stage.
        CheckButtomMenuUnLock();
    }

    /// <summary>
    /// Polls reachability every frame while the wait panel is open. If the connection drops while
    /// still searching, it closes the panel, cancels the match and shows a room-out dialog. Once
    /// matched and ready, it only raises NetworkManager.isLeftRoom.
    /// </summary>
    private void Update()
    {
        // 미치인 상태에서 매칭 화면이 뜬 후 인터넷이 끊긴다면 팝업
        if (matchWaitPanel.activeInHierarchy 
            && !isReadyStart 
            && !isMatched 
            && Application.internetReachability == NetworkReachability.NotReachable)
        {
            matchWaitPanel.SetActive(false);
            OnCancelMatch();
            // The loading overlay may still be up from the login or StartMulti steps, so it is
            // hidden before the dialog appears.
            MainLobbyManager._instance.loadingUI.SetActive(false);
            DialogController.CreateDialog(StringDatabase.GetString("UI_DialogTitleMessage"),
                                           StringDatabase.GetString("SYSTEM_MSG_BattleRoomOut"),
                                           DialogController.DialogType.CONFIRM,
                                           null, null, false, string.Empty, false);
        }  // 게임 플레이 중 인터넷이 끊겼을 시
        else if (matchWaitPanel.activeInHierarchy 
              && isReadyStart 
              && isMatched
              && !NetworkManager.Instance.isLeftRoom 
              && Application.internetReachability == NetworkReachability.NotReachable)
        {
            // Set only once; the !isLeftRoom condition stops this branch from running again on
            // later frames.
            NetworkManager.Instance.isLeftRoom = true;
        }
    }

    /// <summary>
    /// Button handler. The checks run in order: unlock stage, gold, reachability, then game-service
    /// connection. Only when all pass does it call OnStartMultiPlay directly. A button name that is
    /// not an integer makes int.Parse throw.
    /// </summary>
    public void OnStartMatch(GameObject selectedButton)
    {
        // Name "0" uses the easy unlock stage, "1" the normal one and any larger number the hard
        // one. For example, with multiNormalUnLockStageIndex 10 and a current stage of 9, button
        // "1" returns here with no dialog; the lock overlay from CheckButtomMenuUnLock is the only
        // feedback.
        if (int.Parse(selectedButton.name) == 0 
            && (int)Common.mainUserInfo.currentStageIndex < GameDataBase.GetInstance().multiEasyUnLockStageIndex)
        {
            // UnLock Limit Stage
            return;
        }
        if (int.Parse(selectedButton.name) == 1 
            && (int)Common.mainUserInfo.currentStageIndex < GameDataBase.GetInstance().multiNormalUnLockStageIndex)
        {
            // UnLock Limit Stage
            return;
        }
        if (int.Parse(selectedButton.name) > 1
            && (int)Common.mainUserInfo.currentStageIndex < GameDataBase.GetInstance().multiHardUnLockStageIndex)
        {
            // UnLock Limit Stage
            return;
        }

        // Clears rival info, scores and room data from any earlier match before the new bet is
        // computed.
        NetworkManager.Instance.ResetBattleInfo();
        NetworkManager.Instance.isSendData = false;
        NetworkManager.Instance.isRecvData = false;
        // Cleared so a failed gold check leaves no tier selected.
        selectedIndex = -1;
        // The bet is stored on NetworkManager so it outlives this lobby screen.
        NetworkManager.Instance.bettingPrice = Common.GetMultiPlayBettingPrice(int.Parse(selectedButton.name));

        // 배팅금을 보유하지 못했을 시 팝업
        if ((int)Common.mainUserInfo.gold < NetworkManager.Instance.bettingPrice) 
        {
            // Confirming this dialog opens the charge shop through OnChargeButton.
            DialogController.CreateDialog(
                StringDatabase.GetString("UI_DialogTitleMessage"),
                string.Format(StringDatabase.GetString("UI_MultiStartNeedPrice"), 
                FMUtil.FormatComma(NetworkManager.Instance.bettingPrice)), 
                DialogController.DialogType.CONFIRM_CANCEL,
                OnChargeButton,
                null, false, string.Empty, false);

            // Zeroed so a start that is turned down leaves no bet recorded.
            NetworkManager.Instance.bettingPrice = 0;
            return;
        }
            
        // Set only after the gold check, so OnStartMultiPlay never sees a tier the player cannot
        // afford.
        selectedIndex = int.Parse(selectedButton.name);// 배팅금 확인 후 로컬에 망이 붙어있는지 검사

        // 인터넷 또는 자료전송망이 연결이 되어 있지 않을시 팝업
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            // No room request is made while the device reports no reachability.
            DialogController.CreateDialog(StringDatabase.GetString("UI_DialogTitleMessage"), 
                                          StringDatabase.GetString("SYSTEM_MSG_UnableConnectNetwork"), 
                                          DialogController.DialogType.CONFIRM,
                                          null, null, false, string.Empty, false);
            return;
        }
        else
        {
            // Google Login이 되어있지 않으면 로그인과 Cloud 저장 후 OnStartMultiPlay() 한다. 
            if (UM_GameServiceManager.Instance.ConnectionSate != UM_ConnectionState.CONNECTED)
            {
                // LoginCheck receives this GameObject and the method name "EndLoginCheck" to
                // report back to. That method runs the cloud save and then OnStartMultiPlay, so
                // the start resumes without another press. The string must match the method name.
                MainLobbyManager._instance.loadingUI.SetActive(true);
                LoginManager.Instance.LoginCheck(MainLobbyManager._instance.loadingUI, gameObject, "EndLoginCheck", true);
                return;
            }
        }

        OnStartMultiPlay();
    }

    /// <summary>
    /// Entered from OnStartMatch, or after login from EndCloudSaveStartMultiPlay. It resets
    /// per-match state, shows the wait panel with the local player in slot 0 and a placeholder in
    /// slot 1, points NetworkManager's callbacks at this controller and finally asks for a room.
    /// </summary>
    public void OnStartMultiPlay()
    {
        NetworkManager.Instance.isLeftRoom = false;
        NetworkManager.Instance.isSendData = false;
        NetworkManager.Instance.isRecvData = false;
        // Clearing isGetRivalData re-arms the disconnect handlers, which stay silent while it is
        // true.
        NetworkManager.Instance.isGetRivalData = false;

        isReadyStart = false;
        WaitingAITimer = 0.0f;
        isMatched = false;
        // Must be false here; otherwise NetworkManager drops every packet and FixedUpdate's AI
        // timer never starts.
        Common.isMultiAIStart = false;
        NetworkManager.Instance.myPlayerNo_GK = 0;
        NetworkManager.Instance.rivalPlayerNo_GK = 0;

        cancelObject.SetActive(true);
        waittingGroup.SetActive(true);
        UIHelper.ResetForwardTweener(matchWaitPanel, true);
        matchWaitPanel.SetActive(true);

        // The mode name comes from the tier: selectedIndex 2 gives "Multi_2". GamePlayMode
        // therefore needs one member per tier with that exact name.
        Common.gamePlayMode = EnumUtil<GamePlayMode>.Parse("Multi_" + selectedIndex);

        // Removing before adding keeps a single subscription when the player starts several
        // searches in a row.
        UM_GameServiceManager.OnPlayerDisconnected -= OnPlayerDisconnected;
        UM_GameServiceManager.OnPlayerDisconnected += OnPlayerDisconnected;
        // These are plain assignments, so they replace whatever handler was set before and only
        // this controller receives these callbacks.
        NetworkManager.Instance.OnDisconnected = OnDisconnected;
        NetworkManager.Instance.OnConnectedRival = OnConnectedRival;
        NetworkManager.Instance.OnDisconnectedRival = OnDisconnectedRival;
        // Replaces the placeholder handler NetworkManager registered for this header.
        NetworkManager.Instance.SetEventRecvFunction(PacketHeader.SendPlayerInfo, OnRecvPlayerInfo);

        NetworkManager.Instance.mainUserIcon = Common.ResourceLoad("Graphics/Texture/GooglePlayerIcon/man_icon_blue", FileType.prefab, true) as Texture;
        NetworkManager.Instance.rivalUserIcon = Common.ResourceLoad("Graphics/Texture/GooglePlayerIcon/man_icon_red", FileType.prefab, true) as Texture;

        // Provisional name; the Google Play player name replaces it below when the two differ.
        playerNameLabels[0].text = Common.mainUserInfo.userUUID;
        playerIcons[0].mainTexture = Common.ResourceLoad("Graphics/Texture/GooglePlayerIcon/man_icon_blue", FileType.prefab, true) as Texture;
        playerFlags[0].mainTexture = Common.ResourceLoad("Graphics/Texture/WorldFlags/"+ CountryCodeDatabase.GetNationalFlagName(Common.mainUserInfo.countryCode),
                                                       FileType.prefab, true) as Texture;

        playerNameLabels[1].text = string.Empty;
        playerFlags[1].mainTexture = null;
        playerIcons[1].mainTexture = Common.ResourceLoad("Graphics/Texture/GooglePlayerIcon/man_icon_red", FileType.prefab, true) as Texture;

        matchWaitPanel.SetActive(true);
        // Matchwatting이 활성화된 후 RTM 이벤트가 아닌 상래에서 Network 설정

        NetworkManager.Instance.OnEnteredRoom = OnEnteredRoom;
        NetworkManager.Instance.OnLeavedRoom = OnLeavedRoom;

        // The photo arrives asynchronously. OnActionPlayer1Icon_Loaded removes itself on first
        // delivery, so each start adds exactly one pending handler.
        GooglePlayManager.Instance.player.BigPhotoLoaded += OnActionPlayer1Icon_Loaded;
        GooglePlayManager.Instance.player.LoadImage();


        // Keeps the stored userUUID equal to the Google Play player name, so the label and later
        // packets use that name.
        if (Common.mainUserInfo.userUUID != GooglePlayManager.Instance.player.name)
        {
            Common.mainUserInfo.userUUID = GooglePlayManager.Instance.player.name;
            playerNameLabels[0].text = GooglePlayManager.Instance.player.name;
        } 

        // Called last so every callback above is already wired when room events begin to arrive.
        NetworkManager.Instance.ConnectRoom(Common.gamePlayMode);
    }

    /// <summary>
    /// Runs the matchmaking state at the fixed timestep. The first block handles the AI timeout.
    /// The second block handles a ready two-player room, or falls back to the waiting display while
    /// the room is still joined or its status is unknown.
    /// </summary>
    void FixedUpdate()
    {
        // 상대가 대기 시간 안에 접속하지 않으면 AI전으로 넘어간다.
        if (matchWaitPanel.activeInHierarchy 
            && !Common.isMultiAIStart 
            && NetworkManager.Instance.rivalPlayer == null
            && !isMatched)
        {
            // Inside FixedUpdate, Time.deltaTime returns the fixed step. With a 0.02 s step and
            // multiAIWaitingTime of 10, the AI match starts after about 500 steps without a rival.
            WaitingAITimer += Time.deltaTime;

            if (WaitingAITimer > Common.multiAIWaitingTime)
            {
                WaitingAITimer = 0;
                // isMultiAIStart is set before EnterNoUserAIMatch, so NetworkManager ignores late
                // room events and packets from the room being left.
                Common.isMultiAIStart = true;
                EnterNoUserAIMatch();
            }
        }

        // 상대가 접속을 하여 매치가 활성화되었을 시
        if (UM_GameServiceManager.Instance.ConnectionSate == UM_ConnectionState.CONNECTED 
            && NetworkManager.Instance.IsReadyStartGame() 
            && GooglePlayRTM.Instance.currentRoom.participants.Count == 2
            && !Common.isMultiAIStart
            && matchWaitPanel.activeInHierarchy)
        {
            // Reached on every fixed step while the room is ready. OnSendPlayerInfo returns early
            // once isSendData is set, so the packet goes out once.
            isMatched = true;
            WaitingAITimer = 0.0f;
            Common.isMultiAIStart = false;
            OnSendPlayerInfo();

            GP_Participant rivalPlayer = NetworkManager.Instance.rivalPlayer;
            GP_Participant myPlayer = NetworkManager.Instance.myPlayer;

            // Fills missing participants from the room list. A playerId containing "-1" is taken
            // as the rival and any other as the local player. Missing big photos are requested.
            // The step then returns, so the rival is displayed on a later step once both
            // references are set.
            if (rivalPlayer == null || myPlayer == null)
            {
                for (int i=0; i<GooglePlayRTM.Instance.currentRoom.participants.Count; ++i)
                {
                    GP_Participant participant = GooglePlayRTM.Instance.currentRoom.participants[i];
                    if (!participant.playerId.Contains("-1"))
                    {
                        myPlayer = NetworkManager.Instance.myPlayer = participant;
                    }
                    else
                    {
                        rivalPlayer = NetworkManager.Instance.rivalPlayer = participant;
                    }
                    if (myPlayer != null && null == myPlayer.BigPhoto)
                        myPlayer.LoadBigPhoto();
                    if (rivalPlayer != null && null == rivalPlayer.BigPhoto)
                        rivalPlayer.LoadBigPhoto();
                }
                return;
            }
            // Search UI is hidden only after both participants are known.
            waittingGroup.SetActive(false);
            cancelObject.SetActive(false);

            // The rival record is created on demand because ResetBattleInfo sets it to null.
            if (Common.rivalUserInfo == null)
                Common.rivalUserInfo = new UserInfo();

            Common.rivalUserInfo.userUUID = rivalPlayer.DisplayName;
            playerNameLabels[1].text = Common.rivalUserInfo.userUUID;
            // BigPhoto can still be null while loading. The branch below then shows a stock red
            // icon and stores that one on NetworkManager too.
            playerIcons[1].mainTexture = rivalPlayer.BigPhoto;
            NetworkManager.Instance.rivalUserIcon = playerIcons[1].mainTexture;

            if (null == rivalPlayer.BigPhoto)
            {
                playerIcons[1].mainTexture = Common.ResourceLoad("Graphics/Texture/" + "man_icon_red", FileType.prefab, true) as Texture;
                NetworkManager.Instance.rivalUserIcon = playerIcons[1].mainTexture;
            }
                
            // 상대의 국기를 설정할 수 있는 값이 있을 경우에만 표시한다.
            if (!string.IsNullOrEmpty(NetworkManager.Instance.rivalCountryCode) &&
                NetworkManager.Instance.rivalCountryCode != string.Empty)
            {
                // The rival country code is filled by the player-info receive path, so the flag
                // stays unchanged until that packet has arrived.
                playerFlags[1].gameObject.SetActive(true);
                playerFlags[1].mainTexture = Common.ResourceLoad("Graphics/Texture/WorldFlags/" +
                                                                 CountryCodeDatabase.GetNationalFlagName(NetworkManager.Instance.rivalCountryCode),
                                                                 FileType.prefab, true) as Texture;
            }

            if (!isReadyStart)
            {
                isReadyStart = true;
            }
        }
        else if (NetworkManager.Instance.IsJoinedRoom() && !Common.isMultiAIStart)
        {
            // IsJoinedRoom also returns true for an Unknown room status, so while searching each
            // step re-shows the waiting and cancel objects and clears isReadyStart.
            waittingGroup.SetActive(true);
            cancelObject.SetActive(true);
            isReadyStart = false;
        }
    }

    /// <summary>
    /// NetworkManager calls this after it stores the rival's player-info packet. It leaves the room
    /// and sets isMultiAIStart, after which NetworkManager drops all sends and receives. It then
    /// hides the search UI and starts the scene load with the rival data already in
    /// Common.rivalUserInfo.
    /// </summary>
    public void EnterUserAIMatch()
    {
        NetworkManager.Instance.LeaveRoom();
        Common.isMultiAIStart = true;
        isReadyStart = true;
        isMatched = true;
        WaitingAITimer = 0;
        cancelObject.SetActive(false);
        waittingGroup.SetActive(false);

        StartCoroutine(StartMulti());
    }

    /// <summary>
    /// Reached from FixedUpdate's timeout, which has already set isMultiAIStart. It leaves the room
    /// and marks the match settled; SetNonMultiUserInit then invents the rival and starts
    /// StartMulti itself.
    /// </summary>
    private void EnterNoUserAIMatch()
    {
        NetworkManager.Instance.LeaveRoom();
        isReadyStart = true;
        isMatched = true;
        WaitingAITimer = 0;
        cancelObject.SetActive(false);
        waittingGroup.SetActive(false);
        // 상대방을 못찾을시 AI의 정보를 입력하여 같은 데이터로 멀티를 시작한다.
        SetNonMultiUserInit();
    }

    /// <summary>
    /// Builds a fresh StageData for the match and shows the loading overlay after one second. Two
    /// seconds later it loads InGame in the background and activates it once loading reaches the
    /// ready point.
    /// </summary>
    IEnumerator StartMulti()
    {
        FacebookManager.Instance.LogAppEventBattle(Common.gamePlayMode);

        Common.currentStageData = new StageData();
        // The stage index is the mode's offset from Multi_0 plus 100000. For example, a mode three
        // values past Multi_0 gets 100003.
        Common.currentStageData.index = (int)Common.gamePlayMode - (int)GamePlayMode.Multi_0 + 100000;
        Common.currentStageData.limitBall = 99;
        Common.currentStageData.limitTime = 90;
        Common.currentStageData.score0 = 100000;
        Common.currentStageData.score1 = 200000;
        Common.currentStageData.score2 = 300000;

        yield return new WaitForSeconds(1.0f);
        MainLobbyManager._instance.loadingUI.SetActive(true);
        yield return new WaitForSeconds(2.0f);

        // Time.timeScale is global and survives scene loads, so it is set to 1 before InGame
        // starts.
        Time.timeScale = 1.0f;

        SoundManager.Instance.StopSFX("Env_Stadium");
        AsyncOperation async = Application.LoadLevelAsync("InGame");
        // While allowSceneActivation is false, Unity holds progress at 0.9 until activation is
        // allowed. The loop waits for that point, and the next line then lets the scene switch.
        async.allowSceneActivation = false;
        while (async.progress < 0.9f)
            yield return null;

        async.allowSceneActivation = true;
    }

    /// <summary>
    /// Used by the disconnect and lost-network handlers. OnLeaveRoom hides the panel, leaves the
    /// room and clears this controller's flags. ResetBattleInfo then clears NetworkManager's rival,
    /// room and score data, including Common.rivalUserInfo.
    /// </summary>
    public void OnCancelMatch()
    {
        OnLeaveRoom();
        NetworkManager.Instance.ResetBattleInfo();
    }

    /// <summary>
    /// Invents a rival for an AI match: a random country, a name drawn for that country, random
    /// equipment and random colours. It then fills slot 1 of the display and starts StartMulti.
    /// </summary>
    private void SetNonMultiUserInit()
    {
        Common.rivalUserInfo = new UserInfo();
        Common.rivalUserInfo.countryCode = Common.GetRandomCounty();
        Common.rivalUserInfo.userUUID = Common.GetRandomName(Common.rivalUserInfo.countryCode);

        ItemData[] itemDatas = GameDataBase.GetInstance().GetItemDatasByPartstype(PlayerPartsType.Ball);
        // The integer overload of Random.Range excludes its upper bound, so five ball items give
        // an index from 0 to 4; an empty list gives 0.
        Common.rivalUserInfo.equipItemIndexs[(int)PlayerPartsType.Ball] = Random.Range(0, itemDatas.Length);
        itemDatas = GameDataBase.GetInstance().GetItemDatasByPartstype(PlayerPartsType.Hair);
        Common.rivalUserInfo.equipItemIndexs[(int)PlayerPartsType.Hair] = Random.Range(0, itemDatas.Length);
        itemDatas = GameDataBase.GetInstance().GetItemDatasByPartstype(PlayerPartsType.Glasses);
        Common.rivalUserInfo.equipItemIndexs[(int)PlayerPartsType.Glasses] = Random.Range(0, itemDatas.Length);
        itemDatas = GameDataBase.GetInstance().GetItemDatasByPartstype(PlayerPartsType.Top);
        Common.rivalUserInfo.equipItemIndexs[(int)PlayerPartsType.Top] = Random.Range(0, itemDatas.Length);
        itemDatas = GameDataBase.GetInstance().GetItemDatasByPartstype(PlayerPartsType.Bottom);
        Common.rivalUserInfo.equipItemIndexs[(int)PlayerPartsType.Bottom] = Random.Range(0, itemDatas.Length);
        itemDatas = GameDataBase.GetInstance().GetItemDatasByPartstype(PlayerPartsType.Socks);
        Common.rivalUserInfo.equipItemIndexs[(int)PlayerPartsType.Socks] = Random.Range(0, itemDatas.Length);
        itemDatas = GameDataBase.GetInstance().GetItemDatasByPartstype(PlayerPartsType.Shoes);
        Common.rivalUserInfo.equipItemIndexs[(int)PlayerPartsType.Shoes] = Random.Range(0, itemDatas.Length);
        // Body and HairColor index into the skin and hair colour arrays, not into item data.
        Common.rivalUserInfo.equipItemIndexs[(int)PlayerPartsType.Body] = Random.Range(0,Common.skinColors.Length);
        Common.rivalUserInfo.equipItemIndexs[(int)PlayerPartsType.HairColor] = Random.Range(0, Common.hairColors.Length);




        playerNameLabels[1].text = Common.rivalUserInfo.userUUID;
        playerFlags[1].mainTexture = Common.ResourceLoad("Graphics/Texture/WorldFlags/" + CountryCodeDatabase.GetNationalFlagName(Common.rivalUserInfo.countryCode),
                                                       FileType.prefab, true) as Texture;
        // The rival icon comes from MultiAIManager and is also stored on NetworkManager for use
        // after the scene change.
        playerIcons[1].mainTexture = MultiAIManager.Instance.GetAIPlaterIcon();
        NetworkManager.Instance.rivalUserIcon = playerIcons[1].mainTexture;
        StartCoroutine(StartMulti());
    }

    #region CloudSave
    /// <summary>
    /// Cloud-save step of the login path. SaveToCloud reports back by the method name
    /// "EndCloudSave", which must match that method.
    /// </summary>
    public void StartCloudSave()
    {
        MainLobbyManager._instance.loadingUI.SetActive(true);
        GameCloudSaveManager.Instance.SaveToCloud(gameObject, "EndCloudSave", true);
    }

    /// <summary>
    /// The result text is not read, so the match start goes ahead whatever the save reported.
    /// </summary>
    public void EndCloudSave(string endCloudSaveResultDesc)
    {
        MainLobbyManager._instance.loadingUI.SetActive(false);
        EndCloudSaveStartMultiPlay();
    }

    public void EndCloudSaveStartMultiPlay()
    {
        OnStartMultiPlay();
    }


    /// <summary>
    /// Callback named in OnStartMatch's LoginCheck call. If the game service is still not
    /// connected, it hides the loading overlay and shows an error, and the start ends there.
    /// Otherwise it continues to the cloud save and then OnStartMultiPlay.
    /// </summary>
    public void EndLoginCheck()
    {
        if (UM_GameServiceManager.Instance.ConnectionSate != UM_ConnectionState.CONNECTED)
        {
            string errorMessage = string.Empty;
            errorMessage = StringDatabase.GetString("SYSTEM_MSG_GooglePlayUnableConnect");

            MainLobbyManager._instance.loadingUI.SetActive(false);
            DialogController.CreateDialog(StringDatabase.GetString("UI_DialogTitleMessage"),
                                          errorMessage,
                                          DialogController.DialogType.CONFIRM,
                                          null, null, false, string.Empty, false);
        }
        else
        {
            StartCloudSave();
        }
        
    }

    /// <summary>
    /// Handles only the first photo delivery, because it unsubscribes before using the texture. The
    /// icon is also copied to NetworkManager.mainUserIcon so it survives the lobby.
    /// </summary>
    public void OnActionPlayer1Icon_Loaded(Texture2D iconTexture)
    {
        GooglePlayManager.Instance.player.BigPhotoLoaded -= OnActionPlayer1Icon_Loaded;
        playerIcons[0].mainTexture = iconTexture;
        NetworkManager.Instance.mainUserIcon = playerIcons[0].mainTexture;
    }
    private void HandleOnPlayerPhotoLoaded(GK_UserPhotoLoadResult result)
    {
        if (result.IsSucceeded)
        {
            playerIcons[0].mainTexture = GameCenterManager.Player.BigPhoto;
            NetworkManager.Instance.mainUserIcon = playerIcons[0].mainTexture;
        }
    }

    /// <summary>
    /// Sends the local player's equipped item indexes and country code as a SendPlayerInfo packet.
    /// isSendData is set before the send, so FixedUpdate's repeated calls go out once per match.
    /// </summary>
    public void OnSendPlayerInfo()
    {
        // 한번 보냈다면 다시 요청하지 않도록 한다.
        if (NetworkManager.Instance.isSendData)
            return;

        Packet_PlayerInfo packetPlayerInfo = new Packet_PlayerInfo();

        packetPlayerInfo.header = PacketHeader.SendPlayerInfo.ToString();
        packetPlayerInfo.ball = Common.mainUserInfo.equipItemIndexs[(int)PlayerPartsType.Ball];
        packetPlayerInfo.hair = Common.mainUserInfo.equipItemIndexs[(int)PlayerPartsType.Hair];
        packetPlayerInfo.glasses = Common.mainUserInfo.equipItemIndexs[(int)PlayerPartsType.Glasses];
        packetPlayerInfo.top = Common.mainUserInfo.equipItemIndexs[(int)PlayerPartsType.Top];
        packetPlayerInfo.bottom = Common.mainUserInfo.equipItemIndexs[(int)PlayerPartsType.Bottom];
        packetPlayerInfo.socks = Common.mainUserInfo.equipItemIndexs[(int)PlayerPartsType.Socks];
        packetPlayerInfo.shoes = Common.mainUserInfo.equipItemIndexs[(int)PlayerPartsType.Shoes];
        packetPlayerInfo.body = Common.mainUserInfo.equipItemIndexs[(int)PlayerPartsType.Body];
        packetPlayerInfo.hairColor = Common.mainUserInfo.equipItemIndexs[(int)PlayerPartsType.HairColor];
        packetPlayerInfo.countryCode = Common.mainUserInfo.countryCode;

        NetworkManager.Instance.isSendData = true;
        NetworkManager.Instance.SendPacket(packetPlayerInfo);
    }

    /// <summary>
    /// Registered in OnStartMultiPlay as the SendPlayerInfo handler. It parses the JSON into
    /// Packet_PlayerInfo and rebuilds the rival record, keeping only the previous userUUID. Each
    /// index is clamped to its list, the flag and name are shown, and the match starts through
    /// EnterUserAIMatch.
    /// </summary>
    public void OnRecvPlayerInfo(string recvPacketStr)
    {
        // 이미 한번 받았다면 다시 요청하지 않도록 한다.
        if (NetworkManager.Instance.isRecvData)
            return;

        Packet_PlayerInfo packet_playerInfo = LitJson.JsonMapper.ToObject<Packet_PlayerInfo>(recvPacketStr);
        if (Common.rivalUserInfo == null)
            Common.rivalUserInfo = new UserInfo();
        // A new UserInfo is built so no equipment from an earlier rival remains; only the name
        // carries over.
        Common.rivalUserInfo = new UserInfo { userUUID = Common.rivalUserInfo.userUUID };

        GameDataBase gameDataBase = GameDataBase.GetInstance();
        // Out-of-range indexes fall back to 0: a received ball index of 7 with five ball items
        // becomes 0.
        Common.rivalUserInfo.equipItemIndexs[(int)PlayerPartsType.Ball] = ItemIndexOrDefault(packet_playerInfo.ball, gameDataBase.GetItemDatasByPartstype(PlayerPartsType.Ball).Length);
        Common.rivalUserInfo.equipItemIndexs[(int)PlayerPartsType.Hair] = ItemIndexOrDefault(packet_playerInfo.hair, gameDataBase.GetItemDatasByPartstype(PlayerPartsType.Hair).Length);
        Common.rivalUserInfo.equipItemIndexs[(int)PlayerPartsType.Glasses] = ItemIndexOrDefault(packet_playerInfo.glasses, gameDataBase.GetItemDatasByPartstype(PlayerPartsType.Glasses).Length);
        Common.rivalUserInfo.equipItemIndexs[(int)PlayerPartsType.Top] = ItemIndexOrDefault(packet_playerInfo.top, gameDataBase.GetItemDatasByPartstype(PlayerPartsType.Top).Length);
        Common.rivalUserInfo.equipItemIndexs[(int)PlayerPartsType.Bottom] = ItemIndexOrDefault(packet_playerInfo.bottom, gameDataBase.GetItemDatasByPartstype(PlayerPartsType.Bottom).Length);
        Common.rivalUserInfo.equipItemIndexs[(int)PlayerPartsType.Socks] = ItemIndexOrDefault(packet_playerInfo.socks, gameDataBase.GetItemDatasByPartstype(PlayerPartsType.Socks).Length);
        Common.rivalUserInfo.equipItemIndexs[(int)PlayerPartsType.Shoes] = ItemIndexOrDefault(packet_playerInfo.shoes, gameDataBase.GetItemDatasByPartstype(PlayerPartsType.Shoes).Length);
        Common.rivalUserInfo.equipItemIndexs[(int)PlayerPartsType.Body] = ItemIndexOrDefault(packet_playerInfo.body, Common.skinColors.Length);
        Common.rivalUserInfo.equipItemIndexs[(int)PlayerPartsType.HairColor] = ItemIndexOrDefault(packet_playerInfo.hairColor, Common.hairColors.Length);
        Common.rivalUserInfo.countryCode = packet_playerInfo.countryCode;
        NetworkManager.Instance.rivalCountryCode = packet_playerInfo.countryCode;
        // These flags make a duplicate packet return at the top. isGetRivalData also silences the
        // disconnect handlers from here on.
        NetworkManager.Instance.isRecvData = true;
        NetworkManager.Instance.isGetRivalData = true;

        playerFlags[1].gameObject.SetActive(true);

        playerNameLabels[1].text = Common.rivalUserInfo.userUUID;
        playerFlags[1].mainTexture = Common.ResourceLoad("Graphics/Texture/WorldFlags/" + CountryCodeDatabase.GetNationalFlagName(NetworkManager.Instance.rivalCountryCode), 
                                                       FileType.prefab, true) as Texture;

        EnterUserAIMatch();
    }

    /// <summary>
    /// Returns index when it lies in 0 to length-1, otherwise 0. For example, (3, 5) gives 3, (5,
    /// 5) gives 0 and (-1, 5) gives 0; with length 0 every index gives 0.
    /// </summary>
    private static int ItemIndexOrDefault(int index, int length)
    {
        return (index >= 0 && index < length) ? index : 0;
    }
    #endregion

    #region MainMenu


    /// <summary>
    /// Hides the panel first, then leaves the room and clears every per-match flag this controller
    /// and the player-info exchange rely on, so OnStartMultiPlay can run again.
    /// </summary>
    public void OnLeaveRoom()
    {
        matchWaitPanel.SetActive(false);

        NetworkManager.Instance.LeaveRoom();

        isReadyStart = false;
        Common.gamePlayMode = GamePlayMode.Size;
        NetworkManager.Instance.isGetRivalData = false;
        isMatched = false;
        WaitingAITimer = 0.0f;
        Common.isMultiAIStart = false;
        NetworkManager.Instance.isSendData = false;
        NetworkManager.Instance.isRecvData = false;
    }
    #endregion

    /// <summary>
    /// Subscribed in OnStartMultiPlay to the game service's player-disconnected event. Before rival
    /// data arrives it cancels the match and shows a connection-closed dialog; afterwards it does
    /// nothing.
    /// </summary>
    public void OnPlayerDisconnected()
    {
        // 상대가 정보를 읽어들였을때 취소메시지 팝업을 띄우지 않는다.
        if (NetworkManager.Instance.isGetRivalData)
        {
            return;
        }

        isReadyStart = false;
        Common.gamePlayMode = GamePlayMode.Size;
        OnCancelMatch();

        DialogController.CreateDialog(StringDatabase.GetString("UI_DialogTitleMessage"),
                                      StringDatabase.GetString("SYSTEM_MSG_ConnectionClosed"),
                                      DialogController.DialogType.CONFIRM,
                                      null, null, false, string.Empty, false);
    }

    #region RenewalMulti
    /// <summary>
    /// Set as NetworkManager.OnEnteredRoom, which calls it when a room is created or joined and no
    /// AI match has started.
    /// </summary>
    public void OnEnteredRoom(GP_GamesStatusCodes retCode)
    {
        // 상대가 정보를 읽어들였을때 취소메시지 팝업을 띄우지 않는다.
        if (NetworkManager.Instance.isGetRivalData)
        {
            return;
        }

        if (retCode != GP_GamesStatusCodes.STATUS_OK)
        {
            return;
        }
    }

    /// <summary>
    /// Set as NetworkManager.OnLeavedRoom, which calls it whenever Google Play reports the room was
    /// left.
    /// </summary>
    public void OnLeavedRoom(GP_RTM_Result retCode)
    {
        // 상대가 정보를 읽어들였을때 취소메시지 팝업을 띄우지 않는다.
        if (NetworkManager.Instance.isGetRivalData)
        {
            return;
        }

        if (retCode.status != GP_GamesStatusCodes.STATUS_OK)
            return;
    }

    public void OnEnteredRoom_GK(GK_RTM_MatchStartedResult result)
    {

        
    }

    /// <summary>
    /// Same pattern as the other disconnect handlers: it is ignored after rival data arrives, and
    /// otherwise it cancels the match and shows a room-out error.
    /// </summary>
    public void OnLeavedRoom_GK()
    {
        // 상대가 정보를 읽어들였을때 취소메시지 팝업을 띄우지 않는다.
        if (NetworkManager.Instance.isGetRivalData)
        {
            return;
        }

        isReadyStart = false;
        NetworkManager.Instance.isGetRivalData = false;

        OnCancelMatch();
        DialogController.CreateDialog(StringDatabase.GetString("SYSTEM_MSG_Error"),
                                      StringDatabase.GetString("SYSTEM_MSG_BattleRoomOut"),
                                      DialogController.DialogType.CONFIRM,
                                      null, null, false, string.Empty, false);
    }
    /// <summary>
    /// Assigned to NetworkManager.OnDisconnected, which calls it when the local player's own id
    /// appears among disconnected peers.
    /// </summary>
    public void OnDisconnected()
    {
        // 상대가 정보를 읽어들였을때 취소메시지 팝업을 띄우지 않는다.
        if (NetworkManager.Instance.isGetRivalData)
        {
            return;
        }

        NetworkManager.Instance.isGetRivalData = false;
        OnCancelMatch();
        DialogController.CreateDialog(StringDatabase.GetString("SYSTEM_MSG_Error"),
                                      StringDatabase.GetString("SYSTEM_MSG_BattleRoomOut"),
                                      DialogController.DialogType.CONFIRM,
                                      null, null, false, string.Empty, false);
    }

    /// <summary>
    /// Assigned to NetworkManager.OnDisconnectedRival, which calls it for any other disconnected
    /// peer id and for a Game Center disconnect. The dialog uses the rival-disconnected message.
    /// </summary>
    public void OnDisconnectedRival()
    {
        // 상대가 정보를 읽어들였을때 취소메시지 팝업을 띄우지 않는다.
        if (NetworkManager.Instance.isGetRivalData)
        {
            return;
        }

        NetworkManager.Instance.isGetRivalData = false;
        OnCancelMatch();
        DialogController.CreateDialog(StringDatabase.GetString("SYSTEM_MSG_Error"),
                                      StringDatabase.GetString("SYSTEM_MSG_DisconnectedRivalBattleAgain"),
                                      DialogController.DialogType.CONFIRM,
                                      null, null, false, string.Empty, false);
    }

    public void OnConnectedRival()
    {
    }
    
    // Charge Shop으로 이동하는 버튼
    public void OnChargeButton()
    {
        // Passed as the confirm action of the not-enough-gold dialog in OnStartMatch.
        MainLobbyManager._instance.OnClickedChargeShop();
    }
    #endregion

    // multi 모드 해금 체크
    public void CheckButtomMenuUnLock()
    {
        // Index 0 uses the easy unlock stage, 1 the normal one and every later index the hard one.
        // Below the threshold, the button's UnLock child is shown with a label built from the
        // UI_Stage string, a space and the threshold. For example, with a hard threshold of 30 and
        // the current stage at 12, buttons 2 and up show the stage-30 label.
        for (int i = 0; i < multiButtons.Length; ++i)
        {
            if (i == 0 && (int)Common.mainUserInfo.currentStageIndex >= GameDataBase.GetInstance().multiEasyUnLockStageIndex)
            {
                // UnLock Limit Stage
                multiButtons[i].transform.Find("UnLock").gameObject.SetActive(false);
            }
            else if(i == 0 && (int)Common.mainUserInfo.currentStageIndex < GameDataBase.GetInstance().multiEasyUnLockStageIndex)
            {
                multiButtons[i].transform.Find("UnLock").gameObject.SetActive(true);
                multiButtons[i].transform.Find("UnLock/UnLockStageLabel").GetComponent<UILabel>().text =
                StringDatabase.GetString("UI_Stage") + " " + GameDataBase.GetInstance().multiEasyUnLockStageIndex;
            }

            if (i == 1 && (int)Common.mainUserInfo.currentStageIndex >= GameDataBase.GetInstance().multiNormalUnLockStageIndex)
            {
                // UnLock Limit Stage
                multiButtons[i].transform.Find("UnLock").gameObject.SetActive(false);
            }
            else if(i == 1 && (int)Common.mainUserInfo.currentStageIndex < GameDataBase.GetInstance().multiNormalUnLockStageIndex)
            {
                multiButtons[i].transform.Find("UnLock").gameObject.SetActive(true);
                multiButtons[i].transform.Find("UnLock/UnLockStageLabel").GetComponent<UILabel>().text =
                StringDatabase.GetString("UI_Stage") + " " + GameDataBase.GetInstance().multiNormalUnLockStageIndex;
            }


            if (i > 1 && (int)Common.mainUserInfo.currentStageIndex >= GameDataBase.GetInstance().multiHardUnLockStageIndex)
            {
                // UnLock Limit Stage
                multiButtons[i].transform.Find("UnLock").gameObject.SetActive(false);
            }
            else if(i > 1 && (int)Common.mainUserInfo.currentStageIndex < GameDataBase.GetInstance().multiHardUnLockStageIndex)
            {
                multiButtons[i].transform.Find("UnLock").gameObject.SetActive(true);
                multiButtons[i].transform.Find("UnLock/UnLockStageLabel").GetComponent<UILabel>().text =
                StringDatabase.GetString("UI_Stage") + " " + GameDataBase.GetInstance().multiHardUnLockStageIndex;
            }
        }
    }
    /// <summary>
    /// Unity calls this with true when the app is paused. It acts only when pausing with no
    /// reachability, and then applies the same two cases as Update: cancel while searching, or set
    /// isLeftRoom once matched.
    /// </summary>
    private void OnApplicationPause(bool flag)
    {
        if (flag && Application.internetReachability == NetworkReachability.NotReachable)
        {
            if (flag && matchWaitPanel.activeInHierarchy
            && !isReadyStart
            && !isMatched)
            {
                OnCancelMatch();
                MainLobbyManager._instance.loadingUI.SetActive(false);
                DialogController.CreateDialog(StringDatabase.GetString("UI_DialogTitleMessage"),
                                               StringDatabase.GetString("SYSTEM_MSG_BattleRoomOut"),
                                               DialogController.DialogType.CONFIRM,
                                               null, null, false, string.Empty, false);
            }  // 게임 플레이 중 인터넷이 끊겼을 시
            else if (flag && matchWaitPanel.activeInHierarchy
                  && isReadyStart
                  && isMatched
                  && !NetworkManager.Instance.isLeftRoom)
            {
                NetworkManager.Instance.isLeftRoom = true;
            }
        }
    }
}
