/*
 * Connects a store screen to Unibiller. Start subscribes handlers to the static Unibiller events
 * before calling Initialise, and OnDestroy removes them again. A completed purchase sets the
 * full-version flag and saves settings. A restore does the same if it reports a nonzero count for
 * the single product id it checks. When a message box is assigned, an alert is shown whose
 * callback loads the overworld; without one, the overworld loads at once.
 */
using UnityEngine;

public class TKStore : MonoBehaviour
{
	public TKMessageBox msgBox;
	
	PurchasableItem[] items;
	
	// Use this for initialization
	void Start () {
		Unibiller.onBillerReady += onBillerReady;
        Unibiller.onTransactionsRestored += onTransactionsRestored;
        Unibiller.onPurchaseCancelled += onCancelled;
        Unibiller.onPurchaseComplete += onPurchased;
        Unibiller.onPurchaseFailed += onFailed;
		
		Unibiller.Initialise();
		
		if(msgBox == null)
		{
			TKUtil.Log("Store messagebox is null!!");
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	// Event Handlers
	private void onBillerReady(UnibillState state) {
		TKUtil.Log ("onBillerReady:" + state);
	}
	
	private void onTransactionsRestored(bool success) {
		if (success)
		{
			TKUtil.Log("Transactions restored.");
			
			if (Unibiller.GetPurchaseCount("com.belvilor.tk.episode2") > 0){
				TKUtil.Log("Transactions restored "+Unibiller.GetPurchaseCount("com.belvilor.tk.episode2")+" item!");
				GlobalGameState.Instance.IsFullVersion = true;
				StartCoroutine(GlobalGameState.Instance.SaveSettings());
			}

			// A successful restore moves on to the overworld even when no matching purchase was
			// counted.
			if(msgBox != null){
				msgBox.ShowAlert("Your purchases have been restored!", "Thanks!", MessageBoxCallback);
			}
			else{
				TKLevel.LoadLevel(TKLevel.Level.Overworld);
			}
			
		}
		else
		{
			// A failed restore is only logged, and the player stays on the store screen.
			TKUtil.Log("Restore Failed!");
		}
	}
	
	private void onPurchased(PurchasableItem item) {
		TKUtil.Log ("Purchase OK: " + item.Id);
		TKUtil.Log (string.Format("{0} has now been purchased {1} times!", item.name, Unibiller.GetPurchaseCount(item)));
		
		GlobalGameState.Instance.IsFullVersion = true;
		StartCoroutine(GlobalGameState.Instance.SaveSettings());
		
		if(msgBox != null){
			msgBox.ShowAlert("Thank you for your purchase!", "Enjoy!", MessageBoxCallback);
		}
		else{
			TKLevel.LoadLevel(TKLevel.Level.Overworld);
		}
	}
	
	public void MessageBoxCallback(bool accept, string text){
		TKLevel.LoadLevel(TKLevel.Level.Overworld);
	}
	
	/// <summary>
	/// Failures and cancellations only log, leaving the player on the store screen.
	/// </summary>
	private void onFailed(PurchasableItem item) {
		TKUtil.Log ("Purchase Failed, Please try again later.");
	}
	
	private void onCancelled(PurchasableItem item) {
		TKUtil.Log ("Purchase cancelled: " + item.Id);
	}

	public void PurchaseItem(PurchasableItem item){
		// The result comes back asynchronously through the handlers subscribed in Start.
		Unibiller.initiatePurchase(item);
	}
	
	public void RestorePurchases()
	{
		Unibiller.restoreTransactions();
	}
	
    void OnDestroy()
    {
		TKUtil.Log("Store Destroyed");
        Unibiller.onBillerReady          -= onBillerReady;
        Unibiller.onTransactionsRestored -= onTransactionsRestored;
        Unibiller.onPurchaseCancelled    -= onCancelled;
        Unibiller.onPurchaseComplete     -= onPurchased;
        Unibiller.onPurchaseFailed       -= onFailed;
    }
}
