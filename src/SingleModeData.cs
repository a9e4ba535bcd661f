/*
 * Holds one single-mode entry: a distance span from distStart to distEnd, the stage prefab and map
 * scene names, bullet and time limits, and a stage limit.
 */
using UnityEngine;

public class SingleModeData {

	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt index;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt distStart;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt distEnd;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredString stagePrefName;

	public CodeStage.AntiCheat.ObscuredTypes.ObscuredString mapSceneName;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt limitBullet;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt limitTime;
	/// <summary>
	/// Wind strength is given as a range from windMin to windMax.
	/// </summary>
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat windMin;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat windMax;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt limitStage;

}
