/*
 * Runs the free-coin screen. Start loads the cart from PlayerPrefs into CartHandler.cart, hands
 * the coin labels to PelneVia's video ads, subscribes to Vungle ad events and shows or hides each
 * reward row. SetEnableButton picks those rows from the saved rate flag, the reward info in
 * PelneVia.pelneVia.rewardInfo, connectivity and each ad network's readiness. A Vungle video
 * watched to its full length sets isAddCoin in videoViewed, and adFinished then grants the video
 * reward. AddCoin and MinusCoin change and save the balance, and AddCoin counts the labels up with
 * a coroutine kept in incCoins.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using mellania;

public class CartController : MonoBehaviour
{
	public Button rateApp;

	public Button watchVideo;

	public Button installApp;

	public Button  adcolony;
	
	public Button unityAds;

	/// <summary>
	/// SetcoinNumber writes to indices 0, 1 and 2, so at least three labels must be assigned. Start
	/// also hands the same array to VideoAds.CoinText.
	/// </summary>
	public Text[] coinNumbers;
	/// <summary>
	/// Set to true whenever SetEnableButton shows a reward row, and not cleared when rows are
	/// hidden later.
	/// </summary>
	private bool hasRewardItem;

	/// <summary>
	/// videoViewed sets this and adFinished clears it, so one full view grants one reward.
	/// </summary>
	private bool isAddCoin;

	/// <summary>
	/// Holds the running count-up so a later AddCoin can stop it before starting its own.
	/// </summary>
	private IEnumerator incCoins;

	private static bool firstLoaded=false;
	void Start ()
	{
		// This must run before SetcoinNumber, which reads CartHandler.cart.coin.
		CartHandler.cart = DataUtil.LoadCartFromPlayerPref (CartHandler.KEY_CART);
		PelneVia.pelneVia.VideoAds.CoinText = coinNumbers;
		// These events are static, so each subscription is paired with a removal in OnDestroy.
		Vungle.onAdStartedEvent += adStarted;
		Vungle.onAdViewedEvent += videoViewed;
		Vungle.onAdFinishedEvent += adFinished;
		Vungle.onCachedAdAvailableEvent += onCachedAdAvailable;
		SetcoinNumber ();
		SetEnableButton ();
	}

	/// <summary>
	/// A count-up stops while the screen is hidden, so the labels show the balance again when it opens.
	/// </summary>
	void OnEnable ()
	{
		SetcoinNumber ();
	}

	void OnDestroy ()
	{
		Vungle.onAdStartedEvent -= adStarted;
		Vungle.onAdViewedEvent -= videoViewed;
		Vungle.onAdFinishedEvent -= adFinished;
		Vungle.onCachedAdAvailableEvent -= onCachedAdAvailable;
	}

	/// <summary>
	/// Lets callers run the refresh through StartCoroutine: it refreshes at once, then yields one
	/// frame.
	/// </summary>
	public IEnumerator HandleSetEnableButton ()
	{
		SetEnableButton ();
		yield return null;
	}

	/// <summary>
	/// Shows the count passed in, or the balance in CartHandler.cart.coin when none is passed.
	/// </summary>
	private void SetcoinNumber (int coins=-1)
	{
		// A negative value means "use the saved balance". SetcoinNumber() shows the cart's coins,
		// while SetcoinNumber(0) shows 0.
		if (coins < 0) {
			coins = CartHandler.cart.coin;
		}
		coinNumbers [0].text = coins.ToString ();
		coinNumbers [1].text = coins.ToString ();
		coinNumbers [2].text = coins.ToString ();
	}

	private void SetEnableButton ()
	{
		// The rate row needs KEY_RATE still at 0, a positive reward and a non-empty url.
		// GetRewardRateApp sets KEY_RATE to 10, so the row hides on the next refresh.
		if (PlayerPrefs.GetInt (CoinManager.KEY_RATE, 0) == 0 && PelneVia.pelneVia.rewardInfo.rate_reward.coin > 0 
			&& !string.IsNullOrEmpty (PelneVia.pelneVia.rewardInfo.rate_reward.url)) {
			rateApp.transform.parent.gameObject.SetActive (true);
			// This depends on hierarchy order: the button's child 1 holds the amount and the row's
			// child 2 holds the sentence.
			rateApp.transform.GetChild (1).GetComponent<Text> ().text = PelneVia.pelneVia.rewardInfo.rate_reward.coin.ToString ();
			rateApp.transform.parent.transform.GetChild (2).GetComponent<Text> ().text = "Rate App 5 star to get " + PelneVia.pelneVia.rewardInfo.rate_reward.coin.ToString () + " coins";
			hasRewardItem = true;
		} else {
			rateApp.transform.parent.gameObject.SetActive (false);
		}
		// Video rows need a connection and a positive video reward. Each network's row is then
		// toggled by its own readiness, and all three show video_reward.coin.
		if (PelneVia.pelneVia.IsInternetConnection () && PelneVia.pelneVia.rewardInfo.video_reward.coin > 0) {
			if (Vungle.isAdvertAvailable()) {
				watchVideo.transform.parent.gameObject.SetActive (true);
				watchVideo.transform.GetChild (1).GetComponent<Text> ().text = PelneVia.pelneVia.rewardInfo.video_reward.coin.ToString ();
				watchVideo.transform.parent.transform.GetChild (2).GetComponent<Text> ().text = "Watch video to get " + PelneVia.pelneVia.rewardInfo.video_reward.coin.ToString () + " coins";
				hasRewardItem = true;
			} else {
				watchVideo.transform.parent.gameObject.SetActive (false);
			}

			if(AdColony.IsV4VCAvailable(AdColonyController.control.zoneID))
			{
				adcolony.transform.parent.gameObject.SetActive (true);
				adcolony.transform.GetChild (1).GetComponent<Text> ().text = PelneVia.pelneVia.rewardInfo.video_reward.coin.ToString ();
				adcolony.transform.parent.transform.GetChild (2).GetComponent<Text> ().text = "Watch video to get " + PelneVia.pelneVia.rewardInfo.video_reward.coin.ToString () + " coins";
				hasRewardItem = true;
			}
			else{
				adcolony.transform.parent.gameObject.SetActive (false);
			}
			if(Advertisement.IsReady()){
				unityAds.transform.parent.gameObject.SetActive (true);
				unityAds.transform.GetChild (1).GetComponent<Text> ().text = PelneVia.pelneVia.rewardInfo.video_reward.coin.ToString ();
				unityAds.transform.parent.transform.GetChild (2).GetComponent<Text> ().text = "Watch video to get " + PelneVia.pelneVia.rewardInfo.video_reward.coin.ToString () + " coins";
				hasRewardItem = true;
			}
			else{
				unityAds.transform.parent.gameObject.SetActive (false);
			}
		} else {
			watchVideo.transform.parent.gameObject.SetActive (false);
			adcolony.transform.parent.gameObject.SetActive (false);
			unityAds.transform.parent.gameObject.SetActive (false);
		}
	}

	public void PlayVideo ()
	{
		PelneVia.pelneVia.VideoAds.StartVideo ();
	}
	public void videoViewed (double timeWatched, double totalDuration)
	{
		if (timeWatched == totalDuration) {
			isAddCoin = true;
		}
	}
	public void onCachedAdAvailable ()
	{
		// Shows the row without the connection or reward checks that SetEnableButton applies.
		watchVideo.transform.parent.gameObject.SetActive (true);
	}
	 public void adStarted ()
	{
	
	}
	public void adFinished ()
	{
		if (isAddCoin) {
			PelneVia.pelneVia.VideoAds.AddCoin (PelneVia.pelneVia.rewardInfo.video_reward.coin);
			isAddCoin = false;
		}
	}

	public void PlayChartBoostVideo ()
	{
	}
	public void PlayAdColonyVideo()
	{
		// When no ad is ready, this reconfigures AdColony instead of showing one, so the player
		// has to tap again later.
		if(!AdColony.IsV4VCAvailable(AdColonyController.control.zoneID))
		{
			Debug.Log("PlayAdColony: False");
			AdColony.Configure (
				AdColonyController.version,
				AdColonyController.control.appID,
				new string[]{AdColonyController.control.zoneID}
			);
		}
		else
		{
			Debug.Log("PlayAdColony:True");
			AdColony.ShowV4VC (false, AdColonyController.control.zoneID);
		}
	}

	public void ShowUnityAds(){
		UnityAdsController.unityAdsController.ShowAds ();
	}
	/// <summary>
	/// With a balance of 20, adding 5 saves 25 at once. The labels are then set to 20 and count 21
	/// to 25 at 0.1 s steps. A count-up that is still running is stopped, and the new one starts
	/// from the saved balance.
	/// </summary>
	public void AddCoin (int coin)
	{
		int preCoin = CartHandler.cart.coin;
		CartHandler.cart.coin = preCoin + coin;
		DataUtil.SaveCartToPlayerPref (CartHandler.KEY_CART, CartHandler.cart);

		SetcoinNumber (preCoin);
		if (incCoins != null) {
			StopCoroutine (incCoins);
		}
		incCoins = IEIncCoins (coin, preCoin);
		StartCoroutine (incCoins);
	}

	/// <summary>
	/// The lower balance is saved and shown at once, without animation.
	/// </summary>
	public void MinusCoin (int coin)
	{
		int preCoin = CartHandler.cart.coin;
		preCoin -= coin;
		CartHandler.cart.coin = preCoin;
		DataUtil.SaveCartToPlayerPref (CartHandler.KEY_CART, CartHandler.cart);
		SetcoinNumber (preCoin);
	}

	/// <summary>
	/// Adds one per step, so a count of 5 takes about 0.5 s. A count of zero or less changes
	/// nothing.
	/// </summary>
	IEnumerator IEIncCoins (int coins, int start)
	{
		for (int i = 0; i < coins; i++) {
			start++;
			SetcoinNumber (start);
			yield return new WaitForSeconds (0.1f);
		}
	}
	
	/// <summary>
	/// Uses this class's own IsInternetConnection. When offline it does nothing; otherwise it opens
	/// the url, grants the reward and disables the button.
	/// </summary>
	public void GetRewardRateApp(){
		Debug.Log ("PelneVia.pelneVia.rewardInfo.rate_reward.url: " + PelneVia.pelneVia.rewardInfo.rate_reward.url);
		if(IsInternetConnection()){
			Application.OpenURL (PelneVia.pelneVia.rewardInfo.rate_reward.url);
			PelneVia.pelneVia.VideoAds.AddCoin (PelneVia.pelneVia.rewardInfo.rate_reward.coin);
			PlayerPrefs.SetInt (CoinManager.KEY_RATE, 10);
			rateApp.interactable = false;
		}
	}
	
	/// <summary>
	/// Is the internet connection possible?
	/// </summary>
	/// <returns>The internet connection.</returns>
	public static bool IsInternetConnection ()
	{
		bool status = false;
		// Wi-Fi/LAN or mobile data counts as connected. This only says a route exists, not that a
		// server answers.
		if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork || Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork) {
			status = true;
		} 
		return status;
	}
}
