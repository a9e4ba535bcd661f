// Ads through the AdMob stand-in, the rewards they bring, and the daily reward.
using System;
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts the game through Play, drives it by clicking named buttons and waiting game
/// seconds, then checks the profile through Common.mainUserInfo and the screen text through
/// Play.Screen. The expected sums take a fresh start to hold 100 dia and 30000 gold. STUB_AD_RESULT
/// picks whether the video ends rewarded, failed or closed, and STUB_NETWORK=off takes the network
/// away. Play.Printed collects what is printed during an action, which is how interstitials are
/// seen.
/// </summary>
public class AdsTests : GameTest
{
    [Fact]
    public void ARewardedVideoGivesDiaAndStartsTheCooldown()
    {
        Play.Start();
        Play.Click("FreeCoin");
        Game.Wait(1f);
        Assert.Equal(100 + GameDataBase.GetInstance().rewardVideoPrice, Common.mainUserInfo.GetUserCash());
        Assert.Contains("dialog: " + StringDatabase.GetString("UI_AdRewardSuccessTitle"), Play.Screen);
        Play.Click("Confirm");
        // The prefix 09:5 matches any remaining time from 09:50 to 09:59, so the cooldown has only
        // just begun after the video.
        Assert.Contains("TopBar/RewardVideoRemainTime=09:5", Play.Screen);
        Assert.Contains(" MiniGame", Play.Screen);
        Assert.DoesNotContain("FreeCoin", Play.Screen);
        Assert.False(Play.Opened("Loading"));

        // Moving the last video eleven minutes into the past outlasts a cooldown that started
        // under ten minutes, so half a second later the free button must be back.
        Play.Profile(u => u.showRewardVideoTime = DateTime.UtcNow.AddMinutes(-11).ToBinary());
        Game.Wait(0.5f);
        Assert.Contains("FreeCoin", Play.Screen);
    }

    [Fact]
    public void AFailedVideoGivesGoldAndAClosedOneNothing()
    {
        Play.Start(false, "STUB_AD_RESULT=failed");
        Play.Click("FreeCoin");
        Game.Wait(1f);
        Assert.Equal(30000 + GameDataBase.GetInstance().rewardVideoFailPrice, Common.mainUserInfo.GetUserCoin());
        Assert.Contains("dialog: " + StringDatabase.GetString("UI_VideoAdFailTitle"), Play.Screen);

        // A new start with the video closed: the starting 30000 gold and 100 dia must be untouched
        // and no dialog shown.
        Play.Start(false, "STUB_AD_RESULT=closed");
        Play.Click("FreeCoin");
        Game.Wait(1f);
        Assert.Equal(30000, Common.mainUserInfo.GetUserCoin());
        Assert.Equal(100, Common.mainUserInfo.GetUserCash());
        Assert.DoesNotContain("dialog:", Play.Screen);
        Assert.Contains("FreeCoin", Play.Screen);
    }

    [Fact]
    public void OfflineTheVideoGivesTheNetworkMessage()
    {
        Play.Start(false, "STUB_NETWORK=off");
        Play.Click("FreeCoin");
        Assert.Contains("dialog: Notice | Cannot connect to the network", Play.Screen);
        Assert.Equal(100, Common.mainUserInfo.GetUserCash());
    }

    /// <summary>
    /// Pauses, clicks the given button, waits two seconds and hands back what was printed
    /// meanwhile.
    /// </summary>
    static string Leave(string button) => Play.Printed(() =>
    {
        Play.Click("Pause");
        Play.Click(button);
        Game.Wait(2f);
    });

    [Fact]
    public void InterstitialsShowAfterEnoughGamesOnceAReviewWasAsked()
    {
        Play.Start();
        Play.PlayStage(0);
        Play.Click("Pause");
        Play.Click("PauseRestart");
        Game.Wait(2f);
        Assert.DoesNotContain("interstitial ad shown", Leave("PauseExit"));
        // Without the review count no leave showed an ad; with it set, the test expects an ad on
        // the first leave, none on the second and one on the third.
        Prefs.SetInt(PrefsKeys.ReviewPopupShowCount, 1);
        Play.PlayStage(0);
        Assert.Contains("interstitial ad shown", Leave("PauseRestart"));
        Assert.DoesNotContain("interstitial ad shown", Leave("PauseExit"));
        Play.PlayStage(0);
        Assert.Contains("interstitial ad shown", Leave("PauseExit"));
        Assert.False(Play.Opened("Loading"));
    }

    [Fact]
    public void AVideoContinuesAFailedStage()
    {
        Play.Start();
        Play.PlayStage(0);
        while (InGameManager.Instance.playerController.remainBall > 0) Play.KickAt(new Vector3(8f, 6f, 20f));
        Game.Wait(1f);
        Play.Click("ContinueVideo");
        Play.Click("Confirm");
        Game.Wait(1f);
        Assert.Equal(Common.ad_stageContinueAddBall, InGameManager.Instance.playerController.remainBall);
        Assert.False(Play.Opened("LoseResult"));
        Assert.True(InGameManager.Instance.playerController.kickController.isEnableController);
    }

    [Fact]
    public void TheStageClearBonusMultipliesTheRewardOrGivesHalfTheExtra()
    {
        foreach (string result in new[] { "rewarded", "failed" })
        {
            Play.Start(false, "STUB_AD_RESULT=" + result);
            Play.PlayStage(0);
            for (int i = 0; i < 3; i++) Play.KickAt(Play.Target(i));
            Game.Wait(1f);
            int reward = InGameManager.Instance.singleResultController.finalRewardGold;
            int gold = Common.mainUserInfo.GetUserCoin();
            Play.Click("BonusReward");
            Play.Click("Confirm");
            Game.Wait(1f);
            // The bonus is what the multiplier adds over the plain reward; with a multiplier of 2,
            // a reward of 513 gives 513 more when rewarded and 256 when failed, integer division
            // dropping the half.
            int extra = reward * Common.stageClearBonusCoinReward - reward;
            Assert.Equal(gold + (result == "rewarded" ? extra : extra / 2), Common.mainUserInfo.GetUserCoin());
            Assert.DoesNotContain("BonusReward", Play.Screen);
        }
    }

    [Fact]
    public void FacebookEventsArePrinted()
    {
        Play.Start();
        Play.PlayStage(0);
        string printed = Play.Printed(() =>
        {
            for (int i = 0; i < 3; i++) Play.KickAt(Play.Target(i));
        });
        Assert.Contains("facebook event: StageClear", printed);
    }

    [Fact]
    public void TheDailyRewardPaysOneDayAtATimeAndCycles()
    {
        Play.Start();
        Play.Click("HOME");
        Play.Click("GetButton");
        Assert.Equal(31000, Common.mainUserInfo.GetUserCoin());
        Assert.Contains("dialog: Notice", Play.Screen);
        Play.Click("Confirm");
        Assert.DoesNotContain("GetButton", Play.Screen);
        Assert.Contains("DailyReward/RemainTime=", Play.Screen);

        // Dating the last claim one day back makes the next day claimable: the first day took gold
        // from 30000 to 31000, and the second must reach 33000.
        Play.Profile(u => u.dailyRewardItemDate = DateTime.Now.AddDays(-1));
        Play.Click("HOME");
        Play.Click("Day2/GetButton");
        Assert.Equal(33000, Common.mainUserInfo.GetUserCoin());

        // With the count at the full cycle length, the next claim wraps back to Day1 and the count
        // restarts at 1.
        Play.Profile(u => { u.dailyRewardItemContCount = DailyMissionController.totalDailyCount; u.dailyRewardItemDate = DateTime.Now.AddDays(-1); });
        Play.Click("HOME");
        Play.Click("Day1/GetButton");
        Assert.Equal(1, Common.mainUserInfo.dailyRewardItemContCount);
    }
}
