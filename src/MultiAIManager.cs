/*
 * Supplies a random display name, country code and icon for an AI player, and holds two integer
 * counters, mybeforScore and targetNo. Initialize zeroes both counters, while Reset zeroes only
 * mybeforScore and leaves targetNo unchanged.
 */
using System;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using LitJson;



public class MultiAIManager : MonoBehaviour
{
	private static MultiAIManager _instance;
	/// <summary>
	/// This follows the same lazy-singleton pattern: it reuses a scene instance, or else creates a
	/// GameObject that persists across scene loads.
	/// </summary>
	public static MultiAIManager Instance
	{
		get
		{
			if (null == _instance)
			{
				//Find singleton GameObject
				_instance = (MultiAIManager) FindObjectOfType(typeof(MultiAIManager));

				//If find is failed Create new singleton GameObject
				if (!_instance)
				{
					//Create new GameObject
					GameObject container = new GameObject();
					container.name = "MultiAIManager";

					//Add ScriptComponent
					_instance = (MultiAIManager) container.AddComponent(typeof(MultiAIManager));

					//Never destroy singleton
					DontDestroyOnLoad(container);
				}
			}
			return _instance;
		}
	}


	public int mybeforScore;
	public int targetNo;

	/// <summary>
	/// There are 60 entries. "Aiden" and "Caden" each appear twice, so each is picked with a 2/60
	/// chance instead of 1/60.
	/// </summary>
	private string[] aiPlayerNames = {
		"Sophia", "Aiden",        "Emma",   "Aiden",    "Olivia",      "Liam",     "Ava",  "Lucas",
		"Mia",    "Noah",         "Zoe",    "Mason",    "Lily",        "Ethan",    "Emily","Caden",
		"Chloe", "Caden",         "Logan",  "Avery",     "Jack",       "Layla",    "Luke",  "Harper",
		"James", "Ella",          "Jayce",  "Amelia",    "Caleb",      "Riley",    "Aria",  "Carter",
		"Hailey", "Ryan",         "Hannah", "Oliver",    "Evelyn",     "Daniel",   "Adalyn","Henry",
		"Ellie", "Owen",          "Nora",   "Dylan",     "Grace",      "Isaac",    "Anna",  "Wyatt",
		"Sarah", "Andrew",        "Leah",   "Josha",     "Kylie",      "Eli",      "Mila",  "Claire",
		"David", "Samuel",        "Evan",   "Gavin"
	};

	private string[] aiPlayerCountryCodes = {"UN", "US"};

	public void Initialize()
	{
		mybeforScore = 0;
		targetNo = 0;
	}

	public void Reset()
	{
		mybeforScore = 0;
	}

	public string GetAIPlaterName()
	{
		string playerName= "Sophia";
		// Integer Random.Range excludes its upper bound, so the index always falls within the
		// array; the initial value is always overwritten.
		playerName = aiPlayerNames[UnityEngine.Random.Range(0, aiPlayerNames.Length)];
		return playerName;
	}

	public string GetAIPlaterCountryCode()
	{
		string playerCountryCode= "UN";
		playerCountryCode = aiPlayerCountryCodes[UnityEngine.Random.Range(0, aiPlayerCountryCodes.Length)];
		return playerCountryCode;
	}

	public Texture2D GetAIPlaterIcon()
	{
		Texture2D playerIcon = Common.ResourceLoad("Graphics/Texture/man_icon_red", FileType.prefab, true) as Texture2D;
		// The first load's result is discarded. The upper bound 10 is excluded, so the icon is one
		// of icon_0 through icon_9.
		playerIcon = Common.ResourceLoad("Graphics/Texture/GooglePlayerIcon/" + "icon_" + UnityEngine.Random.Range(0, 10), FileType.prefab, true) as Texture2D;
		return playerIcon;
	}
}
