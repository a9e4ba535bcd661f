/*
 * Describes a stage group: its index, display name, required star total and flag name.
 */
using UnityEngine;

public class StageGroupData {
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt index;
	
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredString groupName;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt clearStarCount;	// 개별 스테이지 아닌 그룹별로 클리어 해야되는 별 갯수
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredString flagName;		// 해당 그룹 대륙 국기 이름
}
