/*
 * Shows a rewarded Unity Ads video in zoneID when one is ready, and grants the configured video
 * coin reward when it is watched to the end.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class UnityAdsController : MonoBehaviour {

	public static UnityAdsController unityAdsController;
	public string zoneID = "rewardedVideo";

	void Awake () {
		unityAdsController = this;
	}

	public void ShowAds () {
		// When no ad is ready, nothing is shown and no callback runs.
		if (Advertisement.IsReady ()) {
			ShowOptions options = new ShowOptions ();
			options.resultCallback = HandleShowResult;
			Advertisement.Show (zoneID, options);
		}
	}

	private void HandleShowResult (ShowResult result) {
		Debug.Log ("UnityAds: " + result);
		// Skipped or failed views give no coins.
		if (result == ShowResult.Finished) {
			PelneVia.pelneVia.VideoAds.AddCoin (PelneVia.pelneVia.rewardInfo.video_reward.coin);
		}
	}
}
