/*
 * Shows a cycle of daily rewards and lets the player claim one per calendar day. Open marks
 * claimed slots and enables the claim button on the next slot only if the last claim was on an
 * earlier day; OnRecvItem credits that slot, stamps the claim time and redraws. CheckDateTime sets
 * a countdown to the next midnight after a claim, which Update shows and, when it runs out,
 * answers by calling Open again.
 */
using UnityEngine;
using System;

public class DailyMissionController : MonoBehaviour
{
    public GameObject[] dailyButtonContainers;
	public UILabel remainTimmer;
    public static int totalDailyCount = 5;

    private RewardType nowRecvItem;
    private int nowRecvItemValue;
    private DateTime checkDateTime = DateTime.MinValue;
    private bool isCheckRemainTime;

	// Use this for initialization
	void Start ()
    {
        // Resets the time scale to normal whenever this panel starts.
        Time.timeScale = 1f;
        CheckDateTime();
        Open();
    }

	// Update is called once per frame
	void Update ()
    {
		if( isCheckRemainTime )
		{
			UpdateRemainTime();
		}
    }

	private void UpdateRemainTime()
	{
		DateTime tomorrow = this.checkDateTime;
		TimeSpan ts = tomorrow - DateTime.Now;
		if (ts.TotalSeconds <= 0)
		{
			// At midnight the timer hides and Open enables the next slot.
			this.isCheckRemainTime = false;
			remainTimmer.gameObject.SetActive( false );
			Open();
		}
		else
		{
			this.isCheckRemainTime = true;
			// Uses the span's hour component, which fits because the deadline is at most a day
			// after the claim.
			this.remainTimmer.text = string.Format("{0}:{1}:{2}", ts.Hours.ToString("00"), ts.Minutes.ToString("00"), ts.Seconds.ToString("00"));
			this.remainTimmer.gameObject.SetActive( true );
		}
	}

	//update display reward state
	public void Open()
	{
        // entered a day last time and raceived the gift.
        int remainDay = (DateTime.Now.Date - Common.mainUserInfo.dailyRewardItemDate.Date).Days;
        // Counts calendar days since the last claim; the cycle restarts at slot 0 only when all
        // totalDailyCount slots are claimed and a new day has begun, so a partial streak keeps its
        // position even after skipped days.
        if (remainDay > 0 && Common.mainUserInfo.dailyRewardItemContCount == totalDailyCount)
        {
            // reset dailyRewardItemContCount
            Common.mainUserInfo.dailyRewardItemContCount = 0;
        }

        for (int i = 0; i < totalDailyCount; i++)
        {
            // Requires at least totalDailyCount entries in the reward table and in
            // dailyButtonContainers.
            DailyRewardItemData itemData = GameDataBase.GetInstance().dailyRewardItemDatabase[i];

            if (itemData.itemType == RewardType.Gold)
            {
                dailyButtonContainers[i].transform.Find("GoldLabel/CoinSprite").GetComponent<UISprite>().spriteName = "coin";
            }
            else if (itemData.itemType == RewardType.Dia)
            {   
                dailyButtonContainers[i].transform.Find("GoldLabel/CoinSprite").GetComponent<UISprite>().spriteName = "cash";
            }
            
            dailyButtonContainers[i].transform.Find("DayLabel").GetComponent<UILabel>().color = NGUIMath.HexToColor(0xFFFFFFD2);
            // Adds thousands separators, so 1500 shows as 1,500.
            dailyButtonContainers[i].transform.Find("GoldLabel").GetComponent<UILabel>().text = itemData.value.ToString("#,###");
            dailyButtonContainers[i].transform.Find("GetButton").gameObject.SetActive(false);
            dailyButtonContainers[i].transform.Find("Cleard").gameObject.SetActive(false);

            if (i == Common.mainUserInfo.dailyRewardItemContCount) // 오늘의 돈.
            {
                // Claimed earlier today: the next slot stays plain until the countdown ends.
                if (remainDay <= 0)
                {
                    dailyButtonContainers[i].transform.Find("GetButton").gameObject.SetActive(false);
                    dailyButtonContainers[i].transform.Find("Cleard").gameObject.SetActive(false);
                }
                else
                {
                    // Kept for OnRecvItem, which credits whatever Open last stored here.
                    nowRecvItem = itemData.itemType ;
                    nowRecvItemValue = (int)itemData.value;
                    dailyButtonContainers[i].transform.Find("GetButton").gameObject.SetActive(true);
                    dailyButtonContainers[i].transform.Find("Cleard").gameObject.SetActive(false);
                }

			}
            else if (i < Common.mainUserInfo.dailyRewardItemContCount) // 이전에 받은돈.
            {
                dailyButtonContainers[i].transform.Find("Cleard").gameObject.SetActive(true);
                dailyButtonContainers[i].transform.Find("DayLabel").GetComponent<UILabel>().color = NGUIMath.HexToColor(0xFFED00FF);
            }

        }

        this.gameObject.SetActive( true );

	}

	//receive reward
	public void OnRecvItem()
	{
        SoundManager.Instance.PlaySFX("sys_button");
        // Stamping now before CheckDateTime makes remainDay 0, so the countdown restarts and Open
        // shows this slot as cleared with no button.
        Common.mainUserInfo.dailyRewardItemDate = DateTime.Now;
        Common.mainUserInfo.dailyRewardItemContCount++;

        string rewardTypeStr = string.Empty;
        switch (nowRecvItem)
        {
            case RewardType.Gold:
                Common.mainUserInfo.SetUserGold(nowRecvItemValue, "DailyReward_Coin");
                rewardTypeStr = StringDatabase.GetString("UI_Gold");
                FacebookManager.Instance.LogAppEvent("Daily_Reward", "Reward Coin " + nowRecvItemValue, string.Empty, true);
                break;
            case RewardType.Dia:
                Common.mainUserInfo.SetUserCash(nowRecvItemValue, "DailyReward_Coin");
                rewardTypeStr = StringDatabase.GetString("UI_Cash");
                FacebookManager.Instance.LogAppEvent("Daily_Reward", "Reward Dia " + nowRecvItemValue, string.Empty, true);
                break;
        }

        // Refreshes the lobby's currency display after the credit.
        MainLobbyManager._instance.UpdateGoldCashMenu();

        CheckDateTime();
        Open();

        DialogController.CreateDialog(StringDatabase.GetString("UI_DialogTitleMessage"),
                                   string.Format(StringDatabase.GetString("UI_DailyRewardDesc"),rewardTypeStr,nowRecvItemValue + ""),
                                   DialogController.DialogType.CONFIRM);
	}

	//check next time valid
	private void CheckDateTime()
	{
        this.isCheckRemainTime = false;
        int remainDay = (DateTime.Now.Date - Common.mainUserInfo.dailyRewardItemDate.Date).Days;
        // Covers a claim made today and any claim date later than today.
        if (0 >= remainDay)
        {
            // Finds the next midnight after the claim: a claim at 15:42:10 moves to the same time
            // a day later, then its hours, minutes and seconds are subtracted to reach 00:00:00 of
            // that day.
            this.checkDateTime = Common.mainUserInfo.dailyRewardItemDate.AddDays(1d);
            this.checkDateTime = this.checkDateTime.AddHours(this.checkDateTime.Hour * -1);
            this.checkDateTime = this.checkDateTime.AddMinutes(this.checkDateTime.Minute * -1);
            this.checkDateTime = this.checkDateTime.AddSeconds(this.checkDateTime.Second * -1);
            this.isCheckRemainTime = true;
		}
        else
        {
            this.isCheckRemainTime = false;
            remainTimmer.gameObject.SetActive(false);
        }
	}

}
