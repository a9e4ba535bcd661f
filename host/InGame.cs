// The InGame scene: the pitch, the two players and their balls, the cameras, and the in-game UI.
using UnityEngine;
using static Host.Build;

namespace Host
{
    static partial class Scenes
    {
        /// <summary>
        /// Order matters here: both players must exist before the camera is parented to the main
        /// player's object, and before SingleResult, which copies game.playerController.
        /// </summary>
        static void InGame()
        {
            InGameManager game = Go("InGameManager").Add<InGameManager>();
            // One goal object is shared by both players as their goalPosition, 20 units ahead of
            // the main player.
            GameObject goal = Go("Goal", (GameObject)null, true, new Vector3(0, 1.2f, 20f));
            // The box is centred at y −0.5 and is 1 unit tall, so its top face sits at y 0, the
            // height the players and balls stand on. At 100 by 100 it reaches well past the goal
            // at z 20.
            Go("Ground", (GameObject)null, true, new Vector3(0, -0.5f, 10f)).Add<BoxCollider>(c => c.size = new Vector3(100, 1, 100)).gameObject.layer = LayerMask.NameToLayer("BallEndPosition");

            game.playerController = Player("Player", game, goal.transform, true, Vector3.zero);
            // The rival stands 2.5 units to the side of the main player, on the same line facing
            // the same goal.
            game.rivalPlayerController = Player("Rival", game, goal.transform, false, new Vector3(2.5f, 0, 0));
            // Parenting the camera to the main player makes it follow that player: 1.5 up and 3.5
            // behind in the player's local space, pitched 8 degrees about X.
            GameObject cameraObject = Go("PlayerCamera", game.playerController.gameObject, true, new Vector3(0, 1.5f, -3.5f));
            cameraObject.transform.localRotation = Quaternion.Euler(8f, 0, 0);
            cameraObject.tag = "MainCamera";
            game.mainCamera = cameraObject.Add<Camera>();
            cameraObject.Add<CameraController>(c => { c.shakeAmount = 0.05f; c.damping = 2f; c.rotationDamping = 2f; });

            GameObject stadium = Go("Stadium");
            game.stadiumBannerController = stadium.Add<StadiumBannerController>(s =>
            {
                // Two banners sit at x −8 and x 8, 4 units behind the goal, and there are three
                // texture names for them to draw from.
                s.banners = new[] { Mesh(Go("Banner0", stadium, true, new Vector3(-8, 1, 24))), Mesh(Go("Banner1", stadium, true, new Vector3(8, 1, 24))) };
                s.bannerTextureNames = new[] { "Banner_0", "Banner_1", "Banner_2" };
            });
            game.home_flags = new[] { Go("HomeFlag", stadium).Add<SkinnedMeshRenderer>() };
            game.away_flags = new[] { Go("AwayFlag", stadium).Add<SkinnedMeshRenderer>() };
            game.victoryPlayerPos = Go("VictoryPosition", stadium, true, new Vector3(-1, 0, 3)).transform;
            game.defeatPlayerPos = Go("DefeatPosition", stadium, true, new Vector3(1, 0, 3)).transform;
            game.multiResultObjectGroup = Go("MultiResultStage", stadium, false);

            // The in-game UI hangs under this root. The game keeps the UIRoot component found on
            // it, not the object.
            GameObject root = UIRoot();
            game.uiRoot = root.GetComponent<UIRoot>();
            GameObject uiCamera = Go("UICamera", root);
            uiCamera.layer = LayerMask.NameToLayer("UIMainCamera");
            // The UI camera is orthographic and on the UIMainCamera layer, apart from the
            // perspective player camera.
            game.uiCamera = uiCamera.Add<Camera>(c => c.orthographic = true);
            game.topAnchor = Go("TopAnchor", root).Add<UIAnchor>();
            game.topLeftAnchor = Go("TopLeftAnchor", root).Add<UIAnchor>();
            game.topRightAnchor = Go("TopRightAnchor", root).Add<UIAnchor>();
            game.bottomLeftAnchor = Go("BottomLeftAnchor", root).Add<UIAnchor>();
            game.multiTopInfotopLeftAnchor = Go("MultiTopLeftAnchor", root).Add<UIAnchor>();
            game.multiTopInfotoptopRightAnchor = Go("MultiTopRightAnchor", root).Add<UIAnchor>();

            game.topInfoController = TopInfo(root);
            GameObject timer = Go("Timer", root);
            // The RemainTime label is created inside setup, so it already exists as a child of
            // Timer when the TimmerController reference is stored.
            game.timmerController = timer.Add<TimmerController>(t => t.remainTimmerLabel = Label(timer, "RemainTime"));
            GameObject limit = Go("MoveLimit", root);
            game.movePlayerLimitController = limit.Add<MovePlayerLimitUIController>(m =>
            {
                m.moveLimitRemainPlayerLabel = Label(limit, "RemainDistance");
                m.moveLimitRemainGage = Sprite(limit, "Gage");
            });
            // Only the label's GameObject is kept, so the game shows or hides the whole TIME OVER
            // object rather than changing its text.
            game.movePlayerLimitTimeOutUI = Label(root, "MoveLimitTimeOut", "TIME OVER", false).gameObject;
            // The pause button and the menu's Resume both route to OnPauseButton. The menu's
            // restart is named PauseRestart, so tapping "Restart" by name only meets the result
            // panels' Restart buttons.
            game.pauseButton = Button(root, "Pause", game, "OnPauseButton", "II");
            game.pauseGameGroup = Panel("PauseMenu", root, false);
            Button(game.pauseGameGroup, "Resume", game, "OnPauseButton", "Resume");
            Button(game.pauseGameGroup, "PauseRestart", game, "OnRestartButton", "Restart");
            Button(game.pauseGameGroup, "PauseExit", game, "OnExitGame", "Exit");
            game.systemMessage = Label(root, "SystemMessage", "", false).gameObject;
            // The alert starts inactive with a 2 second AutoDeactive delay. Its ICON sprite and
            // COUNT label are left unstored, only reachable by name.
            game.bonusAlret = Go("BonusAlert", root, false);
            game.bonusAlret.Add<AutoDeactive>(a => a.delayTime = 2f);
            Sprite(game.bonusAlret, "ICON");
            Label(game.bonusAlret, "COUNT");

            // The trailing names become bare child objects of the tutorial panel. The two kick
            // tutorials get Start and End, the corner one Target and CornerTargets, and the last
            // two none.
            game.tutorial_basicKick = Tutorial(root, game, "TutorialBasicKick", "Swipe up from the ball to kick it at the target.", "Start", "End");
            game.tutorial_curveKick = Tutorial(root, game, "TutorialCurveKick", "Bend your swipe to curve the ball.", "Start", "End");
            game.tutorial_cornerPoint = Tutorial(root, game, "TutorialCornerPoint", "The centre of a target gives the most points.", "Target", "CornerTargets");
            game.tutorial_BreakRing = Tutorial(root, game, "TutorialBreakRing", "Kick through the ring before hitting the target.");
            game.tutorial_kickSpeed = Tutorial(root, game, "TutorialKickSpeed", "Swipe faster for a faster, flatter shot.");

            // Must follow the Player calls above, since SingleResult copies game.playerController
            // at build time.
            game.singleResultController = SingleResult(root, game);
            game.multiResultController = MultiResult(root, game);
            game.multiPreScoreObjectGroup = Panel("MultiPreScore", root, false);
            Label(Go("LeftAnchor", game.multiPreScoreObjectGroup), "P1_Name");
            Label(Go("RightAnchor", game.multiPreScoreObjectGroup), "P2_Name");
            Label(game.multiPreScoreObjectGroup, "P1_ScoreLabel");
            Label(game.multiPreScoreObjectGroup, "P2_ScoreLabel");
            // ChargeShop builds the popup under this scene's root. Only its controller is stored,
            // so the InGame and lobby copies are separate objects.
            game.chargePopupController = ChargeShop(root).GetComponent<ChageDiaCoinController>();
            game.loadingUI = Loading(root);
        }

        /// <summary>
        /// The player root and its ball are built as separate top-level objects, so the ball is not
        /// carried along when the player's transform moves.
        /// </summary>
        static PlayerController Player(string name, InGameManager game, Transform goal, bool isMain, Vector3 position)
        {
            GameObject go = Go(name, (GameObject)null, true, position);
            PlayerController player = go.Add<PlayerController>();
            player.isMainPlayer = isMain;
            player.goalPosition = goal;
            // The shot-ready point is 0.5 ahead of the player, matching the ball's starting z
            // offset below.
            player.shotReadyBallPosition = Go("ShotReadyBallPosition", go, true, new Vector3(0, 0, 0.5f)).transform;
            // The kick controller lives on the player root and gets a back-reference to the player
            // inside setup.
            player.kickController = go.Add<SwipeKickTrailController>(k => k.playerController = player);

            GameObject model = Go("Model", go);
            player.animator = model.Add<Animator>();
            player.animator.AddState("Idle", 1f);
            // Kick is the one state given a follow-up state name and timed entries, here KickBall
            // at 0.3 and PlaySFX with KickVoice at 0.1, within its 0.8 length.
            player.animator.AddState("Kick", 0.8f, "Idle", (0.3f, "KickBall", null), (0.1f, "PlaySFX", "KickVoice"));
            player.animator.AddState("Victory", 2f);
            player.animator.AddState("Defeat", 2f);
            player.animator.AddState("Defeat_MoveLimit", 2f);
            // This controller sits on the Model object with the Animator, not on the player root.
            model.Add<AnimationUserController>(a => a.playerController = player);
            player.playerPartsController = PlayerModel(model);

            // The ball is raised 0.11, equal to its collider radius, so a sphere at a player
            // standing at y 0 rests on the ground's top face; it is 0.5 forward like
            // ShotReadyBallPosition.
            GameObject ball = Go(isMain ? "Ball" : "RivalBall", (GameObject)null, true, position + new Vector3(0, 0.11f, 0.5f));
            ball.layer = 19;
            // Kinematic, so physics does not move the ball until code changes that.
            ball.Add<Rigidbody>(r => r.isKinematic = true);
            ball.Add<SphereCollider>(c => c.radius = 0.11f);
            player.playerBall = ball.Add<BallController>(b =>
            {
                b.playerController = player;
                // Only BallObject gets a renderer; Trail and Hit are bare objects.
                b.ballObject = Go("BallObject", ball);
                Mesh(b.ballObject);
                b.ballTrailObject = Go("Trail", ball);
                b.ballHitObject = Go("Hit", ball);
                b.disableTailPower = 1f;
            });
            return player;
        }

        /// <summary>
        /// Each tutorial panel starts inactive and carries its own SkipTutorial button. Game.Click
        /// only looks at active buttons, so tapping SkipTutorial by name reaches the tutorial being
        /// shown.
        /// </summary>
        static GameObject Tutorial(GameObject root, InGameManager game, string name, string tip, params string[] parts)
        {
            GameObject go = Panel(name, root, false);
            Label(go, "Tip", tip);
            Go("Anchor", go).Add<UIAnchor>();
            foreach (string part in parts) Go(part, go);
            Button(go, "SkipTutorial", game, "OnSkipTutorial", "Skip");
            return go;
        }

        /// <summary>
        /// The top bar has three groups, for a single stage, the minigame and a match, plus a
        /// ball-speed group. All are children of one TopInfo object, active by default.
        /// </summary>
        static CareerTopInfoController TopInfo(GameObject root)
        {
            GameObject go = Go("TopInfo", root);
            return go.Add<CareerTopInfoController>(t =>
            {
                t.singleStageInfoGroup = Go("StageInfo", go);
                t.stageLabel = Label(t.singleStageInfoGroup, "Stage");
                t.remainBallLabel = Label(t.singleStageInfoGroup, "RemainBall");
                t.scoreGage = Sprite(t.singleStageInfoGroup, "ScoreGage");
                // The score gauge starts at width 0, so Game.Screen lists it as "gage 0" until its
                // width is set.
                t.scoreGage.spriteName = "gage";
                t.scoreGage.width = 0;
                // Builds Star1Score to Star3Score, each with a Score label and a Star sprite under
                // a Stars object.
                t.scoreGageObjs = Many(3, i =>
                {
                    GameObject gage = Go("Star" + (i + 1) + "Score", t.singleStageInfoGroup);
                    Label(gage, "Score");
                    Sprite(Go("Stars", gage), "Star");
                    return gage;
                });
                t.minigameInfoGroup = Go("MiniInfo", go);
                t.miniScoreLabel = Label(t.minigameInfoGroup, "MiniScore");
                t.multiGameInfoGroup = Go("MultiInfo", go);
                t.playerIcons = new[] { Texture(t.multiGameInfoGroup, "P1_Icon"), Texture(t.multiGameInfoGroup, "P2_Icon") };
                t.playerFlagIcons = new[] { Texture(t.multiGameInfoGroup, "P1_Flag"), Texture(t.multiGameInfoGroup, "P2_Flag") };
                t.playerNameLabels = new[] { Label(t.multiGameInfoGroup, "P1_Name"), Label(t.multiGameInfoGroup, "P2_Name") };
                t.playerScoreLabels = new[] { Label(t.multiGameInfoGroup, "P1_Score"), Label(t.multiGameInfoGroup, "P2_Score") };
                t.ballSpeedInfoGroup = Go("BallSpeed", go);
                Sprite(t.ballSpeedInfoGroup, "BG");
                Label(t.ballSpeedInfoGroup, "BallSpeedLabel");
            });
        }

        /// <summary>
        /// No text is passed to Button, so there is no Label child and the first label found on it
        /// is PlusBallLabel in the grid.
        /// </summary>
        static GameObject ContinueButton(GameObject parent, string name, InGameManager game, string method)
        {
            GameObject button = Button(parent, name, game, method);
            GameObject grid = Go("ContinueGrid", button);
            grid.Add<UIGrid>();
            Label(grid, "PlusBallLabel");
            Label(grid, "ResetTimeLabel");
            return button;
        }

        /// <summary>
        /// Win, lose and minigame panels all start inactive and reuse the names GoToLobbyButton and
        /// Restart. Because Game.Click only sees active buttons, a name tap reaches the panel being
        /// shown.
        /// </summary>
        static SingleResultController SingleResult(GameObject root, InGameManager game)
        {
            GameObject go = Go("Result", root);
            SingleResultController result = go.Add<SingleResultController>();
            result.playerController = game.playerController;

            GameObject win = Panel("WinResult", go, false);
            result.winResultObject = win;
            result.successStars = Many(3, i => Go("Star" + (i + 1), win, false));
            result.rewardGroup = Go("RewardGroup", win);
            result.rewardCoinLabel = Label(result.rewardGroup, "RewardCoin");
            result.continueGroup = Go("HelpRestartInfo", win);
            // Only the diamond continue button gets the extra ContinueDiaLabel; the video one has
            // just the grid labels.
            Label(ContinueButton(result.continueGroup, "HelpRestartButton", game, "OnSpecialContinueGame"), "ContinueDiaLabel");
            ContinueButton(result.continueGroup, "ViewADHelpRestartButton", game, "OnSpecialViewADContinueGame");
            result.exitButtonGroup = Go("ButtonGrid", win);
            result.winResultButtons = result.exitButtonGroup.Add<UIGrid>();
            Button(result.exitButtonGroup, "GoToLobbyButton", game, "OnExitGame", "Lobby");
            result.nextStageButton = Button(result.exitButtonGroup, "NextStage", game, "OnNextStage", "Next");
            Button(result.exitButtonGroup, "Restart", game, "OnRestartButton", "Restart");
            result.nextStageEffect = Go("NextStageEffect", win);

            GameObject lose = Panel("LoseResult", go, false);
            result.loseResultObject = lose;
            // The text creates a Label child before ContinueCost, so Game.Click finds this button
            // by the text "Continue". The grid and the labels sit on the button itself.
            GameObject dia = Button(lose, "ContinueDia", game, "OnSpecialContinueGame", "Continue");
            result.continueCostLabel = Label(dia, "ContinueCost");
            result.specialContGrid = dia.Add<UIGrid>();
            result.specialContAddBall = Label(dia, "AddBall");
            result.specialContAddTime = Label(dia, "AddTime");
            GameObject ad = Button(lose, "ContinueVideo", game, "OnSpecialViewADContinueGame", "Watch a video");
            result.ad_specialContGrid = ad.Add<UIGrid>();
            result.ad_specialContAddBall = Label(ad, "AddBall");
            result.ad_specialContAddTime = Label(ad, "AddTime");
            GameObject loseButtons = Go("ButtonGrid", lose);
            Button(loseButtons, "GoToLobbyButton", game, "OnExitGame", "Lobby");
            Button(loseButtons, "Restart", game, "OnRestartButton", "Restart");

            GameObject mini = Panel("MiniResult", go, false);
            result.minigameResult = mini;
            result.miniScoreLabel = Label(mini, "MiniScore");
            result.miniRewardCoinLabel = Label(mini, "MiniRewardCoin");
            GameObject miniButtons = Go("ButtonGrid", mini);
            Button(miniButtons, "GoToLobbyButton", game, "OnExitGame", "Lobby");
            Button(miniButtons, "Restart", game, "OnRestartButton", "Restart");

            // Index 0 is the win panel's reward and index 1 the minigame's. Both call OnViewAd on
            // the result controller, not on the game manager.
            result.rewardViewADs = new[]
            {
                Button(result.rewardGroup, "BonusReward", result, "OnViewAd", "x2 by video"),
                Button(mini, "MiniBonusReward", result, "OnViewAd", "x2 by video")
            };
            return result;
        }

        /// <summary>
        /// The title label is created but not stored; only winner, prize and flag are kept on the
        /// controller.
        /// </summary>
        static MultiResultController MultiResult(GameObject root, InGameManager game)
        {
            GameObject go = Panel("MultiResult", root, false);
            MultiResultController result = go.Add<MultiResultController>();
            Label(go, "TitleLabel");
            result.winnerLabel = Label(go, "Winner");
            result.coinLabel = Label(go, "Prize");
            result.winnerFlagTexture = Texture(go, "WinnerFlag");
            Button(Go("InfoGroup", go), "GoToLobbyButton", game, "OnExitGame", "Lobby");
            return result;
        }
    }
}
