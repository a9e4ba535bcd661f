/*
 * Plays the background music and sound effects by name, unless the player turned them off in the
 * settings (SettingBGM, SettingSFX) or they are muted for a while, as during an ad.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    private static SoundManager _instance;

    public static SoundManager Instance
    {
        get
        {
            if (null == _instance)
            {
                _instance = FindObjectOfType<SoundManager>();
                // Same lazy lookup as LoginManager: found in the scene or created on a GameObject
                // kept across scene loads.
                if (!_instance)
                {
                    GameObject container = new GameObject("SoundManager");
                    _instance = container.AddComponent<SoundManager>();
                    DontDestroyOnLoad(container);
                }
            }
            return _instance;
        }
    }

    public BGMSound currentBGM;
    public string lastSFX = string.Empty;
    public List<string> loopSFX = new List<string>();

    private bool isEnableBGM;
    private bool isEnableSFX;
    private bool isPlayBGM;

    /// <summary>
    /// Both settings default to on when never saved; SetEnableBGM and SetEnableSFX change only
    /// these flags and do not write Prefs.
    /// </summary>
    void Awake()
    {
        isEnableBGM = Prefs.GetBoolean(PrefsKeys.SettingBGM, true);
        isEnableSFX = Prefs.GetBoolean(PrefsKeys.SettingSFX, true);
    }

    /// <summary>
    /// The track is recorded even while BGM is off, so IsPlayBGM reports it again once
    /// SetEnableBGM(true) is called.
    /// </summary>
    public void PlayBGM(BGMSound bgm)
    {
        currentBGM = bgm;
        isPlayBGM = true;
    }

    public void StopBGM()
    {
        isPlayBGM = false;
    }

    public bool IsPlayBGM()
    {
        return isPlayBGM && isEnableBGM;
    }

    public void SetEnableBGM(bool isEnable)
    {
        isEnableBGM = isEnable;
    }

    public void SetEnableSFX(bool isEnable)
    {
        isEnableSFX = isEnable;
        // Turning SFX off forgets every looping name, so they do not come back when SFX is turned
        // on again.
        if (!isEnable)
        {
            loopSFX.Clear();
        }
    }

    public void PlaySFX(string sfxName, float delay = 0f, bool isLoop = false, float volume = 1f)
    {
        // With SFX off nothing is recorded, so lastSFX keeps the previous name.
        if (!isEnableSFX)
        {
            return;
        }

        lastSFX = sfxName;
        // A looping name is listed once; a repeat request for the same loop is ignored.
        if (isLoop && !loopSFX.Contains(sfxName))
        {
            loopSFX.Add(sfxName);
        }
    }

    public void StopSFX(string sfxName)
    {
        // Stopping a name that is not looping leaves the list unchanged.
        loopSFX.Remove(sfxName);
    }
}
