/*
 * Keeps a static list of country entries (numeric code, name, two-letter code, flag sprite name)
 * read from a JSON resource. Initialize must run before any lookup, because the lookups read the
 * list directly.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class CountryCodeData {
	public int nCode = 0;
	public string name = string.Empty;
	public string a2Code = string.Empty;
	public string spriteName = string.Empty;
}

public class CountryCodeDatabase : MonoBehaviour {

	static List<CountryCodeData> countryCodeDatas;

	/// <summary>
	/// Init by Data/iso3166-1
	/// </summary>
	public static bool Initialize() {
		try {
			TextAsset txtAsset = Common.ResourceLoad("Data/iso3166-1", FileType.json, true) as TextAsset;
			LitJson.JsonData jsData = LitJson.JsonMapper.ToObject(txtAsset.text);
			// The object passed in must hold a "countryCode" array.
			Initialize(jsData);
		}
		catch {
			throw;
		}

		return true;
	}


	public static bool Initialize(LitJson.JsonData jsData) {
		try {
			// Each call replaces the whole list. Every array element must have all four keys, or
			// the cast throws.
			countryCodeDatas = new List<CountryCodeData>();
			LitJson.JsonData jsCountryCode = jsData["countryCode"];

			Debug.Log(string.Format("Start CountryCodeData. Total Count [{0}] (Data/countryCode)", jsCountryCode.Count));


			for(int i = 0; i < jsCountryCode.Count; i++) {
				CountryCodeData countryCode = new CountryCodeData();
				countryCode.nCode		= (int)jsCountryCode[i]["nCode"];
				countryCode.name		= (string)jsCountryCode[i]["name"];
				countryCode.a2Code		= (string)jsCountryCode[i]["a2Code"];
				countryCode.spriteName = (string)jsCountryCode[i]["spriteName"];

				countryCodeDatas.Add(countryCode);
			}

			Debug.Log(string.Format("Complete CountryCodeData. Total Count [{0}] (Data/countryCode).", jsCountryCode.Count));
		}
		catch {
			throw;
		}

		return true;
	}

	/// <summary>
	/// Exact, case-sensitive match on the two-letter code; returns null when none matches.
	/// </summary>
	public static CountryCodeData GetCountryCodeData(string a2Code) {
		for(int i = 0; i < countryCodeDatas.Count; i++) {
			if(countryCodeDatas[i].a2Code == a2Code)
				return countryCodeDatas[i];
		}

		return null;
	}

	public static string GetRandomA2Code() {
		// An empty list makes the index access throw.
		int rIndex = Random.Range(0, countryCodeDatas.Count);
		return countryCodeDatas[rIndex].a2Code;
	}

	public static string GetNationalFlagName(string a2Code) {
		for(int i = 0; i < countryCodeDatas.Count; i++) {
			// The argument must equal the stored code, ignoring case. The first matching entry
			// wins, and "none" comes back when nothing matches.
			if(string.Equals(countryCodeDatas[i].a2Code, a2Code, System.StringComparison.OrdinalIgnoreCase))
				return countryCodeDatas[i].spriteName;
		}

		return "none";
	}
}
