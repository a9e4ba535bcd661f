/*
 * Describes one purchasable package. It lists reward amounts for gold, cash, glasses, top, bottom,
 * socks, shoes and ball, then its integer price, local price text, visibility, store item id,
 * purchase count limit and a non-consumable flag. Every field starts at zero, empty or false, so
 * unset rewards grant nothing.
 */
using UnityEngine;

public class PackageData {
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt index = 0;

	// // // // // // Package Reward Value
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt goldvalue = 0;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt cashvalue = 0;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt glassesvalue = 0;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt topvalue = 0;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt bottomvalue = 0;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt socksvalue = 0;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt shoesvalue = 0;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt ballvalue = 0;
	// // // // // // Package Reward Value

	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt price = 0;
	/// <summary>
	/// localPrice holds display text kept separately from the integer price.
	/// </summary>
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredString localPrice = string.Empty;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredBool isShow = false;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredString itemId = string.Empty;

	// 1회 구매가능 갯수
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt purchasePossibleCount = 0;

	// 재소비?
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredBool isNonConsume = false;
}
