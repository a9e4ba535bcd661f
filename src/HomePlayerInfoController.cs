/*
 * Fills the home lobby's player card from the shared main user info and starts a single-stage game
 * from it. OnEnable refreshes the name, win and loss counts, stage, flag and equipped parts each
 * time the panel is shown, and it stores the stage index that OnPlayButton later uses.
 * OnPlayButton picks that stage and then runs the Load coroutine, which holds scene activation
 * until loading is nearly done.
 */
using UnityEngine;
using System.Collections;

public class HomePlayerInfoController : MonoBehaviour {

	#region Vairables
	public PlayerPartsController playerPartController;
	public UILabel nameLabel;
	public UILabel winLabel;
	public UILabel loseLabel;
	public UILabel currentStageLabel;
	public UITexture flagTexture;
	/// <summary>
	/// Zero-based index into the stage database, clamped in OnEnable so that it always names an
	/// existing stage.
	/// </summary>
	private int currentStageIndex;
	#endregion

	#region PrivateMethods
	private void OnEnable()
	{
		nameLabel.text = Common.mainUserInfo.userUUID;
		// "#,##0" adds thousands separators, so 12345 is shown as "12,345".
		winLabel.text = Common.mainUserInfo.winCount.ToString( "#,##0" );
		loseLabel.text = Common.mainUserInfo.loseCount.ToString( "#,##0" );
		// An index equal to the stage count means every stage is cleared, so the last stage is
		// shown instead: with 10 stages, index 10 becomes 9 and the label reads "STAGE 10".
		if( Common.mainUserInfo.currentStageIndex == GameDataBase.GetInstance().stageDatase.Count )
		{
			currentStageIndex = Common.mainUserInfo.currentStageIndex - 1;
		}
		else
		{
			currentStageIndex = Common.mainUserInfo.currentStageIndex;
		}
		currentStageLabel.text =  "STAGE "+(currentStageIndex+1).ToString();
		flagTexture.mainTexture = Common.ResourceLoad( "Graphics/Texture/WorldFlags/"+CountryCodeDatabase.GetNationalFlagName(Common.mainUserInfo.countryCode) , FileType.prefab, true ) as Texture;
		playerPartController.AllResetPlayerParts( Common.mainUserInfo.equipItemIndexs );
	}

	private void Start ()
	{
	
	}

	private void Update ()
	{
	
	}

	public void ResetPlayer()
	{
		playerPartController.AllResetPlayerParts( Common.mainUserInfo.equipItemIndexs );
	}
	#endregion

	#region Event
	public void OnPlayButton()
	{
		// Depends on OnEnable having set currentStageIndex first.
		Common.currentStageData = GameDataBase.GetInstance().stageDatase[currentStageIndex];
		StartCoroutine(Load());
	}

	IEnumerator Load()
	{
		Common.gamePlayMode = GamePlayMode.Single_Stage;
		
		GameObject.Find("MainLobbyManager").GetComponent<MainLobbyManager>().loadingUI.SetActive(true);
		
		AsyncOperation async = Application.LoadLevelAsync("InGame");
		// While activation is off, Unity holds progress at 0.9, so the loop below waits for that
		// value and then lets the scene switch.
		async.allowSceneActivation = false;
		while (async.progress < 0.9f)
		{
			yield return null;
		}
		async.allowSceneActivation = true;
	}	
	#endregion
}
