/*
 * Shop dialog that spends the cart's coins on spider, popcorn or cookie items at set prices. After
 * each try it refreshes its labels and the cart view. Closing resumes play, shows the cart again
 * and drops the dialog out.
 */
using UnityEngine;
using UnityEngine.UI;
using mellania.models;

public class ShopController : MonoBehaviour {

	public CartHandler cartHandler;
	public Text coinTxt;
	public Text spiderTxt;
	public Text popcornTxt;
	public Text cookieTxt;

	public int spiderPrice = 30;
	public int popcornPrice = 40;
	public int cookieManPrice = 50;

	/// <summary>
	/// Set by InitCart, and every buy method reads it, so InitCart must run before any purchase.
	/// </summary>
	private Cart cart;

	public void InitCart (Cart cart) {
		this.cart = cart;
		coinTxt.text = cart.coin.ToString ();
		spiderTxt.text = cart.spider.ToString ();
		popcornTxt.text = cart.popcorn.ToString ();
		cookieTxt.text = cart.cookie.ToString ();
	}

	public void BuySpider () {
		if (Spend (spiderPrice))
			cart.spider++;
		// Refreshes even when the purchase was refused, so the labels always match the cart.
		Refresh ();
	}

	public void BuyPopcorn () {
		if (Spend (popcornPrice))
			cart.popcorn++;
		Refresh ();
	}

	public void BuyCookieMan () {
		if (Spend (cookieManPrice))
			cart.cookie++;
		Refresh ();
	}

	// Too few coins buys nothing.
	private bool Spend (int price) {
		SoundController.sound.Click ();
		// E.g. with 35 coins a spider (30) leaves 5, but a popcorn (40) is refused and the coins
		// stay at 35.
		if (cart.coin < price)
			return false;
		cart.coin -= price;
		return true;
	}

	private void Refresh () {
		cartHandler.UpdateItemInCart ();
		// Re-reads every count from the shared cart object rather than changing single labels.
		InitCart (cart);
	}

	public void Close () {
		SoundController.sound.Click ();
		// Run by the popup: this dialog goes inactive at the end and would stop its own coroutines.
		PopupController.popup.StartCoroutine (PopupController.popup.DropOutDialog (cartHandler.shopDlg, PopupController.dropOutDuration));
		GamePlayController.isPlay = true;
		cartHandler.gameObject.SetActive (true);
		cartHandler.UpdateItemInCart ();
	}
}
