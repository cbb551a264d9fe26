using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Registers itself as the single purchase listener on Start, replacing any previous one.
/// </summary>
public class GetCoinHandler : MonoBehaviour, IPurchaseListener {
	
	public Text textGold;

	public List<ItemButtonController> itemButtonList;

	// Use this for initialization
	void Start () {
		IAPController.purchaseListener = this;
		
		UpdateShopItems();
	}

	void OnDestroy () {
		if (IAPController.purchaseListener == (IPurchaseListener)this) {
			IAPController.purchaseListener = null;
		}
	}
	
	/// <summary>
	/// Currently only refreshes the item buttons, so callers that also call UpdateShopItems refresh
	/// them twice.
	/// </summary>
	void UpdateUI() {
		UpdateShopItems();
	}

	private void UpdateShopItems(){
		foreach (ItemButtonController item in itemButtonList) {
			item.UpdateDisplay();
		} 
	}
	
	public void PurchaseItem(string id){
		Unibiller.initiatePurchase(id, string.Empty);
	}

	// This is called when Unibiller has been successfully initialised.
	public void onBillerReady(UnibillState state)
	{
		// Buttons are refreshed only when billing initialised successfully; on failure they keep
		// their initial state.
		if (state == UnibillState.SUCCESS)
		{
			UpdateUI();
			UpdateShopItems();
		}
	}
	
	// This is called when all transactions have returned from the store.
	public void onTransactionsRestored(bool success)
	{
		if (success) {
			UpdateUI ();
			UpdateShopItems ();
		} else {
			// Buttons are refreshed even when restoring fails, so they reflect whatever the store
			// still reports.
			UpdateShopItems();
		}
	}
	
	// Called when an attempted purchase transaction has been approved.
	public void onPurchased(PurchaseEvent pEvent)
	{
		UpdateUI();
		UpdateShopItems();
	}
	
	// Called when an attempted purchase transaction has been cancelled.
	public void onCancelled(PurchasableItem item)
	{
	}

	// Called when an attempted purchase transaction has been failed.
	public void onFailed(PurchasableItem item)
	{
	}

	// Called when a purchase is deferred pending authorisation.
	public void onDeferred(PurchasableItem item)
	{
		UpdateUI();
		UpdateShopItems();
	}
	
	public void Button_UseGold(int amount)
	{
		// Debits the "gold" currency without checking the balance first.
		Unibiller.DebitBalance("gold", amount);
		UpdateUI();
	}
	
	public void Button_ClearTransactions()
	{
		IAPController.Instance.ClearTransactions();
		UpdateUI();
		UpdateShopItems();
	}
	
	public void Button_RestoreTransactions()
	{
		IAPController.Instance.RestoreTransactions();
	}
	
	public void Button_ReloadLevel()
	{
		// Reloads the first scene in the build list.
		Application.LoadLevel(0);
	}
}
