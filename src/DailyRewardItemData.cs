/*
 * Pairs a reward type with its amount for one daily reward.
 */
using UnityEngine;

public class DailyRewardItemData {
	public RewardType itemType;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt value;
}
