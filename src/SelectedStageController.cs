/*
 * Fills and opens the detail panel for a chosen stage, showing stars, group name, stage number,
 * clear score, ball and time limits, and per-star gold rewards. OnPlayButton stores the stage as
 * the current one and loads the InGame scene asynchronously, and Escape closes the panel.
 */
using UnityEngine;
using System.Collections;
using Assets.Scripts.Util;

/// <summary>
/// 선택된 스테이지 뷰어 (클리어 별갯수, 스코어 등...)
/// </summary>
public class SelectedStageController : MonoBehaviour 
{
    public GameObject[] clearStars;

    public UILabel groupName;
    public UILabel stageIndexLabel;

    public UIGrid stageInfoGrid;
    public GameObject clearScore;
    public GameObject limitBall;
    public GameObject limitTime;

    public UILabel star0_label;
    public UILabel star1_label;
    public UILabel star2_label;

    StageData selectedStageData;

    public GameObject firstFlowGuide;

    public void Open(StageData stageData, int cleardStarCount)
    {
        // The first-flow guide shows only while the current stage index is 0.
        firstFlowGuide.SetActive((int)Common.mainUserInfo.currentStageIndex == 0);
        
        this.selectedStageData = stageData;
        
        this.groupName.text = (string)GameDataBase.GetInstance().stageGroupDatase[stageData.group].groupName;         //그룹이름

        // The star tweens are reset, and only the first cleardStarCount stars are shown.
        for (int i = 0; i < this.clearStars.Length;i++ )
        {
            FMUtil.ResetTweener( this.clearStars[i],0);
            this.clearStars[i].SetActive(i < cleardStarCount);
        }

        // The last slot in a group shows FINAL: with maxStageCountPerGroup at 10, index 9 gives 9
        // % 10 + 1 = 10. Other stages show index + 1, so index 12 shows 13.
        if (stageData.index % Common.maxStageCountPerGroup + 1 == Common.maxStageCountPerGroup)
        {
            this.stageIndexLabel.text = "FINAL"; 
        }
        else 
        {             
            this.stageIndexLabel.text = (stageData.index + 1).ToString();          
        }
        
        this.clearScore.transform.Find("Label").GetComponent<UILabel>().text = stageData.score0.ToString("#,##0");
        this.limitBall.transform.Find("Label").GetComponent<UILabel>().text = stageData.limitBall.ToString();
        // Seconds are split into mm:ss, so 125 reads 02:05.
        this.limitTime.transform.Find("Label").GetComponent<UILabel>().text = ((int)(stageData.limitTime / 60)).ToString("00") + ":" + ((int)(stageData.limitTime % 60)).ToString("00");
        
        // Limits of 0 hide their rows, and the grid is flagged to reposition the rows that remain.
        limitBall.SetActive(stageData.limitBall > 0);
        limitTime.SetActive(stageData.limitTime > 0);

        this.stageInfoGrid.repositionNow = true;

        // A star reward already earned (stored stars above 0, 1 or 2) prints a dash in place of
        // the amount; unearned rewards use "#,###", which turns 1500 into 1,500 and turns 0 into
        // an empty string.
        if (Common.mainUserInfo.stageStars[stageData.index] > 0)
        {
            this.star0_label.text = ((int)stageData.rewardGold0).ToString("-");
        }
        else
        {
            this.star0_label.text = ((int)stageData.rewardGold0).ToString("#,###");
        }

        if (Common.mainUserInfo.stageStars[stageData.index] > 1)
        {
            this.star1_label.text = ((int)stageData.rewardGold1).ToString("-");
        }
        else
        {
            this.star1_label.text = ((int)stageData.rewardGold1).ToString("#,###");
        }

        if (Common.mainUserInfo.stageStars[stageData.index] > 2)
        {
            this.star2_label.text = ((int)stageData.rewardGold2).ToString("-");
        }
        else
        {
            this.star2_label.text = ((int)stageData.rewardGold2).ToString("#,###");
        }

        FMUtil.ResetTweener(this.gameObject, 0);
        this.gameObject.SetActive(true);

    }

    public void OnPlayButton()
    {
        Common.currentStageData = this.selectedStageData;
        StartCoroutine(this.Load());       
    }

    private IEnumerator Load()
    {
        Common.gamePlayMode = GamePlayMode.Single_Stage;

        GameObject.Find("MainLobbyManager").GetComponent<MainLobbyManager>().loadingUI.SetActive(true);

        // With activation held back, Unity stops progress at 0.9 once loading finishes; the loop
        // waits for that point and then lets the scene switch.
        AsyncOperation async = Application.LoadLevelAsync("InGame");
        async.allowSceneActivation = false;
        while (async.progress < 0.9f)
        { yield return null; }

        async.allowSceneActivation = true;
    }

    public void OnCloseButton()
    {
        this.gameObject.SetActive(false);
    }

    void Update()
    {
        // Escape closes the panel while this object is active.
        if(Input.GetKey(KeyCode.Escape) == true )
        {
            OnCloseButton();
        }
    }
}
