/*
 * Runs the arcade goal of a level: the player first clears every plate counted from the level map,
 * then collects star cookies that reach the lowest filled cell of a column, all against a
 * countdown bar. Plate, star and score counts are static, so all instances share them and the
 * static getters can read them. InitArcadeConstraints must run before play to set the counts and
 * the time, and two seconds later the bottom cells that CheckMellaNiaInBottom scans. Collecting
 * the last star stops play, waits for the board to settle, marks the win and turns leftover time
 * into fired pointers.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using mellania.models;
using mellania;

/// <summary>
/// Arcade handler.
/// </summary>
public class ArcadeHandler : MonoBehaviour {

	#region Public Serialize Variables
	public FireController fireController;
	public EatHandler eatHandler;

	// Text plate remain
	public GameObject targetRemainObject;
	// Plate object
	public GameObject plateObject;
	// Cookie star object
	public GameObject mellaNiaObject;
	public GameObject finishPrefab;

	// Score
	public Text scoreText;
	public Text targetRemainTxt;
	
	//timer
	public Image timerProgress;
	public GameObject clock;

	// Level 
	public Text levelTxt;
	#endregion

	#region Private Variables
	/// <summary>
	/// Seconds left. It moves with timerProgress, but the fill amount, not this value, decides when
	/// time runs out.
	/// </summary>
	private float playTime;
	#endregion

	#region Extra variables
	/// <summary>
	/// Local position of the finish marker once it is parented under targetRemainTxt.
	/// </summary>
	private Vector3 finishObjectPosition = new Vector3(-65, -10, 0);
	/// <summary>
	/// Total seconds a collected star takes to reach mellaNiaObject: a 1/30 pause after the rotate
	/// starts, then 29/30 of travel.
	/// </summary>
	private float moveMellaNiaDuration = 6;
	private float notifyDuration = 1f;
	private float epsilon = 0.1f;

	/// <summary>
	/// Static, so other classes read the current goal through GetNumberPlate and GetNumberMellaNia.
	/// </summary>
	private static int numberPlate = 0;
	private static int numberMellaNia = 0;
	private static int currentScore = 0;
	private static int score = 0;
	public static readonly float scaleMellaNiaDuration = 0.2f;
	private Vector3 mellaNiaDropScale = new Vector3(1.4f, 0.7f, 1);
	private Vector3 mellaNiaMoveScale = new Vector3(0.7f, 0.7f, 1);
	/// <summary>
	/// Lowest non-vacant cell of each column, stored as (row, column). Empty until two seconds
	/// after InitArcadeConstraints.
	/// </summary>
	private List<Vector2> bottoms = new List<Vector2>();
	/// <summary>
	/// Set by CheckMellaNiaInBottom to the first bottom cell found holding a cookie, and read back
	/// by GetMellaNiaPosition.
	/// </summary>
	private static Vector2 postionOfCookie;

	private const float timeExtra = 0.0f;
	/// <summary>
	/// Seconds of remaining time traded for each pointer fired after a win.
	/// </summary>
	private int secondForEachPointer = 20;
	private float timeNextFirePointer = 0.33f;
	#endregion

	#region Abstract from MonoBehaviour
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start () {
		// These fields are static and outlive the scene, so each new level must reset them here.
		score = 0;
		currentScore = 0;
		scoreText.text = score.ToString ();
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update () {
		// Count down the time if is is playing / not win
		if (GamePlayController.isPlay 
			&& !GamePlayController.isWin) {
			CountDownTimer();
		}
	}	
	#endregion

	#region Public Functions

	/// <summary>
	/// Inits the arcade constraints.
	/// </summary>
	public void InitArcadeConstraints() {
		Debug.Log ("InitArcadeGame");
		if (levelTxt != null) {
			// The "00" format pads single digits, so level 7 shows as "07".
			levelTxt.text = InitGamePlay.levelConf.level.ToString("00");
		}
		numberMellaNia = InitGamePlay.levelConf.starCookie;
		numberPlate = 0;
		// Adds one per plate cell and two per double plate cell. A cell that matches plate is
		// never tested for platex2.
		for (int i = 0; i < Level.row; i++) {
			for (int j = 0; j < Level.col; j++) {
				if (InitGamePlay.levelConf.map [i, j].Contains(Cell.plate)) {
					numberPlate ++;
				} else if (InitGamePlay.levelConf.map [i, j].Contains(Cell.platex2)) {
					numberPlate += 2;
				}
			}
		}
		if (targetRemainTxt != null) {
			targetRemainTxt.text = numberPlate.ToString();
		}
		InitGamePlayTime ();
		ScoreProgressController.scoreProgressController.InitScoreProgress ();
		StartCoroutine (SetBottomsOfItemMatrix ());
	}

	public static int GetNumberPlate() {
		return numberPlate;
	}

	public static int GetNumberMellaNia() {
		return numberMellaNia;
	}

	/// <summary>
	/// Inits the game play time.
	/// </summary>
	private void InitGamePlayTime() {
		// timeExtra is added into the shared level config, so every later fill and bonus
		// calculation uses the extended total.
		InitGamePlay.levelConf.time += Mathf.RoundToInt (timeExtra);
		playTime = InitGamePlay.levelConf.time;
	}

	/// <summary>
	/// Counts down the timer.
	/// </summary>
	public void CountDownTimer() {
		// A full bar loses deltaTime / time each frame. With a 60 second level it empties after 60
		// seconds of play.
		if (timerProgress.fillAmount > 0) {
			if (GamePlayController.isPlay) {
				playTime -= Time.deltaTime;
				timerProgress.fillAmount -= 1f / InitGamePlay.levelConf.time * Time.deltaTime;
			}
		} else {
			// Play out of time
			if (GamePlayController.isPlay) {
				// Clearing isPlay first means the failure dialog loads only once, even though
				// Update keeps calling this method.
				GamePlayController.isPlay = false;
				GamePlayController.isFail = true;
				SetClockAnimation (false);
				GamePlayController.gamePlayController.LoadGameFailureDlg ();
			}
		}
	}

	public void SetClockAnimation(bool val) {
	}

	public void UpdateNumberPlateRemain() {
		if (numberPlate > 0) {
			// Clamped at zero, so extra plate hits cannot push the count negative.
			numberPlate --;
		} 
	}

	public void HandleCollectPlate() {
		if (numberPlate > 0) {
			if (targetRemainTxt != null) {
				targetRemainTxt.text = numberPlate.ToString();
			}
		} else {
			// Once all plates are gone, the target display switches from plates to the stars still
			// to collect.
			plateObject.SetActive(false);
			mellaNiaObject.SetActive(true);
			targetRemainTxt.text = numberMellaNia.ToString();
		}
	}

	public bool CheckToCreateMellaNia() {
		// A new star is wanted only when plates are done, stars remain, and no cookie is on the
		// board yet.
		if (numberPlate == 0 
			&& numberMellaNia > 0
			&& !HasMellaNia()) {
			return true;
		}
		return false;
	}

	private bool HasMellaNia() {
		for (int i = 0; i < InitGamePlay.row; i ++) {
			for (int j = 0; j < InitGamePlay.col; j ++) {
				if (ItemEventHandler.itemMatrix[i,j].GetItemType().Equals(Cookie.cookie))
					return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Sets the bottoms item matrix.
	/// </summary>
	/// <returns>The bottoms item matrix.</returns>
	private IEnumerator SetBottomsOfItemMatrix() {
		// The wait means bottoms stays empty for two seconds, and CheckMellaNiaInBottom returns
		// false during that time.
		yield return new WaitForSeconds(2);
		for (int j = 0; j < InitGamePlay.col; j++) {
			// Scans each column from the bottom row upward and keeps only the first non-vacant
			// cell, so there is at most one entry per column.
			for (int i = InitGamePlay.row - 1; i >= 0; i--) {
				if (!InitGamePlay.levelConf.map[i,j].Equals(Cell.vacancy)) {
					bottoms.Add(new Vector2(i, j));
					break;
				}
			}
		}
		yield return null;
	}

	/// <summary>
	/// Determines whether this instance has cookie star.
	/// </summary>
	/// <returns><c>true</c> if this instance has cookie star; otherwise, <c>false</c>.</returns>
	public bool CheckMellaNiaInBottom() {
		Debug.Log ("CheckMellaNiaInBottom");
		for (int i = 0; i < bottoms.Count; i++) {
			if (ItemEventHandler.itemMatrix[
				Mathf.RoundToInt(bottoms[i].x), Mathf.RoundToInt(bottoms[i].y)
				].GetItemType().Equals(Cookie.cookie)) {
				Debug.Log ("Co Cookie Star o day !!!!!!!!!!!");
				// Only the first matching bottom cell is stored, and the scan stops there.
				postionOfCookie = bottoms [i];
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Gets the cookie star position.
	/// </summary>
	/// <returns>The cookie star position.</returns>
	public Vector2 GetMellaNiaPosition() {
		return postionOfCookie;
	}

	/// <summary>
	/// Collects the cookie star.
	/// </summary>
	/// <param name="obj">Object.</param>
	public void CollectMellaNia(GameObject obj) {
		Debug.Log ("CollectMellaNia");
		if (obj != null
			&& numberMellaNia > 0) {
			numberMellaNia --;
			if (numberMellaNia == 0) {
				// Stopping play at the last star freezes the countdown and blocks bonus time while
				// the finishing animation runs.
				GamePlayController.isPlay = false;
				SetClockAnimation (false);
			}
			StartCoroutine(HandleCollectMellaNia(obj, scaleMellaNiaDuration, moveMellaNiaDuration));
		}
	}

	/// <summary>
	/// Handles the collect cookie star.
	/// </summary>
	/// <returns>The collect cookie star.</returns>
	/// <param name="obj">Object.</param>
	/// <param name="scaleDuration">Scale duration.</param>
	/// <param name="moveDuration">Move duration.</param>
	private IEnumerator HandleCollectMellaNia(GameObject obj, float scaleDuration, float moveDuration) {
		Debug.Log ("HandleCollectMellaNia");
		// Only the last star's collect ends the level, even when an earlier star lands after it.
		bool last = numberMellaNia == 0;
		if (obj != null) {
			// The star drops one unit and squashes at the same time, both over scaleDuration.
			Vector3 newPosition = new Vector3(obj.transform.localPosition.x, 
				obj.transform.localPosition.y - 1, 
				obj.transform.localPosition.z);
			StartCoroutine (Common.MoveLocalObject (obj, newPosition, scaleDuration, epsilon));
			SoundController.sound.GetCookie ();
			StartCoroutine(Common.ScaleLocalObject (obj, mellaNiaDropScale, scaleDuration, epsilon));

			yield return new WaitForSeconds(scaleDuration);
			Animator animator = obj.GetComponent<Animator>();

			if (animator != null) {
				animator.SetBool ("isRotate", true);
				// With moveDuration 6, this pauses 0.2 s, shrinks over 3 s, and flies over 5.8 s,
				// which the yield waits out.
				yield return new WaitForSeconds(moveDuration / 30);
				StartCoroutine(Common.ScaleLocalObject (obj, mellaNiaMoveScale, moveDuration / 2, epsilon));
				yield return StartCoroutine(Common.MoveObject (obj, mellaNiaObject.transform.position, (29 * moveDuration / 30), epsilon));
				if (numberMellaNia > 0) {
					targetRemainTxt.text = numberMellaNia.ToString ();
				} else {
					targetRemainTxt.text = string.Empty;
				}
			}

			// Hidden at once, but destroyed three seconds later.
			obj.SetActive(false);
			Destroy(obj, 3);

			if (last) {
				mellaNiaObject.SetActive(false);
				GameObject finishObj = Instantiate(finishPrefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
				if (finishObj != null) {
					finishObj.transform.SetParent(targetRemainTxt.transform);
					finishObj.transform.localPosition = finishObjectPosition;
					finishObj.transform.localScale = InitGamePlay.iVector;
				}
				PopupController.popup.PopupCompleteTargetDlg (notifyDuration);
				yield return new WaitForSeconds(notifyDuration);

				// The win is not declared until refilling and magic effects finish, polling every
				// 0.3 s.
				while (ItemEventHandler.filling
					|| ItemEventHandler.fireMagic
					|| ItemEventHandler.fillItemMatrix != ItemEventHandler.FILL_IEM_MATRIX_COMPLETE) {
					yield return new WaitForSeconds (0.3f);
				}
				GamePlayController.isWin = true;

				// Leftover time is spent as pointers first, then the eat handler's magic time
				// runs.
				yield return StartCoroutine(FirePointer());
				yield return StartCoroutine(eatHandler.EatMagicTime());
			}
		}
		yield return null;
	}

	/// <summary>
	/// Handles the bonus score.
	/// </summary>
	/// <returns>The bonus score.</returns>
	/// <param name="bonus">Bonus.</param>
	public IEnumerator HandleBonusScore(int bonus) {
		score += bonus;
		StartCoroutine (UpdateScore ());
		yield return null;
	}

	/// <summary>
	/// Updates the score.
	/// </summary>
	/// <returns>The score.</returns>
	private IEnumerator UpdateScore() {
		if (currentScore < score) {
			// Counts up in steps of 10, one frame per step, then shows the exact score, e.g. 0 to
			// 25 shows 0, 10, 20, 25.
			for (int i = currentScore; i <= score; i += 10) {
				scoreText.text = i.ToString();
				yield return null;
			}
			scoreText.text = score.ToString();
			// currentScore is updated only after the count-up ends, so a bonus that arrives
			// mid-count starts again from the old value.
			currentScore = score;
		}
	}

	/// <summary>
	/// Gets the score.
	/// </summary>
	/// <returns>The score.</returns>
	public static int GetScore() {
		return score;
	}

	/// <summary>
	/// Handles the bonus time.
	/// </summary>
	/// <returns>The bonus time.</returns>
	/// <param name="obj">Object.</param>
	/// <param name="clockScale">Clock scale.</param>
	/// <param name="timeMoveClock">Time move clock.</param>
	/// <param name="bonusTime">Bonus time.</param>
	public IEnumerator HandleBonusTime(GameObject obj, Vector3 clockScale, float timeMoveClock, int bonusTime) {
		if (obj != null) {
			// The bonus item's renderers are hidden, and a clock copy flies from its spot to the
			// on-screen clock.
			Common.SetRendererAllChild (obj, false);
			GameObject clockTmp = Instantiate (clock, obj.transform.position, Quaternion.identity) as GameObject;
			if (clockTmp != null) {
				clockTmp.transform.localScale = InitGamePlay.iVector;
				StartCoroutine (Common.ScaleLocalObject (clockTmp, clockScale, timeMoveClock, epsilon));
				yield return StartCoroutine (Common.MoveObject (clockTmp, clock.transform.position, timeMoveClock, epsilon));
				Destroy (clockTmp);
				if (GamePlayController.isPlay) {
					// Clamped to the level time. With time 60 and bonus 15, playTime 30 becomes
					// 45, but playTime 50 becomes 60.
					if (playTime < (InitGamePlay.levelConf.time - bonusTime)) {
						playTime += bonusTime;
					} else {
						playTime = InitGamePlay.levelConf.time;
					}
					StartCoroutine (UpdateTimerProgress (bonusTime));
				}

				// Expects the clock's fifth child to carry the Animator with the "hasBonus" flag.
				Animator clockAni = clock.transform.GetChild (4).gameObject.GetComponent<Animator> ();
				if (clockAni != null) {
					clockAni.SetBool ("hasBonus", true);
					yield return new WaitForSeconds (TimeController.clockScaleWhenBonusDuration);
					clockAni.SetBool ("hasBonus", false);
				}
			}
		}

		yield return null;
	}


	private IEnumerator UpdateTimerProgress(int t) {
		if (t >= 0) {
			// Each frame moves the fill by 0.05 * t / time toward playTime / time, the sign of t
			// choosing the direction. With t 15 and time 60, that is 0.0125 per frame.
			while (timerProgress.fillAmount < playTime / InitGamePlay.levelConf.time) {
				timerProgress.fillAmount += 0.05f * t / InitGamePlay.levelConf.time;
				yield return null;
			}
		} else {
			while (timerProgress.fillAmount > playTime / InitGamePlay.levelConf.time) {
				timerProgress.fillAmount += 0.05f * t / InitGamePlay.levelConf.time;
				yield return null;
			}
		}
		yield return null;
	}

	/// <summary>
	/// Fire the pointer with time remain
	/// </summary>
	/// <returns>The pointer.</returns>
	private IEnumerator FirePointer() {
		// The seconds left are truncated before the integer division. A fill of 0.5 with time 90
		// gives 45 seconds, and 45 / 20 gives 2 pointers.
		int numberPointer = (int)(timerProgress.fillAmount * InitGamePlay.levelConf.time) / secondForEachPointer;
		if (numberPointer > 0) {
			yield return new WaitForSeconds (notifyDuration/ 5);
			PopupController.popup.PopupMagicTimeDlg (notifyDuration);
			yield return new WaitForSeconds (notifyDuration);
			
			// ItemHandler marks the target items as selected. The loop below fires at every
			// selected item on a non-vacant cell.
			ItemEventHandler.itemMatrix = ItemHandler.GetItemsToFirePointer (
				CellEventHandler.cellMatrix,
				ItemEventHandler.itemMatrix,
				numberPointer);
			for (int i = 0; i < InitGamePlay.row; i ++) {
				for (int j = 0; j < InitGamePlay.col; j++) {
					if (ItemEventHandler.itemMatrix [i, j].GetGameObject () != null
						&& ItemEventHandler.itemMatrix [i, j].GetSelected ()
						&& !CellEventHandler.cellMatrix[i, j].GetCellType().Equals(Cell.vacancy)) {
						// Each pointer costs secondForEachPointer seconds, and playTime never goes
						// below zero.
						if (playTime > secondForEachPointer) {
							playTime -= secondForEachPointer;
						} else {
							playTime = 0;
						}
						StartCoroutine(UpdateTimerProgress(-secondForEachPointer));
						SoundController.sound.FirePointerTime ();
						StartCoroutine(fireController.FirePointer(clock.transform.position,
							ItemEventHandler.itemMatrix [i, j].GetGameObject ().transform.position, i, j));
						yield return new WaitForSeconds (timeNextFirePointer);
					}
				}
			}
			// Extra wait after the last shot, before EatMagicTime starts.
			yield return new WaitForSeconds (3*timeNextFirePointer);
		}
		yield return null;
	}
	#endregion
}
