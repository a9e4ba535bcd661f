/*
 * Holds game-wide tuning values and shared static state in one MonoBehaviour, so other code reads
 * prices, limits, colours and the current scene, users and stage from Common. Scene objects such
 * as the in-game manager, the cameras and the attach group are found on first access and cached in
 * static fields. ResourceLoad checks a pool keyed by path before falling back to Resources.Load,
 * and ReleaseObjectPool destroys and clears whatever the pool holds. The language comes from Prefs
 * or from the platform's language string and is then saved to Prefs. The country code comes from
 * GDPR data or an asynchronous locale request, with UN as the fallback.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// All members are static, so every value here is shared by the whole game rather than owned by one
/// instance of the component.
/// </summary>
public class Common : MonoBehaviour
{
    public static ScenePosition currentScene = ScenePosition.Intro;
    /// <summary>
    /// GetCountryCode writes countryCode into this object, so it must be assigned before that call
    /// whenever the country code is already known or no locale service exists.
    /// </summary>
    public static UserInfo mainUserInfo;
    public static UserInfo rivalUserInfo;
    public static StageData currentStageData;

    public static GamePlayMode gamePlayMode;

    public static int maxItemCount = 255; // * 255 byte

    public static int maxStageCount = 1000;
    public static int maxStageCountPerGroup = 15;
    public static float headShotIncValue = 4.0f;
    public static float heartShotIncValue = 2.0f;
    public static float contiComboLimitTime = 5.0f; // second


    /// <summary>
    /// Prize tiers indexed by betting number, from 0 to 4; GetMultiPlayBettingPrice charges half of
    /// the chosen tier, so index 1 costs 10000 / 2 = 5000.
    /// </summary>
    public static int[] multiPrize = new int[]{1000, 10000, 50000, 100000, 300000};
    /// <summary>
    /// Parallel to multiPrize by index, with one fee fraction per tier; index 0 carries no fee and
    /// index 2 works out to 50000 * 0.05 = 2500.
    /// </summary>
    public static float[] multiPrizeRentalFee = new float[]{0.0f, 0.02f, 0.05f, 0.05f, 0.05f,};
    public static float multiMaxTime = 20.0f;

    /// OPTION DESIGN
    public static int stageContinueCashValue = 150; // 후원하기에서 이어하기 비용
    public static int stageContinueAddBall = 6; // 이어하기시 공을 채워주는 갯수
    public static int stageContinueAddTime = 30; // 이어하기시 스킬 사용시간을 채워주는 갯수


    /// <summary>
    /// These are half of stageContinueAddBall and stageContinueAddTime.
    /// </summary>
    public static int ad_stageContinueAddBall = 3; // 이어하기시 공을 채워주는 갯수
    public static int ad_stageContinueAddTime = 15; // 이어하기시 스킬 사용시간을 채워주는 갯수


    // 구매 확률
    public static float apearBonusTargetPer = 12.0f;
    public static float apearCashTargetPer = 20.0f;


    // 탈의실에서 선택할 수 있는 옷 스킨, 머리의 색
    public static uint[] skinColors = {
                                         0xe7d7c6ff, // 흰
                                         0xfffbfbff, 
                                         0xc7b49fff,
                                         0x897562ff,
                                         0x6d5f4fff,
                                         0x473e35ff,
                                         0x1e1e1eff,}; // 검

    /// <summary>
    /// Has the same seven entries as skinColors, so an index that is valid for one list is valid
    /// for the other.
    /// </summary>
    public static uint[] hairColors = {
                                         0x535652ff,
                                         0x232524ff, 
                                         0x383124ff,
                                         0x1e3647ff,
                                         0x562a26ff,
                                         0xeaeaeaff,
                                         0xffe396ff,}; 
    // 탈의실 색상 변경시 코인으로 변경
    public static bool isSkinColorChangeCoin = false;
    public static int skinColorChangeCost = 750;
    public static bool isHairColorChangeCoin = true;
    public static int hairColorChangeCost = 60000; // 단계적으로 변경됨
    // 미니 게임으로 획득할 수 있는 FB의 코인 증가값
    public static int minigameAddGoldValue = 10;

    // 이벤트나 추천 이벤트로 날리는 다이아
    public static int initAddGoldPerUser = 30000;
    public static int initAddDiaPerUser = 100;

    // 메인 메뉴에서 FB(NEW)/노리개 수집 가이드 랜덤 출력 활성화 / 비활성화, 출력 가이드 확률
    public static bool isRandomShowedMainMenu = false;
    /// <summary>
    /// The three weights add up to 100.
    /// </summary>
    public static int[] randomShowMainMenuProbability = { 10, 40, 50 };

    // 패키지 광고가 보이는 확률
	public static int randomShowPackageProbability = 10;

    // Game locale
    public static string userCountryCode = "none";

	// MultiPlay Coin
	public static int multiEasyLimitCoin = 30000;
	public static int multiNomalLimitCoin = 300000;

    public static bool isMultiAIStart = false;
    public static int multiAIWaitingTime = 15;		// 15초

    public static int stageClearBonusCoinReward = 2; // 스테이지 클리어시 추가로 랜덤하게 주는 보석 갯수
    public static int showStageClearBonusCoinRewardButton = 29; // 29% 확률로

	// 로딩에서 대기 시간 (스킵 가능)
	public static int LoadingWaitingTime = 20;

    // GDPR Country Code
    public static string gdprCountryCode = "none";
    /// <summary>
    /// Only the shown assignment sets this, and GetGDPRCountryCode changes only gdprCountryCode and
    /// userCountryCode.
    /// </summary>
    public static bool isGDPRCountry = false;

    // MultiPlay Betting Price
    public static int multiStartNeedPrice = 0;

    #region Manager Objects

    /// <summary>
    /// Looks up the GameObject named InGameManager on first use and caches its component. If no
    /// such object exists, Find returns null and GetComponent throws. After the cached object is
    /// destroyed, Unity's null check is true again, so the next access looks it up anew.
    /// </summary>
    public static InGameManager InGmaeManager
    {
        get
        {
            if (null == _ingameManager)
            {
                _ingameManager = GameObject.Find("InGameManager").GetComponent<InGameManager>();
            }

            return _ingameManager;
        }
    }
    private static InGameManager _ingameManager;
    #endregion

    #region Camera Objects
    public static Camera MainCamera
    {
        get
        {
            // Works like InGmaeManager: it is found by object name once and found again after the
            // scene destroys it.
            if (null == _mainCamera) {
                _mainCamera = GameObject.Find("PlayerCamera").GetComponent<Camera>();
            }

            return _mainCamera;
        }
    }

    private static Camera _mainCamera;

    public static Camera MainUICamera
    {
        get
        {
            if (null == _mainUICamera)
            {
                // Finds the camera by the layer it renders, here the layer named UIMainCamera, not
                // by the name of its GameObject.
                _mainUICamera = NGUITools.FindCameraForLayer(LayerMask.NameToLayer("UIMainCamera"));
            }

            return _mainUICamera;
        }
    }
    private static Camera _mainUICamera;
    #endregion
    #region GameObject

    public static GameObject AttachTargetObject
    {
        get
        {
            if (null == _attachTargetObject)
            {
                _attachTargetObject = GameObject.Find("ObjectAttachGroups");
            }

            return _attachTargetObject;
        }
    }
    private static GameObject _attachTargetObject;
    #endregion

    #region Patch 전용 경로 

    public const string PatchFileTypeName = "";

    /**
     * Resource의 경로 
     */
    public const string GUIPrefabsDatapath = "Prefabs/GUI/";


    public static string PatchFileFullPathFromDisk
    {
        get
        {
            // Sits under the per-app writable storage folder, so downloaded attachments stay there
            // between runs.
            return Application.persistentDataPath + "/attachments";
        }
    }

    public static string PrePatchFileFullPathFromDisk
    {
        get
        {
            // A bare relative name with no base folder, unlike the other paths here.
            return "preattachments";
        }
    }

    public static string PatchAttachmentsFullPath
    {
        get
        {
            // Goes one level above the data folder, to an Attachments/android folder beside it.
            return Application.dataPath + "/../Attachments/android/";
        }
    }

    public static string ResourceAssetbundleFullPath
    {
        get
        {
            return Application.dataPath + "/Resource_Assetbundle/";
        }
    }

    public static bool IsEncryptDir(string pathFullName)
    {
        // Returns false when the path contains /Graphics, /Sounds, /Prefabs or /Movie anywhere,
        // and true for every other path. This is a case-sensitive substring test, so a path such
        // as /GraphicsOld/a also returns false.
        if (pathFullName.IndexOf("/Graphics") != -1 ||
            pathFullName.IndexOf("/Sounds") != -1 ||
            pathFullName.IndexOf("/Prefabs") != -1 ||
            pathFullName.IndexOf("/Movie") != -1)
        {
            return false;
        }
        return true;
    }

    #endregion
 #region Object Pool

    /** 오브젝트 풀 */
    private static Dictionary<string, UnityEngine.Object> _objectPool = new Dictionary<string, UnityEngine.Object>();

    /**
     * 오브젝트 풀을 리소스 릴리즈(이후 들어오는 ResourceLoad 는 Pool이 비어있으므로 로드할 것이다)
     */
    public static void ReleaseObjectPool()
    {
        // Destroys every pooled object before clearing the dictionary, so references held
        // elsewhere to these objects afterwards point at destroyed objects.
        foreach (var pool in _objectPool)
        {
            Destroy(pool.Value);
        }

        Debug.Log("Release ObjectPool (" + _objectPool.Count + ")");
        _objectPool.Clear();
    }

    /**
     * 리소스를 언로드한다. (Pool에서도 삭제함)
     */
    public static void ResourceUnload(string filePath)
    {
        UnityEngine.Object obj = null;

        // Removes the key only when it exists and maps to a non-null object; an unknown path
        // returns without any change. The object itself is not destroyed here.
        if (_objectPool.ContainsKey(filePath))
        {
            obj = _objectPool[filePath];
        }

        if (null == obj)
        {
            return;
        }

        _objectPool.Remove(filePath);

        filePath = null;
    }

    /**
     * Unity에서 쓰는 Resource 폴더 기반의 로드. Assetbundle 방식이 아니다.
    */
    public static UnityEngine.Object ResourceLoad(string filePath, FileType fileTypeforLoadEditor = FileType.prefab, bool isPool = true)
    {
        UnityEngine.Object obj = null;

        string key = filePath;

        // An object already pooled under this exact path is returned first. Otherwise
        // Resources.Load reads from a Resources folder and gives null when nothing exists at that
        // path. The loaded object is not added to the pool here, so every call that misses the
        // pool loads again.
        if (_objectPool.ContainsKey(key))
        {
            obj = _objectPool[key];
        }

        if (null == obj)
        {
            obj = UnityEngine.Resources.Load(filePath);
        }

        if (null != obj)
        {
            return obj;
        }

        return obj;
    }
    #endregion


    // 공용 유틸함수 

    public static string GetRandomCounty()
    {
        // The returned code can go straight to GetRandomName, which falls back to the UN list for
        // any code that has no list of its own.
        return CountryCodeDatabase.GetRandomA2Code();
    }

    public static string GetRandomName(string countryCode)
    {
        // Builds the name table on the first call and reuses it afterwards. The UN entry is a
        // single name: G followed by ten digits, each from 0 to 8 because the int overload of
        // Random.Range excludes its upper bound. Because the table is built only once, that name
        // stays the same for the whole run.
        if(tempNamesToCountry == null)
        {
            tempNamesToCountry = new Dictionary<string, string[]>();

            tempNamesToCountry["UN"] = new string[]{"G" + UnityEngine.Random.Range(0, 9) +
                                                                UnityEngine.Random.Range(0, 9) +
                                                                UnityEngine.Random.Range(0, 9) +
                                                                UnityEngine.Random.Range(0, 9) +
                                                                UnityEngine.Random.Range(0, 9) +
                                                                UnityEngine.Random.Range(0, 9) +
                                                                UnityEngine.Random.Range(0, 9) +
                                                                UnityEngine.Random.Range(0, 9) +
                                                                UnityEngine.Random.Range(0, 9) +
                                                                UnityEngine.Random.Range(0, 9)};

            tempNamesToCountry["US"] = new string[]{"Sophia", "Aiden", "Emma", "Aiden", "Olivia", "Liam", "Ava", "Lucas", "Mia", "Noah",
                                       "Zoe", "Mason", "Lily", "Ethan", "Emily", "Caden", "Chloe", "Caden", "Logan", "Avery", "Jack",
                                       "Layla", "Luke", "Harper", "James", "Ella", "Jayce", "Amelia", "Caleb", "Riley", "Aria", "Carter",
                                       "Hailey", "Ryan", "Hannah", "Oliver", "Evelyn", "Daniel", "Adalyn", "Henry", "Ellie", "Owen",
                                       "Nora", "Dylan", "Grace", "Isaac", "Anna", "Wyatt", "Sarah", "Andrew", "Leah", "Josha", "Kylie",
                                       "Eli", "Mila", "Claire", "David", "Samuel", "Evan", "Gavin"};

            tempNamesToCountry["KR"] = new string[]{"Adez", "Edach", "Kyna", "Rops", "Aidor", "Elron", "Lech", "Sant", "Andel", "Fine",
                                       "Licie", "Shal", "Arel", "Gard", "Lune", "Skyn", "Azur", "Gerr", "Lynis", "Tell", "Berge",
                                       "Grand", "Maide", "Thord", "Brig", "Gray", "Melis", "Tresa", "Cale", "Halo", "Moth", "Tvere",
                                       "Cine", "Hard", "Ogman", "Vacye", "Cono", "Heel", "Onnig", "Will", "Curin", "Hilda", "Ownah",
                                       "Wine", "Dagan", "Inth", "Passa", "Ebur", "Jorn", "Raus"};

            tempNamesToCountry["JP"] = new string[]{"みなと","大和","いつき", "尊","凛太郎", "そうし", "けい", "仁", "はやと", "大雅"
                                       ,"龍之介", "りょうま", "りゅう", "もとき", "数馬", "太子", "聖", "徳人", "たいすけ", "徳彦", "昌平",
                                       "きよひこ", "じょう", "平太", "成清","光秀", "あきら", "ともなり", "秀幸"};
        }

        // Starts from the UN list, so a country code without a list, such as FR, returns the one
        // UN name.
        string[] namesToReturn = tempNamesToCountry["UN"];;
        if(tempNamesToCountry.ContainsKey(countryCode))
        {
            if(tempNamesToCountry.ContainsKey(countryCode))
            {
                namesToReturn = tempNamesToCountry[countryCode];
            }

            // The int overload of Random.Range excludes its maximum, so the index runs from 0 to
            // Length - 1 and never overruns the array.
            return namesToReturn[UnityEngine.Random.Range(0, namesToReturn.Length)];
        }
        else
        {
            return namesToReturn[UnityEngine.Random.Range(0, namesToReturn.Length)];
        }
    }

    private static readonly string SECRET_KEY = "YOUR_SECRET_KEY";
    /// <summary>
    /// Stays null until the first GetRandomName call fills it. It is public, so lists can be added
    /// or replaced from outside this class.
    /// </summary>
    public static Dictionary<string, string[]> tempNamesToCountry;

    /// <summary>
    /// 시스템 (시스템 기본언어 or 게임내 선택한 언어) 언어 반환
    /// </summary>
    /// <returns></returns>
    public static LanguageType GetSystemLanguage()
    {
        // A stored language name is used first. An empty value falls through to the device
        // language, which is then saved, so later calls take the Prefs path.
        string lang = Prefs.GetString(PrefsKeys.Language, string.Empty);
        LanguageType langType = LanguageType.English;

        if (!string.IsNullOrEmpty(lang))
        {
            try
            {
                // Any exception from Parse resets the stored value to English, so the same bad
                // value is not read on the next call.
                langType = Assets.Scripts.Util.EnumUtil<LanguageType>.Parse(lang);
                return langType;
            }
            catch (Exception e)
            {
                Prefs.SetString(PrefsKeys.Language, LanguageType.English.ToString());
                return LanguageType.English;
            }
        }

        // 선언된 언어 타입이 아닌 경우 (1. 최초 디바이스 언어를 가져와서 적용)
        langType = GetDeviceLang();
        
        // Prefs 에 디바이스 언어 타입 저장
        Prefs.SetString(PrefsKeys.Language, langType.ToString());
        return langType;
    }

    /// <summary>
    /// 단말기 기본 언어 반환
    /// </summary>
    /// <returns></returns>
    public static LanguageType GetDeviceLang () 
    {
        LanguageType langType = LanguageType.English;

        // 안드로이드는 롤리팝 이하 버전에서는 Application.systemLanguage 가 잘못된 언어를 반환하므로
        // 안드로이드 팀에서 언어 반환을 수정하기로 함
        string deviceLang = PlatformToolsManager.GetCurrentLanguage();

        Debug.Log(">>>>>>>>>>>>>>>>>>>>>>>>>>> GetDeviceLang : " + deviceLang);

        // Prefixes are checked in this order, so en-US and en_GB both give English. zh-CN or zh_CN
        // gives Simplified Chinese, and any other zh form, such as zh-TW, gives Traditional.
        // Indonesian accepts both id and in_ID, and any unmatched string stays English.
        if(deviceLang.StartsWith("en"))
            langType = LanguageType.English;
        else if(deviceLang.StartsWith("ko"))
            langType = LanguageType.Korean;
        else if(deviceLang.StartsWith("ja"))
            langType = LanguageType.Japanese;
        else if(deviceLang.StartsWith("zh"))
        {
            if (deviceLang.StartsWith("zh-CN") || deviceLang.StartsWith("zh_CN")) 
                langType = LanguageType.Chinese_Simplified;
            else
                langType = LanguageType.Chinese_Traditional;
        }
        else if (deviceLang.StartsWith("pt"))
            langType = LanguageType.Portuguese;
        else if(deviceLang.StartsWith("es"))
            langType = LanguageType.Spanish;
        else if(deviceLang.StartsWith("id") || deviceLang.StartsWith("in_ID"))
            langType = LanguageType.Indonesian;
        else if(deviceLang.StartsWith("fr"))
            langType = LanguageType.French;
        else if(deviceLang.StartsWith("de"))
            langType = LanguageType.German;
        else if (deviceLang.StartsWith("it"))
            langType = LanguageType.Italian;
        else if (deviceLang.StartsWith("ru"))
            langType = LanguageType.Russian;
        else if (deviceLang.StartsWith("th"))
            langType = LanguageType.Thai;
        else if(deviceLang.StartsWith("tr"))
            langType = LanguageType.Turkish;
        else if(deviceLang.StartsWith("vi"))
            langType = LanguageType.Vietnamese;
        else if(deviceLang.StartsWith("hi"))
            langType = LanguageType.Hindi;
        else
            langType = LanguageType.English;

        Debug.Log(">>>>>>>>>>>>>>>>>>>>>>>>>>> GetDeviceLang : " + langType.ToString());
        return langType;
    }

    public static string GetDeviceLangByAds ()
    {
        string plugin = PlatformToolsManager.GetCurrentLanguage();
        
        string deviceLang = "us";

        Debug.Log(">>>>>>>>>>>>>>>>>>>>>>>>>>> GetDeviceLangByAds : " + plugin);
        
        // Uses the same prefix order as GetDeviceLang but returns a lowercase two-letter code. The
        // code is not always the language prefix: vi gives vn, hi gives in, and zh-TW gives tw.
        if(plugin.StartsWith("en"))
            deviceLang = "us";
        else if(plugin.StartsWith("ko"))
            deviceLang = "kr";
        else if(plugin.StartsWith("ja"))
            deviceLang = "jp";
        else if(plugin.StartsWith("zh"))
        {
            if (plugin.StartsWith("zh-CN") || plugin.StartsWith("zh_CN")) 
                deviceLang = "cn";
            else
                deviceLang = "tw";
        }
        else if (plugin.StartsWith("pt"))
            deviceLang = "pt";
        else if(plugin.StartsWith("es"))
            deviceLang = "es";
        else if(plugin.StartsWith("id") || plugin.StartsWith("in_ID"))
            deviceLang = "id";
        else if(plugin.StartsWith("fr"))
            deviceLang = "fr";
        else if(plugin.StartsWith("de"))
            deviceLang = "de";
        else if (plugin.StartsWith("it"))
            deviceLang = "it";
        else if (plugin.StartsWith("ru"))
            deviceLang = "ru";
        else if (plugin.StartsWith("th"))
            deviceLang = "th";
        else if(plugin.StartsWith("tr"))
            deviceLang = "tr";
        else if(plugin.StartsWith("vi"))
            deviceLang = "vn";
        else if(plugin.StartsWith("hi"))
            deviceLang = "in";
        else
            deviceLang = "us";

        Debug.Log(">>>>>>>>>>>>>>>>>>>>>>>>>>> GetDeviceLangByAds : " + deviceLang);
        return deviceLang;
    }

    /// <summary>
    /// 국가 코드 저장
    /// </summary>
    public static void GetCountryCode()
    {
        // There are three cases, depending on whether userCountryCode is still none. With a locale
        // service, it subscribes and requests the locale; OnLocaleLoaded later sets
        // userCountryCode but does not copy it into mainUserInfo, so a later call is needed for
        // that step. Without the service, it uses UN. Once a code is known, it just copies that
        // code.
        if (UM_Location.Instance != null && Common.userCountryCode == "none")
        {
            // Subscribing before GetLocale means a result delivered during the call itself is
            // still handled.
            UM_Location.OnLocaleLoaded += OnLocaleLoaded;
            UM_Location.Instance.GetLocale();
        }
        else if (UM_Location.Instance == null && Common.userCountryCode == "none")
        {
            Common.userCountryCode = "UN"; 
            Common.mainUserInfo.countryCode = userCountryCode;
        }
        else if (Common.userCountryCode != "none")
        {
            Common.mainUserInfo.countryCode = userCountryCode;
        }
    }

    public static void OnLocaleLoaded(UM_LocaleInfo locale)
    {
        // Unsubscribes first, so each subscription handles exactly one locale result.
        UM_Location.OnLocaleLoaded -= OnLocaleLoaded;

        // A null locale or an empty country code both fall back to UN.
        if (locale == null || string.IsNullOrEmpty(locale.CountryCode))
        {
            Common.userCountryCode = "UN";
        }
        else if (locale.CountryCode == string.Empty)
        {
            Common.userCountryCode = "UN";
        }
        else
        {
            Common.userCountryCode = locale.CountryCode;
        }
    }

    public static void GetGDPRCountryCode()
    {
        // Copies the GDPR country code into userCountryCode, or resets it to none when the code is
        // none or empty. In that case, a following GetCountryCode call asks the locale service, so
        // call this method first for its result to take effect.
        gdprCountryCode = PlatformToolsManager.Instance.GetGDPRCoumtryCode();
        if (gdprCountryCode == "none" || gdprCountryCode == string.Empty || gdprCountryCode == "" || gdprCountryCode == "")
        {
            userCountryCode = "none";
        }
        else
        {
            userCountryCode = gdprCountryCode;
        }
    }

    /// <summary>
    /// 배팅 가격 가져오기
    /// </summary>
    /// <param name="bettingNo">배팅 번호</param>
    public static int GetMultiPlayBettingPrice (int bettingNo = 0)
    {
        // Stores the price in multiStartNeedPrice as well as returning it. A negative number gives
        // 0, and numbers 0 to 4 give half of their multiPrize tier, so 4 gives 300000 / 2 =
        // 150000. A number past the last tier throws IndexOutOfRangeException.
        multiStartNeedPrice = 0;
        if (bettingNo < 0) return multiStartNeedPrice;

        multiStartNeedPrice = multiPrize[bettingNo] / 2;
        return multiStartNeedPrice;
    }

}
