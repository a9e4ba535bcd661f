/*
 * Flips one boolean setting stored in Prefs under settingOnOffType, which defaults to on when
 * nothing is stored. It shows the current state as a localized label and a tint on the child
 * sprite. For music and sound effects it also passes the new state to the sound manager.
 */
using UnityEngine;

using Assets.Scripts.Util;

public class SettingOnOffButton : MonoBehaviour {
	public PrefsKeys settingOnOffType;

	private bool isOn;

	public void OnSettingOnOffButton () {
		// Reads the stored value, defaulting to true, and inverts it. So the first press on a
		// setting that was never stored turns it off.
		isOn = !Prefs.GetBoolean(settingOnOffType, true);
		Prefs.SetBoolean(settingOnOffType, isOn);
		UpdateButton();

		switch (settingOnOffType) {
			case PrefsKeys.SettingBGM:
				SoundManager.Instance.SetEnableBGM(isOn);
			break;
			case PrefsKeys.SettingSFX:
				SoundManager.Instance.SetEnableSFX(isOn);
				// The button sound plays after the sound effects setting is applied, so it follows
				// the new state.
				SoundManager.Instance.PlaySFX("sys_button");
			break;
			// Vibrate only stores the preference here; nothing else is changed.
			case PrefsKeys.Vibrate:
				break;
		}		
	}

	void OnEnable () {
		UpdateButton(true);
	}

	public void UpdateButton (bool isOpen = false) {
		// The state is always read back from Prefs, so the label matches the stored value even if
		// it was changed elsewhere.
		isOn = Prefs.GetBoolean(settingOnOffType, true);

		string descLabel;
		if (isOn) {
			if (settingOnOffType == PrefsKeys.SettingBGM) {
				descLabel = StringDatabase.GetString("UI_BGM") + " " + StringDatabase.GetString("UI_SettingOn");
			} else if (settingOnOffType == PrefsKeys.SettingSFX) {
				descLabel = StringDatabase.GetString("UI_SFX") + " " + StringDatabase.GetString("UI_SettingOn");
			} else if (settingOnOffType == PrefsKeys.Vibrate) {
				descLabel = StringDatabase.GetString("UI_Vibrate") + " " + StringDatabase.GetString("UI_SettingOn");
			} else {
				// A key other than music, sound effects or vibrate gets an empty label but still
				// gets the tint.
				descLabel = string.Empty;
			}

			GetComponentInChildren<UISprite>().color = FMUtil.ColorPercentFromBinary(00, 202, 255, 224);
		} else {
			if (settingOnOffType == PrefsKeys.SettingBGM) {
				descLabel = StringDatabase.GetString("UI_BGM") + " " + StringDatabase.GetString("UI_SettingOff");
			} else if (settingOnOffType == PrefsKeys.SettingSFX) {
				descLabel = StringDatabase.GetString("UI_SFX") + " " + StringDatabase.GetString("UI_SettingOff");
			} else if (settingOnOffType == PrefsKeys.Vibrate) {
				descLabel = StringDatabase.GetString("UI_Vibrate") + " " + StringDatabase.GetString("UI_SettingOff");
			} else {
				descLabel = string.Empty;
			}
			GetComponentInChildren<UISprite>().color = FMUtil.ColorPercentFromBinary(116, 116, 116, 224);
		}
		GetComponentInChildren<UILabel>().text = descLabel;
	}
}
