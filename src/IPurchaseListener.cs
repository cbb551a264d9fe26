/// <summary>
/// Receives each billing event that IAPController forwards, one method per hooked Unibiller event.
/// </summary>
public interface IPurchaseListener {
	void onBillerReady (UnibillState state);
	void onTransactionsRestored (bool success);
	void onPurchased (PurchaseEvent pEvent);
	void onCancelled (PurchasableItem item);
	void onFailed (PurchasableItem item);
	void onDeferred (PurchasableItem item);
}
