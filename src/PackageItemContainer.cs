/*
 * Shows one purchasable package, with its image, title, description and a price string. The price
 * comes from the store price table when an entry exists and is usable. When the device is offline
 * or the entry is missing or unusable, the package's localized local price is shown instead.
 * Buying passes the package data to a listener by message name.
 */
using UnityEngine;

public class PackageItemContainer : MonoBehaviour 
{
	public UITexture mainTexture;
	public UILabel packageTitleLabel;
	public UILabel packageDescLabel;
	public UILabel priceInAppLabel;

	private PackageData packageData;
	private GameObject eventListenerObject;
	private string listenerFuncName;

	public void SetItem(PackageData packageData, GameObject eventListenerObject, string listenerFuncName)
	{
		this.packageData = packageData;
		this.eventListenerObject = eventListenerObject;
		this.listenerFuncName = listenerFuncName;

		// The texture path and both string keys are built from the package index, so all three
		// must exist for each index.
		mainTexture.mainTexture =  Common.ResourceLoad("Graphics/Texture/package"+packageData.index, FileType.prefab, true) as Texture;
		packageTitleLabel.text = StringDatabase.GetString("PACKAGE_TITLE_"+packageData.index);
		packageDescLabel.text = StringDatabase.GetString("PACKAGE_DESC_"+packageData.index);

		string priceText = string.Empty;


		// Uses the store's price when the table has an entry for this item id, and otherwise the
		// localized local price.
		if (VelrovoGoogleIAB.Instance.itemPrices.Count == 0 || !VelrovoGoogleIAB.Instance.itemPrices.ContainsKey(packageData.itemId)) 
		{
			priceText = StringDatabase.GetString(packageData.localPrice);
		}
		else
		{
			priceText = VelrovoGoogleIAB.Instance.itemPrices[packageData.itemId];
		}

		// Offline devices always show the local price, even when a store price was cached.
		if (Application.internetReachability == NetworkReachability.NotReachable) 
		{
			priceInAppLabel.text = StringDatabase.GetString(packageData.localPrice);
		} 
		else 
		{
			// Null, empty or "Error" store values, as well as the literal "0.99 $", fall back to
			// the local price.
			if (priceText == null || priceText == "0.99 $" || priceText == string.Empty || priceText == string.Empty || priceText == "Error") 
			{
				priceInAppLabel.text = StringDatabase.GetString(packageData.localPrice);
			} 
			else 
			{
				priceInAppLabel.text = priceText;
			}
		}
	}
		
	public void OnClickBuyItem()
	{	
		ByuItem();
	}
	
	public void ByuItem()
	{
		if(eventListenerObject != null && listenerFuncName != string.Empty)
		{
			// Sends the whole PackageData so the listener knows which package to buy.
			eventListenerObject.SendMessage(listenerFuncName, packageData, SendMessageOptions.DontRequireReceiver);
		}
	}
}
