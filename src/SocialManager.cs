/*
 * Links game progress to platform achievements and leaderboards through UM_GameServiceManager and
 * UltimateMobileSettings. Initialize builds a dictionary of achievement records from GameDataBase,
 * registers each achievement and leaderboard with the settings, and keeps the first two
 * leaderboard names. When the service reports achievements loaded, completion flags are synced
 * once from the service. After that, UpdateAchievementDatas tests user stats against each record's
 * threshold and unlocks newly met ones, and UpdateLeaderBoard submits star totals or multiplayer
 * wins. Both update methods return early unless the service is connected, and they need Initialize
 * to have run first.
 */
using System.Collections.Generic;
using UnityEngine;

public class SocialManager : MonoBehaviour
{
    /// <summary>
    /// One achievement's platform ids, unlock threshold, and a local completion flag that stops
    /// repeated unlock calls.
    /// </summary>
    public class SocialAchievementData
    {
        public SocialAchievementType achievementType = SocialAchievementType.Size;

        public string achievementId;
        public string iOSId;
        public string androidId;

        public int completeValue;

        public bool isComplete = false;

        public SocialAchievementData(SocialAchievementType achievementType, string achievementId, string iOSId, string androidId, int completeValue)
        {
            this.achievementType = achievementType;
            this.achievementId = achievementId;
            this.iOSId = iOSId;
            this.androidId = androidId;
            this.completeValue = completeValue;
        }

        /// <summary>
        /// Compares the stat for this type with completeValue. On the first success it sets
        /// isComplete and unlocks achievementId; types without a case never unlock. StageStar reads
        /// Common.mainUserInfo rather than the userInfo parameter, and UpdateAchievementDatas
        /// passes that same object.
        /// </summary>
        public void UpdateDataValue(UserInfo userInfo)
        {
            if (isComplete == true)
            {
                return;
            }

            bool updateSync = false;
            switch (achievementType)
            {
                case SocialAchievementType.StageStar:
                    int totalStar = 0;
                    // Sums only positive star entries: stars {3, 0, -1, 2} give 5.
                    for (int i = 0; i < Common.mainUserInfo.stageStars.Length; i++)
                    {
                        if ((int)Common.mainUserInfo.stageStars[i] > 0)
                        {
                            totalStar += (int)Common.mainUserInfo.stageStars[i];
                        }
                    }

                    if (totalStar >= completeValue)
                    {
                        updateSync = true;
                    }
                    break;

                case SocialAchievementType.StageClear:
                    // Threshold tests are inclusive: a completeValue of 10 unlocks when the stage
                    // index reaches 10.
                    if ((int)userInfo.currentStageIndex >= completeValue)
                    {
                        updateSync = true;
                    }
                    break;

                case SocialAchievementType.EasyMultiWin:
                    if ((int)userInfo.multiEasyWinCount >= completeValue)
                    {
                        updateSync = true;
                    }
                    break;

                case SocialAchievementType.NormalMultiWin:
                    if ((int)userInfo.multiNormalWinCount >= completeValue)
                    {
                        updateSync = true;
                    }
                    break;

                case SocialAchievementType.HardMultiWin:
                    if ((int)userInfo.multiHardWinCount >= completeValue)
                    {
                        updateSync = true;
                    }
                    break;

                case SocialAchievementType.CrazyMultiWin:
                    if ((int)userInfo.multiCrazyWinCount >= completeValue)
                    {
                        updateSync = true;
                    }
                    break;

                case SocialAchievementType.HellMultiWin:
                    if ((int)userInfo.multiHellWinCount >= completeValue)
                    {
                        updateSync = true;
                    }
                    break;

                case SocialAchievementType.FirstScore:
                    if ((bool)userInfo.achievementFirstScore == true)
                    {
                        updateSync = true;
                    }
                    break;

                case SocialAchievementType.FirstMiss:
                    if ((bool)userInfo.achievementFirstMiss == true)
                    {
                        updateSync = true;
                    }
                    break;
            }

            // isComplete is set before the unlock call. After that this record does not call
            // UnlockAchievement again, unless ActionLoadAchievementsInfo overwrites the flag.
            if (updateSync == true)
            {
                isComplete = true;
                UM_GameServiceManager.Instance.UnlockAchievement(achievementId);
            }
        }

    }

    /// <summary>
    /// Lazily created by Instance on a new GameObject that persists across scene loads. Awake does
    /// not assign it, so a SocialManager placed in a scene is not the one Instance returns.
    /// </summary>
    private static SocialManager _instance;

    private Dictionary<string, SocialAchievementData> socialAchievementDatas = null;

    private string LEADERBOARD_NAME_1 = string.Empty;
    private string LEADERBOARD_NAME_2 = string.Empty;

    /// <summary>
    /// Becomes true after the first successful achievements load; later loads no longer overwrite
    /// isComplete.
    /// </summary>
    public bool isAchievemnetSync = false;

    public static SocialManager Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject managerObject = new GameObject("SocialManager");
                _instance = managerObject.AddComponent<SocialManager>();

                DontDestroyOnLoad(managerObject);
            }

            return _instance;
        }
    }

    /// <summary>
    /// Subscribes to the static load event. The handler reads socialAchievementDatas, which stays
    /// null until Initialize runs.
    /// </summary>
    void Awake()
    {
        UM_GameServiceManager.ActionAchievementsInfoLoaded += ActionLoadAchievementsInfo;
    }

    public void Initialize()
    {
        // Clears the existing achievements so repeated calls don't register them twice. The
        // dictionary is keyed by achievement name, so a duplicate name makes Add throw.
        UltimateMobileSettings.Instance.Achievements.Clear();

        socialAchievementDatas = new Dictionary<string, SocialAchievementData>();
        foreach (var achievementData in GameDataBase.GetInstance().achievementDatase)
        {
            socialAchievementDatas.Add((string)achievementData.name, new SocialAchievementData(achievementData.type, (string)achievementData.socialId, (string)achievementData.iosCode, (string)achievementData.aosCode, (int)achievementData.completeValue));
        }

        foreach (var data in socialAchievementDatas.Values)
        {
            UM_Achievement newAchievement = new UM_Achievement();

            newAchievement.id = data.achievementId;
            newAchievement.IOSId = data.iOSId;
            newAchievement.AndroidId = data.androidId;

            UltimateMobileSettings.Instance.AddAchievement(newAchievement);
        }


        UltimateMobileSettings.Instance.Leaderboards.Clear();

        // Only the first two leaderboards have their names stored. UpdateLeaderBoard uses index 0
        // for stage stars and index 1 for multiplayer wins.
        int index = 0;
        foreach (var tableData in GameDataBase.GetInstance().leaderboardDatase)
        {
            UM_Leaderboard newBoard = new UM_Leaderboard();
            newBoard.id = (string)tableData.name;
            newBoard.IOSId = (string)tableData.iosCode;
            newBoard.AndroidId = (string)tableData.aosCode;

            UltimateMobileSettings.Instance.AddLeaderboard(newBoard);

            if (index == 0)
            {
                LEADERBOARD_NAME_1 = (string)tableData.name;
            }
            else if (index == 1)
            {
                LEADERBOARD_NAME_2 = (string)tableData.name;
            }

            index++;
        }
    }

    private void ActionLoadAchievementsInfo(UM_Result res)
    {
        if (res.IsSucceeded == true && isAchievemnetSync == false)
        {
            foreach (var data in socialAchievementDatas.Values)
            {
                // An achievement counts as complete when its reported progress in steps is exactly
                // 1.
                data.isComplete = UM_GameServiceManager.Instance.GetAchievementProgressInSteps(data.achievementId) == 1;
            }

            isAchievemnetSync = true;
        }
    }

    /// <summary>
    /// The default Size means all achievements; any other type updates only the records of that
    /// type.
    /// </summary>
    public void UpdateAchievementDatas(SocialAchievementType socialAchievementType = SocialAchievementType.Size)
    {
        if (UM_GameServiceManager.Instance.ConnectionSate != UM_ConnectionState.CONNECTED)
        {
            return;
        }

        UserInfo userInfo = Common.mainUserInfo;
        if (userInfo == null)
        {
            return;
        }

        if (socialAchievementType == SocialAchievementType.Size)
        {
            foreach (var data in socialAchievementDatas.Values)
            {
                data.UpdateDataValue(userInfo);
            }
        }
        else
        {
            foreach (var data in socialAchievementDatas.Values)
            {
                if(data.achievementType != socialAchievementType)
                {
                    continue;
                }

                data.UpdateDataValue(userInfo);
            }
        }
    }

    public void UpdateLeaderBoard(GamePlayMode gamePlayMode)
    {
        if (UM_GameServiceManager.Instance.ConnectionSate != UM_ConnectionState.CONNECTED)
        {
            return;
        }

        // Single_Stage submits the positive star sum to the first leaderboard. Multi_0 submits the
        // total of the five multiplayer win counts to the second, for example 3+2+1+0+0 = 6. Other
        // modes submit nothing.
        if (gamePlayMode == GamePlayMode.Single_Stage)
        {
            int totalStar = 0;
            for (int i = 0; i < Common.mainUserInfo.stageStars.Length; i++)
            {
                if ((int)Common.mainUserInfo.stageStars[i] > 0)
                {
                    totalStar += (int)Common.mainUserInfo.stageStars[i];
                }
            }

            UM_GameServiceManager.Instance.SubmitScore(LEADERBOARD_NAME_1, totalStar);
        }
        else if (gamePlayMode == GamePlayMode.Multi_0)
        {
            int resultScore = 0;
            resultScore += (int)Common.mainUserInfo.multiEasyWinCount;
            resultScore += (int)Common.mainUserInfo.multiNormalWinCount;
            resultScore += (int)Common.mainUserInfo.multiHardWinCount;
            resultScore += (int)Common.mainUserInfo.multiCrazyWinCount;
            resultScore += (int)Common.mainUserInfo.multiHellWinCount;

            UM_GameServiceManager.Instance.SubmitScore(LEADERBOARD_NAME_2, resultScore);
        }
    }
}
