/*
 * Names what an achievement counts; Size stands for all of them.
 */
public enum SocialAchievementType
{
    StageStar,
    StageClear,
    EasyMultiWin,
    NormalMultiWin,
    HardMultiWin,
    CrazyMultiWin,
    HellMultiWin,
    FirstScore,
    FirstMiss,
    Size
}
