/*
 * Shows a score as the fill of a bar image that starts empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreProgressController : MonoBehaviour
{
	public static ScoreProgressController scoreProgressController;
	public Image progress;
	// Score that fills the bar.
	public int fullScore = 3000;

	void Awake()
	{
		scoreProgressController = this;
	}

	public void InitScoreProgress()
	{
		progress.fillAmount = 0;
	}

	public void UpdateScoreProgress(int score)
	{
		// The score as a fraction of fullScore, clamped to 0..1; e.g. 1500 gives 0.5, while 4500
		// stays at 1.
		progress.fillAmount = Mathf.Clamp01((float)score / fullScore);
	}
}
