/*
 * Sends an app request with the invite message through the Facebook plugin, signing in first
 * through the shared social controller when no user is logged in.
 */
using UnityEngine;

namespace ObraNor {
	public class InviteHandler : MonoBehaviour {
		public static InviteHandler instance;
		public string message = "Come and play with me!";

		void Awake () {
			instance = this;
		}

		public void StartInviting () {
			if (SPFacebook.instance.IsLoggedIn) {
				SPFacebook.instance.AppRequest (message);
			} else {
				// Through the shared controller, so the home screen sees the session.
				SocialController.instance.LoginFB (OnAuth);
			}
		}

		private void OnAuth (FBResult result) {
			// Detaches from the auth event first, so one subscription sends at most one request.
			SPFacebook.instance.OnAuthCompleteAction -= OnAuth;
			// When sign-in fails or is cancelled, nothing is sent.
			if (SPFacebook.instance.IsLoggedIn) {
				SPFacebook.instance.AppRequest (message);
			}
		}
	}
}
