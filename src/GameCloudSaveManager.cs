/*
 * Saves the player's UserInfo to Google Play saved games and loads it back. A caller starts with
 * SaveToCloud or LoadFromCloud, passing a listener object and method name. Both check
 * connectivity, then hand this object and the name of LoginAndSaveFromCloud or
 * LoginAndLoadFromCloud to LoginManager.LoginCheck. After a 3-second wait, the service connection
 * is checked and a snapshot is created or loaded under the saveData name. Results arrive through
 * GooglePlaySavedGamesManager's static events and end in OnEventListener, which reports to the
 * listener once and clears it. A successful load replaces Common.mainUserInfo and restarts the
 * game when its dialog is confirmed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using SA.Common.Models;

public class GameCloudSaveManager : MonoBehaviour
{
	/// <summary>
	/// Filled lazily by Instance with the existing component or a newly created persistent one.
	/// </summary>
	static GameCloudSaveManager _instance;
	/// <summary>
	/// Set together with eventListenerObject by SaveToCloud and LoadFromCloud, and cleared by
	/// OnEventListener after it reports.
	/// </summary>
	string listenerFuncName = string.Empty;
	public bool cloudSaveLoading;
	GameObject eventListenerObject;

	byte[] saveDataByte;
	/// <summary>
	/// Snapshot name used both when creating and when loading by name, so saves and loads address
	/// the same slot.
	/// </summary>
	string saveData = "savedata";
	/// <summary>
	/// Holds the serialized UserInfo taken when SaveToCloud is called, before the login wait, so
	/// the upload reflects the state at that moment.
	/// </summary>
	string saveDataString = string.Empty;
	/// <summary>
	/// Set only on a successful load, so the result dialog's confirm runs OnLoadComplete instead of
	/// OnMessageClose.
	/// </summary>
	bool dataLoad = false;
	/// <summary>
	/// When true, OnEventListener sends only the description string to the listener and shows no
	/// dialog.
	/// </summary>
	bool isPurchase = false;

	public byte[] snapshotloadbyteresult;

	public static GameCloudSaveManager Instance
	{
		get
		{
			if (null == _instance)
			{
				_instance = FindObjectOfType(typeof(GameCloudSaveManager)) as GameCloudSaveManager;
				if (!_instance)
				{
					GameObject container = new GameObject();
					container.name = "GameCloudSaveManager";
					_instance = container.AddComponent(typeof(GameCloudSaveManager)) as GameCloudSaveManager;
					DontDestroyOnLoad(container);
				}
			}
			return _instance;
		}
	}

	public void Initialize()
	{
		// Subscribes with +=, so each extra call to Initialize makes these handlers run once more
		// per event.
		GooglePlaySavedGamesManager.ActionNewGameSaveRequest += ActionNewGameSaveRequest;
		GooglePlaySavedGamesManager.ActionGameSaveLoaded += ActionGameSaveLoaded;
		GooglePlaySavedGamesManager.ActionConflict += ActionConflict;
	}

	#region Cloud Save Call(Event 호출용 함수. 클릭등의 이벤트로 저장을 호출하고 싶을 때 호출하는 함수)
	public void SaveToCloud(GameObject eventListenerObject, string listenerFuncName, bool isPurchase = false)
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			// Offline saves still record the listener, so the failure below reaches it without any
			// login attempt.
			this.eventListenerObject = eventListenerObject;
			this.listenerFuncName = listenerFuncName;
			this.isPurchase = isPurchase;
			OnEventListener(StringDatabase.GetString("UI_CloudGameSaveTitle"), StringDatabase.GetString("UI_CloudGameSavedFailedDesc"));
			return;
		}

		this.isPurchase = isPurchase;
		// Serialized now rather than after login, so edits made during the wait are not uploaded.
		saveDataString = CreateSaveDataToString();
		this.eventListenerObject = eventListenerObject;
		this.listenerFuncName = listenerFuncName;
		LoginManager.Instance.LoginCheck(null, gameObject, "LoginAndSaveFromCloud", false);
	}

	public void LoadFromCloud(GameObject eventListenerObject, string listenerFuncName)
	{
		// Stored before the connectivity check, so an offline failure is still reported to this
		// listener.
		this.eventListenerObject = eventListenerObject;
		this.listenerFuncName = listenerFuncName;

		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			OnEventListener(StringDatabase.GetString("UI_CloudGameLoadTitle"), StringDatabase.GetString("UI_CloudGameLoadFailedDesc"));
			return;
		}

		LoginManager.Instance.LoginCheck(null, gameObject, "LoginAndLoadFromCloud", false);
	}

	public void StartSaveToCloud()
	{
		if (UM_GameServiceManager.Instance.ConnectionSate != UM_ConnectionState.CONNECTED)
		{
			OnEventListener(StringDatabase.GetString("UI_CloudGameSaveTitle"), StringDatabase.GetString("UI_CloudGameSavedFailedDesc"));
		}
		else
		{
			// Cleared later by OnMessageClose or OnLoadComplete when the result dialog is closed.
			cloudSaveLoading = true;
			Debug.Log("New  Game Save Requested, Creating new save..");
			StartCoroutine(MakeScreenshotAndSaveGameData());
		}
	}

	public void LoginAndSaveFromCloud()
	{
		StartCoroutine(CoroutineLoginAndSaveFromCloud());
	}

	public IEnumerator CoroutineLoginAndSaveFromCloud()
	{
		// The fixed 3-second delay comes before the connection state is checked in
		// StartSaveToCloud.
		yield return new WaitForSeconds(3f);
		StartSaveToCloud();
	}

	public void StartLoadFromCloud()
	{
		if (UM_GameServiceManager.Instance.ConnectionSate != UM_ConnectionState.CONNECTED)
		{
			OnEventListener(StringDatabase.GetString("UI_CloudGameLoadTitle"), StringDatabase.GetString("UI_CloudGameLoadFailedDesc"));
		}
		else
		{
			cloudSaveLoading = true;
			LoadSavedGames();
		}
	}

	public void LoginAndLoadFromCloud()
	{
		StartCoroutine(CoroutineLoginAndLoadFromCloud());
	}

	public IEnumerator CoroutineLoginAndLoadFromCloud()
	{
		yield return new WaitForSeconds(3f);
		StartLoadFromCloud();
	}
	#endregion

	void ShowSavedGamesUI()
	{
		GooglePlaySavedGamesManager.Instance.ShowSavedGamesUI("See My Saves", 0, true, true);
	}
	
	public void LoadSavedGames()
	{
		// Subscribes on every load request; ActionAvailableGameSavesLoaded unsubscribes itself, so
		// one request fires it once.
		GooglePlaySavedGamesManager.ActionAvailableGameSavesLoaded += ActionAvailableGameSavesLoaded;
		GooglePlaySavedGamesManager.Instance.LoadAvailableSavedGames();
	}
	
	public void ActionNewGameSaveRequest() 
	{
		Debug.Log("New  Game Save Requested, Creating new save..");
		
		// Uploads whatever saveDataString holds at this moment. After OnLoadComplete that is
		// empty.
		StartCoroutine(MakeScreenshotAndSaveGameData());
	}
	
	public void ActionGameSaveLoaded (GP_SpanshotLoadResult result)
	{
		Debug.Log("ActionGameSaveLoaded: " + result.Message);
		
		if(result.IsSucceeded) 
		{
			Debug.Log("Snapshot.Title: " + result.Snapshot.meta.Title);
			Debug.Log("Snapshot.Description: " + result.Snapshot.meta.Description);
			Debug.Log("Snapshot.CoverImageUrl): " + result.Snapshot.meta.CoverImageUrl);
			Debug.Log("Snapshot.LastModifiedTimestamp: " + result.Snapshot.meta.LastModifiedTimestamp);
			Debug.Log("Snapshot.stringData: " + result.Snapshot.stringData);
			Debug.Log("Snapshot.bytes.Length: " + result.Snapshot.bytes.Length);

			// dataLoad must be set before OnEventListener below, so that the dialog restarts the
			// game on confirm.
			snapshotloadbyteresult = result.Snapshot.bytes;
			dataLoad = true;
			SaveLoadDataByString(result.Snapshot.stringData);
			OnEventListener(StringDatabase.GetString("UI_CloudGameLoadComplete"), StringDatabase.GetString("UI_CloudGameLoadCompleteDesc"));
		}
		else
		{
			OnEventListener(StringDatabase.GetString("UI_CloudGameLoadFailed"), StringDatabase.GetString("UI_CloudGameLoadFailedDesc"));
		}
	}

	public IEnumerator MakeScreenshotAndSaveGameData()
	{
		// ReadPixels reads the frame being rendered, so it waits until rendering for this frame
		// has finished.
		yield return new WaitForEndOfFrame();
		int Width = Screen.width / 2;
		// Half the screen in each dimension; for example, 1920x1080 gives a 960x540 texture.
		int Height = Screen.height / 2;
	
		Texture2D Screenshot = new Texture2D(Width, Height, TextureFormat.RGBAHalf, false);
		Screenshot.ReadPixels(new Rect(0f, 0f, Width, Height), 0, 0);
		Screenshot.Apply();
		
		string SaveGameName = saveData;
		string SaveGameDesc = "Modified data at: " + System.DateTime.Now.ToString("MM/dd/yyyy H:mm:ss");
	
		// Subscribed before CreateNewSnapshot so the result is not missed; the handler removes
		// itself.
		GooglePlaySavedGamesManager.ActionGameSaveResult += ActionGameSaveResult;
		GooglePlaySavedGamesManager.Instance.CreateNewSnapshot(SaveGameName, SaveGameDesc, Screenshot, saveDataString, 0);
	
		Destroy(Screenshot);
	}

	public void ActionAvailableGameSavesLoaded(GooglePlayResult res)
	{
		//unsubscribe from event
		GooglePlaySavedGamesManager.ActionAvailableGameSavesLoaded -= ActionAvailableGameSavesLoaded;
	
		if(res.IsSucceeded) 
		{
			// If any save exists, the fixed-name snapshot is requested and its result comes
			// through ActionGameSaveLoaded. Otherwise a different failure text is shown.
			if(GooglePlaySavedGamesManager.Instance.AvailableGameSaves.Count > 0) 
			{
				GooglePlaySavedGamesManager.Instance.LoadSpanshotByName(saveData);
			} 
			else 
			{
				OnEventListener(StringDatabase.GetString("UI_CloudGameLoadFailed"), StringDatabase.GetString("UI_CloudGameLoadFailedDesc1"));
			}
		} 
		else 
		{
			OnEventListener(StringDatabase.GetString("UI_CloudGameLoadFailed"), StringDatabase.GetString("UI_CloudGameLoadFailedDesc"));
		}
	}
	
	public void ActionGameSaveResult(GP_SpanshotLoadResult result)
	{
		//unsubscribe form event
		GooglePlaySavedGamesManager.ActionGameSaveResult -= ActionGameSaveResult;
		
		Debug.Log("ActionGameSaveResult: " + result.Message);
		
		// On success, the save time is recorded in UTC in the user info and the user info is
		// persisted.
		if(result.isSuccess) 
		{
			OnEventListener(StringDatabase.GetString("UI_CloudGameSaveComplete"), StringDatabase.GetString("UI_CloudGameSaved"));
			Common.mainUserInfo.SetSaveDateTime(DateTime.UtcNow);
			Common.mainUserInfo.SaveData();
		} 
		else 
		{
			OnEventListener(StringDatabase.GetString("UI_CloudGameSaveFailed"), StringDatabase.GetString("UI_CloudGameSavedFailedDesc"));
		}
	}
	
	public void ActionConflict (GP_SnapshotConflict result)
	{
		Debug.Log("Conflict Detected: ");
		
		GP_Snapshot local = result.Snapshot;
		GP_Snapshot conflict = result.ConflictingSnapshot;
		
		GP_Snapshot resolvedSnapshot = local;
		
		// The newer snapshot wins, and a tie keeps the local one. For example, local 100 against
		// conflicting 200 resolves to the conflicting snapshot.
		if(local.meta.LastModifiedTimestamp < conflict.meta.LastModifiedTimestamp) 
		{
			resolvedSnapshot = conflict;
		}
		
		result.Resolve(resolvedSnapshot);
	}

	/// <summary>
	/// Clears load state and restarts the game so it runs on the newly loaded user info.
	/// </summary>
	public void OnLoadComplete()
	{
		cloudSaveLoading = false;
		saveDataByte = null;
		saveDataString = string.Empty;
		dataLoad = false;
		GameManager.Instance.GameRestart();
	}

	public void OnMessageClose()
	{
		cloudSaveLoading = false;
	}

	public void OnEventListener(string title, string desc)
	{
		// With no listener or no method name nothing is shown, but isPurchase is still reset
		// below.
		if (eventListenerObject != null && !string.IsNullOrEmpty(listenerFuncName))
		{
			if (isPurchase)
			{
				// Purchase callers receive only the description text, not the manager.
				eventListenerObject.SendMessage(listenerFuncName, desc, SendMessageOptions.DontRequireReceiver);
				eventListenerObject = null;
				listenerFuncName = string.Empty;
			}
			else
			{
				if (dataLoad)
				{
					DialogController.CreateDialog(title, desc, DialogController.DialogType.CONFIRM, OnLoadComplete);
				}
				else
				{
					DialogController.CreateDialog(title, desc, DialogController.DialogType.CONFIRM, OnMessageClose);
				}
				// The listener receives this manager itself. The listener fields are then cleared,
				// so later results go unreported until a new call sets them.
				eventListenerObject.SendMessage(listenerFuncName, this, SendMessageOptions.DontRequireReceiver);
				eventListenerObject = null;
				listenerFuncName = string.Empty;
			}
		}
		isPurchase = false;
	}

	private string CreateSaveDataToString()
	{
		return Serializer.ObjectToStringSerialize(Common.mainUserInfo);
	}
	
	private byte[] CreateSaveDataToByte()
	{
		return Serializer.ObjectToByteArraySerialize(Common.mainUserInfo);
	}

	private void SaveLoadDataByString(string loadData)
	{
		// Replaces the global user info object with the deserialized one, then persists it
		// locally.
		Common.mainUserInfo = Serializer.Deserialize<UserInfo> (loadData);
		Common.mainUserInfo.SaveData();
	}

	private void SaveLoadDataByByte(byte[] loadData)
	{
		Common.mainUserInfo = Serializer.Deserialize<UserInfo> (loadData);
		Common.mainUserInfo.SaveData();
	}
}
