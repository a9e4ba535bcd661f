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
		GameObject gameObject = Common.ResourceLoad("Prefabs/UI/StageGroup", FileType.prefab, true) as GameObject;
		for (int i = 0; i < GameDataBase.GetInstance().stageGroupDatase.Count; i++)
		{
			GameObject gameObject2 = UnityEngine.Object.Instantiate(gameObject, scrollView.transform);
			gameObject2.transform.localScale = Vector3.one;
			gameObject2.transform.rotation = Quaternion.identity;
			gameObject2.transform.localPosition = new Vector3(0f, (float)(i * -570), 0f);
			gameObject2.GetComponent<StageGroupController>().Initialize(i, OnSelectedState);
			stageGroups.Add(gameObject2);
			scrollView.ResetPosition();
		}
		int num = 0;
		if (Common.mainUserInfo.currentStageIndex < GameDataBase.GetInstance().stageDatase.Count)
		{
			num = Common.mainUserInfo.currentStageIndex;
		}
		else
		{
			num = Common.mainUserInfo.currentStageIndex - 1;
		}
		moveOffset = (float)(num / Common.maxStageCountPerGroup * 570);
		Vector3 clipOffset = scrollView.panel.clipOffset;
		clipOffset.y -= moveOffset;
		scrollView.panel.clipOffset = clipOffset;
		scrollView.transform.localPosition += new Vector3(0f, moveOffset, 0f);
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
