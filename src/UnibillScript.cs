/*
 * Starts the Unibill billing service and turns its purchase and restore results into the game's
 * registered flag. Start disables this GameObject if the inventory resource is absent. Otherwise
 * it subscribes the handlers before calling Initialise. Buy and Restore are the public entry
 * points. Restore keeps the caller's callback until onRestored reports the outcome.
 */
using UnityEngine;

public class UnibillScript : MonoBehaviour {

	System.Action<bool> onRestoreAction;

	private void Start()
	{		
		// Inventory.	
		if (Resources.Load("unibillInventory.json") == null)
		{
			Debug.LogError("You must define your purchasable inventory within the inventory editor!");
			gameObject.SetActive(false);
			return;
		}

		Unibiller.onBillerReady += onBillerReady;	
		Unibiller.onPurchaseCancelled += onCancelled;
		Unibiller.onPurchaseFailed += onFailed;
		Unibiller.onPurchaseCompleteEvent += onPurchased;
		Unibiller.onTransactionsRestored += onRestored;
		
		Unibiller.Initialise();
	}

	private void onBillerReady(UnibillState state) {
		Debug.Log("onBillerReady:" + state);
	}
	
	private void onPurchased(PurchaseEvent e) {
		Debug.Log("Purchase OK: " + e.PurchasedItem.Id);
		Debug.Log(string.Format("{0} has now been purchased {1} times.", 
		                        e.PurchasedItem.name, Unibiller.GetPurchaseCount(e.PurchasedItem)));
		// Any completed purchase marks the user as registered, whichever item was bought.
		UserPreferences.SetIsRegistered();
	}
	
	private void onCancelled(PurchasableItem item) {
		Debug.Log("Purchase cancelled: " + item.Id);
	}
	
	private void onFailed(PurchasableItem item){
		Debug.Log("Purchase failed: " + item.Id);
	}
	
	public void Buy() {
		Debug.Log("Starting Unibill buy process");
		Unibiller.initiatePurchase("com.pellevan.mahjong.licence", string.Empty);
	}

	public void Restore(System.Action<bool> p_onRestoreAction)
	{
		// Only the latest callback is kept, so a second Restore before the first completes
		// replaces it.
		onRestoreAction = p_onRestoreAction;

		Unibiller.restoreTransactions();
	}
	
	private void onRestored(bool p_isRestored) {
		Debug.Log("unibill onRestored: " + p_isRestored);
		if (p_isRestored)
		{
			UserPreferences.SetIsRegistered();
		}
		if (onRestoreAction != null)
		{
			onRestoreAction(p_isRestored);
		}
	}
}
