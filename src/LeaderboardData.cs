/*
 * Describes one leaderboard: index, name, and separate iOS and Android codes.
 */
using UnityEngine;

public class LeaderboardData {
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt index = 0;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredString name = string.Empty;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredString iosCode = string.Empty;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredString aosCode = string.Empty;
}
