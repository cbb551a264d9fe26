/*
 * Builds the install-offer list once, on first enable, for offers not yet recorded in PlayerPrefs
 * and worth coins, noting in a static flag whether any appeared.
 */
using UnityEngine;
using UnityEngine.UI;

public class InstallAppController : MonoBehaviour {

	public GameObject ItemPrefab;
	public Transform ListParent;

	private GameObject ItemTmp;
	private InstallAppItem ScriptTmp;
	private bool isLoaded;

	// Use this for initialization
	void Awake () {
		hasItemInstall = false;
	}

	void OnEnable(){
		if (!isLoaded) {
			AppItemToList ();
		}
	}

	private void AppItemToList () {
		for (int i = 0; i < VGLib.vgLib.InstallApp.Count; i++) {
			// Unset keys read as 0, so unrecorded offers qualify.
			if (PlayerPrefs.GetInt (CoinManager.KEY_INSTALL + VGLib.vgLib.InstallApp [i].installUrl, 0) == 0 &&VGLib.vgLib.InstallApp [i].coin > 0) {
				ItemTmp = Instantiate (ItemPrefab);
				ItemTmp.transform.SetParent (ListParent.transform, false);
				ScriptTmp = ItemTmp.GetComponent<InstallAppItem> ();
				ScriptTmp.iteminfo = VGLib.vgLib.InstallApp [i];
				ScriptTmp.SetInfo ();
				hasItemInstall = true;
			}
			// Set inside the loop, so with no offers isLoaded stays false and the build reruns on
			// each enable.
			isLoaded = true;
		}
		RectTransform contentRect = ListParent.GetComponent<RectTransform>();
		contentRect.anchoredPosition = new Vector2(contentRect.anchoredPosition.x, -500);
	}
	public static bool hasItemInstall = false;
}
