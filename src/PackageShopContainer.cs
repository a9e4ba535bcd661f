/*
 * Decides whether to pop up the package shop, fills it with a package the user has not bought, and
 * runs the in-app purchase and reward flow. PackageShopInitialize applies the show rules and calls
 * SetPackageShop, and the item container calls OnPurchase back by name. OnPurchase leads to
 * StartPurchase, and the billing manager reports back through SuccessPurchase, FailPurchase or
 * CancelPurchase. purchasePackageData carries the chosen package across these calls, and several
 * callbacks reset it to null. Whether MainLobbyManager holds a packageShopContainer reference
 * decides if closing destroys or hides this object and if the lobby loading overlay is touched.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// 패키지 상점 컨트롤러
/// </summary>
public class PackageShopContainer : MonoBehaviour 
{
    public PackageItemContainer packageItemContainer;

    /// <summary>
    /// 구입할 패키지 정보
    /// </summary>
    public PackageData purchasePackageData;

    public GameObject eventListenerObject;
    public string listenerFuncName;

    /// <summary>
    /// Overwritten on every PackageShopInitialize call; when false, the popup appears only through
    /// the random roll or the forced show below.
    /// </summary>
    private bool isFromShop = false;

    public GameObject purchaseInfoObj;

    /// <summary>
    /// 오늘 그만 보기
    /// </summary>
    public GameObject todayNoShow;

    public GameObject todayNoShowCheck;

    /// <summary>
    /// Invoked at the end of PurchasePackageCompleteAddItem, after the rewards are granted; null
    /// means nothing extra runs.
    /// </summary>
    private System.Action eventAction;

    //Action : 패키지 창 최초 출력 요건
    //isFromShop : 패키지 상점에서 출력되었느지 여부(random show true, isFromShop true -> INGAME에서 보여줄 패키지 상점에서 보여줌)
    //isDirect : 바로 보여질 건지 여부(옵션 항목 눌러서 바로 들어올 경우)
    public void PackageShopInitialize(bool isFromShop = false, bool isDirect = false, System.Action eventAction = null)
    {
        this.isFromShop = isFromShop;
        this.eventAction = eventAction;
        //iOS 3.5 이벤트를 위한 첫 번째 플레이는 패스
        if(Prefs.GetBoolean(PrefsKeys.isFirstPlay, true))
        {
            return;
        }

        // The no-show pref holds a date in this same yyyyMMdd form, so the compare matches only on
        // the day the box was ticked; the default "Show" never matches, and direct opens ignore
        // the pref.
        string todayString = System.DateTime.Now.ToString("yyyyMMdd");
        if(Prefs.GetString(PrefsKeys.PackageTodayNoShow, "Show") == todayString && isDirect == false)
        {
            return;
        }

        // Direct opens hide the today-no-show toggle; other opens show it with its tick cleared.
        if(isDirect == true)
        {
            this.todayNoShow.SetActive(false);
        }
        else
        {
            this.todayNoShow.SetActive(true);
            this.todayNoShowCheck.SetActive(false);
        }

        /***

        유저가 구입한 패키지 제외한 상품들만 출력해주기
        만약 	구입 가능한 패키지가 더 이상 없으면
            	무조건 show 시켰을 때는 Destroy해주기
            	안 그러면 실행 금지해주기
        ***/

        int buyPackageCount = 0;

        // Counts owned packages, using each package's index into the user's package flags.
        for(int i = 0; i < GameDataBase.GetInstance().packageDatase.Count; i++)
        {
            if ((bool)Common.mainUserInfo.package[GameDataBase.GetInstance().packageDatase[i].index] == true)
            {
                buyPackageCount++;
            }
        }

        //상점 아이템 출력을 위한 체크
        if (GameDataBase.GetInstance().packageDatase.Count == buyPackageCount)
        {
            if(MainLobbyManager._instance.packageShopContainer == null)
            {
                Destroy(this.gameObject);
            }

            return;
        }

        // Random.Range with int bounds excludes the upper bound, so the roll is 1 to 99; with a
        // probability of 30, rolls 1 to 30 show the popup, which is 30 out of 99.
        bool isRandomShow = Random.Range(1, 100) <= Common.randomShowPackageProbability ? true : false;
        // Outside the shop, an instance the lobby does not reference is always shown, so the roll
        // is overridden.
        if(isFromShop == false && MainLobbyManager._instance.packageShopContainer == null)
        {
            isRandomShow = true;
        }

        // Shop opens skip the roll; any other open that failed the roll stops here.
        if(isRandomShow == false && isFromShop == false)
        {
            return;
        }

        // Any show that passed or was forced through the roll also needs the current stage to
        // reach the shop unlock stage, and this applies to shop opens whose roll succeeded as
        // well.
        if(isRandomShow == true && Common.mainUserInfo.currentStageIndex < GameDataBase.GetInstance().shopMenuUnLockStageIndex)
        {
            return;
        }

        // Reactivated because OnClose may only have hidden it.
        if(this.gameObject.activeInHierarchy == false)
        {
            this.gameObject.SetActive(true);
        }

        SetPackageShop();
    }

    public void SetPackageShop()
    {
		// The purchase info object is shown only when the system language is Korean.
		if(Common.GetSystemLanguage() == LanguageType.Korean)
		{
            purchaseInfoObj.SetActive(true);
        }
        else
        {
            purchaseInfoObj.SetActive(false);
        }

        // The billing manager checks for purchases to recover before the list is built.
        VelrovoIABManager.Instance.CheckRecoveryPurchase();

        // Hides the single item container; the loop below turns it back on only if some package
        // qualifies.
        DestroyItems();

        int packageCount = 0;
        // Each package marked to show and not yet owned goes into the same packageItemContainer,
        // so each SetItem replaces the one before it, and the container ends up holding the last
        // qualifying package in list order.
        for(int i = 0; i < GameDataBase.GetInstance().packageDatase.Count; i++)
        {
            if (GameDataBase.GetInstance().packageDatase[i].isShow == false || Common.mainUserInfo.package[GameDataBase.GetInstance().packageDatase[i].index] == true)
            {
                continue;
            }

            packageItemContainer.gameObject.SetActive(true);
            packageItemContainer.SetItem(GameDataBase.GetInstance().packageDatase[i], this.gameObject, "OnPurchase");

            packageCount++;
        }

        // With no qualifying package, the shop closes.
        if(packageCount <= 0)
        {
            OnClose();
        }
    }

    public void DestroyItems()
    {
        packageItemContainer.gameObject.SetActive(false);
    }

    public void OnClose()
    {
        // The lobby's own instance is only hidden so it can be reused; any other instance is
        // destroyed.
        if (MainLobbyManager._instance.packageShopContainer == null)
            Destroy(this.gameObject);
        else
        {
            this.gameObject.SetActive(false);
        }
    }

    public void OnPurchase(PackageData packageData)
    {
        purchasePackageData = null;
        purchasePackageData = packageData;

        // A null argument leaves purchasePackageData null and stops the flow.
        if (purchasePackageData == null)
        {
            return;
        }

        //이미 유저가 구매했다는 팝업 출력
        if(Common.mainUserInfo.package[purchasePackageData.index] == true)
        {
            // The list is rebuilt so the owned package drops out, and then the notice is shown.
            SetPackageShop();

            DialogController.CreateDialog(
                    StringDatabase.GetString("UI_DialogTitleMessage"),
                    StringDatabase.GetString("UI_ReBuyPackageDesc"),
                    DialogController.DialogType.CONFIRM,
                    null,
                    null,
                    false, string.Empty, false);
            return;
        }

        StartPurchase();
    }

    public void StartPurchase()
    {
        // The lobby overlay is shown only for the lobby's own instance, and each result callback
        // hides it under the same check.
        if (MainLobbyManager._instance.packageShopContainer != null)
            MainLobbyManager._instance.loadingUI.SetActive(true);

        // The billing manager is given this object's success, failure and cancel handlers.
        VelrovoIABManager.Instance.OnBuyPackageItem(purchasePackageData, SuccessPurchase, FailPurchase, CancelPurchase);
    }

    public void SuccessPurchase()
    {
        // Price and currency for the purchase log come from the store item details, keyed by the
        // package itemId.
        FacebookManager.Instance.LogPurchase("BuyPackage", purchasePackageData.itemId, VelrovoGoogleIAB.Instance.itemDetailDatase[purchasePackageData.itemId].itemPrice, VelrovoGoogleIAB.Instance.itemDetailDatase[purchasePackageData.itemId].itemCurrency);

        // When the game service is connected, the rewards are granted and a cloud save runs,
        // reporting to EndCloudSave by name on this object, which refreshes the list, hides the
        // overlay and shows the success dialog; otherwise this method does those steps itself.
        if (SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.ConnectionSate == UM_ConnectionState.CONNECTED)
        {
            PurchasePackageCompleteAddItem();
            GameCloudSaveManager.Instance.SaveToCloud(this.gameObject, "EndCloudSave", true);
            purchasePackageData = null;
        }
        else
        {
            PurchasePackageCompleteAddItem();

            if (MainLobbyManager._instance.packageShopContainer != null)
                MainLobbyManager._instance.loadingUI.SetActive(false);

            // [00ff00] and [-] color the package title green in the label markup.
            DialogController.CreateDialog(
                    StringDatabase.GetString("UI_DialogTitleMessage"),
                    "[00ff00]" + StringDatabase.GetString("PACKAGE_TITLE_" + purchasePackageData.index) + "[-]\n" + StringDatabase.GetString("UI_BuyDialogSuccess"),
                    DialogController.DialogType.CONFIRM,
                    null,
                    null,
                    false, string.Empty, false);

            // Rebuilds the list so the package just bought is no longer offered.
            SetPackageShop();
        }
    }

    public void FailPurchase()
    {
        if (MainLobbyManager._instance.packageShopContainer != null)
            MainLobbyManager._instance.loadingUI.SetActive(false);
        
        // Without network reachability, a connection message replaces the generic failure text.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            DialogController.CreateDialog(
                    StringDatabase.GetString("UI_DialogTitleMessage"),
                    StringDatabase.GetString("SYSTEM_MSG_UnableConnectNetwork"),
                    DialogController.DialogType.CONFIRM,
                    null,
                    null,
                    false, string.Empty, false);

        }
        else
        {
            DialogController.CreateDialog(
                    StringDatabase.GetString("UI_DialogTitleMessage"),
                    StringDatabase.GetString("UI_PurchaseFail"),
                    DialogController.DialogType.CONFIRM,
                    null,
                    null,
                    false, string.Empty, false);
        }

        purchasePackageData = null;
    }

    public void CancelPurchase()
    {
        if (MainLobbyManager._instance.packageShopContainer != null)
            MainLobbyManager._instance.loadingUI.SetActive(false);

        DialogController.CreateDialog(
                StringDatabase.GetString("UI_DialogTitleMessage"),
                StringDatabase.GetString("UI_PurchaseCancel"),
                DialogController.DialogType.CONFIRM,
                null,
                null,
                false, string.Empty, false);

        purchasePackageData = null;
    }

    public void EndCloudSave(string endCloudSaveResultDesc)
    {
        SetPackageShop();

        if (MainLobbyManager._instance.packageShopContainer != null)
            MainLobbyManager._instance.loadingUI.SetActive(false);

        // The cloud save result text is appended on a line after the success message.
        DialogController.CreateDialog(
                StringDatabase.GetString("UI_DialogTitleMessage"),
                "[00ff00]" + StringDatabase.GetString("PACKAGE_TITLE_" + purchasePackageData.index) + "[-]\n" 
                + StringDatabase.GetString("UI_BuyDialogSuccess") + " \n" + endCloudSaveResultDesc,
                DialogController.DialogType.CONFIRM,
                null,
                null,
                false, string.Empty, false);
    }

    public void PurchasePackageCompleteAddItem()
    {
        // The ownership flag is set first, so later SetPackageShop lists exclude the package and
        // OnPurchase treats it as bought.
        Common.mainUserInfo.package[purchasePackageData.index] = true;

        // Each reward field is granted only when positive; for the parts fields below, a positive
        // value is the part index passed to BuyParts, so 0 means no part of that type.
        if (purchasePackageData.goldvalue > 0)
        {
            Common.mainUserInfo.SetUserGold(purchasePackageData.goldvalue, "PackageShopGold_" + purchasePackageData.index);
        }

        if (purchasePackageData.cashvalue > 0)
        {
            Common.mainUserInfo.SetUserCash(purchasePackageData.cashvalue, "PackageShopCash_" + purchasePackageData.index);
        }

        if (purchasePackageData.glassesvalue > 0)
        {
            int partsIndex = purchasePackageData.glassesvalue;
            Common.mainUserInfo.BuyParts(PlayerPartsType.Glasses, partsIndex);
        }

        if (purchasePackageData.topvalue > 0)
        {
            int partsIndex = purchasePackageData.topvalue;
            Common.mainUserInfo.BuyParts(PlayerPartsType.Top, partsIndex);
        }

        if (purchasePackageData.bottomvalue > 0)
        {
            int partsIndex = purchasePackageData.bottomvalue;
            Common.mainUserInfo.BuyParts(PlayerPartsType.Bottom, partsIndex);
        }

        if (purchasePackageData.socksvalue > 0)
        {
            int partsIndex = purchasePackageData.socksvalue;
            Common.mainUserInfo.BuyParts(PlayerPartsType.Socks, partsIndex);
        }

        if (purchasePackageData.shoesvalue > 0)
        {
            int partsIndex = purchasePackageData.shoesvalue;
            Common.mainUserInfo.BuyParts(PlayerPartsType.Shoes, partsIndex);
        }

        if (purchasePackageData.ballvalue > 0)
        {
            int partsIndex = purchasePackageData.ballvalue;
            Common.mainUserInfo.BuyParts(PlayerPartsType.Ball, partsIndex);
        }

        // The gold and cash display refreshes only for the lobby's own instance.
        if (MainLobbyManager._instance.packageShopContainer != null) {
            MainLobbyManager._instance.UpdateGoldCashMenu();
        }

        if (eventAction != null)
        {
            eventAction();
        }
    }

    public void OnClickPurchaseInfoButton()
    {
        Application.OpenURL("http://www.velrovo.com/refundkr.html");
    }

    public void OnTodayNoShow()
    {
        //처음 true 아니면 false
        if (todayNoShowCheck.activeInHierarchy == true)
        {
            Prefs.SetString(PrefsKeys.PackageTodayNoShow, "Show");
            todayNoShowCheck.SetActive(false);
        }
        else
        {
            string todayString = System.DateTime.Now.ToString("yyyyMMdd");
            Prefs.SetString(PrefsKeys.PackageTodayNoShow, todayString);
            todayNoShowCheck.SetActive(true);
        }
    }
}
