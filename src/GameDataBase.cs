/*
 * Loads the game's tables from the JSON text asset Data/data into one shared instance and answers
 * lookups on them. LoadData parses the asset once and hands the same parsed root to StringDatabase
 * for localized strings. It then copies the init settings and each table (stages, stage groups,
 * single-mode data, items per part type, levels, shop, packages, daily rewards, achievements,
 * leaderboards) into the public fields. The level, shop and package helpers read those
 * dictionaries afterwards, so they depend on LoadData having run. Tables are filled with
 * Dictionary.Add, so a second LoadData needs Initialize first to empty them.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;

using LitJson;

using Assets.Scripts.Util;

/// <summary>
/// The shared instance comes from GetInstance, but the public constructor still allows separate
/// instances that do not share its tables.
/// </summary>
public class GameDataBase
{
  /// <summary>
  /// Stages are keyed by their index field from the JSON, and a repeated index makes LoadData
  /// throw.
  /// </summary>
  public Dictionary<int, StageData> stageDatase = new Dictionary<int, StageData>();
  public Dictionary<int, StageGroupData> stageGroupDatase = new Dictionary<int, StageGroupData>();
  /// <summary>
  /// Holds one list per part type, except Start, HairColor and Body, which LoadData skips;
  /// GetItemDatasByPartstype throws for a type with no entry.
  /// </summary>
  public Dictionary<PlayerPartsType, List<ItemData>> itemdatas = new Dictionary<PlayerPartsType, List<ItemData>>();
  public Dictionary<int, LevelData> levelDatase = new Dictionary<int, LevelData>();
  public Dictionary<int, ShopData> shopDatase = new Dictionary<int, ShopData>();
  public Dictionary<int, PackageData> packageDatase = new Dictionary<int, PackageData>();
  /// <summary>
  /// Holds just one record: LoadData overwrites it for every SingleMiniData entry, so the last
  /// entry wins.
  /// </summary>
  public SingleModeData singleMiniDatase = new SingleModeData();
  /// <summary>
  /// Keyed by the entry's position in DailyMissionData (0, 1, 2...), not by any field of the entry.
  /// </summary>
  public Dictionary<int, DailyRewardItemData> dailyRewardItemDatabase = new Dictionary<int, DailyRewardItemData>();
  public Dictionary<int, CrossMainBannerData> crossMainBannerDatas = new Dictionary<int, CrossMainBannerData>();
  public List<AchievementData> achievementDatase = new List<AchievementData>();
  public List<LeaderboardData> leaderboardDatase = new List<LeaderboardData>();	

  public string marketUrl = string.Empty;
  public string moreGameURL = string.Empty;
  public string crossPromotionURL = string.Empty;

  public string admob_Android_Banner_Adx = string.Empty;
  public string admob_Android_Banner = string.Empty;
  public string admob_Android_Interstitial_Adx = string.Empty;
  public string admob_Android_Interstitial = string.Empty;
  public string admob_Android_Reward = string.Empty;
  public string admob_IOS_Banner_Adx = string.Empty;
  public string admob_IOS_Banner = string.Empty;
  public string admob_IOS_Interstitial_Adx = string.Empty;
  public string admob_IOS_Interstitial = string.Empty;
  public string admob_IOS_Reward = string.Empty;
  /// <summary>
  /// Stored as text: the JSON holds it as an int and LoadData converts it with ToString.
  /// </summary>
  public string velrovoGameID = string.Empty;
  public string velrovoGameID_URL = string.Empty;

  public int timePerRewardVideo = 0;
  public int rewardVideoPrice = 0;
  public int rewardVideoFailPrice = 0;
  public int interstitialAdGameCount = 0;

  public int showReviewPopupStageClearIndex = 0;
  public int multiEasyUnLockStageIndex = 0;
  public int multiNormalUnLockStageIndex = 0;
  public int multiHardUnLockStageIndex = 0;
  public int shopMenuUnLockStageIndex = 0;

  /// <summary>
  /// Created lazily by GetInstance on its first call.
  /// </summary>
  private static GameDataBase _instance;

  public GameDataBase()
  {
  }

  /// <summary>
  /// Returns the shared instance, creating it on the first call; no tables are loaded here, so
  /// callers still need LoadData.
  /// </summary>
  public static GameDataBase GetInstance()
  {
    if (_instance == null)
    {
      _instance = new GameDataBase();
    }
    return _instance;
  }

  /// <summary>
  /// Empties the tables so LoadData can run again without duplicate-key errors from Dictionary.Add.
  /// itemdatas is left as is because LoadData replaces each of its lists, and singleMiniDatase
  /// stays null until LoadData sets it again.
  /// </summary>
  public void Initialize()
  {
    stageDatase.Clear();
    stageGroupDatase.Clear();
    levelDatase.Clear();
    shopDatase.Clear();
    packageDatase.Clear();

    singleMiniDatase = null;
    dailyRewardItemDatabase.Clear();
    crossMainBannerDatas.Clear();

    achievementDatase.Clear();
    leaderboardDatase.Clear();
  }

  /// <summary>
  /// Builds the string table from the same parsed root; a false result is only logged, and LoadData
  /// carries on with the other tables.
  /// </summary>
  public void InitializeStringData(JsonData jsonData)
  {
    if (StringDatabase.Initialize(jsonData) == false)
    {
      Debug.LogError("Faild init StringDatabase.");
      return;
    }

    Debug.Log("Complete load StringDatabase.");
  }

  public void LoadData()
  {
    // Every later step reads from the single parsed tree built from this asset.
    TextAsset txt = Resources.Load("Data/data") as TextAsset;
    JsonData jsonData = JsonMapper.ToObject(txt.text);

    InitializeStringData(jsonData);

    marketUrl = (string)jsonData["init"]["googleStoreUrl"];
    // The device ad language from Common.GetDeviceLangByAds is appended straight after the
    // configured base URL, followed by a fixed screen parameter.
    crossPromotionURL = (string)jsonData["init"]["crossPromotionURL_AOS"] + Common.GetDeviceLangByAds() + "&screen=col";
    
    timePerRewardVideo = (int)jsonData["init"]["timePerRewardVideo"];
    rewardVideoPrice = (int)jsonData["init"]["rewardVideoPrice"];
    rewardVideoFailPrice = (int)jsonData["init"]["rewardVideoFailPrice"];
    interstitialAdGameCount = (int)jsonData["init"]["interstitialAdGameCount"];

    moreGameURL = (string)jsonData["init"]["moreGameURL"];


    admob_Android_Banner_Adx = (string)jsonData["init"]["admob_Android_Banner_Adx"];
    admob_Android_Interstitial_Adx = (string)jsonData["init"]["admob_Android_Interstitial_Adx"];
    admob_Android_Banner = (string)jsonData["init"]["admob_Android_Banner"];
    admob_Android_Interstitial = (string)jsonData["init"]["admob_Android_Interstitial"];
    admob_Android_Reward = (string)jsonData["init"]["admob_Android_Reward"];

    admob_IOS_Banner_Adx = (string)jsonData["init"]["admob_IOS_Banner_Adx"];
    admob_IOS_Interstitial_Adx = (string)jsonData["init"]["admob_IOS_Interstitial_Adx"];
    admob_IOS_Banner = (string)jsonData["init"]["admob_IOS_Banner"];
    admob_IOS_Interstitial = (string)jsonData["init"]["admob_IOS_Interstitial"];
    admob_IOS_Reward = (string)jsonData["init"]["admob_IOS_Reward"];

    velrovoGameID = ((int)jsonData["init"]["velrovoGameID"]).ToString();
    velrovoGameID_URL = (string)jsonData["init"]["velrovoGameID_URL"];

    showReviewPopupStageClearIndex = (int)jsonData["init"]["showReviewPopupStageClearIndex"];
    multiEasyUnLockStageIndex = (int)jsonData["init"]["MultiEasyUnLockStageIndex"];
    multiNormalUnLockStageIndex = (int)jsonData["init"]["MultiNormalUnLockStageIndex"];
    multiHardUnLockStageIndex = (int)jsonData["init"]["MultiHardUnLockStageIndex"];
    shopMenuUnLockStageIndex = (int)jsonData["init"]["ShopMenuUnLockStageIndex"];
    

    // Each stage record is built field by field; a field that cannot be read as its cast type
    // throws and stops the rest of LoadData.
    JsonData jsonDataStageData = jsonData["StageData"];
    for (int i = 0; i < jsonDataStageData.Count; i++)
    {
      StageData stageData = new StageData();
      JsonData jsonDataChild = jsonDataStageData[i];

      stageData.index = (int)jsonDataChild["index"];
      stageData.group = (int)jsonDataChild["group"];
      stageData.mapSceneName = (string)jsonDataChild["mapname"];

      // Three gold rewards and three score values, read as parallel sets numbered 0 to 2.
      stageData.rewardGold0 = (int)jsonDataChild["reward_gold0"];
      stageData.rewardGold1 = (int)jsonDataChild["reward_gold1"];
      stageData.rewardGold2 = (int)jsonDataChild["reward_gold2"];
      stageData.score0 = (int)jsonDataChild["score0"];
      stageData.score1 = (int)jsonDataChild["score1"];
      stageData.score2 = (int)jsonDataChild["score2"];

      stageData.rewardExp = (int)jsonDataChild["reward_exp"];
      stageData.limitBall = (int)jsonDataChild["limit_ball"];
      stageData.limitTime = (int)jsonDataChild["limit_time"];

      // Add throws if two stages share an index, so indices in StageData must be unique.
      stageDatase.Add(stageData.index, stageData);
    }
    
    JsonData jsonDataStageGroupData = jsonData["StageGroupData"];
    for (int i = 0; i < jsonDataStageGroupData.Count; i++)
    {
      StageGroupData stageGroupData = new StageGroupData();
      JsonData jsonDataChild = jsonDataStageGroupData[i];

      stageGroupData.index = (int)jsonDataChild["index"];
      stageGroupData.groupName = (string)jsonDataChild["name"];
      stageGroupData.clearStarCount = (int)jsonDataChild["clear_count"];
      stageGroupData.flagName = (string)jsonDataChild["flag"];


      stageGroupDatase.Add(stageGroupData.index, stageGroupData);
    }

    JsonData jsonDataSingleMiniData = jsonData["SingleMiniData"];
    // Every entry is parsed, but only the last one is kept in singleMiniDatase.
    for (int i = 0; i < jsonDataSingleMiniData.Count; i++)
    {
      SingleModeData singleModeData = new SingleModeData();
      JsonData jsonDataChild = jsonDataSingleMiniData[i];

      singleModeData.index = (int)jsonDataChild["index"];
      singleModeData.stagePrefName = (string)jsonDataChild["prefab"];
      singleModeData.distStart = (int)jsonDataChild["dist_start"];
      singleModeData.distEnd = (int)jsonDataChild["dist_end"];
      singleModeData.mapSceneName = (string)jsonDataChild["mapname"];
      singleModeData.limitBullet = (int)jsonDataChild["limit_bullet"];
      singleModeData.limitTime = (int)jsonDataChild["limit_time"];
      // Wind bounds are stored in tenths: a JSON value of 15 becomes 1.5f. Dividing by 10f keeps
      // the fraction that integer division would drop.
      singleModeData.windMin = ((int)jsonDataChild["wind_min"]) / 10f;
      singleModeData.windMax = ((int)jsonDataChild["wind_max"]) / 10f;
      singleModeData.limitStage = (int)jsonDataChild["limit_stage"];
      

      singleMiniDatase = singleModeData;
    }

    // Walks every enum value from Start up to but not including Count. For each type not skipped
    // below, the JSON must hold an array under that type's name.
    for (PlayerPartsType type = PlayerPartsType.Start; type < PlayerPartsType.Count; ++type)
    {
      switch (type)
      {
        case (PlayerPartsType.Start):
          break;

        case (PlayerPartsType.HairColor):
          break;

        case (PlayerPartsType.Body):
          break;

        default:
          {
            // The key is the enum member's name exactly as written, so renaming a member changes
            // which array is read.
            JsonData itemData = jsonData[type.ToString()];
            // A fresh list replaces any earlier one, so reloading does not duplicate items.
            itemdatas[type] = new List<ItemData>();

            for (int i = 0; i < itemData.Count; i++)
            {
              ItemData data = new ItemData();
              JsonData jsonDataChild = itemData[i];
              data.index = (int)jsonDataChild["index"];
              data.name = (string)jsonDataChild["name"];
              data.gold = (int)jsonDataChild["gold"];
              data.dia = (int)jsonDataChild["dia"];
              data.limitLevel = (int)jsonDataChild["limitlevel"];
              data.power = (int)jsonDataChild["power"];
              data.curved = (int)jsonDataChild["curved"];
              data.accuracy = (int)jsonDataChild["accuracy"];
              // Any nonzero value counts as true.
              data.isPackage = ((int)jsonDataChild["isPackage"] == 0 ? false : true);

              itemdatas[type].Add(data);
            }

            break;
          }
      }
    }

    JsonData levelData = jsonData["LevelData"];

    for (int i = 0; i < levelData.Count; i++)
    {
      LevelData data = new LevelData();
      JsonData jsonDataChild = levelData[i];
      data.level = (int)jsonDataChild["index"];
      data.exp = (int)jsonDataChild["exp"];

      // Keyed by the level number from the index field. IsMaxLevel and DisplayNextExp look up key
      // Count, so levels are expected to run 1 to Count without gaps.
      levelDatase.Add(data.level, data);
    }

    JsonData shopData = jsonData["ShopData"];

    for (int i = 0; i < shopData.Count; i++)
    {
      ShopData data = new ShopData();
      JsonData jsonDataChild = shopData[i];
      data.index = (int)jsonDataChild["index"];
      // EnumUtil parses the type text into a ShopData.ChargeType value.
      data.type = EnumUtil<ShopData.ChargeType>.Parse((string)jsonDataChild["type"]);
      data.value = (int)jsonDataChild["value"];
      data.bonus = (int)jsonDataChild["bonus"];
      data.price = (int)jsonDataChild["price"];
      data.localPrice = (string)jsonDataChild["localPrice"];
      // Only a value of exactly 1 sets isShow; 0, 2 or any other value gives false.
      data.isShow = (int)jsonDataChild["show"] == 1 ? true : false;
      data.itemId = (string)jsonDataChild["item_id"];

      // GetShopDataByItemID walks keys 0 to Count-1, so shop indices are expected to start at 0
      // and have no gaps.
      shopDatase.Add(data.index, data);
    }

    // Writes the whole parsed data tree to the log.
    Debug.Log(jsonData.ToString());

    JsonData packageData = jsonData["PackageData"];

    for (int i = 0; i < packageData.Count; i++)
    {
      PackageData data = new PackageData();
      JsonData jsonDataChild = packageData[i];
      data.index = (int)jsonDataChild["index"];

      data.goldvalue = (int)jsonDataChild["goldvalue"];
      data.cashvalue = (int)jsonDataChild["cashvalue"];
      data.glassesvalue = (int)jsonDataChild["glassesvalue"];
      data.topvalue = (int)jsonDataChild["topvalue"];
      data.bottomvalue = (int)jsonDataChild["bottomvalue"];
      data.socksvalue = (int)jsonDataChild["socksvalue"];
      data.shoesvalue = (int)jsonDataChild["shoesvalue"];
      data.ballvalue = (int)jsonDataChild["ballvalue"];

      data.price = (int)jsonDataChild["price"];
      data.localPrice = (string)jsonDataChild["localPrice"];
      data.isShow = (int)jsonDataChild["show"] == 1 ? true : false;
      data.itemId = (string)jsonDataChild["item_id"];
      // isNonConsume is true for any nonzero value, while isShow above needs exactly 1.
      data.isNonConsume = ((int)jsonDataChild["isNonConsume"] == 0 ? false : true);
      data.purchasePossibleCount = (int)jsonDataChild["purchasePossibleCount"];

      // Follows the same key rule as shopDatase: GetPackageDataByItemID reads keys 0 to Count-1.
      packageDatase.Add(data.index, data);

    }

    {
      JsonData jsonDataChildNode = jsonData["DailyMissionData"];

		for (int i = 0; i < jsonDataChildNode.Count; i++)
		{
			DailyRewardItemData rewardItemData = new DailyRewardItemData();
			JsonData jsonDataChild = jsonDataChildNode[i];

			// The itemType text is parsed into a RewardType value.
			rewardItemData.itemType = EnumUtil<RewardType>.Parse((string)jsonDataChild["itemType"]);
			rewardItemData.value = (int)jsonDataChild["value"];

			dailyRewardItemDatabase.Add(i, rewardItemData);
		}
	}

	{
      Debug.Log("Load start. (AchievementData)");
      JsonData jsonDataChildNode = jsonData["AchievementData"];

	for (int i = 0; i < jsonDataChildNode.Count; i++)
	{
	  AchievementData data = new AchievementData();
	  JsonData jsonDataChild = jsonDataChildNode[i];

	  data.index = (int)jsonDataChild["index"];
	  data.name = (string)jsonDataChild["name"];
	  data.type = EnumUtil<SocialAchievementType>.Parse((string)jsonDataChild["type"]);
	  data.socialId = (string)jsonDataChild["socialId"];

	  data.iosCode = (string)jsonDataChild["iosCode"];
	  data.aosCode = (string)jsonDataChild["aosCode"];

	  data.completeValue = (int)jsonDataChild["completeValue"];

	  achievementDatase.Add(data);
	}
      Debug.Log("Load complete. (AchievementData)");

      Debug.Log("Load start. (LeaderboardData)");
      {
	JsonData jsonDataLeaderboardData = jsonData["LeaderboardData"];

	for (int i = 0; i < jsonDataLeaderboardData.Count; i++)
	{
	  LeaderboardData data = new LeaderboardData();
	  JsonData jsonDataChild = jsonDataLeaderboardData[i];

	  data.index = (int)jsonDataChild["index"];
	  data.name = (string)jsonDataChild["name"];

	  data.iosCode = (string)jsonDataChild["iosCode"];
	  data.aosCode = (string)jsonDataChild["aosCode"];

	  leaderboardDatase.Add(data);
	}
      }
      Debug.Log("Load complete. (LeaderboardData)");

      // Runs only after both the achievement and the leaderboard lists are filled.
      SocialManager.Instance.Initialize();
    }

    Debug.Log("Load complete. (game data)");
  }

  /// <summary>
  /// Compares against the level stored under key Count, which is the highest level when keys run 1
  /// to Count. For example, with 30 levels any level of 30 or more returns true. A missing key
  /// Count throws KeyNotFoundException.
  /// </summary>
  public bool IsMaxLevel(int level)
  {
    bool ret = false;

    if (levelDatase[levelDatase.Count].level <= level)
    {
      ret = true;
    }

    return ret;
  }

  /// <summary>
  /// Gives progress inside the current level: exp minus the exp stored for that level. With 200
  /// stored for level 3 and exp 250, it returns 50. The subtraction is done on ints and only then
  /// widened to float.
  /// </summary>
  public float DisplayExp(int level, int exp)
  {
    return exp - levelDatase[level].exp;
  }

  /// <summary>
  /// Gives the exp span from this level to the next; level 5 gives exp[6] - exp[5]. At or past the
  /// last level (level &gt;= Count) it reuses the last span, so with 30 levels, level 30 gives
  /// exp[30] - exp[29].
  /// </summary>
  public float DisplayNextExp(int level)
  {
    if (levelDatase.Count <= level)
    {
      return levelDatase[levelDatase.Count].exp - levelDatase[levelDatase.Count - 1].exp;
    }

    return levelDatase[level + 1].exp - levelDatase[level].exp;
  }

  /// <summary>
  /// Runs a linear search by store item id over keys 0 to Count-1. It returns null when no entry
  /// matches and throws if one of those keys is absent.
  /// </summary>
  public ShopData GetShopDataByItemID(string itemId)
  {
    for (int i = 0; i < shopDatase.Count; i++)
    {
      if (shopDatase[i].itemId == itemId)
      {
        return shopDatase[i];
      }
    }

    return null;
  }

  /// <summary>
  /// Runs the same search as GetShopDataByItemID, over packageDatase.
  /// </summary>
  public PackageData GetPackageDataByItemID(string itemId)
  {
    for (int i = 0; i < packageDatase.Count; i++)
    {
      if (packageDatase[i].itemId == itemId)
      {
        return packageDatase[i];
      }
    }

    return null;
  }

  /// <summary>
  /// ToArray returns a new array, so adding or removing on it leaves the stored list unchanged; a
  /// part type that LoadData skipped throws KeyNotFoundException.
  /// </summary>
  public ItemData[] GetItemDatasByPartstype(PlayerPartsType partsType)
  {
    return itemdatas[partsType].ToArray();
  }
}
