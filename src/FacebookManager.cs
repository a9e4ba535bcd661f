/*
 * Sets up the Facebook SDK and logs analytics events from a singleton component kept across scene
 * loads. Initialize starts the SDK, or only activates the app if the SDK is already set up. The
 * logging methods send events with fixed or caller-given parameters through the same SDK.
 */
using Facebook.Unity;
using System.Collections.Generic;
using UnityEngine;

public class FacebookManager : MonoBehaviour
{
	private static FacebookManager _instance;

	public static FacebookManager Instance
	{
		get
		{
			if (null == _instance)
			{
				_instance = Object.FindObjectOfType<FacebookManager>();
				if (!_instance)
				{
					GameObject container = new GameObject("FacebookManager");
					_instance = (container.AddComponent(typeof(FacebookManager)) as FacebookManager);
					Object.DontDestroyOnLoad(container);
				}
			}
			return _instance;
		}
	}

	public void Initialize()
	{
		if (!FB.IsInitialized)
		{
			// OnHideUnity is passed to the SDK and pauses game time while the game is hidden.
			FB.Init(InitCallback, OnHideUnity);
		}
		else
		{
			FB.ActivateApp();
		}
	}

	private void InitCallback()
	{
		if (FB.IsInitialized)
		{
			FB.ActivateApp();
		}
		else
		{
			Debug.Log("Failed to Initialize the Facebook SDK");
		}
	}

	private void OnHideUnity(bool isGameShown)
	{
		if (!isGameShown)
		{
			Time.timeScale = 0f;
		}
		else
		{
			Time.timeScale = 1f;
		}
	}

	public void LogAppEvent(string type, string name, string desc, bool Success)
	{
		Dictionary<string, object> parameters = new Dictionary<string, object>
		{
			{
				"fb_content_id",
				name
			},
			{
				"fb_description",
				desc
			},
			{
				"fb_success",
				Success
			}
		};
		FB.LogAppEvent(type, null, parameters);
	}

	public void LogAppEventMini()
	{
		string eventName = string.Empty;
		// The flag defaults to true and is cleared before the event is sent, so the event goes out
		// at most once per stored preferences.
		if (Prefs.GetBoolean(PrefsKeys.isFirstMini, true))
		{
			eventName = "Mini";
			Prefs.SetBoolean(PrefsKeys.isFirstMini, false);
		}
		if (eventName != string.Empty)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>
		{
			{
				"fb_content_id",
				"MiniMode"
			},
			{
				"fb_description",
				string.Empty
			},
			{
				"fb_success",
				"True"
			}
		};
			FB.LogAppEvent(eventName, null, parameters);
		}
	}

	public void LogAppEventBattle(GamePlayMode gamePlayMode)
	{
		string eventName = string.Empty;
		// Only modes from Multi_0 to Multi_4 in enum order count, and like the mini event it is
		// sent only once.
		if (gamePlayMode >= GamePlayMode.Multi_0 && gamePlayMode <= GamePlayMode.Multi_4 && Prefs.GetBoolean(PrefsKeys.isFirstPVP, true))
		{
			eventName = "PVP";
			Prefs.SetBoolean(PrefsKeys.isFirstPVP, false);
		}
		if (eventName != string.Empty)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>
		{
			{
				"fb_content_id",
				"OnlineMode"
			},
			{
				"fb_description",
				gamePlayMode.ToString()
			},
			{
				"fb_success",
				"True"
			}
		};
			FB.LogAppEvent(eventName, null, parameters);
		}
	}

	public void LogAppEventBuyItem(string shopType, string type, string itemName, float price)
	{
		// shopType is used as a parameter key, not as a value, and price is passed as the event's
		// value.
		Dictionary<string, object> parameters = new Dictionary<string, object>
		{
			{
				shopType,
				itemName
			},
			{
				"Type",
				type
			}
		};
		FB.LogAppEvent("fb_mobile_spent_credits", price, parameters);
	}

	public void LogPurchase(string type, string name, float priceAmount, string priceCurrency)
	{
		// type is used as the parameter key, with name as its value.
		Dictionary<string, object> parameters = new Dictionary<string, object>
		{
			{
				type,
				name
			}
		};
		FB.LogPurchase(priceAmount, priceCurrency, parameters);
	}
}
