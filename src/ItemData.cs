/*
 * Holds one item's name, gold and diamond prices, level limit, package flag and its power, curve
 * and accuracy stats, stored in Anti-Cheat Toolkit obscured types.
 */
using UnityEngine;


public class ItemData {
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt index;

	public CodeStage.AntiCheat.ObscuredTypes.ObscuredString name;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt gold;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt dia;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt limitLevel;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredBool isPackage = false;

	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt power;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt curved;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt accuracy;
}
