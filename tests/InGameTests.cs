// A career stage in the InGame scene: the kick, the targets, the result and what follows it.
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test plays career stages through Play.PlayStage and Play.KickAt, steering the clock with
/// Game.Wait and reading the outcome from the live PlayerController and the printed screen. Profile
/// edits set the saved stage index or stars before a later stage is played, and the point (8, 6,
/// 20) serves as a sure miss for spending balls.
/// </summary>
public class InGameTests : GameTest
{
    /// <summary>
    /// A property, so each use reads InGameManager.Instance anew and follows the controller of
    /// whatever stage is loaded.
    /// </summary>
    static PlayerController Player => InGameManager.Instance.playerController;

    [Fact]
    public void AWellAimedSwipeScoresAndAWideOneMisses()
    {
        Play.Start();
        Play.PlayStage(0);
        // One hit on the middle target: 30 points and one of the three balls used. This kick
        // passes arguments the later one does not, and its shown ball speed is expected to be the
        // higher.
        Play.KickAt(Play.Target(1), 0f, 2);
        Assert.Equal(30, Player.currentScore);
        Assert.Contains("ScoreGage=gage 1024", Play.Screen);
        Assert.Contains("Stars/Star=star |", Play.Screen);
        Assert.Contains("RemainBall=2", Play.Screen);
        int quick = Shown("BallSpeedLabel");
        Game.Wait(1f);
        // Four units left of the first target is wide: the score stays at 30 while another ball is
        // spent.
        Play.KickAt(Play.Target(0) + new Vector3(-4f, 0, 0));
        Assert.Equal(30, Player.currentScore);
        Assert.Contains("RemainBall=1", Play.Screen);
        Assert.True(quick > Shown("BallSpeedLabel"), "a quick swipe is the faster, flatter shot");
    }

    /// <summary>The number a label of that name shows.</summary>
    static int Shown(string label) => int.Parse(System.Text.RegularExpressions.Regex.Match(Play.Screen, label + @"=(\d+)").Groups[1].Value);

    [Fact]
    public void TheLastBallEndsTheStageAndTheResultIsSaved()
    {
        Play.Start();
        Play.PlayStage(0);
        for (int i = 0; i < 3; i++)
        {
            Play.KickAt(Play.Target(i));
            Game.Wait(1f);
        }
        Assert.Contains("open: WinResult", Play.Screen);
        Assert.Contains("RewardGroup/RewardCoin=513", Play.Screen);
        // Starting again with true and reading back three stars, stage index 1 and gold of 30000
        // plus 513 shows the result was stored and not only shown.
        Play.Start(true);
        Assert.Equal(3, (int)Common.mainUserInfo.stageStars[0]);
        Assert.Equal(1, (int)Common.mainUserInfo.currentStageIndex);
        Assert.Contains("TopBar/Gold=30,513", Play.Screen);
    }

    [Fact]
    public void NextStageRestartAndExitLeaveTheResult()
    {
        Play.Start();
        Play.PlayStage(0);
        for (int i = 0; i < 3; i++) Play.KickAt(Play.Target(i));
        Game.Wait(1f);
        Play.Click("NextStage");
        Game.Wait(1f);
        // The shown stage number is the index plus one, so after stage index 0 the next stage
        // reads 2.
        Assert.Contains("StageInfo/Stage=2", Play.Screen);
        Play.Click("Pause");
        Play.Click("PauseRestart");
        Game.Wait(1f);
        Assert.Contains("StageInfo/Stage=2", Play.Screen);
        Assert.Equal(3, Player.remainBall);
        Play.Click("Pause");
        Play.Click("PauseExit");
        Game.Wait(1f);
        Assert.Contains("scene: MainLobby", Play.Screen);
    }

    [Fact]
    public void BackPausesAndResumes()
    {
        Play.Start();
        Play.PlayStage(0);
        Game.Back();
        Assert.Contains("PauseMenu", Play.Screen);
        // Back both stops time and disables the kick; the second Back must restore both, and an
        // application pause must open the menu the same way.
        Assert.Equal(0f, Time.timeScale);
        Assert.False(Player.kickController.isEnableController);
        Game.Back();
        Assert.DoesNotContain("PauseMenu", Play.Screen);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(Player.kickController.isEnableController);
        Engine.ApplicationPause(true);
        Assert.Contains("PauseMenu", Play.Screen);
    }

    /// <summary>
    /// Kicks at the miss point until no ball is left, waits a second, then checks the result panel;
    /// a stage with a score already made ends in WinResult instead.
    /// </summary>
    static void MissEveryBall(string result = "LoseResult")
    {
        while (Player.remainBall > 0) Play.KickAt(new Vector3(8f, 6f, 20f));
        Game.Wait(1f);
        Assert.Contains("open: " + result, Play.Screen);
    }

    [Fact]
    public void AStageContinuesForDiaOrByVideo()
    {
        Play.Start();
        // With 200 dia the continue leaves 50, so it costs 150; the next run starts with 100 dia,
        // too few, and must open ChargeShop with no ball given.
        Play.Profile(u => u.cash = 200);
        Play.PlayStage(0);
        MissEveryBall();
        Play.Click("ContinueDia");
        Play.Click("Confirm");
        Assert.Equal(50, Common.mainUserInfo.GetUserCash());
        Assert.Equal(Common.stageContinueAddBall, Player.remainBall);
        Assert.DoesNotContain("LoseResult", Play.Screen);
        Assert.True(Player.kickController.isEnableController);

        Play.Start();
        Play.PlayStage(0);
        MissEveryBall();
        Play.Click("ContinueDia");
        Play.Click("Confirm");
        Assert.Contains("ChargeShop", Play.Screen);
        Assert.Equal(0, Player.remainBall);

        Play.Start();
        Play.PlayStage(0);
        Play.KickAt(Play.Target(1));
        MissEveryBall("WinResult");
        // The video restart replays the stage, and both results are paid: the same reward twice
        // over the starting 30000 gold.
        int reward = Shown("RewardCoin");
        Play.Click("ViewADHelpRestartButton");
        Play.Click("Confirm");
        Game.Wait(1f);
        MissEveryBall("WinResult");
        Assert.Equal(reward, Shown("RewardCoin"));
        Assert.Equal(30000 + 2 * reward, Common.mainUserInfo.GetUserCoin());
    }

    [Fact]
    public void BonusTargetsGiveTheirBonus()
    {
        Play.Start();
        Play.Profile(u => u.currentStageIndex = 20);
        int gold = Common.mainUserInfo.GetUserCoin(), cash = Common.mainUserInfo.GetUserCash();
        // Stages 7, 12, 17 and 9 each hold a GetAddEventTarget whose kind the matching assert
        // checks: gold, dia, a ball or time.
        foreach (int stage in new[] { 7, 12, 17, 9 })
        {
            Play.PlayStage(stage);
            int balls = Player.remainBall;
            float time = InGameManager.Instance.timmerController.currentRemainTime;
            Play.KickAt(Object.FindObjectOfType<GetAddEventTarget>().transform.position);
            if (stage == 7) Assert.Equal(gold + (int)AddEventValue.Gold, Common.mainUserInfo.GetUserCoin());
            if (stage == 12) Assert.Equal(cash + (int)AddEventValue.Dia, Common.mainUserInfo.GetUserCash());
            // The kick itself spends a ball, so the bonus is counted from one less.
            if (stage == 17) Assert.Equal(balls - 1 + (int)AddEventValue.Ball, Player.remainBall);
            // Five seconds of slack allow for the time that passes during the kick.
            if (stage == 9) Assert.True(InGameManager.Instance.timmerController.currentRemainTime > time + (int)AddEventValue.Time - 5f);
            Play.Click("Pause");
            Play.Click("PauseExit");
            Game.Wait(1f);
        }
    }

    [Fact]
    public void ATimeLimitStageEndsWhenTimeRunsOut()
    {
        Play.Start();
        Play.Profile(u => u.currentStageIndex = 9);
        Play.PlayStage(9);
        // 00:5 means 50 to 59 seconds remain, so waiting 61 seconds outlasts the limit.
        Assert.Contains("Timer/RemainTime=00:5", Play.Screen);
        Game.Wait(61f);
        Assert.Contains("open: LoseResult", Play.Screen);
    }

    [Fact]
    public void ClearingAGroupsLastStageOpensTheNextGroupOnlyWithEnoughStars()
    {
        // Two targets are hit on the group's last stage; with one star on each earlier stage the
        // next group stays shut and the index stays 14, with two it opens and the index moves to
        // 15.
        foreach (int stars in new[] { 1, 2 })
        {
            Play.Start();
            Play.Profile(u =>
            {
                u.currentStageIndex = 14;
                for (int i = 0; i < 14; i++) u.stageStars[i] = stars;
            });
            Play.PlayStage(14);
            Play.KickAt(Play.Target(0));
            Play.KickAt(Play.Target(2));
            while (Player.remainBall > 0) Play.KickAt(new Vector3(8f, 6f, 20f));
            Game.Wait(1f);
            Assert.Contains("open: WinResult", Play.Screen);
            Assert.Contains(stars == 1 ? "more stars in EUROPE to open SOUTH AMERICA." : "SOUTH AMERICA is now open!", Play.Screen);
            Assert.Equal(stars == 1 ? 14 : 15, (int)Common.mainUserInfo.currentStageIndex);
        }
        // Only the two-star run reaches here, so the next stage is index 15, shown as 16.
        Play.Click("Confirm");
        Play.Click("NextStage");
        Game.Wait(1f);
        Assert.Contains("StageInfo/Stage=16", Play.Screen);
    }

    [Fact]
    public void ThePlayerWalksOnUntilTheMoveLimitTakesTheBall()
    {
        Play.Start();
        Play.Profile(u => u.currentStageIndex = 11);
        Play.PlayStage(11);
        int balls = Player.remainBall;
        Assert.Contains("MoveLimit/RemainDistance=", Play.Screen);
        // Nine seconds outlast the move limit and the ball is taken; 3.5 more seconds bring the
        // kick back with the player at a negative z.
        Game.Wait(9f);
        Assert.Contains("MoveLimitTimeOut=TIME OVER", Play.Screen);
        Assert.Equal(balls - 1, Player.remainBall);
        Game.Wait(3.5f);
        Assert.True(Player.kickController.isEnableController);
        Assert.DoesNotContain("MoveLimitTimeOut", Play.Screen);
        Assert.True(Player.transform.position.z < 0f);
    }

    [Fact]
    public void ATargetBehindARingScoresOnlyThroughTheRing()
    {
        Play.Start();
        Play.Profile(u => u.currentStageIndex = 22);
        Play.PlayStage(22);
        TunnelController ring = Object.FindObjectOfType<TunnelController>();
        // Aiming 1.1 units up and right passes outside the ring: no score and the ring not passed,
        // while a straight kick through it scores 30.
        Play.KickAt(Play.Target(2) + new Vector3(1.1f, 1.1f, 0));
        Assert.Equal(0, Player.currentScore);
        Assert.False(ring.isThrowTunnel);
        Play.KickAt(Play.Target(2));
        Assert.Equal(30, Player.currentScore);
    }

    [Fact]
    public void ASwipeBowingToOneSideCurvesTheBallThatWay()
    {
        Play.Start();
        Play.PlayStage(0);
        // A bow of -300 must give a positive spin and +300 a negative one, with the ball still
        // ending at the target's x to one decimal place.
        Play.KickAt(Play.Target(1), -300f);
        Assert.True(Player.kickController.spinPower > 0f);
        Play.KickAt(Play.Target(1), 300f);
        Assert.True(Player.kickController.spinPower < 0f);
        Assert.Equal(Play.Target(1).x, Player.kickController.ballEndPosition.x, 1);
        Vector3 side = InGameManager.Instance.mainCamera.WorldToScreenPoint(Play.Target(0));
        // A two-point swipe has no bow, so 0.3 seconds after the kick the ball must carry no spin
        // about y, to two decimal places.
        Game.Swipe(new[] { new Vector2(540, 300), new Vector2(side.x, side.y) });
        Game.Wait(0.3f);
        Assert.Equal(0f, Player.playerBall.GetComponent<Rigidbody>().angularVelocity.y, 2);
    }
}
