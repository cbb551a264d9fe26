/*
 * Sets up the home screen. It scales the title, menu bar and bottom to the screen's aspect ratio,
 * applies the stored music and sound settings, starts the home music, hides the banner, and shows
 * the Facebook login or logout button according to authentication state. When the internet is
 * reachable, a coroutine checks for a Vungle video ad about once per second, up to
 * secondsForLoadVideo times, and then shows group1 or group2. Button handlers load the Home level,
 * open more apps, and log in or out of Facebook, toggling the two Facebook buttons to match.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using mellania;

public class HomeController : MonoBehaviour {
	
	public GameObject title;

	public GameObject menuBar;

	public GameObject bottom;

	public GameObject group1;

	public GameObject group2;

	public VGAdsController vGAdsController;

	public GameObject btnFacebookLogin;
	public GameObject btnFacebookLogout;

	public static readonly Vector2 BASE_SCREEN_SIZE = new Vector2(480f, 854f);
	public static float ratioScale = 1f;
	public static readonly int secondsForLoadVideo = 30;
	
	void Start() {
		GamePlayController.isGamePlay = false;

		SetScaleHome();
		if(VGLib.vgLib.IsInternetConnection()) {
			StartCoroutine(HandleSetEnableButton());
		}

		LoadAudioSetting();
		MusicController.music.PlayOnHome();
		btnFacebookLogin.SetActive(!SocialController.IsAuntificated); 
		btnFacebookLogout.SetActive(SocialController.IsAuntificated);

		VGLib.vgLib.HideBanner();
	}

	IEnumerator HandleSetEnableButton() {
		int count = 0;
		// Stops as soon as an ad is available, or after 30 one-second waits.
		while(!Vungle.isAdvertAvailable() && count < secondsForLoadVideo) {
			count++;
			yield return new WaitForSeconds(1f);
		}

		// group1 needs both an available ad and a positive coin reward; in every other case group2
		// is shown.
		if(Vungle.isAdvertAvailable() && VGLib.vgLib.rewardInfo.video_reward.coin > 0) {
			group1.SetActive(true);
			group2.SetActive(false);
		} else {
			group1.SetActive(false);
			group2.SetActive(true);
		}

		yield return null;
	}
	
	void SetScaleHome() {
		// Compares the screen's height/width with 854/480 ≈ 1.779. A 768-wide, 1024-tall screen
		// gives 1.333/1.779 ≈ 0.75, so the existing x and y scales shrink to 75%.
		ratioScale = ((float)Screen.height / Screen.width) / (BASE_SCREEN_SIZE.y / BASE_SCREEN_SIZE.x);
		title.transform.localScale = new Vector3(title.transform.localScale.x * ratioScale, title.transform.localScale.y * ratioScale, 1f);
		menuBar.transform.localScale = new Vector3(menuBar.transform.localScale.x * ratioScale, menuBar.transform.localScale.y * ratioScale, 1f);
		bottom.transform.localScale = new Vector3(bottom.transform.localScale.x * ratioScale, bottom.transform.localScale.y * ratioScale, 1f);
		// Divides bottom's x position by the ratio, against the direction of the scale change,
		// keeps y and sets z to 1.
		bottom.transform.localPosition = new Vector3(bottom.transform.localPosition.x * (1f/ratioScale), bottom.transform.localPosition.y, 1f);
	}
	
	void LoadAudioSetting()
	{
		string m = DataUtil.GetData (AudioSetting.MUSIC);
		
		// Any stored value other than OFF_STATE turns music on; the sound check below follows the
		// same rule.
		if (AudioSetting.OFF_STATE.Equals (m)) {
			MusicController.music.MusicOff();
		} else {
			MusicController.music.MusicOn();
		}
		
		string s = DataUtil.GetData (AudioSetting.SOUND);
		
		if (AudioSetting.OFF_STATE.Equals (s)) {
			SoundController.sound.SoundOff();
		} else {
			SoundController.sound.SoundOn();
		}
	}
	
	public void GotoHome() {
		Application.LoadLevel("Home");
	}
	
	public void HandleMoreApp() {
		vGAdsController.MoreAppShow ();
	}

	public void LoginFaceBook() {
		SocialController.instance.LoginFB(OnFBLoggedIn);
	}

	void OnFBLoggedIn(FBResult result) {
		// Removes this handler from SPFacebook's auth-complete action before checking the login
		// result.
		SPFacebook.instance.OnAuthCompleteAction -= OnFBLoggedIn;
		if (SPFacebook.instance.IsLoggedIn) {
			btnFacebookLogin.SetActive(false); 
			btnFacebookLogout.SetActive(true);
		}
	}

	public void LogoutFacebook() {
		SocialController.instance.LogoutFB();

		btnFacebookLogin.SetActive(true); 
		btnFacebookLogout.SetActive(false);
	}
}
