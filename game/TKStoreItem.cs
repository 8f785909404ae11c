/*
 * Turns a pressed object into a store request through GlobalGameState. If restore is set, pressing
 * starts a restore; otherwise it purchases the item looked up from productId in Start. The outcome
 * arrives through GlobalGameState's purchase and restore events, which Start subscribes to and
 * OnDestroy unsubscribes from. Either outcome shows an alert, and dismissing it loads the
 * overworld.
 */
using UnityEngine;

public class TKStoreItem : MonoBehaviour
{
	public string productId = string.Empty;
	public bool restore = false;
	public TKMessageBox msgBox;
	
	PurchasableItem item;
	
	// Use this for initialization
	void Start ()
	{
		item = Unibiller.GetPurchasableItemById(productId);
	
		GlobalGameState.Instance.OnItemPurchase += HandleOnItemPurchase;
		GlobalGameState.Instance.OnItemRestore += HandleOnItemRestore;
	}
	
	void Awake()
	{
		msgBox = GameObject.FindObjectOfType(typeof(TKMessageBox)) as TKMessageBox;
	}

	void HandleOnItemPurchase (bool success)
	{
		// The message box is searched for again if the lookup in Awake found none.
		if(msgBox == null)
		{
			msgBox = GameObject.FindObjectOfType(typeof(TKMessageBox)) as TKMessageBox;
		}
		
		if(success)
		{
			
			msgBox.ShowAlert("Thank you for your purchase!", "Ok!", MessageBoxCallback);
			
		}
		else
		{
			msgBox.ShowAlert("We were unable to complete your purchase!", "Ok", MessageBoxCallback);
		}
	}
	
	void HandleOnItemRestore(bool success)
	{
		
		if(msgBox == null)
		{
			msgBox = GameObject.FindObjectOfType(typeof(TKMessageBox)) as TKMessageBox;
		}
		if(success)
		{
			msgBox.ShowAlert("Your level pack has been restored!", "Thanks!", MessageBoxCallback);
			
		}
		else
		{
			msgBox.ShowAlert("We were unable to restore your purchase!", "Ok", MessageBoxCallback);
		}
	}
	
	void OnPress(bool isPressed)
	{
		// Only the press itself acts; the release is ignored.
		if(isPressed)
		{
			TKUtil.Log("Episode 2 Pressed");
			if(restore)
			{
				GlobalGameState.Instance.RestorePurchases();
			}
			else
			{
				GlobalGameState.Instance.PurchaseItem(item);
			}
		}
	}
	
	void MessageBoxCallback(bool accept, string text){
		
		TKLevel.LoadLevel(TKLevel.Level.Overworld);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnDestroy()
	{
		GlobalGameState.Instance.OnItemPurchase -= HandleOnItemPurchase;
		GlobalGameState.Instance.OnItemRestore -= HandleOnItemRestore;
	}
}
