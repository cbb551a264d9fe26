/*
 * Bridges the static Unibiller billing events to a single IPurchaseListener. Start hooks one
 * static forwarder per event and then initialises billing. Each forwarder passes its event to
 * whatever listener purchaseListener holds at that moment, and drops it when none is set.
 */
using UnityEngine;

public class IAPController : MonoBehaviour {

	public static IAPController Instance;
	/// <summary>
	/// Set by the screen that wants billing events; replacing it redirects all later events, and
	/// null silences them.
	/// </summary>
	public static IPurchaseListener purchaseListener;

	void Awake () {
		Instance = this;
	}

	void Start () {
		// The billing events are static and outlive the scene, so each handler is hooked once.
		Unibiller.onBillerReady -= BillerReady;
		Unibiller.onBillerReady += BillerReady;
		Unibiller.onTransactionsRestored -= TransactionsRestored;
		Unibiller.onTransactionsRestored += TransactionsRestored;
		Unibiller.onPurchaseCompleteEvent -= Purchased;
		Unibiller.onPurchaseCompleteEvent += Purchased;
		Unibiller.onPurchaseCancelled -= Cancelled;
		Unibiller.onPurchaseCancelled += Cancelled;
		Unibiller.onPurchaseFailed -= Failed;
		Unibiller.onPurchaseFailed += Failed;
		Unibiller.onPurchaseDeferred -= Deferred;
		Unibiller.onPurchaseDeferred += Deferred;
		// Called after every handler is attached, so events raised while billing starts up already
		// reach the forwarders.
		Unibiller.Initialise ();
	}

	static void BillerReady (UnibillState state) { if (purchaseListener != null) purchaseListener.onBillerReady (state); }
	static void TransactionsRestored (bool success) { if (purchaseListener != null) purchaseListener.onTransactionsRestored (success); }
	static void Purchased (PurchaseEvent e) { if (purchaseListener != null) purchaseListener.onPurchased (e); }
	static void Cancelled (PurchasableItem item) { if (purchaseListener != null) purchaseListener.onCancelled (item); }
	static void Failed (PurchasableItem item) { if (purchaseListener != null) purchaseListener.onFailed (item); }
	static void Deferred (PurchasableItem item) { if (purchaseListener != null) purchaseListener.onDeferred (item); }

	public void RestoreTransactions () {
		Unibiller.restoreTransactions ();
	}

	public void ClearTransactions () {
		Unibiller.clearTransactions ();
	}
}
