/*
 * Decides whether the player must give GDPR consent and shows the consent panel for either the
 * intro or the settings screen. Initialize runs as a coroutine. It checks Common.gdprCountryCode
 * against a list of European codes, or asks a web server when the code is unknown, and stores the
 * result in Prefs and Common.isGDPRCountry. If consent has not yet been given, a panel opens;
 * otherwise PassGDPR runs. Agreeing and passing both end in the onAgree callback, while declining
 * on the intro clears the stored consent and ends the app.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

public class GDPRController : MonoBehaviour
{
    public UILabel debugLabel;
    public GameObject introGDPRCheckObject;
    public GameObject settingGDPRCheckObject;
    public GameObject settingGDPRAppCloseObject;

    public GameObject loadingUI;

    public GameObject introCloseButton;
    public GameObject settingCloseButton;

    /// <summary>
    /// Invoked both after agreement and when no consent is needed, so callers continue the same way
    /// in either case.
    /// </summary>
    public System.Action onAgree;

    public bool isIntro = false;

    /// <summary>
    /// Two-letter country codes, compared case-insensitively against Common.gdprCountryCode.
    /// </summary>
    private string[] gdprCountryCodes = new string[]
    { "gr", "nl", "dk", "de", "lv", "ro", "lu", "lt", "mt", "be", "bg", "se", "es", "sk", "si", "ie", "ee", "gb", "at", "it", "cz", "hr", "cy", "pt", "pl", "fr", "fi", "hu", "is", "li", "no" };

    /// <summary>
    /// The three consent panels and the debug label start hidden; the debug lines below write only
    /// while the label is active.
    /// </summary>
    void Awake()
    {
        debugLabel.gameObject.SetActive(false);

        introGDPRCheckObject.SetActive(false);
        settingGDPRCheckObject.SetActive(false);
        settingGDPRAppCloseObject.SetActive(false);
    }

    public IEnumerator Initialize(System.Action onAgree, bool isIntro)
    {
        this.onAgree = onAgree;
        this.isIntro = isIntro;

        // Uses a longer delay on the intro screen before the check starts.
        if (isIntro)
        {
            yield return new WaitForSeconds(1f);
        }
        else
        {
            yield return new WaitForSeconds(0.1f);
        }

        // Uses the lobby's loading overlay when the lobby exists, otherwise this object's; the
        // hide calls follow the same rule.
        if (MainLobbyManager._instance != null)
        {
            MainLobbyManager._instance.loadingUI.SetActive(true);
        }
        else
        {
            loadingUI.SetActive(true);
        }

        bool isStartGDPR = false;

        // "none", "UN" and empty count as unknown and defer to the web check, which finishes the
        // flow itself.
        if (Common.gdprCountryCode == "none" ||
            Common.gdprCountryCode == "UN" ||
            Common.gdprCountryCode == string.Empty ||
            Common.gdprCountryCode == string.Empty)
        {
            if (debugLabel.gameObject.activeInHierarchy)
            {
                debugLabel.text += "\nNone GDPR Country Code, Start Check EU Web Server : " + Common.gdprCountryCode;
            }
            StartCoroutine(CheckEUWebServer());
        }
        else
        {
            for (int i = 0; i < gdprCountryCodes.Length; i++)
            {
                if (gdprCountryCodes[i].Equals(Common.gdprCountryCode, System.StringComparison.OrdinalIgnoreCase))
                {
                    isStartGDPR = true;
                    break;
                }
            }

            yield return new WaitForSeconds(0.1f);

            if (debugLabel.gameObject.activeInHierarchy)
            {
                debugLabel.text += "\nCheck GDPR Country Code : " + Common.gdprCountryCode + " , " + isStartGDPR.ToString();
            }

            // EU: the consent panel opens unless consent was already given. Not EU: the result is
            // stored as false and the flow passes straight through.
            if (isStartGDPR)
            {
                Prefs.SetBoolean(PrefsKeys.is_GDPR_EU_Country, true);

                Common.isGDPRCountry = true;

                if (!Prefs.GetBoolean(PrefsKeys.isAgreeGDPR))
                {
                    OnStartGDPRCheck(isIntro);
                }
                else
                {
                    PassGDPR();
                }
            }
            else
            {
                Prefs.SetBoolean(PrefsKeys.is_GDPR_EU_Country, false);
                PassGDPR();
            }
        }
    }

    /// <summary>
    /// Hides loading and shows the intro or settings variant; both close buttons are enabled.
    /// </summary>
    public void OnStartGDPRCheck(bool isIntro)
    {
        this.isIntro = isIntro;

        if (MainLobbyManager._instance != null)
        {
            MainLobbyManager._instance.loadingUI.SetActive(false);
        }
        else
        {
            loadingUI.SetActive(false);
        }

        if (isIntro)
        {
            introGDPRCheckObject.SetActive(true);
            settingGDPRCheckObject.SetActive(false);
        }
        else
        {
            introGDPRCheckObject.SetActive(false);
            settingGDPRCheckObject.SetActive(true);
        }

        introCloseButton.SetActive(true);
        settingCloseButton.SetActive(true);
    }

    /// <summary>
    /// Stores consent before calling onAgree, so later Initialize runs pass without the panel.
    /// </summary>
    public void OnAgrre()
    {
        if (introGDPRCheckObject.activeInHierarchy)
        {
            introGDPRCheckObject.SetActive(false);
        }

        if (settingGDPRCheckObject.activeInHierarchy)
        {
            settingGDPRCheckObject.SetActive(false);
        }

        Prefs.SetBoolean(PrefsKeys.isAgreeGDPR, true);

        if (onAgree != null)
        {
            onAgree();
        }
    }

    /// <summary>
    /// On the intro screen, declining ends the app; in settings, it first opens a confirmation
    /// panel.
    /// </summary>
    public void OnDisagree()
    {
        if (isIntro)
        {
            AppQuit();
        }
        else
        {
            settingGDPRAppCloseObject.SetActive(true);
        }
    }

    public void OnCloseSettingGDPRCheckObject()
    {
        if (settingGDPRCheckObject.activeInHierarchy)
        {
            settingGDPRCheckObject.SetActive(false);
        }
    }

    public void OnClickAppQuit()
    {
        AppQuit();
    }

    public void OnClickCloseAppQuit()
    {
        settingGDPRAppCloseObject.SetActive(false);
    }

    public void PassGDPR()
    {
        if (MainLobbyManager._instance != null)
        {
            MainLobbyManager._instance.loadingUI.SetActive(false);
        }
        else
        {
            loadingUI.SetActive(false);
        }

        if (introGDPRCheckObject.activeInHierarchy)
        {
            introGDPRCheckObject.SetActive(false);
        }
        if (settingGDPRCheckObject.activeInHierarchy)
        {
            settingGDPRCheckObject.SetActive(false);
        }

        if (onAgree != null)
        {
            onAgree();
        }
    }

    public void OnClickLearnMoreButton()
    {
        Application.OpenURL("http://gdprinfo.example:33364/GdprServer/aosdesc.html");
    }

    /// <summary>
    /// Polls each frame and gives up after 3 seconds of accumulated frame time, about 181 frames at
    /// 60 fps.
    /// </summary>
    IEnumerator CheckEUWebServer()
    {
        string url = "http://gdprinfo.example:33364/GdprServer/euip.aspx";

        float timer = 0;
        float timeOut = 3;
        bool failed = false;

        WWW www = new WWW(url);
        do
        {
            if (timer > timeOut)
            {
                failed = true;
                break;
            }

            timer += Time.deltaTime;
            yield return null;
        }
        while (!www.isDone);

        // A timeout or error is treated as an EU location, so the consent panel shows when consent
        // is missing.
        if (failed || !string.IsNullOrEmpty(www.error))
        {
            UnityEngine.Debug.LogError("www.error=" + www.error);

            if (debugLabel.gameObject.activeInHierarchy)
            {
                debugLabel.text += "\nChecked EU Web Server WWW error OR TimeOut";
            }

            www.Dispose();

            Common.isGDPRCountry = true;

            Prefs.SetBoolean(PrefsKeys.is_GDPR_EU_Country, true);

            if (!Prefs.GetBoolean(PrefsKeys.isAgreeGDPR))
            {
                OnStartGDPRCheck(isIntro);
            }
            else
            {
                PassGDPR();
            }

            yield break;
        }

        if (debugLabel.gameObject.activeInHierarchy)
        {
            debugLabel.text += "\nChecked EU Web Server : " + www.text;
        }

        // Only the exact reply Y marks an EU location; any other text counts as outside.
        if (www.text == "Y")
        {
            Common.isGDPRCountry = true;

            Prefs.SetBoolean(PrefsKeys.is_GDPR_EU_Country, true);

            if (!Prefs.GetBoolean(PrefsKeys.isAgreeGDPR))
            {
                OnStartGDPRCheck(isIntro);
            }
            else
            {
                PassGDPR();
            }
        }
        else
        {
            Common.isGDPRCountry = false;
            Prefs.SetBoolean(PrefsKeys.is_GDPR_EU_Country, false);
            PassGDPR();
        }

        www.Dispose();
    }

    /// <summary>
    /// Handles the back key only on the intro screen, ignores it while a loading overlay shows, and
    /// passes it to an open dialog first. With no dialog and the intro panel up, it declines and
    /// quits.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (isIntro)
            {
                if (MainLobbyManager._instance != null && MainLobbyManager._instance.loadingUI.gameObject.activeInHierarchy)
                {
                    return;
                }
                else if (loadingUI.gameObject.activeInHierarchy)
                {
                    return;
                }

                DialogController dialog = (DialogController)GameObject.FindObjectOfType(typeof(DialogController));

                if (dialog != null)
                {
                    dialog.AndroidBackKey();
                }
                else
                {
                    if (introGDPRCheckObject.activeInHierarchy)
                    {
                        SoundManager.Instance.PlaySFX("sys_back_button");

                        AppQuit();
                    }
                }
            }
        }
    }

    public void AppQuit()
    {
        StartCoroutine(OnConfirmAppQuit());
    }

    /// <summary>
    /// Clears the stored consent so the panel shows on the next check, shows loading for half a
    /// second, then ends the process.
    /// </summary>
    IEnumerator OnConfirmAppQuit()
    {
        Prefs.SetBoolean(PrefsKeys.isAgreeGDPR, false);

        if (MainLobbyManager._instance != null)
        {
            MainLobbyManager._instance.loadingUI.SetActive(true);
        }
        else
        {
            loadingUI.SetActive(true);
        }

        yield return new WaitForSeconds(0.5f);

        if (MainLobbyManager._instance != null)
        {
            MainLobbyManager._instance.loadingUI.SetActive(false);
        }
        else
        {
            loadingUI.SetActive(false);
        }

        foreach (ProcessThread pt in Process.GetCurrentProcess().Threads)
            pt.Dispose();

        System.Diagnostics.Process.GetCurrentProcess().Kill();
        Application.Quit();
    }
}
