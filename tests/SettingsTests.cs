// The settings panel: device facts, sound switches, language, GDPR, sign-in, cloud save and
// load, the support reward, the links, and the back key over the lobby's overlays.
using System.Collections.Generic;
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// These tests drive the settings panel through clicks and read its labels from Play.Screen.
/// </summary>
public class SettingsTests : GameTest
{
    [Fact]
    public void SettingsShowTheVersionLanguageUserIdAndLastSave()
    {
        // The version settings are passed again to Profile because it restarts through Start, and
        // Start clears every override before it applies the new ones.
        Play.Start(false, "STUB_APP_VERSION=2.3.4", "STUB_VERSION_CODE=57");
        Play.Profile(u =>
        {
            // Only the last dash-separated part of the support ID is shown as the user ID.
            u.userSuppotUUID = "0000-1111-AAAABBBBCCCC";
            u.SetSaveDateTime(new System.DateTime(2026, 12, 1, 10, 0, 0, System.DateTimeKind.Utc));
        }, "STUB_APP_VERSION=2.3.4", "STUB_VERSION_CODE=57");
        Play.Click("Setting");
        string screen = Play.Screen;
        Assert.Contains("Setting/Version=VER.2.3.4 57", screen);
        Assert.Contains("Setting/LanguageType=English", screen);
        Assert.Contains("UserUUID\"User ID : AAAABBBBCCCC\"", screen);
        Assert.Contains("Setting/LastSaveTime=Last save: 2026", screen);
    }

    [Fact]
    public void SoundSwitchesAreSavedAndObeyed()
    {
        Play.Start();
        Play.Click("Setting");
        Play.Click("SFX");
        Play.Click("BGM");
        Assert.Contains("SFX\"Sound OFF\"", Play.Screen);
        Assert.Contains("BGM\"Music OFF\"", Play.Screen);
        // lastSFX is cleared so that any sound played by closing the panel or by Back would show
        // up; with SFX off, it must stay empty.
        SoundManager.Instance.lastSFX = string.Empty;
        Play.Click("CloseSetting");
        Game.Back();
        Assert.Equal(string.Empty, SoundManager.Instance.lastSFX);
        Assert.False(SoundManager.Instance.IsPlayBGM());
        // After a restart on the same profile, both switches are still off. Switching SFX back on
        // plays the button sound, because the switch's own click now comes after sound is enabled.
        Play.Start(true);
        Assert.False(Prefs.GetBoolean(PrefsKeys.SettingSFX, true));
        Assert.False(SoundManager.Instance.IsPlayBGM());
        Play.Click("Setting");
        Play.Click("SFX");
        Assert.Equal("sys_button", SoundManager.Instance.lastSFX);
    }

    [Fact]
    public void PickingAnotherLanguageRestartsTheGameInIt()
    {
        Play.Start();
        Play.Click("Setting");
        Play.Click("Language");
        // The language list leaves out the current language. Picking Korean and confirming reloads
        // the lobby with Korean labels and saves the choice.
        Assert.DoesNotContain("\"English\"", Play.Screen);
        Play.Click("한국어");
        Play.Click("Confirm");
        Game.Wait(2f);
        Assert.Contains("scene: MainLobby", Play.Screen);
        Assert.Contains("MultiLock/UnLockStageLabel=스테이지 3", Play.Screen);
        Assert.Equal("Korean", Prefs.GetString(PrefsKeys.Language));
    }

    [Fact]
    public void TheGdprPanelFromSettingsAsksBeforeQuitting()
    {
        // A German network country shows the consent panel at start, so Agree is needed first to
        // reach the lobby. Disagree from settings only asks before quitting, and CloseQuit keeps
        // the game in the lobby.
        Play.Start(false, "STUB_NETWORK_COUNTRY=de");
        Play.Click("Agree");
        Game.Wait(1f);
        Play.Click("Setting");
        Play.Click("GDPRButton");
        Assert.Contains("GDPRSetting", Play.Screen);
        Play.Click("Disagree");
        Assert.Contains("GDPRAppClose", Play.Screen);
        Play.Click("CloseQuit");
        Assert.DoesNotContain("GDPRAppClose", Play.Screen);
        Assert.Contains("scene: MainLobby", Play.Screen);
    }

    [Fact]
    public void SignInAndOutFollowTheButtonLabel()
    {
        Play.Start();
        Play.Click("Setting");
        Assert.Contains("GoogleLogin\"Google Login\"", Play.Screen);
        Play.Click("GoogleLogin");
        Assert.Contains("GoogleLogin\"Google Logout\"", Play.Screen);
        // Signing out needs a confirmation; the label then shows the sign-in text again and the
        // service is no longer connected.
        Play.Click("GoogleLogin");
        Play.Click("Confirm");
        Assert.Contains("GoogleLogin\"Google Login\"", Play.Screen);
        Assert.NotEqual(UM_ConnectionState.CONNECTED, UM_GameServiceManager.Instance.ConnectionSate);
    }

    [Fact]
    public void ACloudLoadBringsBackWhatWasSaved()
    {
        Play.Start();
        Play.Click("Setting");
        Play.Click("CloudSave");
        Play.Click("Confirm");
        Game.Wait(4f);
        Assert.Contains("dialog: Save Complete", Play.Screen);
        Game.Back();
        Assert.DoesNotContain("dialog:", Play.Screen);
        // This removes 20,000 of the saved 30,000 gold. The cloud load brings back the saved
        // 30,000; the first Confirm starts the load and the second one dismisses its result.
        Common.mainUserInfo.SetUserGold(-20000, "test");
        Play.Click("CloudLoad");
        Play.Click("Confirm");
        Game.Wait(4f);
        Play.Click("Confirm");
        Game.Wait(2f);
        Assert.Contains("TopBar/Gold=30,000", Play.Screen);
        Assert.Equal(30000, Common.mainUserInfo.GetUserCoin());
    }

    [Fact]
    public void OfflineCloudSaveAndLoadGiveTheNetworkMessage()
    {
        Play.Start(false, "STUB_NETWORK=off");
        Play.Click("Setting");
        Play.Click("CloudSave");
        Assert.Contains("dialog: Notice | Cannot connect to the network", Play.Screen);
        Play.Click("Confirm");
        Play.Click("CloudLoad");
        Assert.Contains("dialog: Notice | Cannot connect to the network", Play.Screen);
    }

    [Fact]
    public void TheSupportRewardPaysWhatTheServerOwes()
    {
        // The reward setting links the user ID's last part to a reward of 50 Dia, so 100 becomes
        // 150. A second claim gets the failure dialog and pays nothing more.
        Play.Start(false, "STUB_REWARDS=AAAABBBBCCCC:1314=50");
        Play.Profile(u => u.userSuppotUUID = "0000-1111-AAAABBBBCCCC", "STUB_REWARDS=AAAABBBBCCCC:1314=50");
        Play.Click("Setting");
        Play.Click("Support");
        Play.Click("Confirm");
        Game.Wait(1f);
        Assert.Equal(150, Common.mainUserInfo.GetUserCash());
        Assert.Contains("dialog: " + StringDatabase.GetString("UI_VelrovoRewardSuccessTitle"), Play.Screen);
        Play.Click("Confirm");
        Play.Click("Support");
        Play.Click("Confirm");
        Game.Wait(1f);
        Assert.Equal(150, Common.mainUserInfo.GetUserCash());
        Assert.Contains("dialog: " + StringDatabase.GetString("UI_VelrovoRewardFailTitle"), Play.Screen);
    }

    [Fact]
    public void AFailingRewardServerOrNoNetworkGivesTheFailureDialog()
    {
        // Two routes to failure, a reward server address the test expects to fail and no network,
        // must each give the failure dialog and keep the first-run 100 Dia. Play.Start at the top
        // of each pass gives each route a new profile.
        foreach (string setting in new[] { "STUB_WEB_SERVER=http://127.0.0.1:9", "STUB_NETWORK=off" })
        {
            Play.Start(false, setting);
            Play.Profile(u => u.userSuppotUUID = "0000-1111-AAAABBBBCCCC", setting, "STUB_REWARDS=AAAABBBBCCCC:1314=50");
            Play.Click("Setting");
            Play.Click("Support");
            Play.Click("Confirm");
            Game.Wait(1f);
            Assert.Contains("dialog: " + StringDatabase.GetString("UI_VelrovoRewardFailTitle"), Play.Screen);
            Assert.Equal(100, Common.mainUserInfo.GetUserCash());
        }
    }

    [Fact]
    public void TheLinksOpenTheirPages()
    {
        List<string> opened = new List<string>();
        // The handler is added before Start and removed before the assertions, so only these three
        // clicks are recorded. Each click opens exactly one page, and the help page is the English
        // one.
        System.Action<string> record = opened.Add;
        Application.URLOpened += record;
        Play.Start();
        Play.Click("Setting");
        foreach (string link in new[] { "Developer", "Help", "FaceBookButton" }) Play.Click(link);
        Application.URLOpened -= record;
        Assert.Equal(3, opened.Count);
        Assert.Contains("https://help.example/hc/en-us", opened);
    }

    [Fact]
    public void TheBackKeyClosesTheTopmostOverlayFirst()
    {
        // Each Back closes only the topmost overlay: first the language list, then settings, then
        // the charge shop. With nothing open, Back asks to quit.
        Play.Start();
        Play.Click("Setting");
        Play.Click("Language");
        Game.Back();
        Assert.False(Play.Opened("LanguageSelect"));
        Assert.True(Play.Opened("Setting"));
        Game.Back();
        Assert.False(Play.Opened("Setting"));
        Play.Click("Charge");
        Game.Back();
        Assert.False(Play.Opened("ChargeShop"));
        Game.Back();
        Assert.Contains("dialog: Quit", Play.Screen);
    }
}
