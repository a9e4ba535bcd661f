/*
 * Keeps a single persistent GameManager that holds language settings, cross-promotion banner data
 * and the interstitial ad count. Awake reads the device and system languages, initializes country
 * codes and stops the screen from sleeping. GameRestart resets ads and game data and reloads the
 * Intro scene; cloud load completion uses it.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
	static GameManager _instance;
	public LanguageType deviceLanguage;
	public LanguageType defalutLanguage;
	public bool crossPromotionBannerShowed;
	public Texture2D crossPromotionBannerImage;
	public string crossPromotionBannerImage_url = string.Empty;
	public string crossPromotionBannerLink_url = string.Empty;
	public bool isFirstShowMoreGame;
	public int showedInterstitialAdCount;
	public MainMenu jumpSelectedLobbyMenuType;

	public static GameManager Instance
	{
		get
		{
			if (null == _instance)
			{
				_instance = FindObjectOfType(typeof(GameManager)) as GameManager;
				
				if (!_instance)
				{
					GameObject container = new GameObject();
					container.name = "GameManager";
					_instance = container.AddComponent(typeof(GameManager)) as GameManager;
					DontDestroyOnLoad(container);
				}
			}
			return _instance;
		}
	}
	
	void Awake()
	{
		deviceLanguage = Common.GetDeviceLang();
		defalutLanguage = Common.GetSystemLanguage();
		CountryCodeDatabase.Initialize();
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		jumpSelectedLobbyMenuType = MainMenu.SIZE;
	}

	public void GameRestart()
	{
		// Removes the banner and resets the ad count before the Intro scene reloads, so they start
		// fresh after a restart.
		AdMobMediationManager.Instance.DestroyBanner();
		showedInterstitialAdCount = 0;
		GameDataBase.GetInstance().Initialize();
		defalutLanguage = Common.GetSystemLanguage();

		Application.LoadLevel("Intro");
	}
}
