/*
 * Builds the career stage list as one scroll-view child per stage group, then scrolls to the
 * player's current stage when it starts. Groups sit 570 units apart. Each group gets a selection
 * callback that opens the stage popup with that stage's saved stars.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CareerMenuController : MonoBehaviour
{
	public UIScrollView scrollView;

	private float moveOffset;

	public SelectedStageController selectedStagePopup;

	public GameObject firstFlowGuide;

	private List<GameObject> stageGroups = new List<GameObject>();

	private void Start()
	{
		InitStageScrollView();
	}

	private void OnEnable()
	{
	}

	private void InitStageScrollView()
	{
		GameObject stageGroupPrefab = Common.ResourceLoad("Prefabs/UI/StageGroup", FileType.prefab, true) as GameObject;
		for (int i = 0; i < GameDataBase.GetInstance().stageGroupDatase.Count; i++)
		{
			GameObject stageGroup = UnityEngine.Object.Instantiate(stageGroupPrefab, scrollView.transform);
			stageGroup.transform.localScale = Vector3.one;
			stageGroup.transform.rotation = Quaternion.identity;
			// Group i is placed at y = -570·i, so group 3 sits at -1710. The focus offset below
			// uses this spacing.
			stageGroup.transform.localPosition = new Vector3(0f, i * -570, 0f);
			stageGroup.GetComponent<StageGroupController>().Initialize(i, OnSelectedState);
			stageGroups.Add(stageGroup);
			scrollView.ResetPosition();
		}
		int focusStageIndex = 0;
		// Past the last stage, for example currentStageIndex 30 with 30 stages, the focus falls
		// back to the last stage, 29.
		if (Common.mainUserInfo.currentStageIndex < GameDataBase.GetInstance().stageDatase.Count)
		{
			focusStageIndex = Common.mainUserInfo.currentStageIndex;
		}
		else
		{
			focusStageIndex = Common.mainUserInfo.currentStageIndex - 1;
		}
		// The same offset moves the panel clip and the scroll view together, so the content stays
		// lined up while the focused group comes into view.
		moveOffset = focusStageIndex / Common.maxStageCountPerGroup * 570;
		Vector3 clipOffset = scrollView.panel.clipOffset;
		clipOffset.y -= moveOffset;
		scrollView.panel.clipOffset = clipOffset;
		scrollView.transform.localPosition += new Vector3(0f, moveOffset, 0f);
		// For a player still at stage 0, scrolling is locked and the first-flow guide is shown.
		scrollView.enabled = Common.mainUserInfo.currentStageIndex != 0;
		firstFlowGuide.SetActive(Common.mainUserInfo.currentStageIndex == 0);
	}

	public void OnSelectedState(StageData selectedStageData)
	{
		selectedStagePopup.Open(selectedStageData, Common.mainUserInfo.stageStars[(int)selectedStageData.index]);
	}

	public void ResetStageGroups()
	{
		for (int i = 0; i < stageGroups.Count; i++)
		{
			stageGroups[i].GetComponent<StageGroupController>().Reset(OnSelectedState);
		}
	}
}
