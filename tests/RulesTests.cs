// Rules the jobs rest on: the device language, the saved language, what a player owns, the flags
// and the multiplayer fees.
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test checks a game rule by calling the game's methods directly rather than through clicks.
/// </summary>
public class RulesTests : GameTest
{
    [Fact]
    public void TheDeviceLocaleChoosesTheLanguage()
    {
        Play.Start();
        foreach (var (locale, language) in new[]
        {
            ("ko_KR", LanguageType.Korean), ("zh_CN", LanguageType.Chinese_Simplified), ("zh_TW", LanguageType.Chinese_Traditional),
            ("in_ID", LanguageType.Indonesian), ("pt_BR", LanguageType.Portuguese), ("nl_NL", LanguageType.English)
        })
        {
            // Writing the override between calls, with no restart, is enough for GetDeviceLang to
            // read the new locale. nl_NL has no language of its own here, so English is expected.
            StubSettings.Overrides["STUB_LOCALE"] = locale;
            Assert.Equal(language, Common.GetDeviceLang());
        }
    }

    [Fact]
    public void ASavedLanguageWinsAndABrokenOneFallsBackToEnglish()
    {
        // The device locale applies only until a language is saved. A saved name the game does not
        // know gives English, and English is written back to the saved setting.
        Play.Start(false, "STUB_LOCALE=ja_JP");
        Assert.Equal(LanguageType.Japanese, Common.GetSystemLanguage());
        Prefs.SetString(PrefsKeys.Language, "German");
        Assert.Equal(LanguageType.German, Common.GetSystemLanguage());
        Prefs.SetString(PrefsKeys.Language, "Klingon");
        Assert.Equal(LanguageType.English, Common.GetSystemLanguage());
        Assert.Equal("English", Prefs.GetString(PrefsKeys.Language));
    }

    [Fact]
    public void APlayerOwnsEachBoughtItemAndCountsStarsByGroup()
    {
        Play.Start();
        UserInfo user = Common.mainUserInfo;
        // Both kinds of buying mark the item as owned, but only BuyParts equips it, so the
        // equipped top is index 3. Index 0 is owned from the start, and owning a Top index does
        // not mean owning that Socks index.
        user.BuyParts(PlayerPartsType.Top, 3);
        user.BuyPackageParts(PlayerPartsType.Top, 1);
        Assert.True(user.IsHaveItem(PlayerPartsType.Top, 0));
        Assert.True(user.IsHaveItem(PlayerPartsType.Top, 1));
        Assert.False(user.IsHaveItem(PlayerPartsType.Top, 2));
        Assert.True(user.IsHaveItem(PlayerPartsType.Top, 3));
        Assert.Equal(3, user.GetEquipPartsIndex(PlayerPartsType.Top));
        Assert.False(user.IsHaveItem(PlayerPartsType.Socks, 3));
        // Setting two stars and then one on stage 15 leaves its group at 2, so a lower later
        // result does not lower it. Group 0 counts 0, and group 2 reports -1.
        user.SetUserStar(15, 2);
        user.SetUserStar(15, 1);
        Assert.Equal(2, user.GetGroupStars(1));
        Assert.Equal(0, user.GetGroupStars(0));
        Assert.Equal(-1, user.GetGroupStars(2));
    }

    [Fact]
    public void FlagsAndFeesFollowTheirTables()
    {
        Play.Start();
        // Flag names are looked up from lowercase codes, and an unknown code gives "none". A fee
        // index of -1 costs 0; any other index costs half its prize. A value of 155 with a bonus
        // of 10 must total 170, which is more than the plain sum of 165.
        Assert.Equal("Korea", CountryCodeDatabase.GetNationalFlagName("kr"));
        Assert.Equal("none", CountryCodeDatabase.GetNationalFlagName("XX"));
        Assert.Equal(0, Common.GetMultiPlayBettingPrice(-1));
        Assert.Equal(Common.multiPrize[4] / 2, Common.GetMultiPlayBettingPrice(4));
        Assert.Equal(170, (int)new ShopData { value = 155, bonus = 10 }.totalValue);
    }
}
