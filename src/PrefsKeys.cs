/*
 * Names the values the game keeps in Prefs.
 */
public enum PrefsKeys
{
    Language,
    SettingBGM,
    SettingSFX,
    Vibrate,
    isFirstPlay,
    isFirstMini,
    isFirstPVP,
    ReviewPopupShowCount,
    PackageTodayNoShow,
    is_GDPR_EU_Country,
    isAgreeGDPR
}
