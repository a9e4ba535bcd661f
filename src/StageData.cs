/*
 * Holds one stage's settings: its group, map scene, three score thresholds, three gold rewards, an
 * experience reward, and ball and time limits. All fields use Anti-Cheat Toolkit obscured types,
 * so values are kept encoded in memory.
 */
using UnityEngine;

public class StageData {
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt index;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt group;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredString mapSceneName;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt score0;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt score1;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt score2;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt rewardGold0;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt rewardGold1;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt rewardGold2;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt rewardExp;


	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt limitBall;			// 사용가능한 볼 갯수
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt limitTime;			// 시간내에 정해진 점수를 수송해야함
}
