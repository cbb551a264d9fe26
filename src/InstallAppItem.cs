/*
 * Fills one install-offer row from iteminfo. The icon is taken from
 * PelneVia.pelneVia.IconInstallAppList by item id, or downloaded and stored there. InstallNow
 * opens the store url, records the install in PlayerPrefs under KEY_INSTALL plus the url and
 * grants the coins, so later SetInfo calls leave the button disabled.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class InstallAppItem : MonoBehaviour
{
	public InstallItem iteminfo;

	public Image icon;

	public Text description;

	public Text coin;

	public Text appname;

	public GameObject Loading;

	public Button GetButton;

	private bool isLoaded;

	private void OnEnable ()
	{
		// isLoaded is set only after SetInfo has started a download. Disabling the object stops
		// its coroutines, so the download is restarted here if the icon is still not cached.
		if (isLoaded) {
			if (PelneVia.pelneVia.IconInstallAppList [iteminfo.id] == null) {
				StopCoroutine ("LoadImage");
				StartCoroutine (LoadImage ());
			}
		}
		
	}
	
	public void SetInfo ()
	{
		appname.text = iteminfo.name;
		description.text = iteminfo.description;
		coin.text = iteminfo.coin.ToString ();
		if (PelneVia.pelneVia.IconInstallAppList [iteminfo.id] == null) {
			StopCoroutine ("LoadImage");
			StartCoroutine (LoadImage ());
			isLoaded = true;
		} else {
			icon.sprite = PelneVia.pelneVia.IconInstallAppList [iteminfo.id];
			Destroy (Loading);
		}

		GetButton.interactable = false;
		// The button is enabled only when no install is recorded for this url.
		if (PlayerPrefs.GetInt (CoinManager.KEY_INSTALL + iteminfo.installUrl, 0) == 0) {
			GetButton.interactable = true;
		}
	}

	private WWW www;

	private IEnumerator LoadImage ()
	{
		string URL = iteminfo.iconUrl;
		// A url with no dot, or with its last dot before index 3, is skipped and the loading
		// spinner stays.
		if (URL.LastIndexOf ('.') < 3) {
			yield break;
		}
		www = new WWW (URL);
	   
		yield return www;

		// On error, nothing is cached and Loading remains. The request is disposed either way.
		if (www.error == null) {
			Texture2D text2d = new Texture2D (1, 1, TextureFormat.ARGB32, false);
			text2d.LoadImage (www.bytes);
			yield return new WaitForSeconds (0.5f);
			icon.sprite = Sprite.Create (text2d, new Rect (0.0f, 0.0f, text2d.width, text2d.height), new Vector2 (0.5f, 0.5f));
			PelneVia.pelneVia.IconInstallAppList [iteminfo.id] = icon.sprite;
			Destroy (Loading);
		}
		www.Dispose ();

	}

	public void InstallNow ()
	{
		Application.OpenURL (iteminfo.installUrl);
		PlayerPrefs.SetInt (CoinManager.KEY_INSTALL + iteminfo.installUrl, 1);
		GetButton.interactable = false;
		PelneVia.pelneVia.VideoAds.AddCoin(iteminfo.coin);
	}
}
