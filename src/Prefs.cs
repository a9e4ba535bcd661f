/*
 * Keeps the game's settings and flags in PlayerPrefs under the names of PrefsKeys.
 */
using UnityEngine;

public class Prefs
{
    /// <summary>
    /// Only flushes PlayerPrefs to storage; none of the setters below call Save themselves.
    /// </summary>
    public static void Initialize()
    {
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Stored as 1 or 0; any stored value other than 1 reads as false, and a missing key returns
    /// the default, so GetBoolean(key, true) on a new install gives true.
    /// </summary>
    public static bool GetBoolean(PrefsKeys key, bool defaultValue = false)
    {
        return PlayerPrefs.GetInt(key.ToString(), defaultValue ? 1 : 0) == 1;
    }

    public static void SetBoolean(PrefsKeys key, bool value)
    {
        PlayerPrefs.SetInt(key.ToString(), value ? 1 : 0);
    }

    /// <summary>
    /// The key is the PrefsKeys member's name, so renaming a member loses the value stored under
    /// it.
    /// </summary>
    public static int GetInt(PrefsKeys key, int defaultValue = 0)
    {
        return PlayerPrefs.GetInt(key.ToString(), defaultValue);
    }

    public static void SetInt(PrefsKeys key, int value)
    {
        PlayerPrefs.SetInt(key.ToString(), value);
    }

    public static string GetString(PrefsKeys key, string defaultValue = "")
    {
        return PlayerPrefs.GetString(key.ToString(), defaultValue);
    }

    public static void SetString(PrefsKeys key, string value)
    {
        PlayerPrefs.SetString(key.ToString(), value);
    }
}
