/*
 * Runs in-app purchases and purchase restores from one component that stays alive across scene
 * loads. A purchase keeps the item data and three callbacks in shared fields, subscribes to the
 * store client's finish event, and on the result calls one callback and clears them. A restore
 * checks the ready and in-progress flags, then listens to per-transaction and restore-complete
 * events. Each restored transaction adds to a cash total or to a package list. The completion
 * handler grants those rewards, saves to the cloud when the game service is connected, and ends in
 * EndCloudSave, which shows a summary dialog and resets the totals.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using SA.Common.Models;
using SA.Common.Pattern;
using System;
using System.Collections.Generic;
using UnityEngine;

public class BillingManager : MonoBehaviour
{
	private static BillingManager _instance;

	private ShopData purchaseShopData;

	private PackageData purchasePackageData;

	/// <summary>
	/// Packages found during the current restore. OnTransactionComplete fills it, the reward grant
	/// and the dialog text read it, and it is cleared at the start of a restore and in
	/// EndCloudSave.
	/// </summary>
	public List<PackageData> restorePackageDatas = new List<PackageData>();

	private Action successCallback;

	private Action failCallback;

	private Action cancelCallback;

	/// <summary>
	/// Cash from restored shop items in the current restore, summed from each matching item's
	/// totalValue.
	/// </summary>
	private int restoreCashSum;

	/// <summary>
	/// Set when any restored transaction matched a shop item or package. If it stays false,
	/// OnRestoreComplete skips the grant, the save and the dialog.
	/// </summary>
	private bool isRestored;

	private bool isInitialized;

	/// <summary>
	/// True while a restore is running, so OnRestoringPurchases ignores further calls until
	/// OnRestoreComplete clears it.
	/// </summary>
	private bool isRecoveryStart;

	/// <summary>
	/// Picks the matching mode in OnTransactionComplete: when true, only non-consumable packages
	/// are recovered and shop items add no cash.
	/// </summary>
	private bool isNoAdRestore;

	/// <summary>
	/// Returns the BillingManager in the scene, or builds one on a new GameObject kept across scene
	/// loads. The null test and the ! test use Unity's object checks, so a destroyed instance is
	/// also replaced.
	/// </summary>
	public static BillingManager Instance
	{
		get
		{
			if (null == _instance)
			{
				_instance = UnityEngine.Object.FindObjectOfType<BillingManager>();
				if (!_instance)
				{
					GameObject container = new GameObject("BillingManager");
					_instance = (container.AddComponent(typeof(BillingManager)) as BillingManager);
					UnityEngine.Object.DontDestroyOnLoad(container);
				}
			}
			return _instance;
		}
	}

	public void Initialize()
	{
		if (isInitialized)
		{
			return;
		}
		isInitialized = false;
		isRestored = false;
	}

	private void OnBillingConnectFinishedAction(UM_BillingConnectionResult result)
	{
		// Unsubscribes first so the handler runs once per connection attempt. isInitialized is the
		// flag that OnRestoringPurchases needs before it will start.
		UM_InAppPurchaseManager.Client.OnServiceConnected -= OnBillingConnectFinishedAction;
		if (result.isSuccess)
		{
			isInitialized = true;
			UnityEngine.Debug.Log("Billing Connected");
			ISN_Logger.Log("Billing Connected", LogType.Log);
		}
		else
		{
			isInitialized = false;
			UnityEngine.Debug.Log("Billing Failed to connect");
			ISN_Logger.Log("Billing Failed to connect", LogType.Log);
		}
	}

	public void StartPurchase(ShopData purchaseShopData, Action successCallback, Action failCallback, Action cancelCallback)
	{
		// The callbacks live in shared fields, so starting another purchase before this one
		// finishes replaces this one's callbacks.
		this.purchaseShopData = purchaseShopData;
		this.successCallback = successCallback;
		this.failCallback = failCallback;
		this.cancelCallback = cancelCallback;
		StartPurchase(purchaseShopData.itemId);
	}

	public void StartPurchasePackage(PackageData purchasePackageData, Action successCallback, Action failCallback, Action cancelCallback)
	{
		this.purchasePackageData = purchasePackageData;
		this.successCallback = successCallback;
		this.failCallback = failCallback;
		this.cancelCallback = cancelCallback;
		StartPurchase(purchasePackageData.itemId);
	}

	private void StartPurchase(string productID)
	{
		// Subscribes once per purchase, and OnPurchaseFlowFinishedAction removes the handler, so
		// each purchase gets a single result.
		UM_InAppPurchaseManager.Client.OnPurchaseFinished += OnPurchaseFlowFinishedAction;
		UM_InAppPurchaseManager.Client.Purchase(productID);
	}

	private void OnPurchaseFlowFinishedAction(UM_PurchaseResult result)
	{
		UM_InAppPurchaseManager.Client.OnPurchaseFinished -= OnPurchaseFlowFinishedAction;
		// One branch runs: success, error code 2 in the iOS purchase info as cancel, or fail for
		// any other error. All three callbacks are cleared only when the chosen one is non-null.
		if (result.isSuccess)
		{
			if (this.successCallback != null)
			{
				this.successCallback();
				this.successCallback = null;
				this.failCallback = null;
				this.cancelCallback = null;
			}
		}
		else if (result.IOS_PurchaseInfo.Error.Code == 2)
		{
			if (this.cancelCallback != null)
			{
				this.cancelCallback();
				this.successCallback = null;
				this.failCallback = null;
				this.cancelCallback = null;
			}
		}
		else if (this.failCallback != null)
		{
			this.failCallback();
			this.successCallback = null;
			this.failCallback = null;
			this.cancelCallback = null;
		}
		// The item data is cleared on every result, whichever branch ran.
		this.purchaseShopData = null;
		this.purchasePackageData = null;
	}

	public void OnRestoringPurchases(bool isNoAdRestore = false)
	{
		// Does nothing until billing has connected, or while a restore is already running.
		if (!isInitialized || isRecoveryStart)
		{
			return;
		}
		this.isNoAdRestore = isNoAdRestore;
		ISN_Logger.Log("OnRestoringPurchases", LogType.Log);
		isRecoveryStart = true;
		isRestored = false;
		restoreCashSum = 0;
		// Resets the totals that OnTransactionComplete fills during this restore.
		restorePackageDatas.Clear();
		// Shows the loading overlay in the lobby if one exists, else in game. OnRestoreComplete or
		// EndCloudSave hides it using the same choice.
		if (MainLobbyManager._instance != null)
		{
			MainLobbyManager._instance.loadingUI.SetActive(true);
		}
		else if (InGameManager.Instance != null)
		{
			InGameManager.Instance.loadingUI.SetActive(true);
		}
		// Both handlers are added before the restore call so no transaction event is missed, and
		// OnRestoreComplete removes them.
		IOSInAppPurchaseManager.OnTransactionComplete += OnTransactionComplete;
		IOSInAppPurchaseManager.OnRestoreComplete += OnRestoreComplete;
		Singleton<IOSInAppPurchaseManager>.Instance.RestorePurchases();
	}

	private void OnRestoreComplete(IOSStoreKitRestoreResult res)
	{
		IOSInAppPurchaseManager.OnTransactionComplete -= OnTransactionComplete;
		IOSInAppPurchaseManager.OnRestoreComplete -= OnRestoreComplete;
		isRecoveryStart = false;
		// Nothing matched, so hide the loading overlay and return without granting, saving or
		// showing a dialog.
		if (!isRestored)
		{
			if (MainLobbyManager._instance != null)
			{
				MainLobbyManager._instance.loadingUI.SetActive(false);
			}
			else if (InGameManager.Instance != null)
			{
				InGameManager.Instance.loadingUI.SetActive(false);
			}
			return;
		}
		// Rewards are granted only after all transactions are in. For example, two restored shop
		// items worth 100 and 250 give one SetUserCash call of 350, and then each package adds its
		// gold, cash and part counts.
		if (restoreCashSum > 0)
		{
			Common.mainUserInfo.SetUserCash(restoreCashSum, "ChargeShopCash");
		}
		foreach (PackageData restorePackageData in restorePackageDatas)
		{
			if (restorePackageData.goldvalue > 0)
			{
				Common.mainUserInfo.SetUserGold(restorePackageData.goldvalue, "PackageGold");
			}
			if (restorePackageData.cashvalue > 0)
			{
				Common.mainUserInfo.SetUserCash(restorePackageData.cashvalue, "PackageCash");
			}
			if (restorePackageData.glassesvalue > 0)
			{
				int count = restorePackageData.glassesvalue;
				PlayerPartsType type = PlayerPartsType.Glasses;
				Common.mainUserInfo.BuyParts(type, count);
			}
			if (restorePackageData.topvalue > 0)
			{
				int count2 = restorePackageData.topvalue;
				PlayerPartsType type2 = PlayerPartsType.Top;
				Common.mainUserInfo.BuyParts(type2, count2);
			}
			if (restorePackageData.bottomvalue > 0)
			{
				int count3 = restorePackageData.bottomvalue;
				PlayerPartsType type3 = PlayerPartsType.Bottom;
				Common.mainUserInfo.BuyParts(type3, count3);
			}
			if (restorePackageData.socksvalue > 0)
			{
				int count4 = restorePackageData.socksvalue;
				PlayerPartsType type4 = PlayerPartsType.Socks;
				Common.mainUserInfo.BuyParts(type4, count4);
			}
			if (restorePackageData.shoesvalue > 0)
			{
				int count5 = restorePackageData.shoesvalue;
				PlayerPartsType type5 = PlayerPartsType.Shoes;
				Common.mainUserInfo.BuyParts(type5, count5);
			}
			if (restorePackageData.ballvalue > 0)
			{
				int count6 = restorePackageData.ballvalue;
				PlayerPartsType type6 = PlayerPartsType.Ball;
				Common.mainUserInfo.BuyParts(type6, count6);
			}
		}
		isRestored = false;
		// When the game service is connected, the save starts with this object and the method name
		// EndCloudSave. Otherwise EndCloudSave runs at once with an empty result text.
		if (Singleton<UM_GameServiceManager>.Instance.ConnectionSate == UM_ConnectionState.CONNECTED)
		{
			GameCloudSaveManager.Instance.SaveToCloud(base.gameObject, "EndCloudSave", true);
		}
		else
		{
			EndCloudSave(string.Empty);
		}
		if (res.IsSucceeded)
		{
			ISN_Logger.Log("Success Restore Compleated", LogType.Log);
		}
		else
		{
			ISN_Logger.Log("Error: " + res.Error.Code + " , " + res.Error.Message, LogType.Log);
		}
	}

	private void OnTransactionComplete(IOSStoreKitResult result)
	{
		ISN_Logger.Log("OnTransactionComplete: " + result.ProductIdentifier, LogType.Log);
		ISN_Logger.Log("OnTransactionComplete: state: " + result.State, LogType.Log);
		// Only the Restored state changes any data; the other states only log.
		switch (result.State)
		{
			case InAppPurchaseState.Purchased:
				break;
			case InAppPurchaseState.Failed:
				ISN_Logger.Log("Transaction failed with error, code: " + result.Error.Code, LogType.Log);
				ISN_Logger.Log("Transaction failed with error, description: " + result.Error.Message, LogType.Log);
				break;
			case InAppPurchaseState.Deferred:
				break;
			case InAppPurchaseState.Restored:
				// No-ad mode records the first package whose product id matches, that is
				// non-consumable, and that the player does not own yet.
				if (isNoAdRestore)
				{
					for (int j = 0; j < GameDataBase.GetInstance().packageDatase.Count; j++)
					{
						if (GameDataBase.GetInstance().packageDatase[j].itemId == result.ProductIdentifier && GameDataBase.GetInstance().packageDatase[j].isNonConsume && !Common.mainUserInfo.package[(int)GameDataBase.GetInstance().packageDatase[j].index])
						{
							isRestored = true;
							PackageData packageDataByItemID = GameDataBase.GetInstance().GetPackageDataByItemID(result.ProductIdentifier);
							restorePackageDatas.Add(packageDataByItemID);
							// Marking the package owned at once means a repeated transaction for
							// the same product fails the ownership test and is not added twice.
							Common.mainUserInfo.package[(int)packageDataByItemID.index] = true;
							break;
						}
					}
				}
				else
				{
					// Normal mode: a product id that matches a shop item adds that item's
					// totalValue to the cash sum. The same id is then also checked against
					// packages.
					for (int k = 0; k < GameDataBase.GetInstance().shopDatase.Count; k++)
					{
						if (GameDataBase.GetInstance().shopDatase[k].itemId == result.ProductIdentifier)
						{
							isRestored = true;
							restoreCashSum += GameDataBase.GetInstance().GetShopDataByItemID(result.ProductIdentifier).totalValue;
							break;
						}
					}
					for (int l = 0; l < GameDataBase.GetInstance().packageDatase.Count; l++)
					{
						if (GameDataBase.GetInstance().packageDatase[l].itemId == result.ProductIdentifier)
						{
							// Packages the player already owns are skipped, so only unowned ones
							// are granted.
							if (Common.mainUserInfo.package[(int)GameDataBase.GetInstance().packageDatase[l].index])
							{
								continue;
							}
							if (GameDataBase.GetInstance().packageDatase[l].isNonConsume && Common.mainUserInfo.package[(int)GameDataBase.GetInstance().packageDatase[l].index])
							{
								continue;
							}
							isRestored = true;
							PackageData packageDataByItemID2 = GameDataBase.GetInstance().GetPackageDataByItemID(result.ProductIdentifier);
							restorePackageDatas.Add(packageDataByItemID2);
							Common.mainUserInfo.package[(int)packageDataByItemID2.index] = true;
							break;
						}
					}
				}
				break;
		}
		if (result.State == InAppPurchaseState.Failed)
		{
			ISN_Logger.Log("Transaction Failed Error code: " + result.Error.Code + "\nError description:" + result.Error.Message, LogType.Log);
		}
		else
		{
			ISN_Logger.Log("Store Kit Response product " + result.ProductIdentifier + " state: " + result.State, LogType.Log);
		}
	}

	/// <summary>
	/// Ends a restore: hides the loading overlay, shows a dialog listing what was restored plus the
	/// given save result text, refreshes the lobby views and resets the restore totals.
	/// </summary>
	public void EndCloudSave(string endCloudSaveResultDesc)
	{
		if (MainLobbyManager._instance != null)
		{
			MainLobbyManager._instance.loadingUI.SetActive(false);
		}
		else if (InGameManager.Instance != null)
		{
			InGameManager.Instance.loadingUI.SetActive(false);
		}
		// Builds a comma-separated list with cash first and then one description per package. For
		// example, cash 500 and packages with index 3 and 7 give the cash text with 500 formatted,
		// then the PACKAGE_DESC_3 and PACKAGE_DESC_7 strings.
		string restoredItemsText = string.Empty;
		if (restoreCashSum > 0 && restoredItemsText != string.Empty)
		{
			restoredItemsText += string.Format(", " + StringDatabase.GetString("UI_RestorePurchasesCash"), Assets.Scripts.Util.FMUtil.FormatComma(restoreCashSum));
		}
		else if (restoreCashSum > 0 && restoredItemsText == string.Empty)
		{
			restoredItemsText += string.Format(StringDatabase.GetString("UI_RestorePurchasesCash"), Assets.Scripts.Util.FMUtil.FormatComma(restoreCashSum));
		}
		foreach (PackageData restorePackageData in restorePackageDatas)
		{
			if (restoredItemsText != string.Empty)
			{
				restoredItemsText = restoredItemsText + ", " + StringDatabase.GetString("PACKAGE_DESC_" + restorePackageData.index);
			}
			else if (restoredItemsText == string.Empty)
			{
				restoredItemsText = StringDatabase.GetString("PACKAGE_DESC_" + restorePackageData.index);
			}
		}
		DialogController.CreateDialog(StringDatabase.GetString("UI_RestorePurchasesCompleteTitle"), string.Format(StringDatabase.GetString("UI_RestorePurchasesCompleteDesc"), restoredItemsText) + " \n" + endCloudSaveResultDesc, DialogController.DialogType.CONFIRM, null, null, false, string.Empty, false);
		if (MainLobbyManager._instance != null)
		{
			MainLobbyManager._instance.UpdateGoldCashMenu();
		}
		HomePlayerInfoController homePlayerInfoController = UnityEngine.Object.FindObjectOfType<HomePlayerInfoController>();
		// If the home menu and player info are showing, it resets the player view and redraws the
		// ability graph. Otherwise, if the shop is showing, it resets the shop's package state.
		if (MainLobbyManager._instance != null && MainLobbyManager._instance.mainMenuGroups[(int)MainMenu.HOME].activeInHierarchy && homePlayerInfoController != null && homePlayerInfoController.gameObject.activeInHierarchy)
		{
			homePlayerInfoController.ResetPlayer();
			MainLobbyManager._instance.mainMenuGroups[(int)MainMenu.HOME].GetComponent<HomeMenuController>().abilityGraph.SetLineGraph(Common.mainUserInfo.powerAbility, Common.mainUserInfo.curvedAbility, Common.mainUserInfo.accuracyAbility);
		}
		else if (MainLobbyManager._instance != null && MainLobbyManager._instance.mainMenuGroups[(int)MainMenu.SHOP].activeInHierarchy)
		{
			MainLobbyManager._instance.mainMenuGroups[(int)MainMenu.SHOP].GetComponent<ShopMenuController>().BuyPackageReset();
		}
		// Cleared so the next restore starts empty.
		isRestored = false;
		restoreCashSum = 0;
		restorePackageDatas.Clear();
	}

	/// <summary>
	/// Runs the grant-and-save part of OnRestoreComplete without the store, after adding the first
	/// package in the database. The database must hold at least one package, or the index throws.
	/// </summary>
	public void DebugOnRestoreComplete()
	{
		PackageData item = GameDataBase.GetInstance().packageDatase[0];
		restorePackageDatas.Add(item);
		if (restoreCashSum > 0)
		{
			Common.mainUserInfo.SetUserCash(restoreCashSum, "ChargeShopCash");
		}
		foreach (PackageData restorePackageData in restorePackageDatas)
		{
			if (restorePackageData.goldvalue > 0)
			{
				Common.mainUserInfo.SetUserGold(restorePackageData.goldvalue, "PackageGold");
			}
			if (restorePackageData.cashvalue > 0)
			{
				Common.mainUserInfo.SetUserCash(restorePackageData.cashvalue, "PackageCash");
			}
			if (restorePackageData.glassesvalue > 0)
			{
				int count = restorePackageData.glassesvalue;
				PlayerPartsType type = PlayerPartsType.Glasses;
				Common.mainUserInfo.BuyParts(type, count);
			}
			if (restorePackageData.topvalue > 0)
			{
				int count2 = restorePackageData.topvalue;
				PlayerPartsType type2 = PlayerPartsType.Top;
				Common.mainUserInfo.BuyParts(type2, count2);
			}
			if (restorePackageData.bottomvalue > 0)
			{
				int count3 = restorePackageData.bottomvalue;
				PlayerPartsType type3 = PlayerPartsType.Bottom;
				Common.mainUserInfo.BuyParts(type3, count3);
			}
			if (restorePackageData.socksvalue > 0)
			{
				int count4 = restorePackageData.socksvalue;
				PlayerPartsType type4 = PlayerPartsType.Socks;
				Common.mainUserInfo.BuyParts(type4, count4);
			}
			if (restorePackageData.shoesvalue > 0)
			{
				int count5 = restorePackageData.shoesvalue;
				PlayerPartsType type5 = PlayerPartsType.Shoes;
				Common.mainUserInfo.BuyParts(type5, count5);
			}
			if (restorePackageData.ballvalue > 0)
			{
				int count6 = restorePackageData.ballvalue;
				PlayerPartsType type6 = PlayerPartsType.Ball;
				Common.mainUserInfo.BuyParts(type6, count6);
			}
		}
		isRestored = false;
		if (Singleton<UM_GameServiceManager>.Instance.ConnectionSate == UM_ConnectionState.CONNECTED)
		{
			GameCloudSaveManager.Instance.SaveToCloud(base.gameObject, "EndCloudSave", true);
		}
		else
		{
			EndCloudSave(string.Empty);
		}
	}
}
