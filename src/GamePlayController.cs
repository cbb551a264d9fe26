/*
 * Runs the pause, win, failure, rate and share flow of the play scene. Awake keeps one instance in
 * a static field, and public static flags hold the play, win and fail state. The Escape key and
 * focus changes lead to pause or continue. A win plays a chef animation and hides the banner, then
 * shows either the rate dialog or an interstitial followed by the complete dialog. A PlayerPrefs
 * counter of passed levels decides when the rate dialog is due.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class GamePlayController : MonoBehaviour
{
		/// <summary>
		/// PlayerPrefs key for the number of wins since the rate dialog last appeared; it is
		/// written back as 0 when that dialog is shown.
		/// </summary>
		private const string PASSED_NUMBER_KEY = "PASSED_NUMBER_KEY";
		public CartController cartController;
		public static GamePlayController gamePlayController = null;
		public static bool isPlay;
		public static bool isWin;
		public static bool isFail;
		public static bool isGamePlay;
		private bool isEscape;
		public GameObject gamePauseDlg;
		public GameObject gameCompleteDlg;
		public GameObject gameFailureDlg;
		public GameObject inviteDlg;
		public GameObject rateDlg;
		public GameObject chefWinPrefab;
		public GameObject chefFailPrefab;
		/// <summary>
		/// Seconds the spawned chef win or fail object stays before it is destroyed and the dialog
		/// flow goes on.
		/// </summary>
		private float chefWinAnimationDuration = 2.068f;
		private float chefFailAnimationDuration = 4.12f;
		private float loadAdDuration = 0.3f;
		/// <summary>
		/// Wins needed before the rate dialog; replaced by the remote value whenever that parses,
		/// otherwise the last good value is kept.
		/// </summary>
		private int levelCondition = 10;
		/// <summary>
		/// Static, so it keeps its value when the GamePlay scene reloads; once true, the rate
		/// dialog is skipped for the rest of the run.
		/// </summary>
		public static bool isShowRate = false;

		/// <summary>
		/// Resets win and fail for a new round; isPlay is not set here.
		/// </summary>
		void Start ()
		{
				isWin = false;
				isFail = false;
				isGamePlay = true;
		}

		void Awake ()
		{
				// Unity's == treats a destroyed object as null, so a reloaded scene's controller
				// replaces the stale instance.
				if (gamePlayController == null) {
						gamePlayController = this;
				}
		}

		void Update ()
		{
				// Escape does nothing once the level is won or failed, during an item reset, or
				// while an instruction is showing.
				if (Input.GetKeyDown (KeyCode.Escape) && !isWin && !isFail && !ItemEventHandler.reseting
			    && !SupportController.support.instructing && !ComboController.instructing) {
						// Toggles the pause: playing and not escaped pauses, paused and escaped
						// continues. HandleGamePauseBtn also sets isEscape, so a pause made with
						// the button can be ended with Escape.
						if (!isEscape && isPlay) {
								isEscape = true;
								HandleGamePauseBtn ();
						} else if (isEscape && !isPlay) {
								HandleGameContinueBtn ();
								isEscape = false;
						}
				}
		}

		void OnApplicationFocus (bool focusStatus)
		{
				Debug.Log ("OnApplicationFocus: " + focusStatus);
				// Runs on both gaining and losing focus, so either one pauses an active round.
				if (isPlay && !isWin && !isFail) {
						HandleGamePauseBtn ();
				}
		}

		#region Game Pause
		public void HandleGamePauseBtn ()
		{
				Debug.Log ("HandleGamePauseBtn");
				// The isPlay check stops a second pause from stacking the dialog or the click
				// sound.
				if (isPlay && !ItemEventHandler.reseting) {
						SoundController.sound.Click ();
						TimeController.timeController.SetClockAnimation (false);
						isPlay = false;
						isEscape = true;
						StartCoroutine (PopupController.popup.DropInDialog (gamePauseDlg, PopupController.dropInDuration));
				}

		}

		/// <summary>
		/// No state check here: it always resumes the clock and hides the pause dialog.
		/// </summary>
		public void HandleGameContinueBtn ()
		{
				Debug.Log ("HandleGameContinueBtn");
				isPlay = true;
				isEscape = false;
				SoundController.sound.Click ();
				TimeController.timeController.SetClockAnimation (true);
				StartCoroutine (PopupController.popup.DropOutDialog (gamePauseDlg, PopupController.dropOutDuration, false));
		}
		#endregion

		#region Replay Btn
		public void HandleGameReplayBtn ()
		{
				Debug.Log ("HandleGamePauseBtn");
				SoundController.sound.Click ();
				gamePauseDlg.SetActive (false);
				gameCompleteDlg.SetActive (false);
				gameFailureDlg.SetActive (false);
				// Hides every dialog first, then reloads the GamePlay scene through the loading
				// screen.
				StartCoroutine (LoadingHandler.loading.HandleLoading ("GamePlay", 0.2f));
		}
		#endregion

		#region Home Btn
		public void HandleHomeBtn ()
		{
				Debug.Log ("HandleGamePauseBtn");
				SoundController.sound.Click ();
				Application.LoadLevel ("Home");
		}
		#endregion

		#region Next Level Btn
		public void HandleNextLevelBtn ()
		{
				Debug.Log ("HandleNextLevelBtn");
				// Sets DataLoader.hasPopup before the map scene loads.
				DataLoader.hasPopup = true;
				SoundController.sound.Click ();
				Application.LoadLevel ("MapScene");
		}
		#endregion

		#region Game Dialog
		public void LoadGameCompleteDlg ()
		{
				Debug.Log ("LoadGameCompleteDlg");
				gamePauseDlg.SetActive (false);
				StartCoroutine (HandLoadGameCompleteDlg ());
				PelneVia.pelneVia.SendLogScreen ("Win Screen");
		}

		IEnumerator HandLoadGameCompleteDlg ()
		{
				Debug.Log ("HandLoadGameCompleteDlg");
				GameObject chefWin = (GameObject)Instantiate (chefWinPrefab, chefWinPrefab.transform.position, Quaternion.identity);
				SoundController.sound.LevelCompleteVoice ();
				yield return new WaitForSeconds (chefWinAnimationDuration);
				Destroy (chefWin);
				PelneVia.pelneVia.HideBanner ();
				StartCoroutine (CheckPopupRateDlg ());
				yield return null;
		}

		IEnumerator CheckPopupRateDlg ()
		{
				string statusApp = PlayerPrefs.GetString (MenuController.STARTUP_APP_STATUS_KEY, MenuController.STARTUP_APP_STATUS_NONE);
				// The rate path runs only if the dialog has not been shown this run, the startup
				// status is not FIRST, and KEY_RATE is still 0.
				if (!isShowRate && !statusApp.Equals (MenuController.STARTUP_APP_STATUS_FIRST) &&
						PlayerPrefs.GetInt (CoinManager.KEY_RATE, 0) == 0) {
						int passedLevel = PlayerPrefs.GetInt (PASSED_NUMBER_KEY, 0);
						passedLevel ++;
						try {
								// A failed parse is only logged, and levelCondition keeps its
								// earlier value.
								levelCondition = int.Parse (PelneVia.pelneVia.dataInfo.number_level_passed_to_rate.rate_condition);
						} catch (System.Exception e) {
								Debug.Log (e.Message);
						}
						// Example: a stored count of 9 becomes 10; with a condition of 10 the rate
						// dialog opens and 0 is saved. A stored 3 becomes 4, which is saved, and
						// the interstitial path runs. With an empty RateURL the count only grows.
						if (!string.IsNullOrEmpty (PelneVia.pelneVia.RateURL) && passedLevel >= levelCondition) {
								passedLevel = 0;
								isShowRate = true;
								StartCoroutine (PopupController.popup.DropInDialog (rateDlg, PopupController.dropInDuration));
						} else {
								PelneVia.pelneVia.ShowInterstitial ();
								yield return new WaitForSeconds (loadAdDuration);
								SoundController.sound.LevelComplete ();
								StartCoroutine (PopupController.popup.DropInDialog (gameCompleteDlg, PopupController.dropInDuration));
						}
						// Saved on both branches, so every counted win is kept.
						PlayerPrefs.SetInt (PASSED_NUMBER_KEY, passedLevel);
				} else {
						PelneVia.pelneVia.ShowInterstitial ();
						yield return new WaitForSeconds (loadAdDuration);
						SoundController.sound.LevelComplete ();
						StartCoroutine (PopupController.popup.DropInDialog (gameCompleteDlg, PopupController.dropInDuration));
				}
				yield return null;
		}
		#endregion

		#region Rate Dlg
		public void RateApp ()
		{
				PelneVia.pelneVia.SendEvent ("Game Play Rating", "Rating", "Click");
				StartCoroutine (HandleRate ());
		}

		private IEnumerator HandleRate ()
		{
				SocialHandler.instance.Button_Rate ();
				yield return new WaitForSeconds (loadAdDuration);
				StartCoroutine (PopupController.popup.DropOutDialog (rateDlg, PopupController.dropOutDuration, true));
				// The complete dialog starts dropping in halfway through the rate dialog's
				// drop-out.
				yield return new WaitForSeconds (PopupController.dropOutDuration / 2);
				SoundController.sound.LevelComplete ();
				StartCoroutine (PopupController.popup.DropInDialog (gameCompleteDlg, PopupController.dropInDuration));
				yield return null;
		}

		public void CloseRate ()
		{
				StartCoroutine (HandleCloseRate ());
		}
		
		/// <summary>
		/// Unlike HandleRate, this waits for the full drop-out and then shows an interstitial
		/// before the complete dialog.
		/// </summary>
		private IEnumerator HandleCloseRate ()
		{
				StartCoroutine (PopupController.popup.DropOutDialog (rateDlg, PopupController.dropOutDuration, true));
				yield return new WaitForSeconds (PopupController.dropOutDuration);
				PelneVia.pelneVia.ShowInterstitial ();
				yield return new WaitForSeconds (loadAdDuration);
				SoundController.sound.LevelComplete ();
				StartCoroutine (PopupController.popup.DropInDialog (gameCompleteDlg, PopupController.dropInDuration));
				yield return null;
		}
		#endregion

		#region Game Failure
		public void LoadGameFailureDlg ()
		{
				Debug.Log ("LoadGameFailureDlg");
				// Clearing isPlay stops Escape and focus changes from pausing during the failure
				// sequence.
				isPlay = false;
				StartCoroutine (HandLoadGameFailureDlg ());
				PelneVia.pelneVia.SendLogScreen ("Lose Screen");
		}

		IEnumerator HandLoadGameFailureDlg ()
		{
				Debug.Log ("HandLoadGameFailureDlg");
				GameObject chefFail = (GameObject)Instantiate (chefFailPrefab, chefFailPrefab.transform.position, Quaternion.identity);
				SoundController.sound.LevelFailVoice ();
				yield return new WaitForSeconds (chefFailAnimationDuration);
				Destroy (chefFail);
				PelneVia.pelneVia.HideBanner ();
				PelneVia.pelneVia.ShowInterstitial ();
				yield return new WaitForSeconds (loadAdDuration);
				SoundController.sound.LevelFail ();
				StartCoroutine (PopupController.popup.DropInDialog (gameFailureDlg, PopupController.dropInDuration));
				yield return null;
		}

		#region Invite Friends
		public void InviteFacebookFriends ()
		{
				ObraNor.InviteHandler.instance.StartInviting ();
		}

		/// <summary>
		/// Shows exactly one of the two: the invite dialog or the failure dialog.
		/// </summary>
		public void ShowInviteDlg (bool val)
		{
				inviteDlg.SetActive (val);
				gameFailureDlg.SetActive (!val);
		}

		public void CloseInviteDgl ()
		{
				ShowInviteDlg (false);
		}
		#endregion

		#region Social
		public void ShareFacebook ()
		{
				PelneVia.pelneVia.SendEvent ("Share Facebook", "Social", "Share");
				SocialController.instance.PostFB ();
		}

		public void ShareTwiter ()
		{
				PelneVia.pelneVia.SendEvent ("Share Twiter", "Social", "Share");
				SocialController.instance.PostTwitter ();
		}
		#endregion

		#endregion
}
