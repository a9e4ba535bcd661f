/*
 * One stage button in a stage-select grid. Initialize sets the label, background, stars and
 * current-stage highlight from the values passed in. Reset recomputes the same things from
 * Common.mainUserInfo. A click forwards the stored StageData to clickedCallFunction when one is
 * set.
 */
using UnityEngine;

public class StageButtonController : MonoBehaviour
{    
    StageData stageData;
    public System.Action<StageData> clickedCallFunction;
    public UILabel stageLabel;
    public GameObject[] stars;
    public UISprite stageBG;
    public GameObject currentBG;

    public void Initialize(StageData stageData, bool isCleared, int getStars = 0, bool isCurrentStage = false)
    {
        this.stageData = stageData;
        // The last stage of each group is labeled FINAL. With 10 stages per group, index 9 gives 9
        // % 10 + 1 = 10, so FINAL, while index 4 shows 5.
        if (stageData.index % Common.maxStageCountPerGroup + 1 == Common.maxStageCountPerGroup) { stageLabel.text = "FINAL"; }
        else { stageLabel.text = (stageData.index + 1).ToString(); }
           
        stageBG.spriteName = isCleared ? "StageIconBG" : "StageIconBG_Gray";

        // Stars are only switched on here, and getStars must not exceed stars.Length.
        for(int index = 0; index < getStars; index ++)
        {
            stars[index].SetActive(true);
        }

        currentBG.SetActive(isCurrentStage);
        if (isCurrentStage) { stageLabel.color = NGUIMath.HexToColor(0x00FFFFFF); }
        else if (isCleared) { stageLabel.color = Color.white; }
        else { stageLabel.color = NGUIMath.HexToColor(0x6f6f6fff); }
    }

    public void Reset()
    {
        // 통계 재조정.
        if (stageData.index % Common.maxStageCountPerGroup + 1 == Common.maxStageCountPerGroup) { stageLabel.text = "FINAL"; }
        else { stageLabel.text = (stageData.index + 1).ToString(); }

        bool isCleard = false;
        // Cleared means the player's progress has moved past this stage.
        if (Common.mainUserInfo.currentStageIndex > stageData.index) { isCleard = true; }
        stageBG.spriteName = isCleard ? "StageIconBG" : "StageIconBG_Gray";

        // All stars are switched off first, so a reused button drops stars from earlier state.
        for (int i = 0; i < stars.Length; i++) { stars[i].SetActive(false); }
        int countStars = Common.mainUserInfo.stageStars[stageData.index];
        for (int index = 0; index < countStars; index++) { stars[index].SetActive(true); }

        bool isCur = false;
        if (Common.mainUserInfo.currentStageIndex == stageData.index) { isCur = true; }

        currentBG.SetActive(isCur);
        if (isCur) { stageLabel.color = NGUIMath.HexToColor(0x00FFFFFF); }
        else if (isCleard) { stageLabel.color = Color.white; }
        else { stageLabel.color = NGUIMath.HexToColor(0x6f6f6fff); }
    }

    public void OnClickedButton()
    {
        // Buttons with no callback, such as locked stages, ignore clicks.
        if (clickedCallFunction != null) clickedCallFunction(stageData); 
    }
}
