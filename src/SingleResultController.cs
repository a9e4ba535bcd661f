/*
 * Drives the single-player result screen. OpenResult picks the minigame, stage-win or stage-fail
 * panel from Common.gamePlayMode. The win path lays out the continue, reward and exit groups,
 * awards stars and gold for newly earned tiers, and advances local stage progress. It also decides
 * whether the next-stage button shows, and may open group-clear, feature-unlock or one-time review
 * dialogs. Gold and stars are written to Common.mainUserInfo as they are computed. The
 * rewardViewADs buttons show only while a positive reward exists and are hidden once the ad bonus
 * starts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SingleResultController : MonoBehaviour
{
    public GameObject winResultObject;
    public GameObject loseResultObject;
    public GameObject minigameResult;
    public GameObject nextStageButton;
    public UIGrid winResultButtons;
    /// <summary>
    /// ResetStars indexes entries 0 to 2, so this array needs at least three entries.
    /// </summary>
    public GameObject[] successStars;
    public GameObject[] rewardViewADs;
    public UILabel continueCostLabel;
    public PlayerController playerController;
    public UILabel rewardCoinLabel;
    public UILabel miniRewardCoinLabel;
    public UILabel miniScoreLabel;
    /// <summary>
    /// Gold granted by the last minigame or stage-win result. It is recomputed on each of those
    /// results.
    /// </summary>
    public int finalRewardGold;
    /// <summary>
    /// Fail-panel labels and grids. The plain set describes the paid continue and the ad_ set
    /// describes the ad continue.
    /// </summary>
    public UILabel specialContAddBall;
    public UILabel specialContAddTime;
    public UIGrid specialContGrid;
    public UILabel ad_specialContAddBall;
    public UILabel ad_specialContAddTime;
    public UIGrid ad_specialContGrid;

    /// <summary>
    /// Win-panel groups whose local y positions OnSuccessResult sets, depending on whether continue
    /// is offered.
    /// </summary>
    public GameObject rewardGroup;
    public GameObject continueGroup;
    public GameObject exitButtonGroup;

    public GameObject nextStageEffect;

    public void OpenResult(bool isSuccess)
    {
        // In minigame mode isSuccess is ignored. Any mode other than the two single-player modes
        // shows nothing.
        if (Common.gamePlayMode == GamePlayMode.Single_Mini)
        {
            OnMinigameResult();
        }
        else if (Common.gamePlayMode == GamePlayMode.Single_Stage)
        {
            if (isSuccess) OnSuccessResult();
            else OnFailResult();   
        }
    }
    /// <summary>
    /// Hides only the stage win and lose panels; minigameResult is left as it is.
    /// </summary>
    public void CloseResult()
    {
        winResultObject.SetActive(false);
        loseResultObject.SetActive(false);
    }

    /// <summary>
    /// Restarts each star's forward tween and shows the first getStarCount stars. Each shown star
    /// passes 0.25 times its index to PlaySFX, which is 0, 0.25 and 0.5 for three stars.
    /// </summary>
    void ResetStars(int getStarCount)
    {
        for (int i = 0; i < 3; i++)
        {
            UIHelper.ResetForwardTweener(successStars[i]);
            successStars[i].SetActive(getStarCount > i);
            if (getStarCount > i)
                SoundManager.Instance.PlaySFX("Result_Star", 0.25f * i);
        }
    }

    void OnMinigameResult()
    {
        minigameResult.SetActive(true);

        SoundManager.Instance.PlaySFX("Result_Win");

        miniScoreLabel.text = playerController.currentScore.ToString("#,##0");
        // Gold is the score times Common.minigameAddGoldValue, plus powerAbility percent truncated
        // to an int. For example, score 120, multiplier 2 and powerAbility 15 give 240 + (int)(240
        // × 0.15) = 276.
        finalRewardGold = playerController.currentScore * Common.minigameAddGoldValue;
        finalRewardGold += (int)(finalRewardGold * (Common.mainUserInfo.powerAbility / 100f));
        miniRewardCoinLabel.text = finalRewardGold.ToString("#,##0");
        
        Common.mainUserInfo.SetUserGold(finalRewardGold, "MiniGameStageReward");

        // Ad buttons appear only when some gold was earned.
        for (int i = 0; i < rewardViewADs.Length; i++) rewardViewADs[i].SetActive(finalRewardGold > 0);
    }

    void OnSuccessResult()
    {
        // 최고기록 성공이 아니면 Continue 노출.
        if (Common.currentStageData.score2 > playerController.currentScore)
        {
            // The group is renamed to match the continue state: here it is HelpRestartInfo, and
            // the other branch uses HelpRestartInfo_Dis. The fixed y values stack the reward,
            // continue and exit groups.
            continueGroup.name = "HelpRestartInfo";

            Vector3 rewardGroupPos = rewardGroup.transform.localPosition;
            rewardGroupPos.y = -722;
            rewardGroup.transform.localPosition = rewardGroupPos;

            Vector3 continueGroupPos = continueGroup.transform.localPosition;
            continueGroupPos.y = -835;
            continueGroup.transform.localPosition = continueGroupPos;

            Vector3 exitButtonGroupPos = exitButtonGroup.transform.localPosition;
            exitButtonGroupPos.y = -991;
            exitButtonGroup.transform.localPosition = exitButtonGroupPos;

            // Children are found by path, so renaming them in the prefab makes Find return null
            // and GetComponent throw.
            continueGroup.transform.Find("HelpRestartButton/ContinueDiaLabel").GetComponent<UILabel>().text = Common.stageContinueCashValue.ToString("#,##0");
            continueGroup.transform.Find("HelpRestartButton/ContinueGrid/PlusBallLabel").GetComponent<UILabel>().text = "+" + Common.stageContinueAddBall;
            continueGroup.transform.Find("ViewADHelpRestartButton/ContinueGrid/PlusBallLabel").GetComponent<UILabel>().text = "+" + Common.ad_stageContinueAddBall;

            // Time-bonus labels are filled in only for timed stages and are hidden otherwise by
            // the next two lines.
            if (Common.currentStageData.limitTime > 0)
            {
                continueGroup.transform.Find("HelpRestartButton/ContinueGrid/ResetTimeLabel").GetComponent<UILabel>().text = "+" + Common.stageContinueAddTime;
                continueGroup.transform.Find("ViewADHelpRestartButton/ContinueGrid/ResetTimeLabel").GetComponent<UILabel>().text = "+" + Common.ad_stageContinueAddTime;
            }

            continueGroup.transform.Find("HelpRestartButton/ContinueGrid/ResetTimeLabel").gameObject.SetActive(Common.currentStageData.limitTime > 0);
            continueGroup.transform.Find("ViewADHelpRestartButton/ContinueGrid/ResetTimeLabel").gameObject.SetActive(Common.currentStageData.limitTime > 0);

            // repositionNow makes each NGUI grid lay out its children again after some were
            // hidden.
            continueGroup.transform.Find("HelpRestartButton/ContinueGrid").GetComponent<UIGrid>().repositionNow = true;
            continueGroup.transform.Find("ViewADHelpRestartButton/ContinueGrid").GetComponent<UIGrid>().repositionNow = true;
        }
        else
        {   // continue 없는 버튼의 경우에는 Dis를 붙임.
            // With no continue group, the reward and exit groups move to close the gap it leaves.
            continueGroup.SetActive(false);
            continueGroup.name = "HelpRestartInfo_Dis";

            Vector3 rewardGroupPos = rewardGroup.transform.localPosition;
            rewardGroupPos.y = -772;
            rewardGroup.transform.localPosition = rewardGroupPos;

            Vector3 exitButtonGroupPos = exitButtonGroup.transform.localPosition;
            exitButtonGroupPos.y = -940;
            exitButtonGroup.transform.localPosition = exitButtonGroupPos;
        }

        winResultObject.SetActive(true);
        loseResultObject.SetActive(false);

        SoundManager.Instance.PlaySFX("Result_Win");

        // Gold is paid only for star tiers the stored record had not reached yet. The stored count
        // is read before SetUserStar overwrites it.
        finalRewardGold = 0;
        if (Common.currentStageData.score2 <= playerController.currentScore)
        {   // 별3개 스코어
            if (Common.mainUserInfo.stageStars[Common.currentStageData.index] < 3)
            {   // 최초로 스테이지 클리어를 했다 - 골드 보상 획득. 
                // For example, a stored count of 1 cleared now with three stars pays rewardGold2 +
                // rewardGold1 but not rewardGold0. A stored count of 3 pays nothing here.
                finalRewardGold = Common.currentStageData.rewardGold2;
                if (Common.mainUserInfo.stageStars[Common.currentStageData.index] < 2) { finalRewardGold += Common.currentStageData.rewardGold1;}
                if (Common.mainUserInfo.stageStars[Common.currentStageData.index] < 1) { finalRewardGold += Common.currentStageData.rewardGold0; }
            }
            Common.mainUserInfo.SetUserStar(Common.currentStageData.index, 3);
            ResetStars(3);
        }
        else if (Common.currentStageData.score1 <= playerController.currentScore)
        {   // 별2개 스코어
            if (Common.mainUserInfo.stageStars[Common.currentStageData.index] < 2)
            {
                finalRewardGold = Common.currentStageData.rewardGold1;
                if (Common.mainUserInfo.stageStars[Common.currentStageData.index] < 1) { finalRewardGold += Common.currentStageData.rewardGold0; }
            }
            Common.mainUserInfo.SetUserStar(Common.currentStageData.index, 2);
            ResetStars(2);
        }
        else
        {   // 별1개 스코어.
            if (Common.mainUserInfo.stageStars[Common.currentStageData.index] < 1) { finalRewardGold = Common.currentStageData.rewardGold0; }
            Common.mainUserInfo.SetUserStar(Common.currentStageData.index, 1);
            ResetStars(1);
        }

        // 점수를 획득하지 못했더라도 보상은 최소 클리어 보상을 지급. 
        if (finalRewardGold <= 0) finalRewardGold += Common.currentStageData.rewardGold0;
        // The power bonus applies to the whole reward. For example, 100 gold with powerAbility 20
        // becomes 120.
        finalRewardGold += (int)(finalRewardGold * (Common.mainUserInfo.powerAbility / 100f));

        // 획득한 Final코인의 값을 셋팅.
        Common.mainUserInfo.SetUserGold(finalRewardGold, "StageReward");
        // A zero reward displays as a dash instead of the empty text "#,###" would produce.
        rewardCoinLabel.text = finalRewardGold.ToString((finalRewardGold <= 0) ? "-" : "#,###");
        for (int i = 0; i < rewardViewADs.Length; i++)
        {
            rewardViewADs[i].SetActive(finalRewardGold > 0);
        }
        // 그룹의 마지막 스테이지면서 마지막 그룹이 아니라면 그룹에 대한 정보가능.
        bool isCheckGroupClear = false;
        // Index of the last stage in the current stage's group. With 10 stages per group, group 2
        // gives 29.
        int groupLastStageIndex = (Common.currentStageData.group + 1) * Common.maxStageCountPerGroup - 1;
        // Entered only when three things hold: that last stage has at least one star, the player's
        // progress is not on the final stage overall, and progress is still inside this group.
        if (Common.mainUserInfo.stageStars[groupLastStageIndex] >= 1 && Common.mainUserInfo.currentStageIndex < GameDataBase.GetInstance().stageDatase.Count - 1
            && Common.mainUserInfo.currentStageIndex / Common.maxStageCountPerGroup == Common.currentStageData.group)
        {   // 지금이 그룹의 마지막 스테이지 이면서 아직 모든 스테이지를 클리어하지 않은 상태. (완전히 클리어 한 경우 다음 스테이지가 없음.)
            isCheckGroupClear = true;

            // Compares the stars earned across this group with the group's clearStarCount.
            if (Common.mainUserInfo.GetGroupStars(Common.currentStageData.group) >= GameDataBase.GetInstance().stageGroupDatase[Common.currentStageData.group].clearStarCount)
            {   // 해당 그룹에 필요한 성공 스타 갯수만큼 도달 할 경우
                // Unlocks the next group only if progress is in this stage's group and this is not
                // the last group. ClearStage is called here, so the generic clear below is skipped
                // through isCheckGroupClear.
                if (Common.mainUserInfo.currentStageIndex / Common.maxStageCountPerGroup == Common.currentStageData.index / Common.maxStageCountPerGroup &&
                    Common.currentStageData.group + 1 != GameDataBase.GetInstance().stageGroupDatase.Count)
                {   // 해당 그룹의 마지막 스테이지이며 그룹이 마지막 그룹이 아닌 경우.
                    Debug.Log(GameDataBase.GetInstance().stageGroupDatase[Common.currentStageData.group].groupName + " > Need Star : " +  GameDataBase.GetInstance().stageGroupDatase[Common.currentStageData.group].clearStarCount);
                    Debug.Log(GameDataBase.GetInstance().stageGroupDatase[Common.currentStageData.group].groupName + " > Player Star : " + Common.mainUserInfo.GetGroupStars(Common.currentStageData.group));

                    // The next group's name fills the format string; the last-group check above
                    // keeps the group + 1 lookup in range.
                    string successInfo = string.Format(StringDatabase.GetString("UI_ResertClearStar_Success"), GameDataBase.GetInstance().stageGroupDatase[Common.currentStageData.group + 1].groupName);
                    DialogController.CreateDialog(StringDatabase.GetString("UI_DialogTitleMessage"), successInfo, DialogController.DialogType.CONFIRM,
                       null, null);

                    // 스테이지 로컬 클리어.
                    Common.mainUserInfo.ClearStage();
                    nextStageButton.SetActive(true);
                }
            }
            else
            {   // 지금 그룹의 마지막이며 완주 (3스타획득) 가 충족되지 않은 경우. 
                Debug.Log(GameDataBase.GetInstance().stageGroupDatase[Common.currentStageData.group].groupName + " > Need Star : " + GameDataBase.GetInstance().stageGroupDatase[Common.currentStageData.group].clearStarCount);
                Debug.Log(GameDataBase.GetInstance().stageGroupDatase[Common.currentStageData.group].groupName + " > Player Star : " + Common.mainUserInfo.GetGroupStars(Common.currentStageData.group));

                string failInfo = string.Format(StringDatabase.GetString("UI_ResertClearStar_Fail"), 
                    GameDataBase.GetInstance().stageGroupDatase[Common.currentStageData.group + 1].groupName,
                    GameDataBase.GetInstance().stageGroupDatase[Common.currentStageData.group].groupName,
                    GameDataBase.GetInstance().stageGroupDatase[Common.currentStageData.group].clearStarCount - Common.mainUserInfo.GetGroupStars(Common.currentStageData.group) );
                DialogController.CreateDialog(StringDatabase.GetString("UI_DialogTitleMessage"), failInfo, DialogController.DialogType.CONFIRM,
                   null, null);
                // 정상적인 스테이지 진행 중이 아닐 경우는 마지막 유저데이터를 갱신하지 않는다. 따라서 다음 스테이지와 같은 상태.
                nextStageButton.SetActive(!(Common.mainUserInfo.currentStageIndex == Common.currentStageData.index));
            }
        }

        // 스테이지 진행 정보 갱신. (로컬)
        bool isStageClear = false;
        // Runs only when the group-end block above was skipped, so only one of the two paths
        // decides progress and the next-stage button.
        if(!isCheckGroupClear)
        {   // 현재가 해당 스테이지 그룹의 End Stage가 아닐 경우에만 수동으로 로컬 클리어 진행.
            if (Common.mainUserInfo.currentStageIndex == Common.currentStageData.index)
            {   // 진행중이던 스테이지의 경우에만 스테이지 Clear처리 진행. (다시하기, 지나온 스테이지의 경우X)
                Common.mainUserInfo.ClearStage();
                isStageClear = true;
            }

            // The next-stage button is hidden only when this is the last entry in stageDatase.
            if (Common.currentStageData.index + 1 >= GameDataBase.GetInstance().stageDatase.Count) 
            {   // 모든 스테이지 클리어.
                nextStageButton.SetActive(false);
            }
            else
            {
                nextStageButton.SetActive(true);
            }
        }

        // 이미지 비율 맞추기.
        winResultButtons.repositionNow = true;

        // Set when an unlock dialog opens; it keeps the review popup from opening on top of that
        // dialog.
        bool isGoLocalMenu = false;

        // Unlock checks run only after this result called ClearStage, and they compare
        // currentStageIndex as it stands after that call with each unlock index.
        if (isStageClear)
        {
            // Stage 클리어 했을 경우.
            if (Common.mainUserInfo.currentStageIndex == GameDataBase.GetInstance().multiEasyUnLockStageIndex)
            {
                isGoLocalMenu = true;
                DialogController.CreateDialog(StringDatabase.GetString("UI_DialogTitleMessage"), StringDatabase.GetString("UI_Multi1OpenDesc"), DialogController.DialogType.CONFIRM_CANCEL,
                   GoNewMultiMenu, null, false, string.Empty, false);
            }
            else if (Common.mainUserInfo.currentStageIndex == GameDataBase.GetInstance().multiNormalUnLockStageIndex)
            {
                isGoLocalMenu = true;
                DialogController.CreateDialog(StringDatabase.GetString("UI_DialogTitleMessage"), StringDatabase.GetString("UI_Multi2OpenDesc"), DialogController.DialogType.CONFIRM_CANCEL,
                   GoNewMultiMenu, null, false, string.Empty, false);
            }
            else if (Common.mainUserInfo.currentStageIndex == GameDataBase.GetInstance().multiHardUnLockStageIndex)
            {
                isGoLocalMenu = true;
                DialogController.CreateDialog(StringDatabase.GetString("UI_DialogTitleMessage"), StringDatabase.GetString("UI_Multi3OpenDesc"), DialogController.DialogType.CONFIRM_CANCEL,
                   GoNewMultiMenu, null, false, string.Empty, false);
            }
            else if (Common.mainUserInfo.currentStageIndex == GameDataBase.GetInstance().shopMenuUnLockStageIndex)
            {
                isGoLocalMenu = true;
                DialogController.CreateDialog(StringDatabase.GetString("UI_DialogTitleMessage"), StringDatabase.GetString("UI_ItemShopOpenDesc"), DialogController.DialogType.CONFIRM_CANCEL,
                   GoNewStoreMenu, null, false, string.Empty, false);
            }
        }

        // The review popup starts only if all of these hold: no unlock dialog was raised, the
        // popup has never been shown, progress has reached showReviewPopupStageClearIndex, and no
        // DialogController exists in the scene.
        DialogController tempDialog = FindObjectOfType<DialogController>();
        if (isGoLocalMenu == false && Prefs.GetInt(PrefsKeys.ReviewPopupShowCount, 0) <= 0 // 리뷰 팝업은 최초 1회만.
           && Common.mainUserInfo.currentStageIndex >= GameDataBase.GetInstance().showReviewPopupStageClearIndex
           && tempDialog == null)
        {
            StartCoroutine(OnReviewPopup());
        }

        // 각종 업데이트
        SocialManager.Instance.UpdateAchievementDatas(SocialAchievementType.Size);    // 업적 저장.
        SocialManager.Instance.UpdateLeaderBoard(GamePlayMode.Single_Stage);        // 스테이지 리더보드 저장.
    }

    public void OnViewAd()
    {
        // Offline players get an error dialog and no offer. Otherwise confirming the dialog starts
        // the bonus reward.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            DialogController.CreateDialog(StringDatabase.GetString("UI_DialogTitleMessage"),
                 StringDatabase.GetString("SYSTEM_MSG_UnableConnectNetwork"),
                 DialogController.DialogType.CONFIRM);
            return;
        }

        DialogController.CreateDialog(StringDatabase.GetString("UI_DialogTitleMessage"), string.Format(StringDatabase.GetString("UI_StageClearBonusCoinDesc"), Assets.Scripts.Util.FMUtil.FormatComma(Common.stageClearBonusCoinReward)), DialogController.DialogType.CONFIRM_CANCEL,
        () => { StartStageClearBonusCoinReward(); }, null);
    }

    /// <summary>
    /// Hides the ad buttons right after starting, so the bonus cannot be requested again from this
    /// screen.
    /// </summary>
    public void StartStageClearBonusCoinReward()
    {
        InGameManager.Instance.StartStageClearBonusCoinReward();

        for (int i = 0; i < rewardViewADs.Length; i++) { rewardViewADs[i].SetActive(false); }
    }

    /// <summary>
    /// Fills the paid and ad continue labels, shows time bonuses only on timed stages, and re-lays
    /// out both grids before showing the lose panel.
    /// </summary>
    void OnFailResult()
    {
        continueCostLabel.text = Common.stageContinueCashValue.ToString("#,##0");
        specialContAddBall.text = "+" + Common.stageContinueAddBall;
        ad_specialContAddBall.text = "+" + Common.ad_stageContinueAddBall;
        if (Common.currentStageData.limitTime > 0)
        {
            specialContAddTime.text = "+" + Common.stageContinueAddTime;
            ad_specialContAddTime.text = "+" + Common.ad_stageContinueAddTime;
        }
        specialContAddTime.gameObject.SetActive(Common.currentStageData.limitTime > 0);
        ad_specialContAddTime.gameObject.SetActive(Common.currentStageData.limitTime > 0);
        specialContGrid.repositionNow = true;
        ad_specialContGrid.repositionNow = true;

        winResultObject.SetActive(false);
        loseResultObject.SetActive(true);

        SoundManager.Instance.PlaySFX("Result_Fail");
    }

    IEnumerator OnReviewPopup()
    {
        // After a 1.5-second wait, the show count is raised before the dialog opens. The popup
        // therefore counts as shown even if the player cancels.
        yield return new WaitForSeconds(1.5f);

        // 리뷰팝업 표시.
        Prefs.SetInt(PrefsKeys.ReviewPopupShowCount, Prefs.GetInt(PrefsKeys.ReviewPopupShowCount, 0) + 1);
        DialogController.CreateDialog(StringDatabase.GetString("UI_ReviewTitle"), StringDatabase.GetString("UI_ReviewDesc"), DialogController.DialogType.CONFIRM_CANCEL,
           OnReviewWrite, null);
    }

    public void OnReviewWrite()
    {
        // Opens the store page at marketUrl taken from GameDataBase.
        Application.OpenURL(GameDataBase.GetInstance().marketUrl);
    }

    // New - LocalMenu용
    public void GoNewMultiMenu()
    {
        // Sets the lobby menu to open after leaving, shows the loading UI, then exits the game.
        GameManager.Instance.jumpSelectedLobbyMenuType = MainMenu.MULTI;
        InGameManager.Instance.loadingUI.SetActive(true);
        InGameManager.Instance.OnExitGame();
    }

    // New - LocalMenu용
    public void GoNewStoreMenu()
    {
        // Same exit path as GoNewMultiMenu, but the lobby opens on the shop menu.
        GameManager.Instance.jumpSelectedLobbyMenuType = MainMenu.SHOP;
        InGameManager.Instance.loadingUI.SetActive(true);
        InGameManager.Instance.OnExitGame();
    }
}
