using UnityEngine;

using System;

#if UNITY_IOS
using System.Runtime.InteropServices;
#elif UNITY_ANDROID
#endif

public class PlatformToolsManager : MonoBehaviour {

	private static PlatformToolsManager _instance;
	public static PlatformToolsManager Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = new GameObject ("PlatformToolsManager");
				_instance = go.AddComponent<PlatformToolsManager>();
				DontDestroyOnLoad (go);
			}
			return _instance;
		}
	}

	public bool isiPhoneXDevice;
	public string clientVersion = string.Empty;
	public string clientVersionCode = string.Empty;

	public void Initialize () {
		clientVersion = GetAppBundleVersion ();
		clientVersionCode = GetAppBuildCode ();

		isiPhoneXDevice = false;
    }

    public string GetAppBundleVersion () {
		return Application.version;
	}

	public string GetAppBuildCode () {
		string appBuildCode = string.Empty;

		#if UNITY_IOS
		return appBuildCode;
		#elif UNITY_ANDROID

		using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer") )
		{
			using (AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity")) {
				using (AndroidJavaObject obj_Context = obj_Activity.Call< AndroidJavaObject >("getApplicationContext")) {
					using (AndroidJavaObject obj_PackageManager = obj_Context.Call< AndroidJavaObject >("getPackageManager")) {
						using (AndroidJavaObject obj_PackageInfo = obj_PackageManager.Call< AndroidJavaObject>("getPackageInfo", obj_Context.Call<string>("getPackageName"), obj_PackageManager.GetStatic<int>("GET_ACTIVITIES"))) {
							appBuildCode = obj_PackageInfo.Get<int>("versionCode").ToString ();
						}
					}
				}
			}
		}

		return appBuildCode;
		#endif

		return appBuildCode;
	}

	public string GetAppBundleIdentifier () {
		string bundleIdentifier = string.Empty;
		
		#if UNITY_IOS
		return bundleIdentifier;
		#elif UNITY_ANDROID
		
		using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer") )
		{
			using (AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity")) {
				using (AndroidJavaObject obj_Context = obj_Activity.Call< AndroidJavaObject >("getApplicationContext")) {
					using (AndroidJavaObject obj_PackageManager = obj_Context.Call< AndroidJavaObject >("getPackageManager")) {
						using (AndroidJavaObject obj_PackageInfo = obj_PackageManager.Call< AndroidJavaObject>("getPackageInfo", obj_Context.Call<string>("getPackageName"), obj_PackageManager.GetStatic<int>("GET_ACTIVITIES"))) {
							bundleIdentifier = obj_Context.Call<string>("getPackageName");
						}
					}
				}
			}
		}
		
		return bundleIdentifier;
		#endif
		
		return bundleIdentifier;
	}

	public bool IsAppInstalled (string bundleID)
	{
		#if UNITY_IOS
		return true;
		#elif UNITY_ANDROID
		AndroidJavaObject launchIntent = null;
		using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer") )
		{
			using (AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity")) {
				using (AndroidJavaObject obj_Context = obj_Activity.Call< AndroidJavaObject >("getApplicationContext")) {
					using (AndroidJavaObject obj_PackageManager = obj_Context.Call< AndroidJavaObject >("getPackageManager")) {
						try {
							launchIntent = obj_PackageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", bundleID);
						}
						catch(Exception e) {
							Debug.Log ("exception" + e.Message);
						}
						if (launchIntent == null) {
							return false;
						}
						else {
							return true;
						}
					}
				}
			}
		}
		#endif

		return false;
	}

    public string GetDeviceUUID()
    {
        string dUUID = string.Empty;

        dUUID = System.Guid.NewGuid().ToString().ToUpper();

        return dUUID;
    }
    
    // get current language
    public static string GetCurrentLanguage()
    {
		string strCurrentLanguage = string.Empty;
	
		#if UNITY_IOS
	
		return strCurrentLanguage;
		#elif UNITY_ANDROID
	
		using(AndroidJavaClass cls_locale = new AndroidJavaClass("java.util.Locale"))
		{
			using(AndroidJavaObject obj_locale = cls_locale.CallStatic<AndroidJavaObject>("getDefault"))
			{
				strCurrentLanguage = obj_locale.Call<string>("toString");
			}
		}
	
		#endif
	
		return strCurrentLanguage;
    }

	public void OpenMoregame () {

        string installerID = string.Empty;
		using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer") )
		{
			using (AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity")) {
                using (AndroidJavaObject obj_Context = obj_Activity.Call<AndroidJavaObject>("getApplicationContext")) {
                    using (AndroidJavaObject obj_PackageManager = obj_Context.Call<AndroidJavaObject>("getPackageManager")) {

                        installerID = IsAppInstalled("com.android.vending") ? obj_PackageManager.Call<string>("getInstallerPackageName", new object[]{"com.android.vending"}) : string.Empty;

                        if (string.IsNullOrEmpty(installerID)) {

                            Application.OpenURL("http://play.google.com/store/apps/dev?id=0000000000000000000");
                        }
                        else {
                            using (AndroidJavaClass classURI = new AndroidJavaClass("android.net.Uri")) {
                                using (AndroidJavaObject objURI = classURI.CallStatic<AndroidJavaObject>("parse", "http://play.google.com/store/apps/dev?id=0000000000000000000")) {
                                    using (AndroidJavaObject objIntent = obj_PackageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", "com.android.vending")) {
                                        objIntent.Call<AndroidJavaObject> ("setAction", "android.intent.action.VIEW");
                                        objIntent.Call<AndroidJavaObject> ("addCategory", "android.intent.category.BROWSABLE");
                                        objIntent.Call<AndroidJavaObject> ("setData", objURI);
                                        obj_Activity.Call("startActivity", objIntent);
                                    }
                                }
                            }
                        }

                    }
				}
			}
		}
	}

	public static string GetDeviceModelName () {
		string deviceModelName = string.Empty;

		#if UNITY_IOS

		#elif UNITY_ANDROID

		#endif

		return deviceModelName;
	}

    public string GetGDPRCoumtryCode()
    {
        string countryInfo = "none";
        using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
        using (AndroidJavaObject tmObjClass = obj_Activity.Call<AndroidJavaObject>("getSystemService", "phone"))
        {
            countryInfo = tmObjClass.Call<string>("getNetworkCountryIso");
        }
        return countryInfo;
    }


}
