/*
 * Builds and refreshes one stage-group panel in the stage-select view. Initialize loads the
 * group's flag texture and creates one StageButton prefab per stage in the group. It wires the
 * start callback only to reachable stages and shows either a lock panel or the group's current
 * star count. Reset reuses those buttons: it recomputes each one and sets or clears its callback,
 * so the panel refreshes without being rebuilt. Reset works out each stage index from a button's
 * position in buttonGroups.
 */
using UnityEngine;
using System.Collections.Generic;

public class StageGroupController : MonoBehaviour
{    
    public int groupIndex;
    public UILabel groupName;
    public UIGrid stageButtonGrid;
    public GameObject lockObject;
    public GameObject currentObject;
    public UITexture flagTexture;
    public UILabel preGroupName;
    public UILabel clearMaxCountLabel;

    /// <summary>
    /// Filled by Initialize in stage order. Calling Initialize again appends another full set of
    /// buttons.
    /// </summary>
    List<GameObject> buttonGroups = new List<GameObject>();


    public void Initialize(int groupIndex, System.Action<StageData> startStageCallFunc)
    {
        StageGroupData groupData = GameDataBase.GetInstance().stageGroupDatase[groupIndex];
        this.groupIndex = groupIndex;
        groupName.text = (string)groupData.groupName;
        // If the flag texture is missing, the flag is hidden instead.
        Texture loadedTexture = Common.ResourceLoad("Graphics/Texture/WorldFlags/" + groupData.flagName, FileType.prefab) as Texture;
        if (null == loadedTexture)
        {
            flagTexture.gameObject.SetActive(false);
        }
        else
        {
            flagTexture.mainTexture = loadedTexture;
        }

        GameObject stageButton = Common.ResourceLoad("Prefabs/UI/StageButton", FileType.prefab) as GameObject;
        Dictionary<int, StageData> stageData = GameDataBase.GetInstance().stageDatase;
        // Group g covers stage indices g × max through (g + 1) × max - 1. With 10 stages per
        // group, group 1 covers 10 to 19.
        for (int i = groupIndex * Common.maxStageCountPerGroup; i < (groupIndex + 1)  * Common.maxStageCountPerGroup; i++)
        {
            GameObject buttonController = GameObject.Instantiate(stageButton, stageButtonGrid.transform);
            // A stage counts as cleared when progress is past i, and as current when progress
            // equals i.
            buttonController.GetComponent<StageButtonController>().Initialize(stageData[i], (Common.mainUserInfo.currentStageIndex > i), Common.mainUserInfo.stageStars[i], i == Common.mainUserInfo.currentStageIndex);
            // Stages up to and including the current one get the start callback; later stages stay
            // unclickable.
            if (Common.mainUserInfo.currentStageIndex >= i) {
                buttonController.GetComponent<StageButtonController>().clickedCallFunction = startStageCallFunc;
            }

            buttonGroups.Add(buttonController);
        }

        // The group is locked when its first stage lies beyond the player's progress. The lock
        // panel shows the previous group's name and this group's required star count.
        if (groupIndex * Common.maxStageCountPerGroup > Common.mainUserInfo.currentStageIndex)
        {
            // 이전 스테이지 맞추기.
            preGroupName.text = (string)GameDataBase.GetInstance().stageGroupDatase[groupIndex - 1].groupName;
            clearMaxCountLabel.text = groupData.clearStarCount.ToString();

            lockObject.SetActive(true);
            currentObject.SetActive(false);
        }
        else
        {
            lockObject.SetActive(false);
            currentObject.SetActive(true);
            // Unlocked groups show the stars earned in this group.
            currentObject.transform.Find("CurrentStarCount").GetComponent<UILabel>().text = Common.mainUserInfo.GetGroupStars(groupData.index).ToString();
        }

        stageButtonGrid.repositionNow = true;
    }

    // 팝업내에서 재활용 할 수 있도록..
    public void Reset(System.Action<StageData> startStageCallFunc)
    {
        for (int i = 0; i < buttonGroups.Count; i++)
        {
            buttonGroups[i].GetComponent<StageButtonController>().Reset();
            // The stage index comes from the list position: groupIndex × max + i.
            if (Common.mainUserInfo.currentStageIndex >= groupIndex * Common.maxStageCountPerGroup + i)
            {
                buttonGroups[i].GetComponent<StageButtonController>().clickedCallFunction = startStageCallFunc;
            }
            else
            {
                // The callback is cleared explicitly, so a button that is now locked stops
                // responding.
                buttonGroups[i].GetComponent<StageButtonController>().clickedCallFunction = null;
            }
        }

        StageGroupData groupData = GameDataBase.GetInstance().stageGroupDatase[groupIndex];

        if (groupIndex * Common.maxStageCountPerGroup > Common.mainUserInfo.currentStageIndex)
        {
            // 이전 스테이지 맞추기.
            preGroupName.text = (string)GameDataBase.GetInstance().stageGroupDatase[groupIndex - 1].groupName;
            clearMaxCountLabel.text = groupData.clearStarCount.ToString();

            lockObject.SetActive(true);
            currentObject.SetActive(false);
        }
        else
        {
            lockObject.SetActive(false);
            currentObject.SetActive(true);
            currentObject.transform.Find("CurrentStarCount").GetComponent<UILabel>().text = Common.mainUserInfo.GetGroupStars(groupData.index).ToString();
        }

        stageButtonGrid.repositionNow = true;
    }
}
