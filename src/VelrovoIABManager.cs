/*
 * Wraps the VelrovoGoogleIAB billing singleton for the game's shop and package purchases.
 * Initialize builds comma-joined SKU lists from the game database, wires this object's handlers
 * into the billing callbacks and starts setup. Setup success requests prices, and the price reply
 * is what marks the manager initialized. A purchase started through OnBuyItem or OnBuyPackageItem
 * stores the pending item and caller callbacks, and OnPurchaseFinished then only runs the success
 * callback. A finish with nothing pending is treated as a recovered purchase: the item is looked
 * up by SKU, rewards are granted, and a completion dialog and UI refresh follow. The pending item,
 * the callbacks and isRecoveryStart are shared across these handlers and are cleared on finish,
 * error or recovery completion.
 */
using UnityEngine;
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using Assets.Scripts.Util;

public class VelrovoIABManager : MonoBehaviour
{
	/// <summary>
	/// Lazily resolved instance. It uses an existing scene component if one is found, otherwise it
	/// creates a new GameObject. Only that created object is marked to survive scene loads.
	/// </summary>
	private static VelrovoIABManager _instance;
	public static VelrovoIABManager Instance
	{
		get
		{
			if(_instance == null) {
				_instance = (VelrovoIABManager)FindObjectOfType(typeof(VelrovoIABManager));
				if (!_instance) {
					var obj = new GameObject("VelrovoIABManager");
					_instance = obj.AddComponent(typeof(VelrovoIABManager)) as VelrovoIABManager;
					DontDestroyOnLoad(obj);
				}
			}
			return _instance;
		}
	}

	/// <summary>
	/// The item of the purchase currently in flight. When both fields are null at finish time,
	/// OnPurchaseFinished treats the result as a recovered purchase instead of a new one.
	/// </summary>
	private ShopData purchaseShopData = null;
    private PackageData purchasePackageData = null;

    /// <summary>
    /// Comma-joined SKU lists passed to the billing setup. Non-consumable package IDs appear in
    /// both lists.
    /// </summary>
    private string itemIDs = string.Empty;
    private string nonConsumeitemID = string.Empty;
    private Action successCallback;
    private Action failCallback;
    private Action cancelCallback;

    private VelrovoGoogleIAB velrovoIAB;
    /// <summary>
    /// Set only when a price callback arrives, not by Initialize itself. Both this guard and
    /// CheckRecoveryPurchase depend on it.
    /// </summary>
    private bool isInitialized = false;
    /// <summary>
    /// Prevents overlapping recovery checks. It is cleared when recovery completes, finds nothing,
    /// or errors.
    /// </summary>
    private bool isRecoveryStart = false;

    public void Initialize()
    {
		if(isInitialized) {
			return;
		}

        velrovoIAB = VelrovoGoogleIAB.Instance;

        // Entries whose itemId is "none" are skipped. For example, shop IDs a, none, b and a
        // non-consumable package c give itemIDs "a,b,c" and nonConsumeitemID "c".
        for (int i = 0; i < GameDataBase.GetInstance().shopDatase.Count; i++) {
            if (GameDataBase.GetInstance().shopDatase[i].itemId == (ObscuredString)"none") {
				continue;
			}
			if (itemIDs == string.Empty) {
				itemIDs += (string)GameDataBase.GetInstance().shopDatase[i].itemId;
			} else {
				itemIDs += "," + (string)GameDataBase.GetInstance().shopDatase[i].itemId;
			}
        }
        for (int i = 0; i < GameDataBase.GetInstance().packageDatase.Count; i++) {
            if (GameDataBase.GetInstance().packageDatase[i].itemId == (ObscuredString)"none") {
				continue;
			}
			if (itemIDs == string.Empty) {
				itemIDs += (string)GameDataBase.GetInstance().packageDatase[i].itemId;
			} else {
				itemIDs += "," + (string)GameDataBase.GetInstance().packageDatase[i].itemId;
			}
            // Only packages flagged isNonConsume go into the second list, and the empty check
            // decides whether a comma is needed.
            if (nonConsumeitemID == string.Empty && (bool)GameDataBase.GetInstance().packageDatase[i].isNonConsume) {
				nonConsumeitemID += (string)GameDataBase.GetInstance().packageDatase[i].itemId;
			} else if (nonConsumeitemID != string.Empty && (bool)GameDataBase.GetInstance().packageDatase[i].isNonConsume) {
				nonConsumeitemID += "," + (string)GameDataBase.GetInstance().packageDatase[i].itemId;
			}
        }

		// Handlers must be assigned before Initialize so that the setup result reaches
		// OnSetupFinished.
		velrovoIAB.OnSetupFinished 				= OnSetupFinished;
		velrovoIAB.OnPurchaseStart 				= OnPurchaseStart;
		velrovoIAB.OnError 						= OnError;
		velrovoIAB.OnPurchaseFinished			= OnPurchaseFinished;
		velrovoIAB.OnMessage					= OnMessage;
		velrovoIAB.OnRecivedSKUPrice			= OnRecivedSKUPrice;
        velrovoIAB.OnRecoveryPurchaseStart      = OnRecoveryPurchaseStart;
        velrovoIAB.OnRecivedSKUAmountPrice		= OnRecivedSKUAmountPrice;

        velrovoIAB.Initialize(1314, true, false, itemIDs, nonConsumeitemID, true);
    }

    public void OnSetupFinished(int retCode)
    {
        Debug.Log("#######################################Ready GoogleIAB");
        // A failed setup only shows a generic error dialog. On success, prices are requested once,
        // and their arrival sets isInitialized.
        if (retCode != VelrovoGoogleIAB.BILLING_RESPONSE_RESULT_OK) {
			DialogController.CreateDialog(StringDatabase.GetString("UI_DialogTitleMessage"), StringDatabase.GetString(("UI_UnknownError")), DialogController.DialogType.CONFIRM, null);
		} else {
			if(isInitialized == false) {
				velrovoIAB.RequestItemPrice();
			}
		}
    }

	/// <summary>
	/// Only one purchase can be tracked at a time. A second call overwrites the pending item and
	/// all three callbacks.
	/// </summary>
	public void OnBuyItem(ShopData shopData, Action successCallback, Action failCallback, Action cancelCallback)
	{
        purchaseShopData = shopData;
		this.successCallback = successCallback;
        this.failCallback = failCallback;
        this.cancelCallback = cancelCallback;

        velrovoIAB.PurchaseItem((string)purchaseShopData.itemId);
	}

    public void OnBuyPackageItem(PackageData packageData, Action successCallback, Action failCallback, Action cancelCallback)
    {
        purchasePackageData = packageData;
        this.successCallback = successCallback;
        this.failCallback = failCallback;
        this.cancelCallback = cancelCallback;

        velrovoIAB.PurchaseItem((string)purchasePackageData.itemId);
    }

    public void OnPurchaseStart(string itemCode)
    {
        Debug.Log("#######################################OnPurchaseStart : " + itemCode);
    }

    /// <summary>
    /// Grants nothing itself; it only runs the caller's success callback once and then drops the
    /// pending item. The success and fail callbacks are cleared only when a success callback
    /// existed.
    /// </summary>
    void SuccessPurchase()
    {
        if (successCallback != null) {
			successCallback();
			successCallback = null;
			failCallback = null;
		}

        purchaseShopData = null;
        purchasePackageData = null;
    }

    public void CheckRecoveryPurchase()
    {
        // Recovery needs the prices to have arrived and no recovery already running. The flag is
        // set before the billing call so that repeated calls return early.
        if(!isInitialized || isRecoveryStart) {
            return;
        }

        Debug.Log("#######################################Check Recovery Purchase");
        isRecoveryStart = true;

        velrovoIAB.CheckRecoveryPurchase();
    }

    public void OnRecoveryPurchaseStart(string itemCode)
    {
        // An empty item code means there is nothing to recover, so the flag is released.
        if (itemCode.Length == 0) {
            isRecoveryStart = false;
            return;
        }

        Debug.Log("#######################################OnRecoveryPurchaseStart > " + itemCode);
        isRecoveryStart = true;
        // Shows whichever loading overlay exists, preferring the lobby's over the in-game one.
        // OnRecoveryComplete or an error hides it again.
        if (MainLobbyManager._instance != null) {
            MainLobbyManager._instance.loadingUI.SetActive(true);
        } else if (InGameManager.Instance != null) {
            InGameManager.Instance.loadingUI.SetActive(true);
        }
    }

    /// <summary>
    /// Grants the rewards of a recovered purchase that OnPurchaseFinished has matched to a shop or
    /// package entry.
    /// </summary>
    void OnRecoveryComplete()
    {
        // package Non-Consume Check
        if (purchasePackageData != null && (bool)purchasePackageData.isNonConsume && Common.mainUserInfo.package[(int)purchasePackageData.index] == true) {
            purchasePackageData = null;
        }

        if (purchaseShopData != null) {
            // Shop purchases add cash and skip the cloud save, going straight to the completion
            // dialog.
            Common.mainUserInfo.SetUserCash((int)purchaseShopData.totalValue, "ChargeShopCash");
            RecoveryCompleteEndCloudSave(string.Empty);
        } else if (purchasePackageData != null) {
            // The package is marked owned before its rewards are granted. Each reward is applied
            // only when its value is above zero.
            Common.mainUserInfo.package[(int)purchasePackageData.index] = true;
            if ((int)purchasePackageData.goldvalue > 0) {
                Common.mainUserInfo.SetUserGold((int)purchasePackageData.goldvalue, "PackageGold");
            }
            if ((int)purchasePackageData.cashvalue > 0) {
                Common.mainUserInfo.SetUserCash((int)purchasePackageData.cashvalue, "PcakageCash");
            }
            if ((int)purchasePackageData.glassesvalue > 0) {
                // The value is already known to be positive here, so the uint round trip does not
                // change it.
                uint toolCount = (uint)purchasePackageData.glassesvalue;
                Common.mainUserInfo.BuyParts(PlayerPartsType.Glasses, (int)toolCount);
            }
            if ((int)purchasePackageData.topvalue > 0) {
                uint toolCount = (uint)purchasePackageData.topvalue;
                Common.mainUserInfo.BuyParts(PlayerPartsType.Top, (int)toolCount);
            }
            if ((int)purchasePackageData.bottomvalue > 0) {
                uint toolCount = (uint)purchasePackageData.bottomvalue;
                Common.mainUserInfo.BuyParts(PlayerPartsType.Bottom, (int)toolCount);
            }
            if ((int)purchasePackageData.socksvalue > 0) {
                uint toolCount = (uint)purchasePackageData.socksvalue;
                Common.mainUserInfo.BuyParts(PlayerPartsType.Socks, (int)toolCount);
            }
            if ((int)purchasePackageData.shoesvalue > 0) {
                uint toolCount = (uint)purchasePackageData.shoesvalue;
                Common.mainUserInfo.BuyParts(PlayerPartsType.Shoes, (int)toolCount);
            }
            if ((int)purchasePackageData.ballvalue > 0) {
                uint toolCount = (uint)purchasePackageData.ballvalue;
                Common.mainUserInfo.BuyParts(PlayerPartsType.Ball, (int)toolCount);
            }

            // When connected, the save is given this object and the name of
            // RecoveryCompleteEndCloudSave as a string, so that string and the method name must
            // stay in step. Otherwise the completion runs at once with no save result text.
            if(UM_GameServiceManager.Instance.ConnectionSate == UM_ConnectionState.CONNECTED) {
                GameCloudSaveManager.Instance.SaveToCloud(this.gameObject, "RecoveryCompleteEndCloudSave", true);
            } else {
                RecoveryCompleteEndCloudSave (string.Empty);
            }
        } else if (MainLobbyManager._instance != null) {
            MainLobbyManager._instance.loadingUI.SetActive(false);
        } else if (InGameManager.Instance != null) {
            InGameManager.Instance.loadingUI.SetActive(false);
        }
	}

	/// <summary>
	/// Ends a recovery. It hides the loading overlay, builds the completion message from the
	/// still-pending item, clears the pending state and refreshes whichever lobby menu is showing.
	/// endCloudSaveResultDesc is appended under the message.
	/// </summary>
	public void RecoveryCompleteEndCloudSave(string endCloudSaveResultDesc)
	{
        if (MainLobbyManager._instance != null) {
            MainLobbyManager._instance.loadingUI.SetActive(false);
        } else if (InGameManager.Instance != null) {
            InGameManager.Instance.loadingUI.SetActive(false);
        }

		string recoveryTitleString = string.Empty;
        if (purchaseShopData != null) {
            recoveryTitleString += string.Format(StringDatabase.GetString("UI_RestorePurchasesCash"), FMUtil.FormatComma((int)purchaseShopData.totalValue));
        } else if (purchasePackageData != null) {
            // recoveryTitleString is still empty at this point, so the package description is used
            // on its own.
            if (recoveryTitleString != string.Empty) {
                recoveryTitleString += ", " + StringDatabase.GetString("PACKAGE_DESC_" + (int)purchasePackageData.index);
            } else if (recoveryTitleString == string.Empty) {
                recoveryTitleString += StringDatabase.GetString("PACKAGE_DESC_" + (int)purchasePackageData.index);
            }
        }

        // The state is cleared before the dialog is shown, so that a later CheckRecoveryPurchase
        // can start again.
        purchaseShopData = null;
        purchasePackageData = null;
        isRecoveryStart = false;

        DialogController.CreateDialog(
            StringDatabase.GetString("UI_RestorePurchasesCompleteTitle"), 
            string.Format(StringDatabase.GetString("UI_RestorePurchasesCompleteDesc"), recoveryTitleString) + " \n" + endCloudSaveResultDesc, 
            DialogController.DialogType.CONFIRM, null);

        if (MainLobbyManager._instance != null) {
			MainLobbyManager._instance.UpdateGoldCashMenu();
		}

		HomePlayerInfoController homePlayerInfoController = FindObjectOfType<HomePlayerInfoController>();
		// On the home menu, the player view and ability graph are rebuilt from the updated user
		// info. On the shop menu, the package buttons are reset instead.
		if (MainLobbyManager._instance != null 
			&& MainLobbyManager._instance.mainMenuGroups[(int)MainMenu.HOME].activeInHierarchy == true 
			&& homePlayerInfoController != null 
			&& homePlayerInfoController.gameObject.activeInHierarchy == true) 
		{
			homePlayerInfoController.ResetPlayer();
			MainLobbyManager._instance.mainMenuGroups[(int)MainMenu.HOME].GetComponent<HomeMenuController>().abilityGraph.SetLineGraph(
				Common.mainUserInfo.powerAbility,
				Common.mainUserInfo.curvedAbility,
				Common.mainUserInfo.accuracyAbility
			);
		} else if (MainLobbyManager._instance != null 
			&& MainLobbyManager._instance.mainMenuGroups[(int)MainMenu.SHOP].activeInHierarchy == true)
		{
			MainLobbyManager._instance.mainMenuGroups[(int)MainMenu.SHOP].GetComponent<ShopMenuController>().BuyPackageReset();
		}
	}

    public void OnPurchaseFinished(string skuID)
    {
        Debug.Log("#######################################OnPurchaseFinished > " + skuID);
        // The SKU string is split on commas. The shop lookup matches only the first part, while
        // the package lookup compares the whole string. For example, "a,b" can match a shop item
        // "a" but a package only if its ID is "a,b".
        string[] purchaseItemIDs = skuID.Split(',');

        Debug.Log("#######################################OnPurchaseFinished > " + purchaseItemIDs[0]);
        bool purchasePackageDatasetNonComsume = false;
        // Nothing pending means this finish was not started through OnBuyItem or OnBuyPackageItem,
        // so it is handled as a recovery.
        if (purchaseShopData == null && purchasePackageData == null) {
            for (int i = 0; i < GameDataBase.GetInstance().shopDatase.Count; i++) {
                if (GameDataBase.GetInstance().shopDatase[i].itemId == (ObscuredString)purchaseItemIDs[0]) {
                    purchaseShopData = GameDataBase.GetInstance().shopDatase[i];
                }
            }
            for (int i = 0; i < GameDataBase.GetInstance().packageDatase.Count; i++) {
                if (GameDataBase.GetInstance().packageDatase[i].itemId == (ObscuredString)skuID) {
                    // Non-Consume Check
                    if(Common.mainUserInfo.package[(int)GameDataBase.GetInstance().packageDatase[i].index] == true) {
                        purchasePackageDatasetNonComsume = true;
                        continue;
                    }

                    purchasePackageData = GameDataBase.GetInstance().packageDatase[i];
                }
            }
            // No usable match ends the recovery. It shows an error dialog only when no owned
            // package explains the miss.
            if (purchaseShopData == null && purchasePackageData == null) {
                if (purchasePackageDatasetNonComsume == true) {
                    isRecoveryStart = false;
                    if (MainLobbyManager._instance != null) {
                        MainLobbyManager._instance.loadingUI.SetActive(false);
                    } else if (InGameManager.Instance != null) {
                        InGameManager.Instance.loadingUI.SetActive(false);
                    }
                } else {
                    DialogController.CreateDialog(StringDatabase.GetString("UI_DialogTitleMessage"), StringDatabase.GetString(("UI_UnknownError")), DialogController.DialogType.CONFIRM);
                    isRecoveryStart = false;
                    if (MainLobbyManager._instance != null) {
                        MainLobbyManager._instance.loadingUI.SetActive(false);
                    } else if (InGameManager.Instance != null) {
                        InGameManager.Instance.loadingUI.SetActive(false);
                    }
                }
                return;
            } else {
                // The overlay stays up while rewards are granted and until
                // RecoveryCompleteEndCloudSave hides it.
                if (MainLobbyManager._instance != null) {
                    MainLobbyManager._instance.loadingUI.SetActive(true);
                } else if (InGameManager.Instance != null) {
                    InGameManager.Instance.loadingUI.SetActive(true);
                }
                OnRecoveryComplete();
            }
		} else {
			SuccessPurchase();
		}
    }

    /// <summary>
    /// A user cancel goes to the cancel callback, and any other code goes to the fail callback.
    /// When no callback is registered, as during recovery, only the loading overlay is hidden.
    /// Callbacks are cleared only when one was invoked.
    /// </summary>
    public void OnError(int errorCode)
    {
        if (errorCode == VelrovoGoogleIAB.IABHELPER_USER_CANCELLED) {
			if (cancelCallback != null) {
				cancelCallback();
				successCallback = null;
				failCallback = null;
				cancelCallback = null;
			} else {
				if (MainLobbyManager._instance != null) {
					MainLobbyManager._instance.loadingUI.SetActive(false);
				} else if (InGameManager.Instance != null) {
					InGameManager.Instance.loadingUI.SetActive(false);
				}
			}
		} else {
			if (failCallback != null) {
				failCallback();
				successCallback = null;
				failCallback = null;
				cancelCallback = null;
			} else {
				if (MainLobbyManager._instance != null) {
					MainLobbyManager._instance.loadingUI.SetActive(false);
				} else if (InGameManager.Instance != null) {
					InGameManager.Instance.loadingUI.SetActive(false);
				}
			}
		}

        // Whatever the error, the pending item and the recovery flag are reset.
        purchaseShopData = null;
        purchasePackageData = null;
        isRecoveryStart = false;
        Debug.Log("#######################################Error VelrovoIAB : " + errorCode);
    }

    public void OnMessage(string messageWhat)
    {
        Debug.Log("#######################################OnMessage : " + messageWhat);
    }

    /// <summary>
    /// Either price reply marks the manager ready, so both handlers set the flag.
    /// </summary>
    public void OnRecivedSKUPrice(string skuPricese)
    {
        isInitialized = true;
        Debug.Log("#######################################OnRecivedSKUPrice : " + skuPricese);
    }

    public void OnRecivedSKUAmountPrice(string skuAmountPricese)
    {
        isInitialized = true;
        Debug.Log("#######################################OnRecivedSKUAmountPrice : " + skuAmountPricese);
    }

    /// <summary>
    /// Forces the first package entry as the pending item and runs the same grant steps as
    /// OnRecoveryComplete. A pending shop item still takes precedence. Changes to the grant logic
    /// need to be mirrored in both methods.
    /// </summary>
    public void DebugOnRecoveryComplete()
    {
        purchasePackageData = GameDataBase.GetInstance().packageDatase[0];
        // package Non-Consume Check
        if (purchasePackageData != null && (bool)purchasePackageData.isNonConsume && Common.mainUserInfo.package[(int)purchasePackageData.index] == true) {
            purchasePackageData = null;
        }

        if (purchaseShopData != null) {
            Common.mainUserInfo.SetUserCash((int)purchaseShopData.totalValue, "ChargeShopCash");
            RecoveryCompleteEndCloudSave(string.Empty);
        } else if (purchasePackageData != null) {
            Common.mainUserInfo.package[(int)purchasePackageData.index] = true;
            if ((int)purchasePackageData.goldvalue > 0) {
                Common.mainUserInfo.SetUserGold((int)purchasePackageData.goldvalue, "PackageGold");
            }
            if ((int)purchasePackageData.cashvalue > 0) {
                Common.mainUserInfo.SetUserCash((int)purchasePackageData.cashvalue, "PcakageCash");
            }
            if ((int)purchasePackageData.glassesvalue > 0) {
                uint toolCount = (uint)purchasePackageData.glassesvalue;
                Common.mainUserInfo.BuyParts(PlayerPartsType.Glasses, (int)toolCount);
            }
            if ((int)purchasePackageData.topvalue > 0) {
                uint toolCount = (uint)purchasePackageData.topvalue;
                Common.mainUserInfo.BuyParts(PlayerPartsType.Top, (int)toolCount);
            }
            if ((int)purchasePackageData.bottomvalue > 0) {
                uint toolCount = (uint)purchasePackageData.bottomvalue;
                Common.mainUserInfo.BuyParts(PlayerPartsType.Bottom, (int)toolCount);
            }
            if ((int)purchasePackageData.socksvalue > 0) {
                uint toolCount = (uint)purchasePackageData.socksvalue;
                Common.mainUserInfo.BuyParts(PlayerPartsType.Socks, (int)toolCount);
            }
            if ((int)purchasePackageData.shoesvalue > 0) {
                uint toolCount = (uint)purchasePackageData.shoesvalue;
                Common.mainUserInfo.BuyParts(PlayerPartsType.Shoes, (int)toolCount);
            }
            if ((int)purchasePackageData.ballvalue > 0) {
                uint toolCount = (uint)purchasePackageData.ballvalue;
                Common.mainUserInfo.BuyParts(PlayerPartsType.Ball, (int)toolCount);
            }

            if(UM_GameServiceManager.Instance.ConnectionSate == UM_ConnectionState.CONNECTED) {
                GameCloudSaveManager.Instance.SaveToCloud(this.gameObject, "RecoveryCompleteEndCloudSave", true);
            } else {
                RecoveryCompleteEndCloudSave (string.Empty);
            }
        } else if (MainLobbyManager._instance != null) {
            MainLobbyManager._instance.loadingUI.SetActive(false);
        } else if (InGameManager.Instance != null) {
            InGameManager.Instance.loadingUI.SetActive(false);
        }
    }
}
