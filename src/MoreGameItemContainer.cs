/*
 * Shows one promoted game tile, with a "got it" button that is visible when that game's package is
 * already installed. Clicking the tile opens the game's store page through the market scheme,
 * using the stored package id.
 */
using UnityEngine;

public class MoreGameItemContainer : MonoBehaviour
{
	public UITexture backBGTexture;
	public UITexture ItemBGTexture;
	public UITexture GotItTexture;
	public GameObject gotItButton;

	/// <summary>
	/// Stored so that OnClickItem can build the store request from its package id.
	/// </summary>
	private MoreGamePackage moreGamePackage;
	private GameObject eventListenerObject;
	private string listenerFuncName;

	public void SetItem(MoreGamePackage moreGamePackage, GameObject eventListenerObject, string listenerFuncName)
	{
		this.moreGamePackage = moreGamePackage;
		this.eventListenerObject = eventListenerObject;
		this.listenerFuncName = listenerFuncName;

		backBGTexture.mainTexture = MoreGameManager.Instance.itemBackBGTexture;
		ItemBGTexture.mainTexture = moreGamePackage.itemBGTexture;
		GotItTexture.mainTexture = MoreGameManager.Instance.gotItTexture;
		// The installed check uses the package's aosPackage id, which is the same id OnClickItem
		// opens.
		gotItButton.SetActive( PlatformToolsManager.Instance.IsAppInstalled(moreGamePackage.aosPackage));
	}
	
	public void OnClickItem()
	{	
		Application.OpenURL("market://details?id=" + moreGamePackage.aosPackage );
	}
}
