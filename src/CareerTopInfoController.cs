/*
 * Drives the top info bar during a stage: it shows the group that matches Common.gamePlayMode,
 * fills a star score gauge in single stage mode, shows a plain score in mini mode and fills two
 * player panels in multiplayer modes. Initialize must run first with the stage's StageData,
 * because SetScore reads its three score thresholds. Game code then pushes updates through
 * SetScore, SetScoreMulti, SetRemainBallCount and ShowBallSpeed. SetScore only sets a target
 * width, and Update eases the gauge sprite toward it every frame.
 */
using UnityEngine;
using SA.Common.Pattern;
using Facebook.Unity;
using CodeStage.AntiCheat;
using CodeStage.AntiCheat.ObscuredTypes;
using Assets.Scripts.Util;

public class CareerTopInfoController : MonoBehaviour
{
    public GameObject singleStageInfoGroup;
    public GameObject minigameInfoGroup;
    public GameObject multiGameInfoGroup;
    public GameObject ballSpeedInfoGroup;
    public UILabel stageLabel;
    public UILabel remainBallLabel;
    public UILabel miniScoreLabel;
    public GameObject[] scoreGageObjs;
    public UISprite scoreGage;
    public UITexture[] playerIcons;
    public UITexture[] playerFlagIcons;
    public UILabel[] playerNameLabels;
    public UILabel[] playerScoreLabels;

    /// <summary>
    /// Set by Initialize; SetScore divides by its score2, so Initialize must run before any score
    /// update.
    /// </summary>
    StageData stageData;
    /// <summary>
    /// Target gauge width in pixels, capped at 2050 by SetScore; Update animates scoreGage toward
    /// it.
    /// </summary>
    int currentGageWidth = 0;
    int score = 0;

    /// <summary>
    /// Shows at most one of the first three groups: single stage, single mini, or any mode from
    /// Multi_0 to Multi_4. The ball speed group stays hidden until ShowBallSpeed.
    /// </summary>
    void OnEnable()
    {
        singleStageInfoGroup.SetActive(Common.gamePlayMode == GamePlayMode.Single_Stage);
        minigameInfoGroup.SetActive(Common.gamePlayMode == GamePlayMode.Single_Mini);
        multiGameInfoGroup.SetActive(Common.gamePlayMode >= GamePlayMode.Multi_0 && Common.gamePlayMode <= GamePlayMode.Multi_4);
        ballSpeedInfoGroup.SetActive(false);
    }

    void OnDisable()
    {
        singleStageInfoGroup.SetActive(false);
        minigameInfoGroup.SetActive(false);
        multiGameInfoGroup.SetActive(false);
        ballSpeedInfoGroup.SetActive(false);
    }

    public void Initialize(StageData stageData)
    {
        this.stageData = stageData;

        // 스테이지 표시
        if ((stageData.index) % Common.maxStageCountPerGroup + 1 == Common.maxStageCountPerGroup)
        {
            stageLabel.text = "FINAL";
        }
        else
        {
            stageLabel.text = "" + (stageData.index + 1);
        }

        remainBallLabel.text = "" + stageData.limitBall;

        // 레벨 표시
        scoreGageObjs[0].transform.Find("Score").GetComponent<UILabel>().text = stageData.score0.ToString("#,##0");
        scoreGageObjs[1].transform.Find("Score").GetComponent<UILabel>().text = stageData.score1.ToString("#,##0");
        scoreGageObjs[2].transform.Find("Score").GetComponent<UILabel>().text = stageData.score2.ToString("#,##0");

        // A marker's x is its threshold's share of score2 across the 2050-wide gauge. For example,
        // score0 1000 with score2 4000 gives 0.25 * 2050 = 512.5; score2 always sits at the right
        // end.
        float starX = (stageData.score0 / (float)stageData.score2) * 2050;
        scoreGageObjs[0].transform.localPosition = new Vector3(starX, 0, 0);
        starX = (stageData.score1 / (float)stageData.score2) * 2050;
        scoreGageObjs[1].transform.localPosition = new Vector3(starX, 0, 0);
        scoreGageObjs[2].transform.localPosition = new Vector3(2050, 0, 0);

        // Resets the gauge target to zero. It runs before the graying loop below, so a star lit by
        // a zero threshold is turned gray again.
        SetScore(0);

        for (int i = 0; i < scoreGageObjs.Length; i++)
        {
            UISprite[] stars = scoreGageObjs[i].transform.Find("Stars").GetComponentsInChildren<UISprite>();
            foreach (UISprite star in stars)
            {
                star.spriteName = "star_gray";
            }
        }

        miniScoreLabel.text = "0";

        // Repeats the OnEnable choice so the shown group follows the mode in effect when
        // Initialize runs.
        singleStageInfoGroup.SetActive(Common.gamePlayMode == GamePlayMode.Single_Stage);
        minigameInfoGroup.SetActive(Common.gamePlayMode == GamePlayMode.Single_Mini);
        multiGameInfoGroup.SetActive(Common.gamePlayMode >= GamePlayMode.Multi_0 && Common.gamePlayMode <= GamePlayMode.Multi_4);

        // Slot 0 is the main user and slot 1 the rival in every player array; each flag is loaded
        // by a resource path built from the country code.
        if (Common.gamePlayMode >= GamePlayMode.Multi_0 && Common.gamePlayMode <= GamePlayMode.Multi_4)
        {
            playerIcons[0].mainTexture = NetworkManager.Instance.mainUserIcon;
            playerIcons[1].mainTexture = NetworkManager.Instance.rivalUserIcon;
            playerNameLabels[0].text = Common.mainUserInfo.userUUID;
            playerFlagIcons[0].mainTexture = Common.ResourceLoad("Graphics/Texture/WorldFlags/" + CountryCodeDatabase.GetNationalFlagName(Common.mainUserInfo.countryCode), FileType.prefab) as Texture;
            playerScoreLabels[0].text = "0";
            playerNameLabels[1].text = Common.rivalUserInfo.userUUID;
            playerFlagIcons[1].mainTexture = Common.ResourceLoad("Graphics/Texture/WorldFlags/" + CountryCodeDatabase.GetNationalFlagName(Common.rivalUserInfo.countryCode), FileType.prefab) as Texture;
            playerScoreLabels[1].text = "0";
        }
    }

    /// <summary>
    /// Switches only sprites not yet named star and restarts only their tweeners, so repeated
    /// SetScore calls above a threshold do not replay the animation.
    /// </summary>
    void OnStars(GameObject starGageObj)
    {
        UISprite[] stars = starGageObj.transform.Find("Stars").GetComponentsInChildren<UISprite>();

        for (int i = 0; i < stars.Length; i++)
        {
            if (stars[i].spriteName != "star")
            {
                stars[i].spriteName = "star";
                FMUtil.ResetTweener(stars[i].gameObject);
            }
        }
    }

    /// <summary>
    /// Other modes, multiplayer included, are ignored here; they use SetScoreMulti.
    /// </summary>
    public void SetScore(int score)
    {
        if(Common.gamePlayMode == GamePlayMode.Single_Stage)
        {
            // For example, score 5000 with score2 4000 gives 2562, which is capped to 2050.
            currentGageWidth = (int)((score / (float)stageData.score2) * 2050);
            if (currentGageWidth > 2050)
            {
                currentGageWidth = 2050;
            }

            if (score >= stageData.score0)
            {
                OnStars(scoreGageObjs[0]);
            }

            if (score >= stageData.score1)
            {
                OnStars(scoreGageObjs[1]);
            }

            if (score >= stageData.score2)
            {
                OnStars(scoreGageObjs[2]);
            }

            // Reports the FirstScore achievement on the first positive score, and not again while
            // the flag on mainUserInfo stays set.
            if ((bool)Common.mainUserInfo.achievementFirstScore == false && score > 0)
            {
                Common.mainUserInfo.achievementFirstScore = true;
                SocialManager.Instance.UpdateAchievementDatas(SocialAchievementType.FirstScore);
            }
        }
        else if(Common.gamePlayMode == GamePlayMode.Single_Mini)
        {
            miniScoreLabel.text = score.ToString("#,##0");
        }
    }

    public void ShowBallSpeed(int ballSpeed)
    {
        // Tints the background between two colors by t = (speed - 50) / 70: speed 50 gives the
        // first color, 120 the second and 85 halfway. Color.Lerp clamps t, so speeds outside
        // 50..120 keep the end colors.
        ballSpeedInfoGroup.transform.Find("BG").GetComponent<UISprite>().color = Color.Lerp( NGUIMath.HexToColor(0x00C0FFB4), NGUIMath.HexToColor(0xFF005AB4), (ballSpeed - 50) / 70.0f);
        ballSpeedInfoGroup.transform.Find("BallSpeedLabel").GetComponent<UILabel>().text = ballSpeed.ToString();
        ballSpeedInfoGroup.SetActive(true);
    }

    public void SetScoreMulti(int score, bool isMainPlayer = true)
    {
        // Index 0 is the main player and 1 the rival, matching Initialize; the label tween
        // restarts on every update.
        playerScoreLabels[isMainPlayer ? 0 : 1].text = score.ToString("#,##0");
        UIHelper.ResetForwardTweener(playerScoreLabels[isMainPlayer ? 0 : 1].gameObject, true);
    }

    public void SetRemainBallCount(int remainBallCount)
    {
        remainBallLabel.text = remainBallCount.ToString();
    }

    void Update()
    {
        // Closes 20 * deltaTime of the remaining gap each frame, about a third of it at 60 fps.
        scoreGage.width = (int)Mathf.Lerp(scoreGage.width, currentGageWidth, Time.deltaTime * 20f);
    }

    public void OnDebug()
    {
		// Adds 5 per call and feeds the total through SetScore to exercise the gauge.
		score += 5;
		SetScore(score);
    }
}
