/*
 * Runs the timed animal-catching challenge: Update drains a timer bar while GamePlayController
 * reports play, and when the bar empties the round ends as a win, the completion dialog opens and
 * the catch count is compared with the stored best. CatchAnimal and HandleBonusTime are coroutine
 * entry points that fly a sprite to a HUD target before crediting score, catches or time. Score,
 * displayed score and catch count are static, so Start resets them for each round, and GetScore
 * and GetAnimalCatched read them from other classes.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
using mellania;

public class ChallengeHandler : MonoBehaviour {

	public GameObject scoreObject;
	public Text scoreText;
	public GameObject catchAnimal;
	public Text animalCatchedText;
	public Text bestCatchedText;

	public Image timerProgress;

	public GameObject clock;
	
	public static readonly int scoreEachAnimal = 500;
	private const float timeExtra = 30.0f;
	
	float epsilon = 0.1f;
	float moveAnimalDuration = 6.0f;
	Vector3 moveAnimalScale = new Vector3(0.7f, 0.7f, 1.0f);
	public string animalName;

	private static int currentScore;
	public static readonly string KEY_BESTCATCH = "KEY_BESTCATCH_ACTION";
	
	private static int score;
	private static int animalCatched = 0;
	private float playTime = 0;

	void Start () {
		score = 0;
		currentScore = 0;
		animalCatched = 0;
		scoreText.text = score.ToString();
		animalCatchedText.text = "0";
		bestCatchedText.text = GetBestCatch (0).ToString ();
	}

	// Update is called once per frame
	void Update () {
		if(GamePlayController.isPlay && !GamePlayController.isWin){
			CountDownTimer();
		}
	}

	public void InitChallengeConstraints(){
		Debug.Log ("InitChallengeConstraints");
		InitGamePlayTime ();
	}

	private void InitGamePlayTime(){
		// Adds 30 s to the shared level config itself, so every call lengthens the level again;
		// playTime then starts at the full length.
		InitGamePlay.levelConf.time += Mathf.RoundToInt (timeExtra);
		playTime = InitGamePlay.levelConf.time;
	}

	public void CountDownTimer()
	{
		if(timerProgress.fillAmount > 0){
			if(GamePlayController.isPlay){
				playTime -= Time.deltaTime;
				// Each frame removes deltaTime/time of the bar, so a full bar empties in
				// levelConf.time seconds while playTime counts down in seconds alongside it.
				timerProgress.fillAmount -= (1.0f/InitGamePlay.levelConf.time) * Time.deltaTime;
			}
		}else if( GamePlayController.isPlay ){
			// Clearing isPlay means this branch runs once, so the dialog and the save happen once
			// per round.
			GamePlayController.isPlay = false;
			GamePlayController.isWin = true;
			SetClockAnimation(false);
			
			GamePlayController.gamePlayController.LoadGameCompleteDlg();
			
			//Save best score to device
			SaveBestCatch(animalCatched);
			
		}
	}

	public void SetClockAnimation(bool val){
	}

	public void CatchAnimal(GameObject obj){
		Debug.Log ("CatchAnimal");
		StartCoroutine (HandleCatchAnimal (obj));
	}

	IEnumerator HandleCatchAnimal(GameObject obj){
		Debug.Log ("HandleCatchAnimal");
		if (null != obj) { 
			obj.renderer.enabled = false;

			GameObject objTmp = Common.GetChildGameObjectByName(obj, animalName);
			if(null != objTmp){
				SoundController.sound.CatchAnimal();

				StartCoroutine (Common.ScaleLocalObject (objTmp, moveAnimalScale, moveAnimalDuration, epsilon));
				yield return StartCoroutine (Common.MoveObject (objTmp, catchAnimal.transform.position, moveAnimalDuration, epsilon));
				GameObject.Destroy(objTmp);
				animalCatched ++;
				animalCatchedText.text = animalCatched.ToString();
			}
			
			// The bonus is granted even when no child named animalName is found.
			StartCoroutine (HandleBonusScore (scoreEachAnimal));
			
			Destroy(obj, 3.0f);
		}
		yield return null;
	}

	public IEnumerator HandleBonusScore(int bonus){
		score += bonus;
		StartCoroutine (UpdateScore ());
		yield return null;
	}

	IEnumerator UpdateScore(){
		if(currentScore < score){
			// Counts up in steps of 10 per frame, e.g. 0 to 500 shows 0, 10, ..., 500 over 51
			// frames; the line after the loop snaps to the exact score when the gap is not a
			// multiple of 10.
			for(int i = currentScore; i <= score; i+=10){
				scoreText.text = i.ToString();
				yield return null;
			}
			scoreText.text = score.ToString();
			currentScore = score;
		}
	}

	public static int GetScore(){
		return score;
	}
	
	public static int GetAnimalCatched(){
		return animalCatched;
	}

	public IEnumerator HandleBonusTime(GameObject obj, Vector3 clockScale, float timeMoveClock, int bonusTime){


		Debug.Log ("HandleBonusTime");
		if (null != obj) {
			Common.SetRendererAllChild(obj, false);
			GameObject clockTmp = GameObject.Instantiate(clock,
			                                   obj.transform.position,
			                                   Quaternion.identity) as GameObject;

			if(null != clockTmp){
				clockTmp.transform.localScale = InitGamePlay.iVector;

				StartCoroutine (Common.ScaleLocalObject (clockTmp, clockScale, timeMoveClock, epsilon));
				yield return StartCoroutine (Common.MoveObject (clockTmp, clock.transform.position, timeMoveClock, epsilon));
				Destroy(clockTmp);
				if(GamePlayController.isPlay) {
					// Adds the bonus but caps playTime at the level length: with time 90 and bonus
					// 10, 70 becomes 80 while 85 becomes 90.
					if (playTime < (InitGamePlay.levelConf.time - bonusTime)) {
						playTime += bonusTime;
					}else{
						playTime = InitGamePlay.levelConf.time;
					}
					StartCoroutine (UpdateTimerProgress (bonusTime));
				}
				
				Animator clockAni = clock.transform.GetChild(4).gameObject.GetComponent<Animator>();
				if(null != clockAni) {
					clockAni.SetBool("hasBonus", true);
					yield return new WaitForSeconds(TimeController.clockScaleWhenBonusDuration);
					clockAni.SetBool("hasBonus", false);
				}
			}
		}
		yield return null;
	}

	IEnumerator UpdateTimerProgress(int t){
		if(t >=0){
			// Raises the bar by 0.05*t/time per frame until it reaches playTime/time; with t = 10
			// and time 90 each step is about 0.0056, so 10 s refills in about 20 frames. A
			// negative t lowers the bar the same way.
			while (timerProgress.fillAmount < (playTime / InitGamePlay.levelConf.time)) {
				timerProgress.fillAmount += 0.05f * t / InitGamePlay.levelConf.time;
				yield return null;
			}
		}else{
			while (timerProgress.fillAmount > (playTime / InitGamePlay.levelConf.time)) {
				timerProgress.fillAmount += 0.05f * t / InitGamePlay.levelConf.time;
				yield return null;
			}
		}
		
		yield return null;
	}

	private static int GetBestCatch(int animals = 0){
		try{
			
			int val = PlayerPrefs.GetInt(KEY_BESTCATCH, 0);
			// Returns the larger of the stored best and the given count; on an exception it logs
			// and returns 0.
			if(animals > val){
				val = animals;
			}
			return val;
		}catch(Exception e){
			Debug.Log (e.Message);
		}
		
		return 0;
	}

	//Save to device
	private static void SaveBestCatch(int animals = 0)
	{
		try{
			
			int val = PlayerPrefs.GetInt(KEY_BESTCATCH, 0);
			// Only a higher count overwrites the stored best.
			if(animals > val) {
				PlayerPrefs.SetInt(KEY_BESTCATCH, animals);
			}		
			
		}catch(Exception e){
			Debug.Log (e.Message);
		}
	}
	
}
