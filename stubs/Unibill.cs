// Stand-in for the Unibill in-app billing plugin: no store takes payment here, so every purchase answers unpaid; purchase counts and the "gold" balance live in PlayerPrefs.
using System;
using System.Globalization;
using UnityEngine;

public enum UnibillState { SUCCESS, SUCCESS_WITH_ERRORS, CRITICAL_ERROR }

public class PurchasableItem
{
	public string Id, name, localizedPriceString;
	public decimal gold;

	public PurchasableItem (string id, string name, string price, decimal gold)
	{
		Id = id;
		this.name = name;
		localizedPriceString = price;
		this.gold = gold;
	}
}

public class PurchaseEvent { }

public static class Unibiller
{
	const string COUNT_KEY = "unibill-purchases-", BALANCE_KEY = "unibill-balance-";

	public static event Action<UnibillState> onBillerReady;
	public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
	public static event Action<PurchasableItem> onPurchaseCancelled, onPurchaseFailed, onPurchaseDeferred;
	public static event Action<bool> onTransactionsRestored;

	// The store's catalogue: coin packs, each crediting "gold" when bought.
	public static PurchasableItem[] AllPurchasableItems = {
		new PurchasableItem ("coins.small", "Bag of Coins", "$0.99", 100),
		new PurchasableItem ("coins.medium", "Chest of Coins", "$4.99", 550),
		new PurchasableItem ("coins.large", "Vault of Coins", "$9.99", 1200)
	};

	public static void Initialise ()
	{
		Console.WriteLine ("[iap] billing ready");
		// Always reports success here, whereas Unibill's real start-up can report errors.
		if (onBillerReady != null) onBillerReady (UnibillState.SUCCESS);
	}

	public static PurchasableItem GetPurchasableItemById (string id)
	{
		return Array.Find (AllPurchasableItems, item => item.Id == id);
	}

	public static int GetPurchaseCount (PurchasableItem item)
	{
		return PlayerPrefs.GetInt (COUNT_KEY + item.Id, 0);
	}

	public static void initiatePurchase (string id, string payload = "")
	{
		PurchasableItem item = GetPurchasableItemById (id);
		if (item == null) {
			Console.WriteLine ("[iap] unknown item " + id);
			return;
		}
		Console.WriteLine ("[iap] purchase " + id + " (" + item.localizedPriceString + "): not paid");
		// Every purchase fails at once in this stub, whereas Unibill would open the platform store
		// and report the outcome later.
		if (onPurchaseFailed != null) onPurchaseFailed (item);
	}

	// The only way a purchase completes; only tests call it.
	public static void ApprovePurchaseForTest (string id)
	{
		PurchasableItem item = GetPurchasableItemById (id);
		PlayerPrefs.SetInt (COUNT_KEY + id, GetPurchaseCount (item) + 1);
		SetBalance ("gold", GetCurrencyBalance ("gold") + item.gold);
		Console.WriteLine ("[iap] purchased " + id);
		if (onPurchaseCompleteEvent != null) onPurchaseCompleteEvent (new PurchaseEvent ());
	}

	public static void restoreTransactions ()
	{
		Console.WriteLine ("[iap] restore: nothing to restore");
		// Reports success with nothing restored, whereas Unibill asks the store for past
		// purchases.
		if (onTransactionsRestored != null) onTransactionsRestored (true);
	}

	public static void clearTransactions ()
	{
		foreach (PurchasableItem item in AllPurchasableItems)
			PlayerPrefs.SetInt (COUNT_KEY + item.Id, 0);
		Console.WriteLine ("[iap] transactions cleared");
	}

	// Refuses (returns false, changes nothing) when the balance is short, so it never goes below zero.
	public static bool DebitBalance (string currency, decimal amount)
	{
		decimal balance = GetCurrencyBalance (currency);
		if (amount > balance) {
			Console.WriteLine ("[iap] " + currency + ": " + balance + " is less than " + amount);
			return false;
		}
		SetBalance (currency, balance - amount);
		return true;
	}

	public static decimal GetCurrencyBalance (string currency)
	{
		return decimal.Parse (PlayerPrefs.GetString (BALANCE_KEY + currency, "0"), CultureInfo.InvariantCulture);
	}

	static void SetBalance (string currency, decimal amount)
	{
		PlayerPrefs.SetString (BALANCE_KEY + currency, amount.ToString (CultureInfo.InvariantCulture));
	}

	public static void Reset ()
	{
		onBillerReady = null;
		onPurchaseCompleteEvent = null;
		onPurchaseCancelled = onPurchaseFailed = onPurchaseDeferred = null;
		onTransactionsRestored = null;
	}
}
