/*
 * Describes one achievement: index, name, type, a social id, separate iOS and Android codes, and
 * the value that completes it.
 */
using UnityEngine;

public class AchievementData {
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt index = 0;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredString name = string.Empty;
	/// <summary>
	/// The type starts as SocialAchievementType.Size until it is assigned.
	/// </summary>
	public SocialAchievementType type = SocialAchievementType.Size;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredString socialId = string.Empty;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredString iosCode = string.Empty;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredString aosCode = string.Empty;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt completeValue = 0;
}
