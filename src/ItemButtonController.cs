/*
 * Shows one store item's name, localized price and purchase count, looked up by itemId; an unknown
 * id leaves the texts as they are.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemButtonController : MonoBehaviour {

	public string itemId;
	public Text nameTxt;
	public Text priceTxt;
	public Text countTxt;

	public void UpdateDisplay () {
		PurchasableItem item = Unibiller.GetPurchasableItemById (itemId);
		if (item == null)
			return;
		nameTxt.text = item.name;
		priceTxt.text = item.localizedPriceString;
		countTxt.text = Unibiller.GetPurchaseCount (item).ToString ();
	}
}
