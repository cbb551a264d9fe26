/*
 * Passes AdColony's video-for-coins results into the game. Awake publishes the instance in
 * `control`. Start hooks the result callback before it configures AdColony with the app and zone
 * ids set on this component. A successful view adds the configured video reward in coins.
 */
using UnityEngine;

public class AdColonyController : MonoBehaviour {

	public static AdColonyController control;
	public static string version = "version:1.0,store:google";

	public string appID;
	public string zoneID;

	void Awake () {
		control = this;
	}

	void Start () {
		AdColony.OnV4VCResult = OnV4VCResult;
		AdColony.Configure (version, appID, new string[] { zoneID });
	}

	private void OnV4VCResult (bool success, string name, int amount) {
		Debug.Log ("AdColony V4VC: " + success);
		if (success) {
			PelneVia.pelneVia.VideoAds.AddCoin (PelneVia.pelneVia.rewardInfo.video_reward.coin);
		}
	}
}
