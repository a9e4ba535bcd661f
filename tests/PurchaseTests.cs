// The charge popup and the package shop, through the billing stand-in.
using System.IO;
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts the app itself. OpenPackageShop restarts it through Play.Profile and
/// Play.Start, which put remembered statics back to their launch values, so a store answer set by
/// Paid before that restart has to be set again afterwards.
/// </summary>
public class PurchaseTests : GameTest
{
    /// <summary>
    /// Makes every purchase request succeed, whatever the sku, with a price of 0.99 USD; without it
    /// the store answer leads to "The purchase failed", as UnpaidDiaAndPackagesGrantNothing shows.
    /// </summary>
    static void Paid() => VelrovoGoogleIAB.Store = sku => new VelrovoGoogleIAB.StoreAnswer(true, 0.99f, "USD");

    /// <summary>
    /// Stage index 5 is saved so the shop is unlocked after the restart. Game.Click does not
    /// assert, so the first step passes whether or not a package popup shows on lobby entry.
    /// </summary>
    static void OpenPackageShop()
    {
        Play.Profile(u => u.currentStageIndex = 5);
        Game.Click("ClosePackage");
        Play.Click("SHOP");
        Assert.Contains("PackageShop", Play.Screen);
    }

    [Fact]
    public void DiaBuysGoldWithTheGamesChecks()
    {
        // A fresh profile has 30,000 gold and 100 Dia. Gold offer 3 takes it to 40,000 gold and 90
        // Dia, so it trades 10 Dia for 10,000 gold; offer 5 is then refused and the 90 Dia stays.
        Play.Start();
        Play.Click("Charge");
        Play.Click("GoldOffers/3");
        Play.Click("Confirm");
        Assert.Contains("TopBar/Gold=40,000", Play.Screen);
        Assert.Contains("TopBar/Cash=90", Play.Screen);
        Play.Click("Confirm");
        Play.Click("GoldOffers/5");
        Assert.Contains("dialog: Notice | Not enough Dia", Play.Screen);
        Assert.Equal(90, Common.mainUserInfo.GetUserCash());
    }

    [Fact]
    public void UnpaidDiaAndPackagesGrantNothing()
    {
        // No Paid here, so the store answer is a failure: the Dia balance stays at 100, the gold
        // at 30,000, and no package flag is set.
        Play.Start();
        Play.Click("Charge");
        Play.Click("DiaOffers/0");
        Assert.Contains("dialog: Notice | The purchase failed.", Play.Screen);
        Assert.Equal(100, Common.mainUserInfo.GetUserCash());
        Play.Click("Confirm");
        Play.Click("CloseCharge");
        OpenPackageShop();
        Play.Click("BuyPackage");
        Assert.Contains("dialog: Notice | The purchase failed.", Play.Screen);
        Assert.Equal(30000, Common.mainUserInfo.GetUserCoin());
        // The package flags are converted to a bool array so the assertion can check that none of
        // them is true.
        Assert.DoesNotContain(true, System.Array.ConvertAll(Common.mainUserInfo.package, p => (bool)p));
    }

    [Fact]
    public void PaidDiaAndPackagesAreGrantedAndKept()
    {
        // Dia offer 1 grants 605 Dia, so 100 becomes 705. The package then adds its own cashvalue,
        // unlocks its bottom item and equips its ball.
        Play.Start();
        Paid();
        Play.Click("Charge");
        Play.Click("DiaOffers/1");
        Assert.Equal(100 + 605, Common.mainUserInfo.GetUserCash());
        Play.Click("Confirm");
        Play.Click("CloseCharge");

        OpenPackageShop();
        Paid();
        PackageData shown = GameDataBase.GetInstance().packageDatase[1];
        Assert.Contains("Package/Title=" + StringDatabase.GetString("PACKAGE_TITLE_1"), Play.Screen);
        Play.Click("BuyPackage");
        Assert.True(Common.mainUserInfo.package[1]);
        Assert.Equal(705 + shown.cashvalue, Common.mainUserInfo.GetUserCash());
        Assert.True(Common.mainUserInfo.IsHaveItem(PlayerPartsType.Bottom, shown.bottomvalue));
        Assert.Equal((int)shown.ballvalue, Common.mainUserInfo.GetEquipPartsIndex(PlayerPartsType.Ball));
        Play.Click("Confirm");

        // OnPurchase is called directly so an already-owned package is bought again; the rebuy
        // notice appears and the balance does not change.
        Object.FindObjectOfType<PackageShopContainer>().OnPurchase(shown);
        Assert.Contains("dialog: Notice | " + StringDatabase.GetString("UI_ReBuyPackageDesc"), Play.Screen);
        Assert.Equal(705 + shown.cashvalue, Common.mainUserInfo.GetUserCash());

        // The restart reuses the profile, so the package flag and the balance must have been
        // saved.
        Play.Start(true);
        Assert.True(Common.mainUserInfo.package[1]);
        Assert.Equal(705 + shown.cashvalue, Common.mainUserInfo.GetUserCash());
    }

    [Fact]
    public void APaidPurchaseIsSavedToTheCloudWhenSignedIn()
    {
        Play.Start();
        // Connect signs in. The four-second wait lets the cloud save write its snapshot file; 100
        // Dia plus offer 0's 100 gives 200.
        UM_GameServiceManager.Instance.Connect();
        Paid();
        Play.Click("Charge");
        Play.Click("DiaOffers/0");
        Game.Wait(4f);
        Assert.Equal(200, Common.mainUserInfo.GetUserCash());
        Assert.Contains("dialog: Notice | 100 Dia /  / Purchase complete!", Play.Screen);
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "cloud", "savedata.snapshot")));
    }

    [Fact]
    public void ThePackageShopCanBeTurnedOffForToday()
    {
        Play.Start();
        OpenPackageShop();
        // The "Don't show today" choice holds for the rest of the session and also after a restart
        // on the same profile.
        Play.Click("TodayNoShow");
        Assert.Contains("TodayNoShow\"Don't show today\"[Checked]", Play.Screen);
        Play.Click("ClosePackage");
        Play.Click("HOME");
        Play.Click("SHOP");
        Assert.DoesNotContain("PackageShop", Play.Screen);
        Play.Start(true);
        Play.Click("SHOP");
        Assert.DoesNotContain("PackageShop", Play.Screen);
    }

    [Fact]
    public void RestoringWithNothingPaidRestoresNothing()
    {
        // A restore with no earlier purchase must leave the cash and the no-ad flag unchanged,
        // show no dialog and leave no loading panel open.
        Play.Start();
        Play.Click("Setting");
        Object.FindObjectOfType<SettingContainer>().OnNoAdRestoreButton();
        Game.Wait(1f);
        Assert.Equal(100, Common.mainUserInfo.GetUserCash());
        Assert.False(Common.mainUserInfo.isNoAdPurchased);
        Assert.DoesNotContain("dialog:", Play.Screen);
        Assert.False(Play.Opened("Loading"));
    }
}
