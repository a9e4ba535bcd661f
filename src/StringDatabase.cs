/*
 * Holds the localized strings from the languageData array of the main data asset in a static
 * key-to-text table. One Initialize overload loads and parses Data/data itself; the other takes an
 * already parsed root, which GameDataBase.LoadData passes in. Both pick the column named by
 * GameManager.Instance.defalutLanguage and fall back to English per entry.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using LitJson;

public class StringDatabase : MonoBehaviour
{
 	public static string NOT_FOUND_STRING { get { return "[STRING]"; } }

	private static Dictionary<string, string> languages;

	/// <summary>
	/// Replaces the table with a new one, so any earlier strings are dropped. It always returns
	/// true.
	/// </summary>
	public static bool Initialize()
	{
		languages = new Dictionary<string, string>();

		TextAsset txt = Common.ResourceLoad("Data/data", FileType.json, true) as TextAsset;
		JsonData jsonData = JsonMapper.ToObject(txt.text);

		// jsonData 구조 : root -> child -> sub child
		jsonData = jsonData["languageData"];
		Debug.Log(string.Format("Start LanguageData. Total Count [{0}] (Data/LanguageData)", jsonData.Count));

		for (int i = 0; i < jsonData.Count; i++)
		{
			try
			{
				// If reading this language's column throws, the catch stores the English text for
				// the same key.
				languages[(string)jsonData[i]["StrKey"]] = (string)jsonData[i][GameManager.Instance.defalutLanguage.ToString()];
			}
			catch (Exception)
			{
				languages[(string)jsonData[i]["StrKey"]] = (string)jsonData[i][LanguageType.English.ToString()];
			}
		}

		Debug.Log(string.Format("Complete LanguageData. Total Count [{0}] (Data/LanguageData).", jsonData.Count));
		return true;
	}

	/// <summary>
	/// Expects the document root, not the languageData array, because it selects that array itself.
	/// </summary>
	public static bool Initialize(JsonData data)
	{
		languages = new Dictionary<string, string>();

		// jsonData 구조 : root -> child -> sub child
		data = data["languageData"];
		Debug.Log(string.Format("Start LanguageData. Total Count [{0}] (Data/LanguageData)", data.Count));

		for (int i = 0; i < data.Count; i++)
		{
			try
			{
				languages[(string)data[i]["StrKey"]] = (string)data[i][GameManager.Instance.defalutLanguage.ToString()];
			}
			catch (Exception)
			{
				languages[(string)data[i]["StrKey"]] = (string)data[i][LanguageType.English.ToString()];
			}
		}

		Debug.Log(string.Format("Complete LanguageData. Total Count [{0}] (Data/LanguageData).", data.Count));
		return true;
	}

	/// <summary>
	/// A missing key or an uninitialized table gives NOT_FOUND_STRING. Literal backslash-n becomes
	/// a line break.
	/// </summary>
	public static string GetString(string strKey)
	{
		string value = NOT_FOUND_STRING;

		if (languages != null && languages.ContainsKey(strKey))
			value = languages[strKey];

		return value.Replace("\\n", "\n");
	}

	/// <summary>
	/// Returns the key itself when no translation exists. The same happens if the stored text
	/// equals NOT_FOUND_STRING.
	/// </summary>
	public static string GetStringOrOrgString(string strKey)
	{
		string value = NOT_FOUND_STRING;

		if (languages != null && languages.ContainsKey(strKey))
		  value = languages[strKey];

		if (value == NOT_FOUND_STRING)
		  return strKey;
		else
		  return value.Replace("\\n", "\n");
	}

	private void Start() { }

	private void Update() { }
}
