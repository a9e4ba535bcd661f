/*
 * Builds a scrollable grid of item icons for one player part type and handles selecting, equipping
 * and buying them. Initialize destroys the old icons, creates one per item and names each icon
 * with its list position, which the other handlers parse back as the item index. Selecting an
 * owned item equips it and redraws the ability graph. Selecting an unowned item shows the buy
 * button and a preview line of the abilities after the swap. Callers pass in the buy and
 * part-change callbacks, and Reset and PackageBuyReset re-run the selection and sorting after a
 * purchase.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ItemSelectController : MonoBehaviour {	
	public ShopMenuController shotMenuRoot;
	public PlayerPartsType partsType;
	public UIScrollView itemListScrollView;
	public UIGrid itemListGrid;
	/// <summary>
	/// Icon currently marked "Selected"; OnClickedBuy and Reset read its name as the item index, so
	/// it must be set before either runs.
	/// </summary>
	public GameObject selectedButton;	
	public GameObject buyButton;
	
	private Action<int, PlayerPartsType> _onBuyItemFunc = null;
	private Action<PlayerPartsType, int> _onChangeParts = null;
	
	public void Initialize( PlayerPartsType partsType, ItemData[] itemDatas, int equipItemIndex, Action<int, PlayerPartsType> onBuyItemFunc, Action<PlayerPartsType, int> onChangeParts )
	{
		_onChangeParts = onChangeParts;
		_onBuyItemFunc = onBuyItemFunc;
		
		this.partsType = partsType;
		
		// Old icons are unparented before Destroy because Destroy only takes effect at the end of
		// the frame, and the grid would otherwise still count them when it repositions.
		List<Transform> childList = itemListGrid.GetChildList();
		for( int i=0; i < childList.Count; i++ )
		{
			childList[i].parent = null;
			UnityEngine.Object.Destroy(  childList[i].gameObject );
		}
		childList.Clear();
		
		itemListGrid.repositionNow = true;
		itemListScrollView.ResetPosition();
		
		GameObject itemIconOriginalPrefab = Common.ResourceLoad( "Prefabs/UI/ItemListIcon", FileType.prefab, true ) as GameObject;
		for( int i=0; i < itemDatas.Length; i++ )
		{
			GameObject itemIcon = GameObject.Instantiate( itemIconOriginalPrefab, Vector3.zero, Quaternion.identity, itemListGrid.transform ) as GameObject;
			// The name is the position in itemDatas; OnSelectedItem, SortHaveItem and OnClickedBuy
			// all parse it back with int.Parse.
			itemIcon.name = i.ToString();
			itemIcon.transform.Find( "ItemSprite").gameObject.GetComponent<UISprite>().spriteName = partsType.ToString()+"_"+itemDatas[i].index;
			itemIcon.transform.Find( "Haved").gameObject.SetActive( Common.mainUserInfo.IsHaveItem( partsType , i ) );
			itemIcon.transform.Find( "Equiped").gameObject.SetActive( equipItemIndex == itemDatas[i].index );
			itemIcon.transform.Find( "Selected").gameObject.SetActive( equipItemIndex == itemDatas[i].index );
			if( equipItemIndex == itemDatas[i].index )
			{
				selectedButton = itemIcon;
			}
			// The bracketed hex codes are colour tags that tint the curved, accuracy and power
			// values.
			itemIcon.transform.Find("AbilityLabel").gameObject.GetComponent<UILabel>().text = "[00DAFFFF]"+itemDatas[i].curved.ToString()+"[-] [FF001AFF]"+itemDatas[i].accuracy.ToString()+"[-] [FFA400FF]"+itemDatas[i].power.ToString() + "[-]";
			
			EventDelegate EventItem = new EventDelegate( this , "OnSelectedItem" );
			// Binding the icon as the delegate's parameter lets a single handler, OnSelectedItem,
			// learn which icon was clicked.
			EventItem.parameters[0] = new EventDelegate.Parameter( itemIcon );
			EventDelegate.Add( itemIcon.GetComponent<UIButton>().onClick , EventItem );
		}		
		
		buyButton.SetActive( false );
		
		// Sorting is done after all icons exist, so owned items are listed first.
		SortHaveItem();
	}
	
	public void OnSelectedItem( GameObject selectedButton )
	{	
		int itemIndex = int.Parse( selectedButton.name );
	
		// Clears the highlight on the previous icon so that only one icon shows "Selected" at a
		// time.
		if( null != this.selectedButton )
		{
			this.selectedButton.transform.Find("Selected").gameObject.SetActive( false );
		}
		
		this.selectedButton = selectedButton;
		this.selectedButton.transform.Find( "Selected" ).gameObject.SetActive( true );
		
		if( Common.mainUserInfo.IsHaveItem( partsType,itemIndex  ) )
		{
			Common.mainUserInfo.EquipPartsToPlayer( partsType, itemIndex );
			buyButton.SetActive( false );
			
			shotMenuRoot.abilityGraph.SetLineGraph( Common.mainUserInfo.powerAbility, Common.mainUserInfo.curvedAbility, Common.mainUserInfo.accuracyAbility );
		}
		else
		{
			ItemData buyableData = GameDataBase.GetInstance().GetItemDatasByPartstype(partsType)[itemIndex];
			// Looks up the equipped item so the preview can subtract its stats from the player's
			// current totals.
			ItemData currentEquipData =  GameDataBase.GetInstance().GetItemDatasByPartstype(partsType)[Common.mainUserInfo.GetEquipPartsIndex(partsType)];
			buyButton.SetActive( true );
			
			if( !buyableData.isPackage )
			{
				buyButton.transform.Find("PackageLabel").gameObject.SetActive( false );
				buyButton.transform.Find("CountLabel").gameObject.SetActive( true );
				// Diamonds are shown when the diamond price is non-zero, and gold otherwise.
				buyButton.transform.Find("CountLabel").gameObject.GetComponent<UILabel>().text = (buyableData.dia != 0 ? buyableData.dia : buyableData.gold ).ToString("#,##0");
				buyButton.transform.Find("CountLabel/Dia").gameObject.SetActive( buyableData.dia != 0 );
				buyButton.transform.Find("CountLabel/Coin").gameObject.SetActive( buyableData.gold != 0 );
			}
			else
			{
				buyButton.transform.Find("CountLabel").gameObject.SetActive( false );
				buyButton.transform.Find("PackageLabel").gameObject.SetActive( true );			
			}
			
			// Preview equals current total plus the new item's stat minus the equipped item's
			// stat: with power 50, the new item at 12 and the equipped one at 8, the back line
			// shows 54.
			shotMenuRoot.abilityGraph.SetBackLine(  Common.mainUserInfo.powerAbility + buyableData.power - currentEquipData.power,
													Common.mainUserInfo.curvedAbility + buyableData.curved - currentEquipData.curved,
													Common.mainUserInfo.accuracyAbility + buyableData.accuracy - currentEquipData.accuracy );
		}
		
		// The callback runs for both owned and unowned picks, so the caller can show the part on
		// the model even before it is bought.
		_onChangeParts( partsType, itemIndex );
		
		// Equipped and owned marks are refreshed on every icon because equipping or buying can
		// change them for more than one item.
		List<Transform> childList = itemListGrid.GetChildList();
		for( int i=0; i < childList.Count; i++ )
		{
			Transform itemIconTrans = childList[i];
			itemIconTrans.Find( "Equiped").gameObject.SetActive( int.Parse(itemIconTrans.name) == Common.mainUserInfo.GetEquipPartsIndex( partsType ) );
			itemIconTrans.Find( "Haved").gameObject.SetActive( Common.mainUserInfo.IsHaveItem( partsType , int.Parse(itemIconTrans.name) ) );
		}
		
	}
	
	/// <summary>
	/// Reorders the grid so owned items come first, keeping the existing relative order within the
	/// owned and unowned groups.
	/// </summary>
	void SortHaveItem()
	{	
		List<Transform> childList = itemListGrid.GetChildList();
		List<Transform> newItemIcons = new List<Transform>();
		int childCount = childList.Count;
		for( int i=0; i < childCount; i++ )
		{
			if( Common.mainUserInfo.IsHaveItem( partsType , int.Parse(childList[i].name) ) )
			{
				newItemIcons.Add( childList[i] );
			}	
		}
		
		//여기서 newItemIcons 비교해서 childList에있는거 지움
		for( int i = 0;  i < newItemIcons.Count; i++ ) 
		{
			Transform findTrans = childList.Find( delegate( Transform find ) { return find == newItemIcons[i]; } );
			if( null != findTrans )
			{
				childList.Remove( findTrans );
			}
		}
		
		for( int i = 0;  i < childList.Count; i++ ) 
		{
			newItemIcons.Add( childList[i] );		
		}
		
		// Detaches the unowned icons so that, when everything is reattached below, they follow the
		// owned ones.
		for( int i = 0;  i < childList.Count; i++ ) 
		{
			childList[i].parent = null;
		}
		
		for( int i = 0;  i < newItemIcons.Count; i++ ) 
		{
			newItemIcons[i].parent = itemListGrid.transform;	
		}
		
		itemListGrid.repositionNow = true;
		itemListScrollView.ResetPosition();
	}
	
	public void OnClickedBuy()
	{
		int itemIndex = int.Parse( selectedButton.name );
		
		ItemData buyableData = GameDataBase.GetInstance().GetItemDatasByPartstype(partsType)[itemIndex];
		
		if( !buyableData.isPackage )
		{
			// Non-package items go to the caller's buy handler; package items open the package
			// shop instead, and that shop calls PackageBuyReset when it finishes.
			_onBuyItemFunc( int.Parse(selectedButton.name) , partsType );
		}
		else
		{
			MainLobbyManager._instance.packageShopContainer.PackageShopInitialize( true, true, PackageBuyReset );
		} 
	}
	
	/// <summary>
	/// Reapplies the current selection so that the buy button, graph and marks reflect new
	/// ownership, then sorts again.
	/// </summary>
	public void Reset()
	{
		OnSelectedItem( selectedButton );
		SortHaveItem();
	}
	
	public void PackageBuyReset()
	{
		if( selectedButton != null )
		{
			OnSelectedItem( selectedButton );
		}
		
		SortHaveItem();
		
		if( shotMenuRoot != null )
		{
			shotMenuRoot.BuyPackageReset();
		}
	}
}
