/*
 * Holds a banner's icon name, two title lines, and store links for Google Play and the App Store.
 */
using UnityEngine;

public class CrossMainBannerData {
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredString	iconName;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredString	titleName_1;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredString	titleName_2;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredString	market_google_url;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredString	market_apple_url;
}
