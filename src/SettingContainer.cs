/*
 * Drives the settings panel: each time it is enabled it refreshes the version, language, support
 * ID, last-save time and login button label, and it routes button clicks to cloud save and load,
 * language change, login and logout, a support reward request, external pages and debug cheats.
 * Slow operations share one loading overlay through SetLoading, which flips it on or off. The
 * overlay is turned on before the operation and turned off again when a callback method, named by
 * string, is invoked on this object. Callers open the panel through Initialize, which can supply
 * the overlay, and close it through OnClickCloseSetting.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Util;

public class SettingContainer : MonoBehaviour {
	public bool isViewFacebookButton = true;

	public UILabel languageTypeDescLabel;
	public UILabel lastSaveTimeLabel;
	public UILabel clientVersionLabel;

	public UILabel debugStageClearStepLabel;

	public UIButton languageTypeButton;
	public UIButton googleLoginButton;
	public UIButton supportButton;
	public UIButton aosSupportDummyButton;
	public UIButton userUUIDButton;
	public UIButton noAdRestoreButton;

	public GameObject loadingObject;
	public GameObject languageTypeSelect;
	public GameObject languageTypeSelectButtonPrefab;

	public GameObject debugButtonGroup;
	public GameObject gdprCheckButton;

	public UIScrollView languageTypeScrollView;
	public UIGrid languageTypeGrid;

	/// <summary>
	/// Language buttons are created the first time the selector is opened and then kept and reused,
	/// so this list is only filled once.
	/// </summary>
	private List<GameObject> languageTypeContainers;

	public UIGrid bottomButtuns;

	public GDPRController gdprController;

	/// <summary>
	/// Support ID held in the user info. csUserUUID is the shortened form of it that the panel
	/// shows and sends with the reward request.
	/// </summary>
	private string userSuppotUUID = string.Empty;
	private string csUserUUID = string.Empty;

	void Awake () {
		// set language type buttone
		languageTypeContainers = new List<GameObject>();

		// The debug group starts hidden, so the debug stage label in OnEnable is only refreshed
		// when the group has been turned on elsewhere.
		debugButtonGroup.SetActive(false);

		// The consent button is shown when the device is in a consent country or the user has
		// already agreed before, so the choice can be reviewed later.
		if (Common.isGDPRCountry == true || Prefs.GetBoolean(PrefsKeys.isAgreeGDPR, false) == true) {
			gdprCheckButton.SetActive(true);
		} else {
			gdprCheckButton.SetActive(false);
		}
	}

	// Use this for initialization
	void Start () {
	}

	void Update() {
	}

	private void OnEnable () {
		// Each enable starts the panel fully transparent and resets its forward tweens, so the
		// opening animation plays again from its start.
		GetComponent<UIPanel>().alpha = 0;
		UIHelper.ResetForwardTweener(this.gameObject, true);

		clientVersionLabel.text = "VER." + PlatformToolsManager.Instance.clientVersion + " " + PlatformToolsManager.Instance.clientVersionCode;
		// The key is built from the system language name, for example Korean gives
		// "UI_LanguageType_Korean".
		languageTypeDescLabel.text = StringDatabase.GetString("UI_LanguageType_" + Common.GetSystemLanguage().ToString());

		// language type select button
		if (languageTypeSelect.activeInHierarchy) {
			languageTypeSelect.SetActive(false);
		}

		// On first use there is no support ID, so the device UUID is stored and saved, and the ID
		// is read back from the user info.
		userSuppotUUID = (string)Common.mainUserInfo.userSuppotUUID;
		if (string.IsNullOrEmpty(userSuppotUUID)) {
			Common.mainUserInfo.userSuppotUUID = PlatformToolsManager.Instance.GetDeviceUUID();
			Common.mainUserInfo.SaveData();
			userSuppotUUID = (string)Common.mainUserInfo.userSuppotUUID;
		}
		// Only the last 12 characters are shown, for example a 36-character UUID shows just its
		// final 12. A value of 12 characters or fewer, or null, is used unchanged.
		csUserUUID = (userSuppotUUID != null && userSuppotUUID.Length > 12) ? userSuppotUUID.Substring(userSuppotUUID.Length - 12) : userSuppotUUID;
		userUUIDButton.transform.FindChild("UserUUIDLabel").GetComponent<UILabel>().text = "User ID : " + csUserUUID;

		googleLoginButton.gameObject.SetActive(true);
		aosSupportDummyButton.gameObject.SetActive(false);
		noAdRestoreButton.gameObject.SetActive(false);

		GoogleLoginButtonUpdate();
		SaveDateReset();
		
		// One bottom button is forced on and the other off, and repositionNow makes the grid lay
		// out the remaining buttons again.
		bottomButtuns.transform.Find("FaceBookButton").gameObject.SetActive(true);
		bottomButtuns.transform.Find("YoutubeButton").gameObject.SetActive(false);
		bottomButtuns.repositionNow = true;

		if (debugButtonGroup.activeInHierarchy) {
			debugStageClearStepLabel.text = "STAGE " + (Common.mainUserInfo.currentStageIndex + 1) + "\nClear";
		}
	}

	/// <summary>
	/// Stores the overlay only when one is given, so an earlier overlay is kept otherwise.
	/// Activating the object runs OnEnable and refreshes every label.
	/// </summary>
	public void Initialize (GameObject loadingObject = null) {
		if (loadingObject != null) {
			this.loadingObject = loadingObject;
		}

		if (this.gameObject.activeInHierarchy == false) {
			this.gameObject.SetActive(true);
		}
	}
	public void OnClickCloseSetting () {
		// The overlay is cleared on close, so a later Initialize without an argument leaves
		// SetLoading with nothing to toggle.
		loadingObject = null;
		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// 클라우드 저장
	/// </summary>
	public void OnGameCloudSave() {
		if(Application.internetReachability == NetworkReachability.NotReachable) { // NetworkReachability.NotReachable 인터넷 안됨
			DialogController.CreateDialog(StringDatabase.GetString("UI_DialogTitleMessage"),
			                              StringDatabase.GetString("SYSTEM_MSG_UnableConnectNetwork"), DialogController.DialogType.CONFIRM);
			return;
		}

		DialogController.CreateDialog(StringDatabase.GetString("UI_CloudGameSaveTitle"),
		                              StringDatabase.GetString("UI_CloudGameSaveDesc"),
		                              DialogController.DialogType.CONFIRM_CANCEL, new Action(StartGameCloudSave)
		                              );
	}

	/// <summary>
	/// Runs after the user confirms. SetLoading shows the overlay here, and the save manager is
	/// given "SetLoading" so it can hide it again when it finishes.
	/// </summary>
	public void StartGameCloudSave() {
		SetLoading();
		GameCloudSaveManager.Instance.SaveToCloud(this.gameObject, "SetLoading");
	}

	/// <summary>
	/// 클라우드 불러오기
	/// </summary>
	public void OnGameCloudLoad() {
		if(Application.internetReachability == NetworkReachability.NotReachable) { // NetworkReachability.NotReachable 인터넷 안됨
			DialogController.CreateDialog(StringDatabase.GetString("UI_DialogTitleMessage"),
			                              StringDatabase.GetString("SYSTEM_MSG_UnableConnectNetwork"), DialogController.DialogType.CONFIRM);
			return;
		}

		DialogController.CreateDialog(StringDatabase.GetString("UI_CloudGameLoadTitle"),
		                              StringDatabase.GetString("UI_CloudGameLoadDesc"),
		                              DialogController.DialogType.CONFIRM_CANCEL, new Action(StartGameCloudLoad)
		                              );
	}
	public void StartGameCloudLoad() {
		SetLoading();
		GameCloudSaveManager.Instance.LoadFromCloud(this.gameObject, "SetLoading");
	}

	/// <summary>
	/// Flips the overlay rather than setting it, so calls must come in pairs: one before an
	/// operation and one when it ends. The last-save label is refreshed each time, so a finished
	/// save or load shows its new time.
	/// </summary>
	public void SetLoading() {
		if (loadingObject != null) {
			if (loadingObject.gameObject.activeInHierarchy) {
				loadingObject.SetActive(false);
			} else {
				loadingObject.SetActive(true);
			}
		}
		SaveDateReset();
	}

	/// <summary>
	/// set language type button
	/// </summary>
	public void OnLanguageTypeSelect () {
		languageTypeSelect.SetActive(true);

		// The LanguageType.Size entry is skipped in both branches, so it never gets a button. Each
		// button calls OnChangelanguage on this object with its language name.
		if (languageTypeContainers.Count <= 0) {
			string[] langArr = Enum.GetNames(typeof(LanguageType));
			for (int i=0 ; i<langArr.Length ; i++) {
				// 새 버튼 생성
				if (EnumUtil<LanguageType>.Parse(langArr[i]) == LanguageType.Size) {continue;}
				GameObject langTypeSelectContainer = NGUITools.AddChild(languageTypeGrid.gameObject, languageTypeSelectButtonPrefab);
				langTypeSelectContainer.GetComponent<LanguageTypeSelectButton>().SetData(langArr[i], this.gameObject, "OnChangelanguage");
				languageTypeContainers.Add(langTypeSelectContainer);
			}
		} else {
			// 아이템 갱신
			for (int i=0 ; i<languageTypeContainers.Count ; i++) {
				if (EnumUtil<LanguageType>.Parse(languageTypeContainers[i].GetComponent<LanguageTypeSelectButton>().languageType) == LanguageType.Size) {continue;}
				languageTypeContainers[i].GetComponent<LanguageTypeSelectButton>().SetData(languageTypeContainers[i].GetComponent<LanguageTypeSelectButton>().languageType, this.gameObject, "OnChangelanguage");
			}
		}
		// The grid is laid out again and the scroll view reset, so the list opens at its top.
		languageTypeGrid.Reposition();
		languageTypeScrollView.ResetPosition();
	}

	public void OnCloseLanguageTypeSelect () {
		languageTypeSelect.SetActive(false);
	}

	public void OnChangelanguage (string languageType) {
		// The choice is saved before the restart, so the restarted game reads the new language.
		Prefs.SetString(PrefsKeys.Language, languageType);
		GameManager.Instance.GameRestart();
	}

	private void SaveDateReset () {
		// DateTime.MinValue means no save time is recorded, so the label is hidden. Otherwise the
		// time is converted to local time and placed into the localized template.
		if (Common.mainUserInfo.GetSaveDateTime().Equals(DateTime.MinValue)) {
			lastSaveTimeLabel.gameObject.SetActive(false);
		} else {
			lastSaveTimeLabel.gameObject.SetActive(true);
			lastSaveTimeLabel.text = string.Format(StringDatabase.GetString("UI_LastSaveDate"), Common.mainUserInfo.GetSaveDateTime().ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss"));
		}
	}

	public void OnMoveVelrovo () {
		Application.OpenURL("https://store.example/apps/dev?id=0000000000000000000");
	}

	public void OnMoveVelrovoFanButton () {
		Application.OpenURL("https://social.example/studioplay");
	}
	public void OnMoveVelrovoYoutube () {
		Application.OpenURL("https://video.example/user/studio1");
	}

	public void OnMoreGame () {
		MainLobbyManager._instance.OnClickMoreGame();
	}

	public void OnSupportPopUp () {
		DialogController.CreateDialog(StringDatabase.GetString("UI_VelrovoReward"), 
		                              StringDatabase.GetString("UI_VelrovoRewardDesc"),
		                              DialogController.DialogType.CONFIRM_CANCEL, new Action(OnSendVelrovoRewardCheck),
		                              null, false, StringDatabase.GetString("UI_VelrovoRewardCheck"));
	}

	/// <summary>
	/// Kept as a field so EndCloudSave can still show the credited amount after the cloud save
	/// finishes. It is reset to 0 before each request.
	/// </summary>
	int supportRewardRequest = 0;
	public void OnSendVelrovoRewardCheck () {
		supportRewardRequest = 0;
		SetLoading();

		// url 가져오기
		string url = GameDataBase.GetInstance().velrovoGameID_URL;
		WWWForm postData = new WWWForm();
		// The shortened support ID is sent, not the full stored UUID.
		postData.AddField("idx", csUserUUID);
		postData.AddField("gameid", GameDataBase.GetInstance().velrovoGameID);
		WWW www = new WWW(url, postData);

		StartCoroutine(WaitForRequest(www));
	}

	/// <summary>
	/// The response body is expected to be a whole number of cash to credit. A body that does not
	/// parse leaves 0 and ends in the failure dialog, and "150" credits 150. Every path calls
	/// SetLoading once, or hands that call to EndCloudSave, to hide the overlay shown by the
	/// request.
	/// </summary>
	IEnumerator WaitForRequest (WWW www) {
		yield return www;

		if (www.error == null) {
			int.TryParse(www.text, out supportRewardRequest);
			if (supportRewardRequest <= 0) {
				SetLoading();
				DialogController.CreateDialog(StringDatabase.GetString("UI_VelrovoRewardFailTitle"),
				                              StringDatabase.GetString("UI_VelrovoRewardFailDesc"), DialogController.DialogType.CONFIRM);
			} else {
				// 조회된 포인트 웨이브 상자
				Common.mainUserInfo.SetUserCash(supportRewardRequest, "VelrovoReward");
				if (null != MainLobbyManager._instance) {
					MainLobbyManager._instance.UpdateGoldCashMenu();
				}
				// 클라우드에 저장 후 팝업
				if (UM_GameServiceManager.Instance.ConnectionSate == UM_ConnectionState.CONNECTED) {
					// save game
					GameCloudSaveManager.Instance.SaveToCloud(this.gameObject, "EndCloudSave", true);
				} else {
					SetLoading();
					DialogController.CreateDialog(StringDatabase.GetString("UI_VelrovoRewardSuccessTitle"),
					                              String.Format(StringDatabase.GetString("UI_VelrovoRewardSuccessDesc"), supportRewardRequest), DialogController.DialogType.CONFIRM);
				}
			}

			www.Dispose();
		} else {
			SetLoading();
			DialogController.CreateDialog(StringDatabase.GetString("UI_VelrovoRewardFailTitle"),
			                              StringDatabase.GetString("UI_VelrovoRewardFailDesc"), DialogController.DialogType.CONFIRM);			
			www.Dispose();
		}
	}
	/// <summary>
	/// Cloud-save callback for the reward flow. It hides the overlay and adds the save result text
	/// under the credited amount.
	/// </summary>
	public void EndCloudSave (string endCloudSaveResultDesc) {
		SetLoading();
		DialogController.CreateDialog(StringDatabase.GetString("UI_VelrovoRewardSuccessTitle"),
		                              String.Format(StringDatabase.GetString("UI_VelrovoRewardSuccessDesc"), supportRewardRequest) + " \n" + endCloudSaveResultDesc, DialogController.DialogType.CONFIRM);	
	}

	/// <summary>
	/// The label offers logout while connected and login otherwise. It is refreshed on enable,
	/// after a login, and after a logout.
	/// </summary>
	public void GoogleLoginButtonUpdate () {
		string btnDesc;
		if (UM_GameServiceManager.Instance.ConnectionSate == UM_ConnectionState.CONNECTED) {
			btnDesc = StringDatabase.GetString("UI_GoogleLogout");
		} else {
			btnDesc = StringDatabase.GetString("UI_GoogleLogin");
		}
		googleLoginButton.transform.Find("Label").GetComponent<UILabel>().text = btnDesc;
	}

	public void OnGoogleLoginOut () {
		if (UM_GameServiceManager.Instance.ConnectionSate != UM_ConnectionState.CONNECTED) {
			if(Application.internetReachability == NetworkReachability.NotReachable) { // NetworkReachability.NotReachable 인터넷 안됨
				DialogController.CreateDialog(StringDatabase.GetString("UI_DialogTitleMessage"),
				                              StringDatabase.GetString("SYSTEM_MSG_UnableConnectNetwork"), DialogController.DialogType.CONFIRM);
				return;
			}
			// Login runs with the shared overlay and calls StartGoogleLoginCloudSave on this
			// object when it finishes.
			LoginManager.Instance.LoginCheck(loadingObject, this.gameObject, "StartGoogleLoginCloudSave", false);
		} else {
			if (UM_GameServiceManager.Instance.ConnectionSate == UM_ConnectionState.CONNECTED) {
				DialogController.CreateDialog(StringDatabase.GetString("UI_DialogTitleMessage"),
				                              StringDatabase.GetString("UI_GoogleLogoutDesc"),
				                              DialogController.DialogType.CONFIRM_CANCEL, new Action(GoogleLogout)
				                              );
			}
		}
	}

	/// <summary>
	/// Refreshes the button label only when the login actually connected, so a failed login leaves
	/// the label as it was.
	/// </summary>
	public void StartGoogleLoginCloudSave () {
		if (UM_GameServiceManager.Instance.ConnectionSate != UM_ConnectionState.CONNECTED) {
			return;
		}
		GoogleLoginButtonUpdate();
	}

	public void GoogleLogout () {
		LoginManager.Instance.LogOut(loadingObject, this.gameObject, "GoogleLogoutComplete");
	}

	public void GoogleLogoutComplete () {
		GoogleLoginButtonUpdate();
	}

	public void OnZenDeskURLOpen () {
		// Korean system language opens the Korean help page. Every other language opens the
		// English page.
		if (Common.GetSystemLanguage() == LanguageType.Korean) {
			Application.OpenURL("https://help.example/hc/ko");
		} else {
			Application.OpenURL("https://help.example/hc/en-us");
		}
	}

	public void OnClickGDPRButton () {
		gdprController.OnStartGDPRCheck(false);
	}

	public void OnNoAdRestoreButton () {
		VelrovoIABManager.Instance.CheckRecoveryPurchase();
	}

	#region Debug
	public void OnAddCash () {
		// Debug cheat: adds 9999999 cash and refreshes the lobby's gold and cash display if the
		// lobby exists.
		Common.mainUserInfo.SetUserCash(9999999, "DebugAddDia");
		if (null != MainLobbyManager._instance) {
			MainLobbyManager._instance.UpdateGoldCashMenu();
		}
	}
	public void OnAddGold () {
		Common.mainUserInfo.SetUserGold(9999999, "DebugAddGold");
		if (null != MainLobbyManager._instance) {
			MainLobbyManager._instance.UpdateGoldCashMenu();
		}
	}

	public void OnAllClearStage () {
		// Setting the index to the stage count marks every stage cleared, and every entry in the
		// star array gets 3 stars.
		Common.mainUserInfo.currentStageIndex = GameDataBase.GetInstance().stageDatase.Count;
		for (int i=0 ; i<Common.mainUserInfo.stageStars.Length ; i++) {
			Common.mainUserInfo.stageStars[i] = 3;
		}

		Common.mainUserInfo.SaveData();
		// After saving, the lobby rechecks the bottom menu unlocks and rebuilds the stage groups
		// so the new progress is shown.
		MainLobbyManager._instance.CheckButtomMenuUnLock();
		MainLobbyManager._instance.mainMenuGroups[(int)MainMenu.STAGE].GetComponent<CareerMenuController>().ResetStageGroups();
		debugStageClearStepLabel.text = "STAGE " + (Common.mainUserInfo.currentStageIndex + 1) + "\nClear";
	}
	public void OnClearStage () {
        // Returns once the index plus one exceeds the stage count. With 50 stages, index 49 still
        // passes, gives stage 49 three stars and moves to 50, and the next call returns.
        if (GameDataBase.GetInstance().stageDatase.Count < Common.mainUserInfo.currentStageIndex + 1) {
            return;
        }

		Common.mainUserInfo.stageStars[Common.mainUserInfo.currentStageIndex] = 3;
		Common.mainUserInfo.currentStageIndex++;
		Common.mainUserInfo.SaveData();
		MainLobbyManager._instance.CheckButtomMenuUnLock();
		MainLobbyManager._instance.mainMenuGroups[(int)MainMenu.STAGE].GetComponent<CareerMenuController>().ResetStageGroups();
		debugStageClearStepLabel.text = "STAGE " + (Common.mainUserInfo.currentStageIndex + 1) + "\nClear";
	}
	public void OnInitStage () {
		// Resets progress to the first stage with no stars anywhere, then saves and refreshes the
		// lobby like the other cheats.
		Common.mainUserInfo.currentStageIndex = 0;
		for (int i=0 ; i<Common.mainUserInfo.stageStars.Length ; i++) {
			Common.mainUserInfo.stageStars[i] = 0;
		}
		Common.mainUserInfo.SaveData();
		MainLobbyManager._instance.CheckButtomMenuUnLock();
		MainLobbyManager._instance.mainMenuGroups[(int)MainMenu.STAGE].GetComponent<CareerMenuController>().ResetStageGroups();
		debugStageClearStepLabel.text = "STAGE " + (Common.mainUserInfo.currentStageIndex + 1) + "\nClear";
	}

	public void ResetAchievement () {
		// Achievements can only be reset while the game service is connected.
		if (UM_GameServiceManager.Instance.ConnectionSate != UM_ConnectionState.CONNECTED) {
			return;
		}
		UM_GameServiceManager.Instance.ResetAchievements();
	}
	#endregion
}
