/*
 * Routes a bonus score to the handler for the running game mode and starts that handler's
 * coroutine on this object. It then reads that mode's static total and passes it to the score bar.
 */
using UnityEngine;
using mellania.models;

public class ScoreHandler : MonoBehaviour
{
	public static ScoreHandler scoreHandler;
	public ArcadeHandler arcadeHandler;
	public PuzzleHandler puzzleHandler;
	public ChallengeHandler challengeHandler;
	public ActionHandler actionHandler;

	void Awake()
	{
		scoreHandler = this;
	}

	// Adds to the running mode's score and moves the progress bar.
	public void BonusScore(Cookie item, int score)
	{
		int total = 0;
		if (InitGamePlay.GAME_MODE.Equals(InitGamePlay.ARCADE)) {
			StartCoroutine(arcadeHandler.HandleBonusScore(score));
			// StartCoroutine runs the coroutine up to its first yield, so this total reflects only
			// that first part of the bonus.
			total = ArcadeHandler.GetScore();
		} else if (InitGamePlay.GAME_MODE.Equals(InitGamePlay.PUZZLE)) {
			StartCoroutine(puzzleHandler.HandleBonusScore(score));
			total = PuzzleHandler.GetScore();
		} else {
			// Action mode uses its handler as a ChallengeHandler and reads the ChallengeHandler
			// total, so both modes report through that one static score.
			ChallengeHandler handler = InitGamePlay.GAME_MODE.Equals(InitGamePlay.ACTION) ? actionHandler : challengeHandler;
			StartCoroutine(handler.HandleBonusScore(score));
			total = ChallengeHandler.GetScore();
		}
		ScoreProgressController.scoreProgressController.UpdateScoreProgress(total);
	}
}
