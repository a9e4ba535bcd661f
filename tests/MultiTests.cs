// The two modes besides the career: the mini-game and multiplayer against a rival.
using System.Text;
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// The tests reach the mini-game from the home menu and a match from the MULTI menu tiers, with the
/// stage index raised to 20 before a match. StartMatch waits out the matching room until the AI
/// rival takes over and the InGame scene loads. Gold is counted from the 30000 of a fresh start: a
/// tier's entry fee is taken when the match starts, and the result pays out or returns it. Settings
/// given at start, or changed through StubSettings.Overrides mid-match, drive the failure cases.
/// </summary>
public class MultiTests : GameTest
{
    [Fact]
    public void TheMiniGamePaysItsScoreInGold()
    {
        Play.Start();
        Play.Profile(u => u.showRewardVideoTime = System.DateTime.UtcNow.ToBinary());
        // The review count is set so the lack of any interstitial at the end comes from the
        // mini-game itself, not from a review never being asked.
        Prefs.SetInt(PrefsKeys.ReviewPopupShowCount, 1);
        Play.Click("HOME");
        Play.Click("MiniGame");
        Game.Wait(2f);
        Assert.Equal(GamePlayMode.Single_Mini, Common.gamePlayMode);
        Assert.Equal(1, InGameManager.Instance.playerController.remainBall);
        Play.KickAt(Play.Target(0));
        Assert.Contains("open: MiniResult", Play.Screen);
        // The reward is the 30 scored times the gold per point, plus powerAbility percent of it,
        // truncated: with 10 a point and 5 percent, 300 plus 15 is 315.
        int reward = 30 * Common.minigameAddGoldValue;
        reward += (int)(reward * (Common.mainUserInfo.powerAbility / 100f));
        Assert.Contains("MiniResult/MiniRewardCoin=" + reward, Play.Screen);
        Assert.Equal(30000 + reward, Common.mainUserInfo.GetUserCoin());

        Play.Click("Restart");
        Game.Wait(2f);
        // A restart loads one of the mini stages 10000 to 10004, whose object name carries the
        // index less 10000.
        Assert.InRange((int)Common.currentStageData.index, 10000, 10004);
        Assert.StartsWith("Stage_Mini_" + (Common.currentStageData.index - 10000), StageController._instance.name);
        Play.Click("Pause");
        Play.Click("PauseExit");
        Game.Wait(2f);
        Assert.Contains("scene: MainLobby", Play.Screen);
        Assert.Equal(0, GameManager.Instance.showedInterstitialAdCount);
    }

    static void StartMatch(string tier)
    {
        Play.Click("MULTI");
        Play.Click("MultiMenu/" + tier);
        Game.Wait(5f);
        Assert.Contains("MatchWait", Play.Screen);
        // Past the AI waiting time plus four seconds, the match must have moved into the InGame
        // scene.
        Game.Wait(Common.multiAIWaitingTime + 4f);
        Assert.Contains("scene: InGame", Play.Screen);
    }

    [Fact]
    public void AMatchAgainstTheAiRivalPaysTheWinner()
    {
        Play.Start();
        Play.Profile(u => u.currentStageIndex = 20);
        StartMatch("1");
        Assert.Equal(30000 - Common.GetMultiPlayBettingPrice(1), Common.mainUserInfo.GetUserCoin());
        Assert.NotNull(Common.rivalUserInfo);
        Assert.True(InGameManager.Instance.rivalPlayerController.gameObject.activeSelf);
        while (InGameManager.Instance.timmerController.currentRemainTime > 4f) Play.KickAt(Play.Target(1));
        Assert.NotEqual(0, InGameManager.Instance.rivalPlayerController.currentScore);
        Assert.Contains("MultiInfo/P1_Score=" + InGameManager.Instance.playerController.currentScore.ToString("#,##0"), Play.Screen);
        Game.Wait(10f);
        Assert.Contains("open: MultiResult", Play.Screen);
        bool won = InGameManager.Instance.playerController.currentScore > InGameManager.Instance.rivalPlayerController.currentScore;
        Assert.Equal(won ? 1 : 0, (int)Common.mainUserInfo.winCount);
        Assert.Equal(won ? 0 : 1, (int)Common.mainUserInfo.loseCount);
        // By this sum tier 1 costs 5000, and a win pays 10000 less 200.
        Assert.Equal(30000 - 5000 + (won ? 10000 - 200 : 0), Common.mainUserInfo.GetUserCoin());
        // The achievement list, as printed, names the multi-win achievement only after a win.
        string achievements = Play.Printed(() => UM_GameServiceManager.Instance.ShowAchievementsUI());
        Assert.Equal(won, achievements.Contains("achievement_normal_multi_win"));
        Play.Click("GoToLobbyButton");
        Game.Wait(2f);
        Assert.Contains("open: Lobby, HomeMenu", Play.Screen);
        Play.Click("Setting");
        Play.Click("GoogleLogin");
        Play.Click("Confirm");
        Assert.DoesNotContain("dialog:", Play.Screen);
    }

    [Fact]
    public void ADrawGivesTheEntryFeeBack()
    {
        Play.Start();
        Play.Profile(u => u.currentStageIndex = 20);
        StartMatch("1");
        Play.KickAt(Play.Target(1));
        InGameManager game = InGameManager.Instance;
        // Equal scores and a clock below zero force a draw; the 5,000 fee comes back, leaving
        // 30000.
        game.playerController.currentScore = game.rivalPlayerController.currentScore;
        game.timmerController.currentRemainTime = -1f;
        Game.Wait(4f);
        Assert.Contains("MultiResult/TitleLabel=DRAW", Play.Screen);
        Assert.Contains("MultiResult/Prize=5,000", Play.Screen);
        Assert.Equal(30000, Common.mainUserInfo.GetUserCoin());
    }

    [Fact]
    public void TooLittleGoldForATierLeadsToTheChargePopup()
    {
        Play.Start();
        Play.Profile(u => u.currentStageIndex = 20);
        Play.Click("MULTI");
        // 30000 gold falls short of tier 4's entry, so a dialog leads to ChargeShop instead of the
        // room.
        Play.Click("MultiMenu/4");
        Assert.Contains("dialog: ", Play.Screen);
        Play.Click("Confirm");
        Assert.Contains("ChargeShop", Play.Screen);
        Assert.DoesNotContain("MatchWait", Play.Screen);
    }

    [Fact]
    public void CancellingTheWaitLeavesTheRoom()
    {
        Play.Start();
        Play.Profile(u => u.currentStageIndex = 20);
        Play.Click("MULTI");
        Play.Click("MultiMenu/0");
        Game.Wait(5f);
        Play.Click("CancelMatch");
        Assert.DoesNotContain("MatchWait", Play.Screen);
        // Cancelling leaves the room, so even after the AI waiting time no match begins.
        Assert.Equal(GP_RTM_RoomStatus.Unknown, GooglePlayRTM.Instance.currentRoom.status);
        Game.Wait(Common.multiAIWaitingTime + 4f);
        Assert.Contains("scene: MainLobby", Play.Screen);
    }

    [Fact]
    public void WithoutSignInThereIsNoMatch()
    {
        Play.Start(false, "STUB_SIGNIN=fail");
        Play.Profile(u => u.currentStageIndex = 20, "STUB_SIGNIN=fail");
        Play.Click("MULTI");
        Play.Click("MultiMenu/0");
        Game.Wait(1f);
        Assert.Contains("dialog: ", Play.Screen);
        Assert.DoesNotContain("MatchWait", Play.Screen);
    }

    [Fact]
    public void LosingTheNetworkInAMatchGivesItToTheRival()
    {
        Play.Start();
        Play.Profile(u => u.currentStageIndex = 20);
        StartMatch("0");
        Play.KickAt(Play.Target(1));
        // Switching the network off mid-match through the overrides makes the next dialog lead to
        // a counted loss.
        StubSettings.Overrides["STUB_NETWORK"] = "off";
        Game.Wait(1f);
        Play.Click("Confirm");
        Game.Wait(5f);
        Assert.Contains("open: MultiResult", Play.Screen);
        Assert.Equal(1, (int)Common.mainUserInfo.loseCount);
    }

    [Fact]
    public void APlayerInfoPacketFromARealRivalStartsTheMatchWithThatRival()
    {
        Play.Start();
        Play.Profile(u => u.currentStageIndex = 20);
        Play.Click("MULTI");
        Play.Click("MultiMenu/0");
        Game.Wait(5f);
        // Each part field of the packet lands in equipItemIndexs by PlayerPartsType, and the
        // rival's ball shows the Ball_ texture with that number.
        string packet = "{\"header\":\"SendPlayerInfo\",\"ball\":2,\"hair\":1,\"glasses\":3,\"top\":2,\"bottom\":1,\"socks\":0,\"shoes\":3,\"body\":4,\"hairColor\":5,\"countryCode\":\"KR\"}";
        GooglePlayRTM.Deliver(Encoding.UTF8.GetBytes(packet), "rival");
        Assert.Equal("KR", (string)Common.rivalUserInfo.countryCode);
        Assert.Equal(2, (int)Common.rivalUserInfo.equipItemIndexs[(int)PlayerPartsType.Ball]);
        Assert.Equal(5, (int)Common.rivalUserInfo.equipItemIndexs[(int)PlayerPartsType.HairColor]);
        Game.Wait(4f);
        Assert.Contains("scene: InGame", Play.Screen);
        Assert.Equal("Ball_2", InGameManager.Instance.rivalPlayerController.playerPartsController.partsRenderers[(int)PlayerPartsType.Ball].material.mainTexture.name);
    }
}
