/*
 * Keeps the multiplayer session in a singleton. It asks Google Play real-time multiplayer for a
 * room and turns room and peer callbacks into public delegates that MultiMenuController assigns.
 * Packets travel as UTF-8 JSON objects whose header field names a PacketHeader. Outgoing packets
 * pass through SendPacket. Incoming player-info packets are written into Common.rivalUserInfo
 * directly, while other headers are dispatched to handlers in the static packetEventHandlers
 * table. Game Center handlers apply the same player-info rules, and the send, receive and
 * room-entry paths stop once Common.isMultiAIStart is set.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using LitJson;
using CodeStage.AntiCheat.ObscuredTypes;

using System;

using SA.Common.Pattern;

using SA.Common.Models;

using Assets.Scripts.Util;

using Facebook.Unity;

public class NetworkManager : MonoBehaviour {

    /// <summary>
    /// True after a room is created or joined outside an AI match, and cleared by the disconnect
    /// paths. SendPacket and OnGCDataReceived drop everything while it is false.
    /// </summary>
    public bool isConnected = false;
	public GP_Participant myPlayer;
	public GP_Participant rivalPlayer;
	public GK_PlayerConnectionState state;
	public bool isMatchStarted;

	//플레이어 번호
	public int myPlayerNo_GK;
	/// <summary>
	/// Both are 0 until a player-info packet is received, when the local player becomes 1 and the
	/// rival 2.
	/// </summary>
	public int rivalPlayerNo_GK;

	//상대방 아이디
	public string playerID;
	public string rivalPlayerID;

	//나/상대방 점수
	public int myScore;
	public int rivalScore;

	//상대방 로딩 마쳤는지
	public bool isRivalLoadingComplete;

	//상대방 국가 코드
	public string rivalCountryCode = string.Empty;

	//데스매치 인지
	public bool isDeathMatch;

	//데스매치 거리 측정
    public float mainPlayerDMDist = -1f;
	/// <summary>
	/// Both start at -1, and ResetBattleInfo puts them back to -1.
	/// </summary>
	public float rivalPlayerDMDist = -1f;
    
	//서버에서 방 입장 수락 했는지
	public bool isFindingMatch;
	/// <summary>
	/// Once true, MultiMenuController's disconnect handlers return without cancelling the match.
	/// </summary>
	public bool isGetRivalData;
	/// <summary>
	/// isSendData and isRecvData are one-shot guards for the player-info exchange. ResetBattleInfo
	/// does not clear them; MultiMenuController does so at each start and cancel.
	/// </summary>
	public bool isSendData;
	public bool isRecvData;

	public Texture mainUserIcon;
	public Texture rivalUserIcon;

	/// <summary>
	/// Raised by MultiMenuController when the connection is lost during a matched game;
	/// ResetBattleInfo does not touch it.
	/// </summary>
	public bool isLeftRoom;

	public GP_RTM_Room roomInfo;
	/// <summary>
	/// Each delegate starts as an empty function, so raising one before a controller assigns its
	/// handler does nothing rather than throwing.
	/// </summary>
	public System.Action<GP_GamesStatusCodes> OnEnteredRoom = delegate(GP_GamesStatusCodes a) { };
	public System.Action<GP_RTM_Result> OnLeavedRoom = delegate(GP_RTM_Result a) { };
	public System.Action OnPlayDisconnected = delegate() { };
	public System.Action OnDisconnected = delegate() { };

	public System.Action OnConnectedRival = delegate() { };
	public System.Action OnDisconnectedRival = delegate() { };

	//슬롯머신 턴에서 당첨 정보
	public int[] turnWinInfo = new int[3] { -1, -1, -1};
	//나의 승리 여부
	public bool isMyWin;
	//현재 배팅 금액
	public int bettingPrice;

    private static NetworkManager _instance = null;
    /// <summary>
    /// Returns the first NetworkManager found in the scene. If there is none, it creates one on a
    /// new GameObject; only an object created here is marked to survive scene loads.
    /// </summary>
    public static NetworkManager Instance
    {
        get
        {
            if (null == _instance)
            {
                //씬에서 NetworkManager 오브젝트를 찾아 할당
                _instance = FindObjectOfType(typeof(NetworkManager)) as NetworkManager;

                //없다면
                if (!_instance)
                {
                    GameObject container = new GameObject();
                    container.name = "NetworkManager";
                    _instance = container.AddComponent(typeof(NetworkManager)) as NetworkManager;
                    DontDestroyOnLoad(container);
                }
            }

            //_instance 리턴
            return _instance;
        }
    }

    void Awake()
    {
        InitializeNetwork();
    }

    void InitializeNetwork()
    {
        // Cleared before the guard below, so it is emptied on every Awake.
        rivalPlayerID = string.Empty;

        //패킷 헤더에 대한 이벤트 핸들러를 빈 함수로 초기화
        if (packetEventHandlers.Count != 0)
            return;

        // Reached only while the static table is empty. A later instance's Awake returns at the
        // guard instead of adding duplicate keys, which Dictionary.Add rejects, or subscribing
        // OnGCDataReceived a second time.
        for (int i = 0; i < 2; i++)
        {
            // Registers empty handlers for PacketHeader values 0 and 1 so dispatch finds a key;
            // SetEventRecvFunction later replaces them.
            packetEventHandlers.Add((PacketHeader)i, delegate(string a) {});
        }

        GooglePlayRTM.ActionDataRecieved += OnGCDataReceived;

        ResetBattleInfo();
    }

    /// <summary>
    /// Clears per-match data, including Common.rivalUserInfo, the room, the scores and the three
    /// turnWinInfo slots. It leaves isSendData, isRecvData, isGetRivalData, isLeftRoom and
    /// isFindingMatch to the callers.
    /// </summary>
    public void ResetBattleInfo()
    {
        isMyWin = false;
        rivalCountryCode = string.Empty;
        rivalPlayerID = string.Empty;
        rivalPlayer = null;
        roomInfo = null;

        ResetScore();

        Common.rivalUserInfo = null;
        isConnected = false;

        for (int i = 0; i < 3; i++)
        {
            turnWinInfo[i] = -1;
        }
        isMatchStarted = false;
        state = GK_PlayerConnectionState.StateUnknown;
		myPlayerNo_GK = 0;
		rivalPlayerNo_GK = 0;

		isDeathMatch = false;
        mainPlayerDMDist = rivalPlayerDMDist = -1f;
	}

    public void ResetScore()
    {
        myScore = rivalScore = 0;
    }

    /// <summary>
    /// Clearing isFindingMatch makes SendPacket and OnGCDataReceived call LeaveRoom again and stop
    /// on any later traffic.
    /// </summary>
    public void LeaveRoom () {
		GooglePlayRTM.Instance.LeaveRoom();
		GooglePlayRTM.Instance.RoomInit();
		isFindingMatch = false;
	}

	/// <summary>
	/// The handler on the static disconnect event is removed and re-added so repeated searches keep
	/// one subscription. The match variant is taken from Common.gamePlayMode, which
	/// OnStartMultiPlay sets just before calling here.
	/// </summary>
	public void ConnectRoom (GamePlayMode gamePlayMode) {
		UM_GameServiceManager.OnPlayerDisconnected -=OnPlayerDisconnected;
		UM_GameServiceManager.OnPlayerDisconnected +=OnPlayerDisconnected;

        int variant = 0;
        // Any mode after Multi_0 gives variant 6, while Multi_0 itself, and anything before it,
        // uses its own enum integer.
        if((int)Common.gamePlayMode > (int)GamePlayMode.Multi_0)
        {
            variant = 6;
        }
        else
        {
            variant = ((int)Common.gamePlayMode);
        }
		// These static actions are assigned rather than added, so each call replaces the previous
		// set.
		GooglePlayRTM.ActionRoomCreated = OnActionRoomCreated;
        GooglePlayRTM.ActionRoomConnected = OnActionRoomConnected;
		GooglePlayRTM.ActionJoinedRoom = OnActionJoinedRoom;
		GooglePlayRTM.ActionLeftRoom = OnActionLeftRoom;
		GooglePlayRTM.ActionPeersConnected = OnActionPeersConnected;
		GooglePlayRTM.ActionPeersDisconnected = OnActionPeersDisconnected;
		GooglePlayRTM.ActionRoomUpdated = OnActionRoomUpdate;
		GooglePlayRTM.ActionRoomAutomatching = OnActionRoomAutomatching;

		GooglePlayRTM.Instance.SetVariant(variant);
        GooglePlayRTM.Instance.FindMatch(1, 1);
		// Must be true for SendPacket and OnGCDataReceived to pass their guards; LeaveRoom clears
		// it.
		isFindingMatch = true;
    }

    /// <summary>
    /// Room creation and joining go through the same steps. During an AI match, isConnected stays
    /// false and the controller is not told; otherwise the status code goes to OnEnteredRoom.
    /// </summary>
    void OnActionRoomCreated (GP_GamesStatusCodes code) {
        Debug.Log("OnActionRoomCreated");

        //AI매칭일때는 팝업 안띄움
        if(Common.isMultiAIStart)
        {
            isConnected = false;
            return;
        }

        isConnected = true;
        OnEnteredRoom(code);
    }

    void OnActionRoomConnected (GP_GamesStatusCodes code) {
        Debug.Log("OnActionRoomConnected " + code);
    }

    void OnActionJoinedRoom (GP_GamesStatusCodes code) {
        Debug.Log("OnActionJoinedRoom");

        //AI매칭일때는 팝업 안띄움
        if (Common.isMultiAIStart)
        {
            isConnected = false;
            return;
        }

        isConnected = true;
        OnEnteredRoom(code);
    }

    void OnActionLeftRoom (GP_RTM_Result result) {
        Debug.Log("OnActionLeftRoom");

        OnLeavedRoom(result);
    }

    /// <summary>
    /// Stores the latest room snapshot reported by Google Play.
    /// </summary>
    public void OnActionRoomUpdate(GP_RTM_Room roomInfo)
    {
        Debug.Log("OnActionRoomUpdate");
        this.roomInfo = roomInfo;
    }

	//상대방이 참여 될 때마다 한번씩 호출
	void OnActionPeersConnected (string[] participantsIds) {
	}

	//상대방 퇴장 할 때마다 한번씩 호출
	void OnActionPeersDisconnected (string[] disParticipantsIds) {

        //AI매칭일때는 팝업 안띄움
        if (Common.isMultiAIStart)
        {
            return;
        }

        // Each departing id raises one callback: the local player's own id raises OnDisconnected
        // and any other id raises OnDisconnectedRival. The comparison reads myPlayer.id, which
        // MultiMenuController fills from the room's participants.
        foreach (string disParticipantId in disParticipantsIds) {
            //나가는 사람 Id가 내 Id면
            if(disParticipantId == myPlayer.id) {
                isConnected = false;
                OnDisconnected();
            }
            else
            {
                OnDisconnectedRival();
            }
        }
    }


    void OnPlayerDisconnected()
    {
        isConnected = false;
        OnPlayDisconnected();
    }

	void OnActionRoomAutomatching () {
		Debug.Log ("OnActionRoomAutomatching");
	}

	public void OnActionRoomConnecting () {
		Debug.Log ("OnActionRoomConnecting");
	}

	/// <summary>
	/// Reads the live status of GooglePlayRTM's current room; MultiMenuController polls it on every
	/// fixed step.
	/// </summary>
	public bool IsReadyStartGame () {
		if (GooglePlayRTM.Instance.currentRoom.status == GP_RTM_RoomStatus.ReadyStartGame) {
			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// Unknown is counted as joined, so before any status arrives the lobby shows its waiting
	/// state.
	/// </summary>
	public bool IsJoinedRoom () {
        if(GooglePlayRTM.Instance.currentRoom.status == GP_RTM_RoomStatus.Joined ||
           GooglePlayRTM.Instance.currentRoom.status == GP_RTM_RoomStatus.Unknown)
            return true;
        else
            return false;
	}

    /// <summary>
    /// Overwrites any handler already stored for the header, so each header has one receiver.
    /// </summary>
    public void SetEventRecvFunction(PacketHeader packetHeader, System.Action<string> handlerFunction)
    {
        packetEventHandlers[packetHeader] = handlerFunction;
    }

    /// <summary>
    /// The guards run in order: not connected, AI match, no longer finding a match. The buffer is
    /// then decoded as UTF-8 JSON and its header parsed; malformed data or an unknown header is
    /// logged and dropped. SendPlayerInfo is handled here directly, and any other header is passed
    /// to its registered handler.
    /// </summary>
    void OnGCDataReceived(GP_RTM_Network_Package package)
    {
        if (!isConnected)
            return;

        //AI매칭일때는 수신하지 않음
        if (Common.isMultiAIStart)
        {
            return;
        }

		//spectatorMode에서 EscButton으로 나가질 못함.
		if(isFindingMatch == false){
			LeaveRoom();
			return;
		}

		UTF8Encoding encoding = new UTF8Encoding();
        string data = encoding.GetString(package.buffer);
        string participantId = package.participantId;
        JsonData jsonData;
        PacketHeader header;
        try
        {
            jsonData = JsonMapper.ToObject(data);
            header = EnumUtil<PacketHeader>.Parse((string)jsonData["header"]);
        }
        catch (Exception e)
        {
            Debug.LogError("invalid packet : " + e.Message);
            return;
        }


        //PacketHeader 에서 지원하지 않는 헤더거나 호환들어가는 부분에서 메모리에 없는 핸들러의 경우 예외처리
        if (!packetEventHandlers.ContainsKey(header))
        {
            Debug.LogError("not found packetHeader : " + header);
            return;
        }



        // player info의 경우는 게임 진행이 불가능하므로 예외적으로 체크
        if (header == PacketHeader.SendPlayerInfo) {

            // Only the first player-info packet of a match is applied.
            if (isRecvData)
                return;

            if (Common.rivalUserInfo == null)
                Common.rivalUserInfo = new UserInfo ();
            string countryCode;
            // TryReadPlayerInfo writes the equipment only when every field parses, so a bad packet
            // changes nothing.
            if (!TryReadPlayerInfo(jsonData, Common.rivalUserInfo.equipItemIndexs, out countryCode))
            {
                Debug.LogError("invalid player info packet");
                return;
            }
            Common.rivalUserInfo.countryCode = countryCode;

            rivalCountryCode = countryCode;

            isRecvData = true;
            myPlayerNo_GK = 1;
            rivalPlayerNo_GK = 2;

            // Reaches the lobby controller through MainLobbyManager's MULTI menu group, which must
            // carry a MultiMenuController.
            MultiMenuController multiMenuController = MainLobbyManager._instance.mainMenuGroups[(int)MainMenu.MULTI].GetComponent<MultiMenuController>();
            multiMenuController.playerFlags[1].gameObject.SetActive(true);
            multiMenuController.playerNameLabels[1].text = Common.rivalUserInfo.userUUID;
            multiMenuController.playerFlags[1].mainTexture = Common.ResourceLoad("Graphics/Texture/WorldFlags/" + CountryCodeDatabase.GetNationalFlagName(rivalCountryCode), FileType.prefab) as Texture;

            multiMenuController.EnterUserAIMatch();
        }
        else
        {
            // The handler gets the raw JSON text and parses its own packet type from it.
            packetEventHandlers[header](data);
        }
    }

    /// <summary>
    /// Uses the same guards as the receive path. The object is serialised with LitJson, encoded as
    /// UTF-8 and sent reliably to every participant in the room.
    /// </summary>
    public void SendPacket<T>(T packetBase)
    {
        if (!isConnected)
            return;

        //AI매칭일때는 송신하지 않음
        if (Common.isMultiAIStart)
        {
            return;
        }

		//spectatorMode에서 EscButton으로 나가질 못함.
		if(isFindingMatch == false){
			LeaveRoom();
			return;
		}

        string jsonPayLoad = JsonMapper.ToJson(packetBase);
		UTF8Encoding encoding = new UTF8Encoding();
		GooglePlayRTM.Instance.SendDataToAll (encoding.GetBytes(jsonPayLoad) , GP_RTM_PackageType.Reliable);
    }

    /// <summary>
    /// Static, so one table is shared by every NetworkManager instance and persists across scene
    /// loads.
    /// </summary>
    public static Dictionary<PacketHeader, System.Action<string>> packetEventHandlers = new Dictionary<PacketHeader, System.Action<string>>();

    void FixedUpdate()
    {
        
    }

    void HandleActionPlayerAcceptedInvitation (GK_MatchType matchType, GK_Invite invite) {
        ISN_Logger.Log("HandleActionPlayerAcceptedInvitation");
        GameCenter_RTM.Instance.StartMatchWithInvite(invite);
    }

    void HandleActionPlayerRequestedMatchWithRecipients (GK_MatchType matchType, string[] recepientIds, GK_Player[] recepients) {
        ISN_Logger.Log("inictation received");

        if(matchType == GK_MatchType.FriendsList) {
            string invitationMessage = "Come play with me, bro."; 
            GameCenter_RTM.Instance.FindMatchWithNativeUI(recepientIds.Length, recepientIds.Length, invitationMessage, recepientIds);
        }
    }

    /// <summary>
    /// Connected is acted on only when the stored state was something else, so repeated reports do
    /// not resend player info. Disconnected fires OnDisconnectedRival only from Connected or
    /// Unknown, so a second report is ignored.
    /// </summary>
    void HandleActionPlayerStateChanged (GK_Player player, GK_PlayerConnectionState state, GK_RTM_Match match) {
        ISN_Logger.Log("=============== Player State Changed =============== : " + state);

        if (Common.isMultiAIStart) {
            return;
        }

        switch(state){
            case GK_PlayerConnectionState.StateConnected:
                if(this.state != GK_PlayerConnectionState.StateConnected){
                    this.state = state;
                    isConnected = true;
                    OnConnectedRival();
                    SendPlayerInfo_ios ();
                }
			break;
			case GK_PlayerConnectionState.StateDisconnected:
                if(this.state == GK_PlayerConnectionState.StateConnected || this.state == GK_PlayerConnectionState.StateUnknown){
                    this.state = state;
                    OnDisconnectedRival();
                    isConnected = false;
                }
			break;
        }
        
        ISN_Logger.Log ("Player State Changed " + player.Alias + " state: " + state + "\n  ExpectedPlayerCount: " + match.ExpectedPlayerCount);
    }

    /// <summary>
    /// On failure, the connected and started flags are cleared together only when both were set.
    /// </summary>
    void HandleActionMatchStarted (GK_RTM_MatchStartedResult result) {
        ISN_Logger.Log("=============== Match Started =============== : " + result);

        if (Common.isMultiAIStart) {
            return;
        }

        if(result.IsSucceeded) {
            isConnected = true;
            isMatchStarted = true;
            ISN_Logger.Log("Match Started let's play now\n  Others players count: " + result.Match.Players.Count);
        } else {
            if (isConnected == true && isMatchStarted == true)
            {
                isConnected = false;
                isMatchStarted = false;
            }

            ISN_Logger.Log("Match Started Error : " + result.Error.Message);
        }
    }

	/// <summary>
	/// Same guards and parsing as OnGCDataReceived, except that a missing header is logged instead
	/// of throwing. The player-info branch also sets isGetRivalData, and it neither updates the
	/// lobby display nor starts the match.
	/// </summary>
	void HandleActionDataReceived (GK_Player player, byte[] data) {
		if(isConnected == false || Common.isMultiAIStart) {
			return;
		}

		//spectatorMode에서 EscButton으로 나가질 못함.
		if(isFindingMatch == false){
			LeaveRoom();
			return;
		}

		UTF8Encoding encoding = new UTF8Encoding();
		string datastr = encoding.GetString(data);
		JsonData jsonData;
		bool hasHeader;
		PacketHeader header = default(PacketHeader);
		try {
			jsonData = JsonMapper.ToObject (datastr);
			hasHeader = FMUtil.JsonDataContainsKey (jsonData, "header");
			if (hasHeader)
				header = EnumUtil<PacketHeader>.Parse ((string)jsonData ["header"]);
		} catch (Exception e) {
			ISN_Logger.Log("invalid packet : " + e.Message);
			return;
		}

		if (hasHeader) {
			if (header == PacketHeader.SendPlayerInfo) {

				if (isRecvData)
					return;
				
				if (Common.rivalUserInfo == null)
					Common.rivalUserInfo = new UserInfo ();
				string countryCode;
				if (!TryReadPlayerInfo (jsonData, Common.rivalUserInfo.equipItemIndexs, out countryCode)) {
					ISN_Logger.Log("invalid player info packet");
					return;
				}
				Common.rivalUserInfo.countryCode = countryCode;

				rivalCountryCode = countryCode;

				isRecvData = true;
				myPlayerNo_GK = 1;
				rivalPlayerNo_GK = 2;

				isGetRivalData = true;

			} else {
	            if (packetEventHandlers.ContainsKey(header))
	            {
	                packetEventHandlers[header](datastr);
	            }
	            else
	                ISN_Logger.Log("not found packetHeader : " + header);
			}
		} else {
			ISN_Logger.Log("not found packetHeader");
		}

		ISN_Logger.Log("Data received player ID: " + player.Id + " \n data: " + datastr);
	}

    //상대방 user info 패킷에서 장착 아이템과 국가 코드를 읽음
    private static bool TryReadPlayerInfo(JsonData jsonData, ObscuredInt[] equipItemIndexs, out string countryCode)
    {
        // All nine indexes and the country code are read into locals first. A missing or
        // uncastable field throws inside the try and returns false with equipItemIndexs untouched,
        // so a bad packet never leaves a half-written outfit.
        int ball, hair, glasses, top, bottom, socks, shoes, body, hairColor;
        try
        {
            ball = (int)jsonData["ball"];
            hair = (int)jsonData["hair"];
            glasses = (int)jsonData["glasses"];
            top = (int)jsonData["top"];
            bottom = (int)jsonData["bottom"];
            socks = (int)jsonData["socks"];
            shoes = (int)jsonData["shoes"];
            body = (int)jsonData["body"];
            hairColor = (int)jsonData["hairColor"];
            countryCode = (string)jsonData["countryCode"];
        }
        catch (Exception)
        {
            countryCode = null;
            return false;
        }

        equipItemIndexs[(int)PlayerPartsType.Ball] = ball;
        equipItemIndexs[(int)PlayerPartsType.Hair] = hair;
        equipItemIndexs[(int)PlayerPartsType.Glasses] = glasses;
        equipItemIndexs[(int)PlayerPartsType.Top] = top;
        equipItemIndexs[(int)PlayerPartsType.Bottom] = bottom;
        equipItemIndexs[(int)PlayerPartsType.Socks] = socks;
        equipItemIndexs[(int)PlayerPartsType.Shoes] = shoes;
        equipItemIndexs[(int)PlayerPartsType.Body] = body;
        equipItemIndexs[(int)PlayerPartsType.HairColor] = hairColor;
        return true;
    }

    /// <summary>
    /// Leaves the room when a connected, non-AI match fails.
    /// </summary>
    void HandleActionMatchFailed (SA.Common.Models.Error error) {
        if (!isConnected)
            return;

        //AI매칭일때는 처리하지 않음
        if (Common.isMultiAIStart)
        {
            return;
        }

        LeaveRoom();
        ISN_Logger.Log("Match Failed: " + error.Message);
    }

    //ios 상대방 user info 정보 송,수신
    public void SendPlayerInfo_ios()
    {
        // One-shot guard, called on the first Game Center connection. isSendData is set after
        // SendPacket, so later calls return here.
        if (isSendData)
            return;

        Packet_PlayerInfo packet = new Packet_PlayerInfo();
        packet.header = PacketHeader.SendPlayerInfo.ToString();

        packet.ball = Common.mainUserInfo.equipItemIndexs[(int)PlayerPartsType.Ball];
        packet.hair = Common.mainUserInfo.equipItemIndexs[(int)PlayerPartsType.Hair];
        packet.glasses = Common.mainUserInfo.equipItemIndexs[(int)PlayerPartsType.Glasses];
        packet.top = Common.mainUserInfo.equipItemIndexs[(int)PlayerPartsType.Top];
        packet.bottom = Common.mainUserInfo.equipItemIndexs[(int)PlayerPartsType.Bottom];
        packet.socks = Common.mainUserInfo.equipItemIndexs[(int)PlayerPartsType.Socks];
        packet.shoes = Common.mainUserInfo.equipItemIndexs[(int)PlayerPartsType.Shoes];
        packet.body = Common.mainUserInfo.equipItemIndexs[(int)PlayerPartsType.Body];
        packet.hairColor = Common.mainUserInfo.equipItemIndexs[(int)PlayerPartsType.HairColor];
        packet.countryCode = Common.mainUserInfo.countryCode;

        SendPacket<Packet_PlayerInfo>(packet);

        isSendData = true;
    }
}
