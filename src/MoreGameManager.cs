/*
 * Fetches a JSON feed of promoted games from GameDataBase's moreGameURL, then decides whether and
 * which packages to offer using a rate roll and per-package country lists. The Initialize
 * coroutine does all of the work in order: it parses the feed, then loads six popup images, then
 * loads one icon for each package it kept. Each image is read from a disk cache under
 * Common.PatchFileFullPathFromDisk, or downloaded and written there if no cached file exists.
 * Callers run it as a coroutine and should read the textures and moreGamePackages only after
 * isDownloadComplete becomes true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using LitJson;

public class MoreGameManager : MonoBehaviour
{
	private static MoreGameManager _instance;
	/// <summary>
	/// This is a lazy singleton: it reuses a MoreGameManager found in the scene, or else creates a
	/// new GameObject for it. Only a newly created instance is marked DontDestroyOnLoad; an
	/// instance found in the scene keeps its own lifetime.
	/// </summary>
	public static MoreGameManager Instance
	{
		get
		{
			if (null == _instance)
			{
				//Find singleton GameObject
				_instance = (MoreGameManager) FindObjectOfType(typeof(MoreGameManager));

				//If find is failed Create new singleton GameObject
				if (!_instance)
				{
					//Create new GameObject
					GameObject container = new GameObject();
					container.name = "MoreGameManager";

					//Add ScriptComponent
					_instance = (MoreGameManager) container.AddComponent(typeof(MoreGameManager));

					//Never destroy singleton
					DontDestroyOnLoad(container);
				}
			}
			return _instance;
		}
	}

	public Texture2D mainBGTexture;
	public Texture2D closeBGTexture;
	public Texture2D moreBGTexture;
	public Texture2D startBGTexture;
	public Texture2D itemBackBGTexture;
	public Texture2D gotItTexture;

	/// <summary>
	/// These URLs are set only when the rate roll passes, and Initialize does not clear them first.
	/// A later run whose feed fails or whose roll misses therefore loads images from whatever URLs
	/// an earlier run stored.
	/// </summary>
	public string mainBG_URL;
	public string gotIt_URL;
	public string itemBackBG_URL;
	public string moreBG_URL;
	public string startBG_URL;
	public string closeBG_URL;

	/// <summary>
	/// This is set true only at the very end of Initialize. The deny-app early exit returns before
	/// reaching it, and nothing here sets it back to false.
	/// </summary>
	public bool isDownloadComplete;
	public List<MoreGamePackage> moreGamePackages = new List<MoreGamePackage>();

	public IEnumerator Initialize()
	{
		// The list is replaced by a new instance after being cleared, so any outside reference to
		// the old list sees it emptied and not refilled.
		moreGamePackages.Clear();
		moreGamePackages = new List<MoreGamePackage>();
		WWW downloadWWW = new WWW(GameDataBase.GetInstance().moreGameURL);
		yield return downloadWWW;
		// If the request fails, parsing is skipped, but the image loading below still runs with
		// the current URL fields and package list.
		if (string.IsNullOrEmpty(downloadWWW.error) && downloadWWW.text != null)
		{
			JsonData jd = JsonMapper.ToObject(downloadWWW.text);
			string deny_Appid = (string)jd ["DENY_APPID"];
            // DENY_APPID is a '|'-separated list. If any entry equals Application.identifier, the
            // coroutine stops here without loading images or setting isDownloadComplete.
            string[] denyAppID = deny_Appid.Split ('|');
            for (int i = 0; i < denyAppID.Length; i++)
            {
                if(denyAppID[i] == Application.identifier)
                {
                    downloadWWW.Dispose ();
                    downloadWWW = null;
                    yield break;
                }
            }

            int rate = (int)jd ["RATE"];
			// Integer Random.Range excludes its upper bound, so rand is 1 to 99; for example, RATE
			// 30 passes for 30 of the 99 values. On the first show rand is forced to 0, so the
			// roll passes for any RATE of zero or more.
			int rand = UnityEngine.Random.Range (1, 100);
			if (GameManager.Instance.isFirstShowMoreGame) {
				rand = 0;
			}
			if (rand <= rate) {
				mainBG_URL = (string)jd ["BG_IMG_URL_COL"];
				gotIt_URL = (string)jd ["GOTIT_IMG_URL"];
				itemBackBG_URL = (string)jd ["ICONBACK_IMG_URL"];
				moreBG_URL = (string)jd ["MORE_IMG_URL"];
				startBG_URL = (string)jd ["START_IMG_URL"];
				closeBG_URL = (string)jd ["X_IMG_URL"];
                for (int i = 0; i < jd["PACKAGE"].Count; i++)
                {
                    const string packageNoTarget = "com.velrovo.soccerking";
                    const string appIDNoTarget = "1411885633";
					// One fixed package name and one fixed app ID are excluded, and a match on
					// either field skips the whole entry.
					if((string)jd["PACKAGE"][i]["AOS_PACKAGE"] == packageNoTarget || (string)jd["PACKAGE"][i]["iOS_APPID"] == appIDNoTarget)
					{
                        continue;
                    }
                        
                    bool isExistAllow = false;// 허용 국가 
                    bool isExistDeny = false; // 미허용 국가

                    string[] allowContry = ((string)jd["PACKAGE"][i]["AOS_ALLOW_CONTRY_CODE"]).Split('|');
                    string[] denyContry = ((string)jd["PACKAGE"][i]["AOS_DENY_CONTRY_CODE"]).Split('|');

                    // Empty entries produced by Split, such as from an empty field or a trailing
                    // '|', are ignored. A match in the allow list skips the deny check, so allow
                    // wins: a US user with allow "KR|US" and deny "US" keeps the package.
                    for (int z = 0; z < allowContry.Length; z++)
					{
                        if(allowContry[z] != string.Empty && (ObscuredString)allowContry[z] == Common.mainUserInfo.countryCode)
                            isExistAllow = true;
                    }

                    if(!isExistAllow)
					{
                        for (int z = 0; z < denyContry.Length; z++)
						{
                            if(denyContry[z] != string.Empty && (ObscuredString)denyContry[z] == Common.mainUserInfo.countryCode)
                                isExistDeny = true;
                        }
                    }
                    // Only a deny match drops a package; a user whose country is in neither list
                    // still receives it.
                    if(isExistDeny)
                    {
                        continue;
                    }

                    MoreGamePackage data = new MoreGamePackage ();
					data.aosPackage = (string)jd ["PACKAGE"] [i] ["AOS_PACKAGE"];
					data.iosAppID = (string)jd ["PACKAGE"] [i] ["iOS_APPID"];
					data.imageURL = (string)jd ["PACKAGE"] [i] ["IMG_URL"];
					moreGamePackages.Add (data);
				}
			}
		}
		downloadWWW.Dispose ();
		downloadWWW = null;

		if (mainBG_URL != null && mainBG_URL != string.Empty)
		{
			// The cache file name is the text after the last '/', so "img/popup/bg_main" gives
			// "bg_main". With no '/', LastIndexOf returns -1 and the whole string is used. The
			// same cache-or-download pattern repeats for every image below.
			string fileName = mainBG_URL.Substring (mainBG_URL.LastIndexOf ('/') + 1, mainBG_URL.Length - mainBG_URL.LastIndexOf ('/') - 1);
			string diskFullPath = Common.PatchFileFullPathFromDisk + "/" + fileName;
			byte[] textureBuffer;
			Assets.Scripts.Util.FMUtil.ReadFile(diskFullPath,out textureBuffer);
			if(textureBuffer != null) {
				Debug.Log("Load to" + diskFullPath);
				// The constructor size is only provisional, because LoadImage resizes the texture
				// to the dimensions of the decoded image.
				mainBGTexture = new Texture2D(720,1280);
				mainBGTexture.LoadImage(textureBuffer);
			} else {
				// The server file is requested with ".png" appended, but it is cached under the
				// name without it, which is the path ReadFile checks on the next run. Bytes are
				// written only when there was no error and a texture came back.
				string url = mainBG_URL + ".png";	
				WWW imageDownloadWWW = new WWW (url);
				// Each download is awaited before the next one starts, so the images arrive one
				// after another.
				yield return imageDownloadWWW;
				if(string.IsNullOrEmpty(imageDownloadWWW.error) && imageDownloadWWW.texture != null)
				{
					mainBGTexture = imageDownloadWWW.texture as Texture2D;
					Assets.Scripts.Util.FMUtil.WriteFile(imageDownloadWWW.bytes, diskFullPath);
				}
				imageDownloadWWW.Dispose ();
				imageDownloadWWW = null;
			}
		}

		if (gotIt_URL != null && gotIt_URL != string.Empty)
		{
			string fileName = gotIt_URL.Substring (gotIt_URL.LastIndexOf ('/') + 1, gotIt_URL.Length - gotIt_URL.LastIndexOf ('/') - 1);
			string diskFullPath = Common.PatchFileFullPathFromDisk + "/" + fileName;
			byte[] textureBuffer;
			Assets.Scripts.Util.FMUtil.ReadFile(diskFullPath,out textureBuffer);
			if(textureBuffer != null) {
				Debug.Log("Load to" + diskFullPath);
				gotItTexture = new Texture2D(168,44);
				gotItTexture.LoadImage(textureBuffer);
			} else {
				string url = gotIt_URL + ".png";	
				WWW imageDownloadWWW = new WWW (url);
				yield return imageDownloadWWW;
				if(string.IsNullOrEmpty(imageDownloadWWW.error) && imageDownloadWWW.texture != null)
				{
					gotItTexture = imageDownloadWWW.texture as Texture2D;
					Assets.Scripts.Util.FMUtil.WriteFile(imageDownloadWWW.bytes, diskFullPath);
				}
				imageDownloadWWW.Dispose ();
				imageDownloadWWW = null;
			}
		}

		if (itemBackBG_URL != null && itemBackBG_URL != string.Empty)
		{
			string fileName = itemBackBG_URL.Substring (itemBackBG_URL.LastIndexOf ('/') + 1, itemBackBG_URL.Length - itemBackBG_URL.LastIndexOf ('/') - 1);
			string diskFullPath = Common.PatchFileFullPathFromDisk + "/" + fileName;
			byte[] textureBuffer;
			Assets.Scripts.Util.FMUtil.ReadFile(diskFullPath,out textureBuffer);
			if(textureBuffer != null) {
				Debug.Log("Load to" + diskFullPath);
				itemBackBGTexture = new Texture2D(180,180);
				itemBackBGTexture.LoadImage(textureBuffer);
			} else {
				string url = itemBackBG_URL + ".png";	
				WWW imageDownloadWWW = new WWW (url);
				yield return imageDownloadWWW;
				if(string.IsNullOrEmpty(imageDownloadWWW.error) && imageDownloadWWW.texture != null)
				{
					itemBackBGTexture = imageDownloadWWW.texture as Texture2D;
					Assets.Scripts.Util.FMUtil.WriteFile(imageDownloadWWW.bytes, diskFullPath);
				}
				imageDownloadWWW.Dispose ();
				imageDownloadWWW = null;
			}
		}

		if (moreBG_URL != null && moreBG_URL != string.Empty)
		{
			string fileName = moreBG_URL.Substring (moreBG_URL.LastIndexOf ('/') + 1, moreBG_URL.Length - moreBG_URL.LastIndexOf ('/') - 1);
			string diskFullPath = Common.PatchFileFullPathFromDisk + "/" + fileName;
			byte[] textureBuffer;
			Assets.Scripts.Util.FMUtil.ReadFile(diskFullPath,out textureBuffer);
			if(textureBuffer != null) {
				Debug.Log("Load to" + diskFullPath);
				moreBGTexture = new Texture2D(172,133);
				moreBGTexture.LoadImage(textureBuffer);
			} else {
				string url = moreBG_URL + ".png";	
				WWW imageDownloadWWW = new WWW (url);
				yield return imageDownloadWWW;
				if(string.IsNullOrEmpty(imageDownloadWWW.error) && imageDownloadWWW.texture != null)
				{
					moreBGTexture = imageDownloadWWW.texture as Texture2D;
					Assets.Scripts.Util.FMUtil.WriteFile(imageDownloadWWW.bytes, diskFullPath);
				}
				imageDownloadWWW.Dispose ();
				imageDownloadWWW = null;
			}
		}

		if (startBG_URL != null && startBG_URL != string.Empty)
		{
			string fileName = startBG_URL.Substring (startBG_URL.LastIndexOf ('/') + 1, startBG_URL.Length - startBG_URL.LastIndexOf ('/') - 1);
			string diskFullPath = Common.PatchFileFullPathFromDisk + "/" + fileName;
			byte[] textureBuffer;
			Assets.Scripts.Util.FMUtil.ReadFile(diskFullPath,out textureBuffer);
			if(textureBuffer != null) {
				Debug.Log("Load to" + diskFullPath);
				startBGTexture = new Texture2D(412,133);
				startBGTexture.LoadImage(textureBuffer);
			} else {
				string url = startBG_URL + ".png";	
				WWW imageDownloadWWW = new WWW (url);
				yield return imageDownloadWWW;
				if(string.IsNullOrEmpty(imageDownloadWWW.error) && imageDownloadWWW.texture != null)
				{
					startBGTexture = imageDownloadWWW.texture as Texture2D;
					Assets.Scripts.Util.FMUtil.WriteFile(imageDownloadWWW.bytes, diskFullPath);
				}
				imageDownloadWWW.Dispose ();
				imageDownloadWWW = null;
			}
		}

		if (closeBG_URL != null && closeBG_URL != string.Empty)
		{
			string fileName = closeBG_URL.Substring (closeBG_URL.LastIndexOf ('/') + 1, closeBG_URL.Length - closeBG_URL.LastIndexOf ('/') - 1);
			string diskFullPath = Common.PatchFileFullPathFromDisk + "/" + fileName;
			byte[] textureBuffer;
			Assets.Scripts.Util.FMUtil.ReadFile(diskFullPath,out textureBuffer);
			if(textureBuffer != null) {
				Debug.Log("Load to" + diskFullPath);
				closeBGTexture = new Texture2D(75,75);
				closeBGTexture.LoadImage(textureBuffer);
			} else {
				string url = closeBG_URL + ".png";	
				WWW imageDownloadWWW = new WWW (url);
				yield return imageDownloadWWW;
				if(string.IsNullOrEmpty(imageDownloadWWW.error) && imageDownloadWWW.texture != null)
				{
					closeBGTexture = imageDownloadWWW.texture as Texture2D;
					Assets.Scripts.Util.FMUtil.WriteFile(imageDownloadWWW.bytes, diskFullPath);
				}
				imageDownloadWWW.Dispose ();
				imageDownloadWWW = null;
			}
		}

		// Package icons are loaded in list order, and each texture is stored on its list element,
		// so packages whose download failed keep a null itemBGTexture.
		for (int i = 0; i < moreGamePackages.Count; i++)
		{
			string fileName = moreGamePackages [i].imageURL.Substring (moreGamePackages [i].imageURL.LastIndexOf ('/') + 1, moreGamePackages [i].imageURL.Length - moreGamePackages [i].imageURL.LastIndexOf ('/') - 1);
			string diskFullPath = Common.PatchFileFullPathFromDisk + "/" + fileName;
			byte[] textureBuffer;
			Assets.Scripts.Util.FMUtil.ReadFile(diskFullPath,out textureBuffer);
			if(textureBuffer != null) {
				Debug.Log("Load to" + diskFullPath);
				moreGamePackages [i].itemBGTexture = new Texture2D(128,128);
				moreGamePackages [i].itemBGTexture.LoadImage(textureBuffer);
			} else {
				string url = moreGamePackages [i].imageURL + ".png";	
				WWW imageDownloadWWW = new WWW (url);
				yield return imageDownloadWWW;
				if(string.IsNullOrEmpty(imageDownloadWWW.error) && imageDownloadWWW.texture != null)
				{
					moreGamePackages [i].itemBGTexture = imageDownloadWWW.texture as Texture2D;
					Assets.Scripts.Util.FMUtil.WriteFile(imageDownloadWWW.bytes, diskFullPath);
					Debug.Log("Load to" + url);
				}
				imageDownloadWWW.Dispose ();
				imageDownloadWWW = null;
			}
		}

		isDownloadComplete = true;
		yield return null;
	}

}
