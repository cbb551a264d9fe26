/*
 * Sends bonus-time and clock-animation requests to the arcade, challenge or action handler chosen
 * by InitGamePlay.GAME_MODE. Puzzle mode and unmatched modes send nothing. A bonus still plays the
 * get-time sound in every mode. The static timeController is set by the first instance to wake,
 * and later instances leave it unchanged.
 */
using UnityEngine;
using UnityEngine.UI;


public class TimeController : MonoBehaviour
{
	public static TimeController timeController;
	
	public ArcadeHandler arcadeHandler;

	public ChallengeHandler challengeHandler;

	public ActionHandler actionHandler;

	public int bonusTime;

	private float timeMoveClock = 6f;
	private Vector3 clockScale = new Vector3(0.5f, 0.5f, 1f);
	public static readonly float clockScaleWhenBonusDuration = 0.25f;

	void Awake()
	{
		if (timeController == null)
			timeController = this;
	}
	
	/// <summary>
	/// Passes the clock scale (0.5, 0.5, 1), a move time of 6 and bonusTime to the chosen handler's
	/// coroutine, which is started on this component.
	/// </summary>
	public void BonusTime(GameObject obj)
	{
		if(InitGamePlay.GAME_MODE.Equals(InitGamePlay.ARCADE)) {
			StartCoroutine(arcadeHandler.HandleBonusTime(obj, clockScale, timeMoveClock, bonusTime));
		} else if(InitGamePlay.GAME_MODE.Equals(InitGamePlay.PUZZLE)) {
		} else if(InitGamePlay.GAME_MODE.Equals(InitGamePlay.CHALLENGE)) {
			StartCoroutine(challengeHandler.HandleBonusTime(obj, clockScale, timeMoveClock, bonusTime));
		} else if(InitGamePlay.GAME_MODE.Equals(InitGamePlay.ACTION)) {
			StartCoroutine(actionHandler.HandleBonusTime(obj, clockScale, timeMoveClock, bonusTime));

		}

		SoundController.sound.GetTime();
	}

	public void SetClockAnimation(bool val)
	{
		if(InitGamePlay.GAME_MODE.Equals(InitGamePlay.ARCADE)) {
			arcadeHandler.SetClockAnimation(val);
		} else if(InitGamePlay.GAME_MODE.Equals(InitGamePlay.PUZZLE)) {
		} else if(InitGamePlay.GAME_MODE.Equals(InitGamePlay.CHALLENGE)) {
			challengeHandler.SetClockAnimation(val);
		} else if(InitGamePlay.GAME_MODE.Equals(InitGamePlay.ACTION)) {
			actionHandler.SetClockAnimation(val);

		}
	}
}
