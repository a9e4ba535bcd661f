/*
 * Shows the result of a multiplayer match and applies its effects to the main user. The prize for
 * the current multi mode is reduced by that mode's rental fee, or replaced by the betting price on
 * a draw. When the main player is the winner, the code raises that mode's win counter, updates
 * achievements and the leaderboard, and adds the prize as gold. Loss and win totals are recorded
 * for every result.
 */
using UnityEngine;

public class MultiResultController : MonoBehaviour
{
	public UILabel winnerLabel;
	public UILabel coinLabel;
	public UITexture winnerFlagTexture;

	void Awake ()
	{
	}

	public void OpenResult( PlayerController winnerPlayerCont, bool isDraw )
	{
		winnerLabel.text = winnerPlayerCont.userInfo.userUUID;

		// Maps the play mode onto the prize tables by its offset from Multi_0, so the Multi_
		// values must be consecutive.
		int index = ((int)Common.gamePlayMode-(int)GamePlayMode.Multi_0);

		// The fee is rounded to whole coins: a 1000 prize with a 0.1 fee rate gives 100, leaving
		// 900.
		int rentalFee = (int)Mathf.Round(Common.multiPrize[index]*Common.multiPrizeRentalFee[index]);
		int prize = Common.multiPrize[index] - rentalFee;

		gameObject.transform.Find("TitleLabel").GetComponent<UILabel>().text = "WINNER";
		if( isDraw )
		{
			// On a draw, the shown amount is the betting price rather than the prize minus the
			// fee.
			prize = NetworkManager.Instance.bettingPrice;
			gameObject.transform.Find("TitleLabel").GetComponent<UILabel>().text = "DRAW";
		}

		coinLabel.text = prize.ToString("#,##0");

		winnerFlagTexture.mainTexture = Common.ResourceLoad( "Graphics/Texture/WorldFlags/"+CountryCodeDatabase.GetNationalFlagName(winnerPlayerCont.userInfo.countryCode) , FileType.prefab, true ) as Texture;
		gameObject.SetActive( true );

		Common.mainUserInfo.MultiPlayResultCount(winnerPlayerCont.isMainPlayer);
		
		if(winnerPlayerCont.isMainPlayer == true)
		{	
			if(Common.gamePlayMode == GamePlayMode.Multi_0)
			{
				Common.mainUserInfo.multiEasyWinCount++;
			}
			else if(Common.gamePlayMode == GamePlayMode.Multi_1)
			{
				Common.mainUserInfo.multiNormalWinCount++;
			}
			else if(Common.gamePlayMode == GamePlayMode.Multi_2)
			{
				Common.mainUserInfo.multiHardWinCount++;
			}
			else if(Common.gamePlayMode == GamePlayMode.Multi_3)
			{
				Common.mainUserInfo.multiCrazyWinCount++;
			}
			else if(Common.gamePlayMode == GamePlayMode.Multi_4)
			{
				Common.mainUserInfo.multiHellWinCount++;
			}

			SocialManager.Instance.UpdateAchievementDatas(SocialAchievementType.Size);
			SocialManager.Instance.UpdateLeaderBoard(GamePlayMode.Multi_0);
		}

		if(winnerPlayerCont.isMainPlayer == true)
		{	
			// Gold is added only when the main player is the winner; the other player gets nothing
			// here.
			Common.mainUserInfo.SetUserGold( prize , GamePlayMode.Multi_0+"_RewardCoin");
		}	
	}

	void Start ()
	{
	}

	void Update ()
	{
	}
}
