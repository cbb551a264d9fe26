/*
 * Wraps the SPFacebook singleton and the share utility for login, logout, posting and tweeting.
 * Static flags record initialization and login state for other callers. The constructor subscribes
 * to init and focus events and starts initialization. Posting while logged out logs in first and
 * retries through a one-shot callback. Losing focus pauses game time.
 */
using UnityEngine;
using VGLib;
using System;
using ObraNor;

public class SocialController {
	public const string FACEBOOK_LOGIN_PERMISSON = "public_profile,user_friends,read_friendlists,publish_actions";
	public static bool IsAuntificated;
	public static bool IsInitialized;
	public static SocialController instance = null;

	public SocialController () {
		SA_Singleton<SPFacebook>.instance.OnInitCompleteAction += OnInit;
		SA_Singleton<SPFacebook>.instance.OnFocusChangedAction += OnFocusChanged;
		SA_Singleton<SPFacebook>.instance.Init ();
	}
	
	/// <summary>
	/// OnAuth is removed before being re-added so repeated logins keep one subscription. A supplied
	/// callback is added on every call.
	/// </summary>
	public void LoginFB (Action<FBResult> action = null) {
		SA_Singleton<SPFacebook>.instance.OnAuthCompleteAction -= OnAuth;
		SA_Singleton<SPFacebook>.instance.OnAuthCompleteAction += OnAuth;
		if (action != null) {
			SA_Singleton<SPFacebook>.instance.OnAuthCompleteAction += action;
		}
		SA_Singleton<SPFacebook>.instance.Login (FACEBOOK_LOGIN_PERMISSON);
	}
	
	public void LogoutFB () {
		SA_Singleton<SPFacebook>.instance.Logout ();
		IsAuntificated = false;
	}
	
	public void PostFB () {
		if (IsAuntificated) {
			SA_Singleton<SPFacebook>.instance.OnPostingCompleteAction += OnFBPostComplete;
			try{
				// The picture field is ';'-separated, and one entry is picked at random: "a;b;c"
				// gives an index from 0 to 2, since Range excludes its int maximum.
				string[] pics = VGLib.vgLib.dataInfo.facebook_share.picture.Split(';');
				SA_Singleton<SPFacebook>.instance.Post (string.Empty, VGLib.vgLib.dataInfo.facebook_share.link, VGLib.vgLib.dataInfo.facebook_share.name, 
					VGLib.vgLib.dataInfo.facebook_share.caption, VGLib.vgLib.dataInfo.facebook_share.description,
					pics[UnityEngine.Random.Range(0, pics.GetLength(0))], String.Empty, String.Empty, String.Empty);
			}
			catch(Exception e){
				Debug.Log(e.Message);
			}
		} else {
			// After login, OnAuthThenPost re-enters PostFB with the flag set.
			SA_Singleton<SPFacebook>.instance.OnAuthCompleteAction += OnAuthThenPost;
			SA_Singleton<SPFacebook>.instance.Login ();
		}
	}
	
	private void OnFBPostComplete (FBResult result) {
		// Unsubscribing here means each post subscription reports exactly once.
		SA_Singleton<SPFacebook>.instance.OnPostingCompleteAction -= OnFBPostComplete;
		if (result.Error == null && !String.IsNullOrEmpty (result.Text)) {
			VGLib.vgLib.SendEvent("Share Facebook OK", "Social", "Share");
		}
	}

	public void PostTwitter () {
		if(VGLib.vgLib.dataInfo.twiter_share != null){
			SPShareUtility.TwitterShare(VGLib.vgLib.dataInfo.twiter_share.message, VGLib.vgLib.dataInfo.twiter_share.twitterImage);
		}else{
			// Fallback text used when no twitter share data is loaded.
			SPShareUtility.TwitterShare("Let's play Bubble Dragon");
		}
	}

	private void OnAuth (FBResult result) {
		IsInitialized = true;
		
		if (SA_Singleton<SPFacebook>.instance.IsLoggedIn) {
			IsAuntificated = true;
		} else {
			IsAuntificated = false;
		}
	}

	/// <summary>
	/// Parameterless overload used by OnInit, which has no FBResult.
	/// </summary>
	private void OnAuth () {
		IsInitialized = true;
		
		if (SA_Singleton<SPFacebook>.instance.IsLoggedIn) {
			IsAuntificated = true;
		} else {
			IsAuntificated = false;
		}
	}	
	
	private void OnAuthThenPost (FBResult result) {		
		SA_Singleton<SPFacebook>.instance.OnAuthCompleteAction -= OnAuthThenPost;
		if (SA_Singleton<SPFacebook>.instance.IsLoggedIn) {
			IsAuntificated = true;
			PostFB ();
		} else {
		}
	}

	/// <summary>
	/// A session already active at init counts as authenticated without a new login.
	/// </summary>
	private void OnInit () {
		if (SA_Singleton<SPFacebook>.instance.IsLoggedIn) {
			OnAuth ();
		} else {
		}
	}

	private void OnFocusChanged (bool focus) {
		if (!focus) {
			// Freezes game time while the app is in the background.
			Time.timeScale = 0f;
		} else {
			Time.timeScale = 1f;
		}
	}

	
}
