// Achievements, leaderboards and the more-games panel.
using System.Collections.Generic;
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// The game-service lists print to standard output, so these tests capture that output with
/// Play.Printed.
/// </summary>
public class SocialTests : GameTest
{
    /// <summary>
    /// Clicks the button and waits half a second inside the capture, so anything printed in that
    /// time is returned.
    /// </summary>
    static string Shown(string button) => Play.Printed(() => { Play.Click(button); Game.Wait(0.5f); });

    [Fact]
    public void PlayReportsAchievementsAndScoresToTheSignedInService()
    {
        // The first kick aims at a point away from the targets, and the next two aim at targets 0
        // and 2. This gives a miss and a score to report before the return to the lobby.
        Play.Start();
        UM_GameServiceManager.Instance.Connect();
        Play.PlayStage(0);
        Play.KickAt(new Vector3(8f, 6f, 20f));
        Play.KickAt(Play.Target(0));
        Play.KickAt(Play.Target(2));
        Game.Wait(1f);
        Play.Click("GoToLobbyButton");
        Game.Wait(2f);
        string achievements = Shown("Achievement");
        Assert.Contains("achievement_first_score", achievements);
        Assert.Contains("achievement_first_miss", achievements);
        Assert.Contains("stage_stars: " + Common.mainUserInfo.stageStars[0], Shown("Leaderboard"));
    }

    [Fact]
    public void TheListsSignInFirstAndNeedTheNetwork()
    {
        // Opening the leaderboard while signed out signs in first. With the network off, no list
        // is printed and the network notice is shown.
        Play.Start();
        Assert.Contains("leaderboards:", Shown("Leaderboard"));
        Assert.Equal(UM_ConnectionState.CONNECTED, UM_GameServiceManager.Instance.ConnectionSate);
        Play.Start(false, "STUB_NETWORK=off");
        Assert.DoesNotContain("achievements:", Shown("Achievement"));
        Assert.Contains("dialog: Notice | Cannot connect to the network", Play.Screen);
    }

    [Fact]
    public void MoreGamesListsTheAllowedGamesWithTheirInstalledMarks()
    {
        // With no network country, a Korean locale and one game installed, three games are listed.
        // Only the installed one shows its got-it button, and clicking the first item opens its
        // market page.
        Play.Start(false, "STUB_NETWORK_COUNTRY=none", "STUB_LOCALE=ko_KR", "STUB_INSTALLED_APPS=com.example.game4");
        Play.Click("MoreGame");
        Game.Wait(1f);
        MoreGameItemContainer[] items = Object.FindObjectsOfType<MoreGameItemContainer>();
        Assert.Equal(3, items.Length);
        Assert.Single(items, i => i.gotItButton.activeSelf);
        List<string> packages = MoreGameManager.Instance.moreGamePackages.ConvertAll(p => p.aosPackage);
        Assert.Equal(new[] { "com.example.game1", "com.example.game3", "com.example.game4" }, packages);
        Assert.Contains("open url: market://details?id=com.example.game", Play.Printed(() => items[0].GetComponent<UIButton>().OnClick()));
        Play.Click("CloseMoreGames");
        Assert.False(Play.Opened("MoreGameContainer(Clone)"));
        // Closing the panel removes it, and the flag records that the panel has already been shown
        // this session.
        Assert.True(GameManager.Instance.isFirstShowMoreGame);
    }

    [Fact]
    public void WithTheServerDownMoreGamesOpensTheStorePage()
    {
        // When the game server does not answer, the store page opens in place of the panel, and no
        // loading panel is left open.
        Play.Start(false, "STUB_WEB_SERVER=http://127.0.0.1:9");
        Assert.Contains("open url: http://play.google.com/store/apps/dev", Shown("MoreGame"));
        Assert.False(Play.Opened("MoreGameContainer(Clone)"));
        Assert.False(Play.Opened("Loading"));
    }

    [Fact]
    public void ADeniedAppGetsNoMoreGames()
    {
        // For a denied app ID, the list stays empty and the store page opens.
        Play.Start(false, "STUB_APP_ID=com.example.blockedapp2");
        Assert.Contains("open url: http://play.google.com/store/apps/dev", Shown("MoreGame"));
        Assert.Empty(MoreGameManager.Instance.moreGamePackages);
    }

    [Fact]
    public void ThePanelOpensOnceASessionOnLobbyEntry()
    {
        // The review count is saved and then kept through a restart on the same profile, so the
        // panel opens on lobby entry. Returning to the lobby from a stage does not open it again.
        Play.Start();
        Prefs.SetInt(PrefsKeys.ReviewPopupShowCount, 1);
        Play.Start(true);
        Assert.True(Play.Opened("MoreGameContainer(Clone)"));
        Play.Click("CloseMoreGames");
        Play.PlayStage(0);
        Play.Click("Pause");
        Play.Click("PauseExit");
        Game.Wait(2f);
        Assert.False(Play.Opened("MoreGameContainer(Clone)"));
    }
}
