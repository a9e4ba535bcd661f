/*
 * Keeps one player's saved profile: level, stage stars, gold and cash, win and loss counts, and
 * the parts owned and equipped, held in ObscuredTypes fields. LoadData and SaveData move the whole
 * profile to and from secure player prefs under the "Userinfo" key, and they read and write
 * Common.mainUserInfo rather than this instance. Most setters change a field and then call
 * SaveData at once, so each change is written straight away. The three ability properties are
 * recomputed on every read from the equipped part indexes and the item tables in GameDataBase.
 */
using System;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class UserInfo
{
    public int dailyRewardItemContCount;

    public ObscuredInt level = 1;
    public ObscuredInt expValue = 0;

    public ObscuredInt currentStageIndex = 0;
    /// <summary>
    /// Holds one entry per stage, indexed by global stage number; GetGroupStars reads it in blocks
    /// of Common.maxStageCountPerGroup.
    /// </summary>
    public ObscuredInt[] stageStars = new ObscuredInt[Common.maxStageCount];

    public ObscuredInt gold = 0;
    public ObscuredInt cash = 0;

    public ObscuredString countryCode = "UN";

    public ObscuredLong showRewardVideoTime = 0;
    public ObscuredLong saveDate = 0;


    // Account save data
    public ObscuredString userUUID = string.Empty;
    public ObscuredString userSuppotUUID = string.Empty;

    public ObscuredBool[] package = new ObscuredBool[Common.maxItemCount];
    public ObscuredBool isNoAdPurchased = false;

    public DateTime dailyRewardItemDate = DateTime.MinValue;


    public ObscuredInt winCount = 0;
    public ObscuredInt loseCount = 0;

    public ObscuredInt multiEasyWinCount = 0;
    public ObscuredInt multiNormalWinCount = 0;
    public ObscuredInt multiHardWinCount = 0;
    public ObscuredInt multiCrazyWinCount = 0;
    public ObscuredInt multiHellWinCount = 0;
    

    public ObscuredBool achievementFirstScore = false;
    public ObscuredBool achievementFirstMiss = false;

    // All item can have max 32 item,
    public ObscuredInt[] haveItems = new ObscuredInt[(int)PlayerPartsType.Count];   // You have
    public ObscuredInt[] equipItemIndexs = new ObscuredInt[(int)PlayerPartsType.Count];   //Equiped item index

    /// <summary>
    /// Sums the power of the equipped item for each part type that has item data; part types
    /// missing from itemdatas add nothing. Each equipped index must be in range for that part's
    /// item list.
    /// </summary>
    public int powerAbility
    {
        get
        {
            int tempAbility = 0;
            for (PlayerPartsType p = PlayerPartsType.Start; p < PlayerPartsType.Count; ++p)
            {
                if (GameDataBase.GetInstance().itemdatas.ContainsKey(p) == false)
                    continue;
                ItemData tempItem = GameDataBase.GetInstance().GetItemDatasByPartstype(p)[(int)equipItemIndexs[(int)p]];
                tempAbility += tempItem.power;
            }
            return tempAbility;
        }
    }

    /// <summary>
    /// Works like powerAbility but sums each equipped item's curved value.
    /// </summary>
    public int curvedAbility
    {
        get
        {
            int tempAbility = 0;
            for (PlayerPartsType p = PlayerPartsType.Start; p < PlayerPartsType.Count; ++p)
            {
                if (GameDataBase.GetInstance().itemdatas.ContainsKey(p) == false)
                    continue;
                ItemData tempItem = GameDataBase.GetInstance().GetItemDatasByPartstype(p)[(int)equipItemIndexs[(int)p]];
                tempAbility += tempItem.curved;
            }
            return tempAbility;
        }
    }

    /// <summary>
    /// Works like powerAbility but sums each equipped item's accuracy value.
    /// </summary>
    public int accuracyAbility
    {
        get
        {
            int tempAbility = 0;
            for (PlayerPartsType p = PlayerPartsType.Start; p < PlayerPartsType.Count; ++p)
            {
                if (GameDataBase.GetInstance().itemdatas.ContainsKey(p) == false)
                    continue;
                ItemData tempItem = GameDataBase.GetInstance().GetItemDatasByPartstype(p)[(int)equipItemIndexs[(int)p]];
                tempAbility += tempItem.accuracy;
            }
            return tempAbility;
        }
    }

    /// <summary>
    /// Builds a fresh profile: clears the stars, then gives each part type item 0 as owned and
    /// equipped through BuyParts, which also saves once per part type. It then sets the device ID,
    /// the starting gold and cash, and saves again.
    /// </summary>
    private void Init()
    {
        for (int i = 0; i < Common.maxStageCount; ++i)
        {
            stageStars[i] = 0;
        }

        for (int i = 0; i < (int)PlayerPartsType.Count; ++i)
        {
            haveItems[i] = 0;
            equipItemIndexs[i] = 0;
            BuyParts((PlayerPartsType)i, 0);
        }

        userSuppotUUID = PlatformToolsManager.Instance.GetDeviceUUID();
        gold = Common.initAddGoldPerUser;
        cash = Common.initAddDiaPerUser;

        SaveData();
    }

    public void LoadData()
    {
        string str = SecurityPlayerPrefs.GetString("Userinfo", string.Empty);
        // An empty stored string means no profile was saved yet, so a new one is built.
        if (str == string.Empty)
        {
            Init();
        }
        else
        {
            // Replaces the shared profile with the stored copy; this instance is not filled in.
            Common.mainUserInfo = Serializer.Deserialize<UserInfo>(str);

            // Profiles saved without a support ID get the current device ID, which is kept in
            // memory here and not saved.
            if (Common.mainUserInfo.userSuppotUUID == string.Empty)
            {
                Common.mainUserInfo.userSuppotUUID = PlatformToolsManager.Instance.GetDeviceUUID();
            }
        }

        Debug.Log("Load complete. (userinfo)");
    }

    public void SaveData()
    {
        string str = Serializer.ObjectToStringSerialize(Common.mainUserInfo);
        SecurityPlayerPrefs.SetString("Userinfo", str);

        Debug.Log("Save complete. (userinfo)");
    }

    public void SetSaveDateTime(DateTime setDateTime)
    {
        Common.mainUserInfo.saveDate = setDateTime.ToBinary();
    }

    public DateTime GetSaveDateTime()
    {
        // A stored value of zero or less counts as never set, and MinValue is returned.
        if (Common.mainUserInfo.saveDate <= 0)
        {
            // error
            return DateTime.MinValue;
        }

        return DateTime.FromBinary(Common.mainUserInfo.saveDate);
    }

    public void MultiPlayResultCount(bool isWin)
    {
        if (isWin)
            winCount++;
        else
            loseCount++;

        // save
        SaveData();
    }

    public void SetUserStar(int stageIndex, int starCount)
    {
        // Only a better result is stored. For example, if 2 stars are stored and 1 is passed, 2
        // stays, but the profile is still saved.
        if (stageStars[stageIndex] < starCount)
            stageStars[stageIndex] = starCount;

        SaveData();
    }

    public void ClearStage()
    {
        // 스테이지 클리어 어트리뷰션을 설정 합니다.
        // facebook 로그
        FacebookManager.Instance.LogAppEvent("StageClear", "StageClear", "Stage_" + currentStageIndex, true);
        currentStageIndex++;
        SaveData();
    }


    public int GetUserStar(int stageIndex)
    {
        return stageStars[stageIndex];
    }

    public int GetGroupStars(int groupIndex)
    {
        // -1 marks a group index past the known stage groups.
        if (groupIndex >= GameDataBase.GetInstance().stageGroupDatase.Count)
            return -1;

        int allStars = 0;
        // If maxStageCountPerGroup were 10, group 2 would sum stageStars[20] through
        // stageStars[29].
        for (int i = 0; i < Common.maxStageCountPerGroup; ++i)
        {
            allStars += stageStars[i + groupIndex * Common.maxStageCountPerGroup];
        }

        return allStars;
    }

    public void BuyParts(PlayerPartsType partsType, int itemIndex)
    {
        //I has item, index that item 
        int iHasItem = (haveItems[(int)partsType] >> itemIndex) | 1;
        haveItems[(int)partsType] = (haveItems[(int)partsType] | (iHasItem << itemIndex));

        // Buying also equips the item, and EquipPartsToPlayer saves before the save below.
        EquipPartsToPlayer(partsType, itemIndex);
        SaveData();
    }

    /// <summary>
    /// Records ownership the same way as BuyParts but leaves the equipped item unchanged.
    /// </summary>
    public void BuyPackageParts(PlayerPartsType partsType, int itemIndex)
    {
        //I has item, index that item 
        int iHasItem = (haveItems[(int)partsType] >> itemIndex) | 1;
        haveItems[(int)partsType] = (haveItems[(int)partsType] | (iHasItem << itemIndex));

        SaveData();
    }

    public bool IsHaveItem(PlayerPartsType partType, int itemIndex)
    {
        // Moves bit itemIndex to the lowest place and tests it. For example, mask 0110 with index
        // 2 gives 01, which means owned.
        int iHasItem = haveItems[(int)partType] >> itemIndex;
        return (iHasItem & 1) == 1;
    }

    public void EquipPartsToPlayer(PlayerPartsType partType, int itemIndex)
    {
        equipItemIndexs[(int)partType] = itemIndex;

        SaveData();
    }

    public int GetEquipPartsIndex(PlayerPartsType partType)
    {
        return equipItemIndexs[(int)partType];
    }

    public void SetUserGold(int addGold, string actionLabel)
    {
        // Negative amounts spend gold, and the total is clamped at zero. For example, 30 gold plus
        // -50 leaves 0, not -20.
        gold += addGold;

        if (gold < 0)
            gold = 0;

		GoodsRetentionType type = GoodsRetentionType.Get;
		if( addGold  < 0 )
		{
			type = GoodsRetentionType.Used;
			addGold = addGold * -1;
		}
        SaveData();
    }

    public void SetUserCash(int addCash, string actionLabel)
    {
        // Same as SetUserGold: the cash total is clamped at zero when a spend exceeds it.
        cash += addCash;
        if (cash < 0)
            cash = 0;

		GoodsRetentionType type = GoodsRetentionType.Get;
		if( addCash  < 0 )
		{
			type = GoodsRetentionType.Used;
			addCash = addCash * -1;
		}
        SaveData();
    }

    public int GetUserCash()
    {
        return cash;
    }

    public int GetUserCoin() 
    {
        return gold;
    }

    public void SetNoAdPurchased()
    {
        // Purchased no ad
        isNoAdPurchased = true;
        SaveData();
    }

    public void SetShowRewardVideoTime(DateTime setDateTime)
    {
        // Stored as DateTime.ToBinary, so the kind of the DateTime is kept together with its
        // ticks; GetShowRewardVideoTime reverses it.
        Common.mainUserInfo.showRewardVideoTime = setDateTime.ToBinary();
    }

    public DateTime GetShowRewardVideoTime()
    {
        // Zero, the default, or a negative stored value returns MinValue.
        if (Common.mainUserInfo.showRewardVideoTime <= 0)
        {
            // error
            return DateTime.MinValue;
        }

        return DateTime.FromBinary(Common.mainUserInfo.showRewardVideoTime);
    }
}
