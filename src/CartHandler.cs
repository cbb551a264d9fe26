/*
 * Keeps the player's shop items and coins in a static Cart that is loaded from and saved to
 * PlayerPrefs through DataUtil under KEY_CART. Start loads the cart, finds the coin text inside
 * the shop button, then refreshes every counter. Winning a coin adds it to the cart and saves at
 * once, but the button text changes only after the coin finishes flying to the button. The shop
 * button pauses play and hands the same cart to ShopController.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using mellania;
using mellania.models;

/// <summary>
/// Cart handler.
/// </summary>
public class CartHandler : MonoBehaviour {

	#region Public Serialize Variables
	public ShopController shopController;
	public GameObject coinPrefab;
	public GameObject shopBtn;
	public GameObject shopDlg;
	public Text spiderTxt;
	public Text popcornTxt;
	public Text cookieTxt;
	#endregion

	#region Extra variables
	public static readonly string KEY_CART = "KEY_CART_";
	/// <summary>
	/// Static, so other scripts and the shop share one cart. Start replaces it with the saved copy.
	/// </summary>
	public static Cart cart = new Cart();

	private string nameOfTextObject = "Text";
	private string nameOfCoinObject = "coin";
	private GameObject textObjectShopBtn;
	private Text coinTxt;

	private float timeMoveCoin = 6f;
	private float epsilon = 0.1f;
	#endregion

	#region Start function

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start () {
		LoadDataFromPlayerPref();
		textObjectShopBtn = Common.GetChildGameObjectByName (shopBtn, nameOfTextObject);
		// coinTxt must be found here, before UpdateItemInCart, or the coin count stays blank.
		coinTxt = textObjectShopBtn.GetComponent<Text> ();
		UpdateItemInCart();
	}
	#endregion

	#region Public Functions

	/// <summary>
	/// Bonuses the coin.
	/// </summary>
	/// <param name="obj">Object.</param>
	public void BonusCoin(GameObject obj) {
		Debug.Log ("BonusCoin");
		cart.coin += 1;
		StartCoroutine (HandleBonusCoin (obj));
		// Saved right away, so the coin is kept even if the flight animation never finishes.
		SaveDataToPlayerPref (cart);
		SoundController.sound.GetCoin ();
	}

	/// <summary>
	/// Handles the bonus coin.
	/// </summary>
	/// <returns>The bonus coin.</returns>
	/// <param name="obj">Object.</param>
	private IEnumerator HandleBonusCoin(GameObject obj) {
		Debug.Log ("HandleBonusCoin");
		if (obj != null) {
			// The child named "coin" is removed so the coin does not show twice while a new one
			// flies.
			GameObject coinTmp = Common.GetChildGameObjectByName (obj, nameOfCoinObject);
			if (coinTmp != null) {
				Destroy (coinTmp);
			}
			GameObject coin = Instantiate (coinPrefab, 
				                  obj.transform.position, Quaternion.identity) as GameObject;
			if (coin != null) {
				yield return StartCoroutine (Common.MoveObject (coin, shopBtn.transform.position, timeMoveCoin, epsilon));
				Destroy (coin);
			}
		}
		coinTxt.text = cart.coin.ToString ();
		yield return null;
	}

	/// <summary>
	/// Handles the shop button.
	/// </summary>
	public void HandleShopBtn() {
		// Works only during play. It pauses play, opens the shop dialog and hides this cart view.
		if (GamePlayController.isPlay) {
			SoundController.sound.Click ();
			GamePlayController.isPlay = false;
			StartCoroutine (PopupController.popup.DropInDialog (shopDlg, PopupController.dropInDuration));
			shopController.InitCart (cart);
			gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Updates the item in cart.
	/// </summary>
	public void UpdateItemInCart(bool saveData = true) {
		if (spiderTxt != null) {
			spiderTxt.text = cart.spider.ToString ();
		}

		if (popcornTxt != null) {
			popcornTxt.text = cart.popcorn.ToString ();
		}

		if (cookieTxt != null) {
			cookieTxt.text = cart.cookie.ToString ();
		}

		if (coinTxt != null) {
			coinTxt.text = cart.coin.ToString ();
		}
		// Saving is skipped only when a tutorial is running and the caller passes saveData false.
		if (!ComboController.instructing || saveData) {
			SaveDataToPlayerPref (cart);
		}
	}

	/// <summary>
	/// Loads the data from player preferent.
	/// </summary>
	private void LoadDataFromPlayerPref() {
		cart = DataUtil.LoadCartFromPlayerPref (KEY_CART);
	}

	/// <summary>
	/// Saves the data to player preferent.
	/// </summary>
	/// <param name="cart">Cart.</param>
	private void SaveDataToPlayerPref(Cart cart) {
		DataUtil.SaveCartToPlayerPref (KEY_CART, cart);
	}
	#endregion
}
