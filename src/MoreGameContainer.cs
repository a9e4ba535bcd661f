/*
 * Fills a "more games" popup with textures from MoreGameManager and up to 12 randomly chosen,
 * distinct game items. Each item is given this container's OnClose as its close handler. OnClose
 * marks the popup as shown, notifies a listener by message name and destroys the popup.
 */
using UnityEngine;

public class MoreGameContainer : MonoBehaviour
{
	public GameObject moreGameItemContainerPrefab;
	public UITexture mainBGTexture;
	public UITexture closeBGTexture;
	public UITexture moreBGTexture;
	public UITexture startBGTexture;
	public UIGrid itemGrid;

	private GameObject eventListenerObject;
	private string listenerFuncName;
	
	public void SetMoreGame(GameObject eventListenerObject, string listenerFuncName)
	{
		this.eventListenerObject = eventListenerObject;
		this.listenerFuncName = listenerFuncName;

		mainBGTexture.mainTexture = MoreGameManager.Instance.mainBGTexture;
		closeBGTexture.mainTexture = MoreGameManager.Instance.closeBGTexture;
		moreBGTexture.mainTexture = MoreGameManager.Instance.moreBGTexture;
		startBGTexture.mainTexture = MoreGameManager.Instance.startBGTexture;

		int[] tempRandom;
		// At most 12 items are shown; with 5 packages, all 5 appear in a random order.
		if(MoreGameManager.Instance.moreGamePackages.Count >= 12)
			tempRandom = new int[12];
		else
			tempRandom = new int[MoreGameManager.Instance.moreGamePackages.Count];

		for(int i = 0; i< tempRandom.Length; i++)
		{
			// If the draw repeats an earlier slot, the decrement below makes the same slot draw
			// again, so every chosen index is distinct.
			tempRandom[i] = Random.Range(0, MoreGameManager.Instance.moreGamePackages.Count); 
			for(int j = 0; j < i ; j ++)
			{
				if(tempRandom[i] == tempRandom[j])
				{
					i--;
				}
			}
		}

		for(int i = 0; i < tempRandom.Length; i++ )
		{
			GameObject obj = NGUITools.AddChild(itemGrid.gameObject, moreGameItemContainerPrefab);
			obj.GetComponent<MoreGameItemContainer>().SetItem(MoreGameManager.Instance.moreGamePackages[tempRandom[i]], this.gameObject, "OnClose");
		}

		// Lays the new children out now rather than waiting for the grid's own update.
		itemGrid.Reposition();
	}
	
	public void OnClickMore()
	{
		PlatformToolsManager.Instance.OpenMoregame();
	}
	
	public void OnClose()
	{
		GameManager.Instance.isFirstShowMoreGame = true;

		if(eventListenerObject != null && listenerFuncName != string.Empty)
		{
			eventListenerObject.SendMessage(listenerFuncName, SendMessageOptions.DontRequireReceiver);
		}

		Destroy(this.gameObject);
	}
}
