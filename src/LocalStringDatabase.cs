/*
 * Builds a key-to-text table from the localString JSON asset for a chosen language and serves
 * lookups from it through static methods. Initialize must run before lookups return real text.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using LitJson;

public class LocalStringDatabase : MonoBehaviour
{
  public static string NOT_FOUND_STRING { get { return "[STRING]"; } }
  private static Dictionary<string, string> languages;

  /// <summary>
  /// Starts from an empty table, then maps each StrKey to the column named after langType. If that
  /// read throws, the English column is used instead. It always returns true.
  /// </summary>
  public static bool Initialize(LanguageType langType)
  {
	if (languages == null)
      languages = new Dictionary<string, string>();
    else
	{
	  languages.Clear();
      languages = new Dictionary<string, string>();
    }

	TextAsset txt = Common.ResourceLoad("Data/localString", FileType.json, true) as TextAsset;
	JsonData jsonData = JsonMapper.ToObject(txt.text);

	// jsonData 구조 : root -> child -> sub child
	jsonData = jsonData["locallanguageData"];
	Debug.Log(string.Format("Start LanguageData. Total Count [{0}] (Data/locallanguageData)", jsonData.Count));

	for (int i = 0; i < jsonData.Count; i++)
	{
	  try
	  {
		languages[(string)jsonData[i]["StrKey"]] = (string)jsonData[i][langType.ToString()];
	  }
	  catch (Exception)
	  {
		languages[(string)jsonData[i]["StrKey"]] = (string)jsonData[i][LanguageType.English.ToString()];
	  }
	}

	Debug.Log(string.Format("Complete LanguageData. Total Count [{0}] (Data/locallanguageData).", jsonData.Count));
	return true;
  }

  /// <summary>
  /// A missing key, or a call before Initialize, gives NOT_FOUND_STRING. Literal backslash-n
  /// sequences become real line breaks.
  /// </summary>
  public static string GetString(string strKey)
  {
    string value = NOT_FOUND_STRING;

    if (languages != null && languages.ContainsKey(strKey))
      value = languages[strKey];

    return value.Replace("\\n", "\n");
  }

  /// <summary>
  /// Works like GetString but returns the key itself when no text is found.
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
}
