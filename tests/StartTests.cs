// The game's start: the Intro scene, the GDPR consent, and the lobby it leads to.
using Host;
using Xunit;

/// <summary>
/// These tests check what the app shows right after launch, depending on the network country, the
/// EU-check answer and the saved balances.
/// </summary>
public class StartTests : GameTest
{
    [Fact]
    public void EuNetworkCountryAsksConsentAndAgreeGoesToTheLobby()
    {
        // A German network country stops at the Intro scene with the consent panel. Agree leads to
        // the lobby and saves the consent.
        Play.Start(false, "STUB_NETWORK_COUNTRY=de");
        Assert.Contains("scene: Intro", Play.Screen);
        Assert.Contains("GDPRConsent", Play.Screen);
        Play.Click("Agree");
        Game.Wait(1f);
        Assert.Contains("scene: MainLobby", Play.Screen);
        Assert.True(Prefs.GetBoolean(PrefsKeys.isAgreeGDPR));
    }

    [Fact]
    public void UnknownCountryAsksTheEuServer()
    {
        // With no network country, the EU-check answer decides: Y asks for consent, N goes to the
        // lobby, and a server that does not answer also asks for consent.
        Play.Start(false, "STUB_NETWORK_COUNTRY=none", "STUB_EU_IP=Y");
        Assert.Contains("GDPRConsent", Play.Screen);
        Play.Start(false, "STUB_NETWORK_COUNTRY=none", "STUB_EU_IP=N");
        Assert.Contains("scene: MainLobby", Play.Screen);
        Play.Start(false, "STUB_NETWORK_COUNTRY=none", "STUB_WEB_SERVER=http://127.0.0.1:9");
        Assert.Contains("GDPRConsent", Play.Screen);
    }

    [Fact]
    public void DisagreeQuitsTheGame()
    {
        // Disagree ends the process, so the commands run in a separate host program. The later
        // Agree never reaches the lobby, and the exit code is not zero.
        var run = Play.RunHost("wait 2\nclick Disagree\nwait 2\nclick Agree\n", "STUB_NETWORK_COUNTRY=fr");
        Assert.Contains("GDPRConsent", run.output);
        Assert.DoesNotContain("scene: MainLobby", run.output);
        Assert.NotEqual(0, run.exitCode);
    }

    [Fact]
    public void NonEuPlayerGoesStraightToTheLobbyWithTheFirstRunBalances()
    {
        // Play.Start sets the network country to us, so there is no consent panel, and a fresh
        // profile shows 30,000 gold and 100 Dia.
        Play.Start();
        string screen = Play.Screen;
        Assert.DoesNotContain("GDPRConsent", screen);
        Assert.Contains("TopBar/Gold=30,000", screen);
        Assert.Contains("TopBar/Cash=100", screen);
        Assert.Contains("open: Lobby, HomeMenu", screen);
        Assert.Contains("MultiLock/UnLockStageLabel=Stage 3", screen);
        Assert.Contains("ShopLock/UnLockStageLabel=Stage 5", screen);
    }

    [Fact]
    public void MenusSwitchAndLockedMultiStaysClosed()
    {
        // MULTI is still locked on a fresh profile, so the home menu stays open; STAGE switches to
        // the stage menu.
        Play.Start();
        Play.Click("HOME");
        Assert.Contains("open: Lobby, HomeMenu", Play.Screen);
        Play.Click("MULTI");
        Assert.Contains("open: Lobby, HomeMenu", Play.Screen);
        Play.Click("STAGE");
        Assert.Contains("open: Lobby, StageMenu", Play.Screen);
    }

    [Fact]
    public void BackOpensTheQuitDialogAndCancelClosesIt()
    {
        Play.Start();
        Game.Back();
        Assert.Contains("dialog: Quit", Play.Screen);
        Play.Click("Cancel");
        Assert.DoesNotContain("dialog:", Play.Screen);
        Assert.Contains("scene: MainLobby", Play.Screen);
    }

    [Fact]
    public void ASecondStartKeepsTheBalances()
    {
        // GetButton adds 1,000 gold, so 30,000 becomes 31,000. Restarting on the same profile
        // keeps both balances.
        Play.Start();
        Play.Click("HOME");
        Play.Click("GetButton");
        Assert.Contains("TopBar/Gold=31,000", Play.Screen);
        Play.Start(true);
        Assert.Contains("TopBar/Gold=31,000", Play.Screen);
        Assert.Contains("TopBar/Cash=100", Play.Screen);
    }
}
