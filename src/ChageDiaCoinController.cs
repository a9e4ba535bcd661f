/*
 * Runs the shop popup that sells dia (cash) for real money through the in-app billing manager, and
 * gold for cash inside the game. Start copies the shop table into purchaseShopData and names each
 * button after its table index, so click handlers parse that name into selectedIndex and read the
 * same entry back. A dia click goes to StartPurchase, and the billing manager then calls
 * SuccessPurchase, FailPurchase or CancelPurchase. A gold click asks for confirmation and moves
 * the balances locally. When the game service is connected, both paths save to the cloud and
 * finish in EndCloudSave, which closes the loading overlay and reports success.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using SA.Common.Pattern;
using UnityEngine;
using Assets.Scripts.Util;

public class ChageDiaCoinController : MonoBehaviour
{
    public GameObject[] diaButtons;
    public GameObject[] coinButtons;
    public GameObject purchaseInfoObj;
    public List<ShopData> purchaseShopData = new List<ShopData>();

    /// <summary>
    /// Shop table index of the last clicked button; stays -1 until a click.
    /// </summary>
    private int selectedIndex = -1;
    /// <summary>
    /// Success text for the final dialog. The click handlers build it, and SuccessPurchase, the
    /// gold confirm action and EndCloudSave read it later.
    /// </summary>
    private string buyDesc = string.Empty;

    void Start()
    {
        // The purchase info panel shows only under the Korean system language.
        if (Common.GetSystemLanguage() == LanguageType.Korean)
        {
            purchaseInfoObj.SetActive(true);
        }
        else
        {
            purchaseInfoObj.SetActive(false);
        }

        // Runs the billing manager's recovery check before the buttons are built.
        VelrovoIABManager.Instance.CheckRecoveryPurchase();

        // Kept in the same order as the shop table, so a button's index names the same entry in
        // both.
        purchaseShopData.Clear();
        for (int i = 0; i < GameDataBase.GetInstance().shopDatase.Count; i++)
        {
            purchaseShopData.Add(GameDataBase.GetInstance().shopDatase[i]);

            if (GameDataBase.GetInstance().shopDatase[i].type == ShopData.ChargeType._Dia)
            {
                // Dia entry i fills diaButtons[i], so dia entries must sit at the front of the
                // table, within the range of diaButtons.
                diaButtons[i].name = i.ToString();
                diaButtons[i].transform.Find("TitleLabel").GetComponent<UILabel>().text = string.Format(StringDatabase.GetString("UI_RestorePurchasesCash"), GameDataBase.GetInstance().shopDatase[i].totalValue.ToString("#,##0"));
                diaButtons[i].transform.Find("CountLabel").GetComponent<UILabel>().text = GameDataBase.GetInstance().shopDatase[i].totalValue.ToString("#,##0");

                string checkPrice = string.Empty;
                // Uses the store price fetched for this item when there is one; otherwise it uses
                // the localized fallback string named by localPrice.
                if (VelrovoGoogleIAB.Instance.itemPrices.Count == 0 || !VelrovoGoogleIAB.Instance.itemPrices.ContainsKey(GameDataBase.GetInstance().shopDatase[i].itemId))
                {
                    checkPrice = StringDatabase.GetString(GameDataBase.GetInstance().shopDatase[i].localPrice);
                }
                else
                {
                    checkPrice = VelrovoGoogleIAB.Instance.itemPrices[GameDataBase.GetInstance().shopDatase[i].itemId];
                }

                // A null, empty, "0.99 $" or "Error" price is also replaced by the localized
                // fallback.
                if (checkPrice == null || checkPrice == "0.99 $" || checkPrice == string.Empty || checkPrice == string.Empty || checkPrice == "Error")
                {
                    diaButtons[i].transform.Find("PriceLabel").GetComponent<UILabel>().text = StringDatabase.GetString(GameDataBase.GetInstance().shopDatase[i].localPrice);
                }
                else
                {
                    diaButtons[i].transform.Find("PriceLabel").GetComponent<UILabel>().text = checkPrice;
                }
            }
            else
            {
                // Coin entry i fills coinButtons[i - 3], so coin entries start at table index 3;
                // for example, index 3 maps to coinButtons[0].
                coinButtons[i - 3].name = i.ToString();
                coinButtons[i - 3].transform.Find("TitleLabel").GetComponent<UILabel>().text = string.Format(StringDatabase.GetString("UI_RestorePurchasesGold"), GameDataBase.GetInstance().shopDatase[i].totalValue.ToString("#,##0"));
                coinButtons[i - 3].transform.Find("CountLabel").GetComponent<UILabel>().text = GameDataBase.GetInstance().shopDatase[i].totalValue.ToString("#,##0");
                // Gold is bought with cash, so this is an in-game amount shown with thousands
                // separators, not a store price.
                coinButtons[i - 3].transform.Find("PriceLabel").GetComponent<UILabel>().text = FMUtil.FormatComma((int)GameDataBase.GetInstance().shopDatase[i].price);
            }
        }
    }

    void OnEnable()
    {
        // Replays the popup's open animation each time it is shown.
        UIHelper.ResetForwardTweener(gameObject);
    }

    public void ClosePopup()
    {
        gameObject.SetActive(false);
    }

    public void OnClickedChargeDia(GameObject selectedButton)
    {
        // Start set the button name to its shop table index.
        selectedIndex = int.Parse(selectedButton.name);
        // NGUI color tags wrap the text for the success dialog.
        buyDesc = "[00ff00]" + string.Format(StringDatabase.GetString("UI_RestorePurchasesCash"), purchaseShopData[selectedIndex].totalValue.ToString("#,##0")) + "[-]";
        StartPurchase();
    }

    public void OnClickedChargeGold(GameObject selectedButton)
    {
        selectedIndex = int.Parse(selectedButton.name);
        buyDesc = "[00ff00]" + string.Format(StringDatabase.GetString("UI_RestorePurchasesGold"), purchaseShopData[selectedIndex].totalValue.ToString("#,##0")) + "[-]";

        // Price is in cash. For example, price 100 with 80 cash shows the not-enough dialog and
        // changes nothing.
        if (purchaseShopData[selectedIndex].price > Common.mainUserInfo.GetUserCash())
        {
            DialogController.CreateDialog(StringDatabase.GetString("UI_DialogTitleMessage"), StringDatabase.GetString("UI_NotEnoughCashDesc2"), DialogController.DialogType.CONFIRM);
        }
        else
        {
            // Runs only on confirm. For example, price 100 and totalValue 10000 give
            // SetUserCash(-100), then SetUserGold(10000).
            System.Action onConfirm = () =>
            {
                Common.mainUserInfo.SetUserCash((int)purchaseShopData[selectedIndex].price * -1 , "ChargeShopGold");
                Common.mainUserInfo.SetUserGold((int)purchaseShopData[selectedIndex].totalValue, "ChargeShopGold");

                FacebookManager.Instance.LogAppEventBuyItem("ChargeShopGold" , "Gold", "ChargeGold " + purchaseShopData[selectedIndex].totalValue.ToString(), (int)purchaseShopData[selectedIndex].price);

                // With the game service connected, the loading overlay stays up until the cloud
                // save calls EndCloudSave on this object by name; otherwise success is reported at
                // once.
                if (Singleton<UM_GameServiceManager>.Instance.ConnectionSate == UM_ConnectionState.CONNECTED)
                {
                    if (MainLobbyManager._instance != null)
                    {
                        MainLobbyManager._instance.loadingUI.SetActive(true);
                    }
                    else if (InGameManager.Instance != null)
                    {
                        InGameManager.Instance.loadingUI.SetActive(true);
                    }
                    GameCloudSaveManager.Instance.SaveToCloud(gameObject, "EndCloudSave", true);
                }
                else
                {
                    DialogController.CreateDialog(StringDatabase.GetString("UI_DialogTitleMessage"), buyDesc + "\n\n" + StringDatabase.GetString("UI_BuyDialogSuccess"), DialogController.DialogType.CONFIRM);
                }
                // Refreshes the lobby balance display right away on both paths.
                if (MainLobbyManager._instance != null)
                {
                    MainLobbyManager._instance.UpdateGoldCashMenu();
                }
            };

            string message = string.Empty;
            message = string.Format(StringDatabase.GetString("UI_ShopBuyGoldDesc"), FMUtil.FormatComma((int)purchaseShopData[selectedIndex].totalValue));

            DialogController.CreateDialog(StringDatabase.GetString("UI_DialogTitleMessage"), message, DialogController.DialogType.CONFIRM_CANCEL, onConfirm);
        }
    }

    /// <summary>
    /// Shows only the cancel notice; no balance or loading state changes.
    /// </summary>
    public void _onCancel()
    {
        DialogController.CreateDialog(StringDatabase.GetString("UI_DialogTitleMessage"), StringDatabase.GetString("UI_PurchaseCancel"), DialogController.DialogType.CONFIRM);
    }

    /// <summary>
    /// The lobby overlay wins when both managers exist; each billing callback below hides the same
    /// overlay.
    /// </summary>
    public void StartPurchase()
    {
        if (MainLobbyManager._instance != null)
        {
            MainLobbyManager._instance.loadingUI.SetActive(true);
        }
        else if (InGameManager.Instance != null)
        {
            InGameManager.Instance.loadingUI.SetActive(true);
        }

        VelrovoIABManager.Instance.OnBuyItem(purchaseShopData[selectedIndex], SuccessPurchase, FailPurchase, CancelPurchase);
    }

    public void SuccessPurchase()
    {
        // Reads the price and currency from the store item details for this itemId, so those
        // details must be loaded before success.
        FacebookManager.Instance.LogPurchase( "ChargeShopDia", purchaseShopData[selectedIndex].itemId, (float)VelrovoGoogleIAB.Instance.itemDetailDatase[purchaseShopData[selectedIndex].itemId].itemPrice, VelrovoGoogleIAB.Instance.itemDetailDatase[purchaseShopData[selectedIndex].itemId].itemCurrency );

        // When connected, the cash is credited and the overlay stays up until EndCloudSave. When
        // not connected, the overlay is hidden, the cash is credited and success is shown here.
        if (Singleton<UM_GameServiceManager>.Instance.ConnectionSate == UM_ConnectionState.CONNECTED)
        {
            Common.mainUserInfo.SetUserCash((int)purchaseShopData[selectedIndex].totalValue, "ChargeShopCash");
            GameCloudSaveManager.Instance.SaveToCloud(gameObject, "EndCloudSave", true);
        }
        else
        {
            if (MainLobbyManager._instance != null)
            {
                MainLobbyManager._instance.loadingUI.SetActive(false);
            }
            else if (InGameManager.Instance != null)
            {
                InGameManager.Instance.loadingUI.SetActive(false);
            }
            Common.mainUserInfo.SetUserCash((int)purchaseShopData[selectedIndex].totalValue, "ChargeShopCash");

            DialogController.CreateDialog(StringDatabase.GetString("UI_DialogTitleMessage"), buyDesc + "\n\n" + StringDatabase.GetString("UI_BuyDialogSuccess"), DialogController.DialogType.CONFIRM);
            if (MainLobbyManager._instance != null)
            {
                MainLobbyManager._instance.UpdateGoldCashMenu();
            }
        }
    }

    public void FailPurchase()
    {
        if (MainLobbyManager._instance != null)
        {
            MainLobbyManager._instance.loadingUI.SetActive(false);
        }
        else if (InGameManager.Instance != null)
        {
            InGameManager.Instance.loadingUI.SetActive(false);
        }

        DialogController.CreateDialog(StringDatabase.GetString("UI_DialogTitleMessage"), StringDatabase.GetString("UI_PurchaseFail"), DialogController.DialogType.CONFIRM);
    }

    public void CancelPurchase()
    {
        if (MainLobbyManager._instance != null)
        {
            MainLobbyManager._instance.loadingUI.SetActive(false);
        }
        else if (InGameManager.Instance != null)
        {
            InGameManager.Instance.loadingUI.SetActive(false);
        }

        DialogController.CreateDialog(StringDatabase.GetString("UI_DialogTitleMessage"), StringDatabase.GetString("UI_PurchaseCancel"), DialogController.DialogType.CONFIRM);
    }

    /// <summary>
    /// The cloud save calls this with a result text, which is appended under the success message.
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

        DialogController.CreateDialog(StringDatabase.GetString("UI_DialogTitleMessage"), buyDesc + "\n\n" + StringDatabase.GetString("UI_BuyDialogSuccess") + " \n" + endCloudSaveResultDesc, DialogController.DialogType.CONFIRM);

        if (MainLobbyManager._instance != null)
        {
            MainLobbyManager._instance.UpdateGoldCashMenu();
        }
    }

    public void OnClickPurchaseInfoButton()
    {
        // Opens the purchase info page in the external browser.
        Application.OpenURL("http://www.gamestudio.example/refundkr.html");
    }
}
