/*
 * Describes one shop offer of diamonds or gold: base amount, bonus percent, price, local price
 * text, visibility and store item id.
 */
using UnityEngine;

public class ShopData {

	public enum ChargeType {
		_Dia, _Gold, _Size
	}

	public ChargeType type;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt index = 0;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt value = 0;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt bonus = 0;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt price = 0;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredString localPrice = string.Empty;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredBool isShow = false;

	public CodeStage.AntiCheat.ObscuredTypes.ObscuredString itemId = string.Empty;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt totalValue {
		get {
			// value * bonus / 100 is integer division, so the fraction is dropped before
			// FloorToInt. For example, value 155 and bonus 10 give 15, for a total of 170.
			return value + Mathf.FloorToInt(value * bonus / 100);
		}
	}
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt bonusValue {
		get {
			return Mathf.FloorToInt(value * bonus / 100);
		}
	}
}
