/*
 * Runs the Intro scene, where the game starts and restarts: it loads the data and the player, sets
 * up the platform managers, fetches the more-games list, finds the country, asks the GDPR consent
 * where it applies, and then goes on to the lobby.
 */
using UnityEngine;

public class IntroManager : MonoBehaviour
{
    public GDPRController gdprController;

    void Start()
    {
        bool isFirstStart = Common.mainUserInfo == null;

        Prefs.Initialize();
        GameDataBase.GetInstance().Initialize();
        GameDataBase.GetInstance().LoadData();
        Common.mainUserInfo = new UserInfo();
        Common.mainUserInfo.LoadData();
        LocalStringDatabase.Initialize(Common.GetSystemLanguage());

        // The managers live on across a restart (GameManager.GameRestart), so they are set up once.
        if (isFirstStart)
        {
            PlatformToolsManager.Instance.Initialize();
            FacebookManager.Instance.Initialize();
            AdMobMediationManager.Instance.Initialize();
            BillingManager.Instance.Initialize();
            VelrovoIABManager.Instance.Initialize();
            GameCloudSaveManager.Instance.Initialize();
            MoreGameManager.Instance.StartCoroutine(MoreGameManager.Instance.Initialize());
        }

        Common.GetGDPRCountryCode();
        Common.GetCountryCode();
        StartCoroutine(gdprController.Initialize(OnAgree, true));
    }

    void OnAgree()
    {
        Common.GetCountryCode();
        Application.LoadLevel("MainLobby");
    }
}
