// The locker-room shop, the home player card and the ability graph.
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// These tests unlock the shop through a saved stage index and check both the saved profile and the
/// shop's preview player.
/// </summary>
public class ShopTests : GameTest
{
    /// <summary>
    /// Model is the shop's preview player. Worn reads the texture name on the renderer at the
    /// part's index, which shows what the model is wearing.
    /// </summary>
    static PlayerPartsController Model => Object.FindObjectOfType<ShopMenuController>().playerPartController;
    static string Worn(PlayerPartsType part) => Model.partsRenderers[(int)part].material.mainTexture.name;

    /// <summary>
    /// Start gives a new profile, and Profile then saves stage 5 so the shop is unlocked, plus any
    /// changes the test makes. Game.Click does not assert, so these steps pass whether or not a
    /// package popup shows.
    /// </summary>
    static void OpenShop(System.Action<UserInfo> profile = null)
    {
        Play.Start();
        Play.Profile(u => { u.currentStageIndex = 5; profile?.Invoke(u); });
        Game.Click("ClosePackage");
        Play.Click("SHOP");
        Game.Click("ClosePackage");
    }

    [Fact]
    public void TheShopOpensAtItsStageWithEachPartsItems()
    {
        // Before the shop is unlocked, SHOP leaves the shop menu closed.
        Play.Start();
        Play.Click("SHOP");
        Assert.DoesNotContain("ShopMenu", Play.Screen);
        OpenShop();
        Assert.Contains("open: Lobby, ShopMenu", Play.Screen);
        Play.Click("Shoes");
        // Each Shoes item is listed with its numbers and state flags; item 0 is owned, equipped
        // and selected from the start.
        Assert.Contains("0\"2 2 2\"[Haved,Equiped,Selected] 1\"3 3 4\" 2\"5 4 5\" 3\"6 6 7\"", Play.Screen);
    }

    [Fact]
    public void BuyingATopWithGoldOwnsEquipsAndKeepsIt()
    {
        // Top 1 costs 3,000 gold, so 30,000 becomes 27,000. After the restart the top is still
        // owned and equipped, and the home card shows Power at 16%.
        OpenShop();
        Play.Click("Top");
        Play.Click("Grid/1");
        Assert.Contains("Buy\"BUY/3,000\"[Coin]", Play.Screen);
        Play.Click("Buy");
        Play.Click("Confirm");
        Assert.Contains("TopBar/Gold=27,000", Play.Screen);
        Assert.Equal("Top_1", Worn(PlayerPartsType.Top));
        Play.Start(true);
        Assert.True(Common.mainUserInfo.IsHaveItem(PlayerPartsType.Top, 1));
        Assert.Equal(1, Common.mainUserInfo.GetEquipPartsIndex(PlayerPartsType.Top));
        Assert.Contains("TopBar/Gold=27,000", Play.Screen);
        Play.Click("HOME");
        Assert.Contains("AbilityGraph/Power=16%", Play.Screen);
    }

    [Fact]
    public void AnItemTooDearIsRefusedAndLeadsToTheChargePopup()
    {
        // With 5,000 gold, top 2 is refused. Confirming the notice opens the charge popup, and no
        // gold is spent and no item is granted.
        OpenShop(u => u.gold = 5000);
        Play.Click("Top");
        Play.Click("Grid/2");
        Play.Click("Buy");
        Play.Click("Confirm");
        Assert.Contains("dialog: Notice | Not enough Gold", Play.Screen);
        Play.Click("Confirm");
        Assert.Contains("ChargeShop", Play.Screen);
        Assert.Equal(5000, Common.mainUserInfo.GetUserCoin());
        Assert.False(Common.mainUserInfo.IsHaveItem(PlayerPartsType.Top, 2));
    }

    [Fact]
    public void AnOwnedItemEquipsWithoutPaying()
    {
        // The glasses are already owned, so selecting them equips them at once; no gold is taken
        // and no Buy button appears.
        OpenShop(u => u.BuyPackageParts(PlayerPartsType.Glasses, 2));
        Play.Click("Glasses");
        Play.Click("Grid/2");
        Assert.Equal(2, Common.mainUserInfo.GetEquipPartsIndex(PlayerPartsType.Glasses));
        Assert.Equal(30000, Common.mainUserInfo.GetUserCoin());
        Assert.DoesNotContain("Buy\"", Play.Screen);
    }

    [Fact]
    public void ATriedItemShowsOnTheModelAndResetPutsTheEquippedBack()
    {
        // Trying on socks 2 changes the model and Power, but does not equip them. CloseParts puts
        // the equipped socks 0 back on the model.
        OpenShop();
        Play.Click("Socks");
        Play.Click("Grid/2");
        Assert.Equal("Socks_2", Worn(PlayerPartsType.Socks));
        Assert.Contains("AbilityGraph/Power=17%", Play.Screen);
        Play.Click("CloseParts");
        Assert.Equal("Socks_0", Worn(PlayerPartsType.Socks));
        Assert.Equal(0, Common.mainUserInfo.GetEquipPartsIndex(PlayerPartsType.Socks));
    }

    [Fact]
    public void ColoursCostTheirPriceAndAreRefusedWhenShort()
    {
        // Hair colour 3 costs 60,000 gold, so 70,000 becomes 10,000, and the model's hair takes
        // that colour. Body colour 5 is priced in Dia, so 100 Dia is not enough and nothing
        // changes; the hair colour survives a restart.
        OpenShop(u => u.gold = 70000);
        Play.Click("Hair");
        Play.Click("Colors/3");
        Play.Click("ChangeColor");
        Play.Click("Confirm");
        Assert.Contains("TopBar/Gold=10,000", Play.Screen);
        Assert.Equal(3, Common.mainUserInfo.GetEquipPartsIndex(PlayerPartsType.HairColor));
        Assert.Equal(NGUIMath.HexToColor(Common.hairColors[3]), Model.partsRenderers[(int)PlayerPartsType.Hair].material.color);

        Play.Click("Body");
        Play.Click("Colors/5");
        Play.Click("ChangeColor");
        Play.Click("Confirm");
        Assert.Contains("dialog: Notice | Not enough Dia", Play.Screen);
        Assert.Equal(0, Common.mainUserInfo.GetEquipPartsIndex(PlayerPartsType.Body));
        Assert.Equal(100, Common.mainUserInfo.GetUserCash());

        Play.Start(true);
        Assert.Equal(3, Common.mainUserInfo.GetEquipPartsIndex(PlayerPartsType.HairColor));
    }

    [Fact]
    public void HomeShowsThePlayersCard()
    {
        Play.Start();
        // Losses are shown with a thousands separator. Stage index 7 is shown as STAGE 8, so the
        // card counts from one. The flag comes from the network country, and BuyParts equips ball
        // 2 on the card's model. Play then opens stage 8.
        Play.Profile(u =>
        {
            u.currentStageIndex = 7;
            u.winCount = 3;
            u.loseCount = 1200;
            u.userUUID = "Kim";
            u.BuyParts(PlayerPartsType.Ball, 2);
        }, "STUB_NETWORK_COUNTRY=kr");
        Play.Click("HOME");
        string screen = Play.Screen;
        Assert.Contains("PlayerInfo/Name=Kim", screen);
        Assert.Contains("PlayerInfo/Win=3", screen);
        Assert.Contains("PlayerInfo/Lose=1,200", screen);
        Assert.Contains("PlayerInfo/CurrentStage=STAGE 8", screen);
        Assert.Contains("AbilityGraph/Power=17%", screen);
        HomePlayerInfoController home = Object.FindObjectOfType<HomePlayerInfoController>();
        Assert.Equal("Korea", home.flagTexture.mainTexture.name);
        Assert.Equal("Ball_2", home.playerPartController.partsRenderers[(int)PlayerPartsType.Ball].material.mainTexture.name);
        Play.Click("Play");
        Game.Wait(2f);
        Assert.Contains("StageInfo/Stage=8", Play.Screen);
    }
}
