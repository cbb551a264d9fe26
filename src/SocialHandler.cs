/*
 * MonoBehaviour entry point for social UI buttons. Start publishes the static instance and creates
 * the shared SocialController once. The share buttons depend on that controller, so they need
 * Start to have run first.
 */
using UnityEngine;
using VGLib;
using ObraNor;

public class SocialHandler : MonoBehaviour {	
	public static SocialHandler instance;

	void Start () {
		instance = this;

		if (SocialController.instance == null) {
			SocialController.instance = new SocialController ();
		}
	}
		
	public void Button_Invite () {
		VGLib.vgLib.SendEvent("Invite Facebook Friend", "Social", "Invite Friend");
		// Logs the analytics event before handing off to InviteHandler.
		InviteHandler.instance.StartInviting();
	}
	
	public void PrepairShareButtons() {
	}

	public void Button_ShareFB () {
		SocialController.instance.PostFB();
	}

	public void Button_ShareTwitter () {
		SocialController.instance.PostTwitter();
	}
	
	public void Button_Rate () {
		VGLib.vgLib.Rate ();
	}
	
	public void Button_RateLater () {

	}
}
