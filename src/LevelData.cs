/*
 * Pairs a level number with its experience value.
 */
using UnityEngine;

public class LevelData {
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt level;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt exp;
}
