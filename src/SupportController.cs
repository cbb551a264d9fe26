/*
 * Hints a valid swap after the player has been idle. While play runs with a board present, the
 * board not busy and no instruction showing, Update counts idle seconds. At hintDelay it asks
 * ItemHandler for a move and starts a coroutine that pulses the two pieces. ResetSuggestion ends
 * the hint and restarts the count.
 */
using UnityEngine;
using System.Collections;

public class SupportController : MonoBehaviour
{
	public static SupportController support;
	public bool instructing = false;
	// Idle seconds in play before a valid swap is hinted.
	public float hintDelay = 5f;
	public Vector3 hintScale = new Vector3(1.2f, 1.2f, 1);
	private float idle;
	/// <summary>
	/// A generation counter: each Hint run keeps its own id and stops once ResetSuggestion or a
	/// newer hint bumps the counter.
	/// </summary>
	private int hint;
	private GameObject[] hinted = new GameObject[0];

	void Awake()
	{
		support = this;
	}

	void Update()
	{
		// Any pause, busy board or instruction sets the idle time back to zero, so the wait starts
		// over afterwards.
		if (!GamePlayController.isPlay || ItemEventHandler.itemMatrix == null || ItemEventHandler.Busy()
			|| instructing || ComboController.instructing) {
			idle = 0;
			return;
		}
		// A hint is already showing; no new search runs until it is cleared.
		if (hinted.Length > 0)
			return;
		idle += Time.deltaTime;
		if (idle >= hintDelay) {
			int[] move = ItemHandler.FindMove(ItemEventHandler.itemMatrix);
			// When no move is found, idle stays past hintDelay and the search runs again every
			// frame.
			if (move != null)
				StartCoroutine(Hint(move));
		}
	}

	IEnumerator Hint(int[] move)
	{
		Debug.Log("Hint: swap " + move[0] + " " + move[1] + " " + move[2] + " " + move[3]);
		int id = ++hint;
		hinted = new GameObject[] {
			ItemEventHandler.itemMatrix[move[0], move[1]].GetGameObject(),
			ItemEventHandler.itemMatrix[move[2], move[3]].GetGameObject()
		};
		// The two pieces pulse until the hint is reset or play stops.
		for (float t = 0; id == hint && GamePlayController.isPlay; t += Time.deltaTime) {
			// The pulse repeats every 0.6 s; the blend factor is 1 (iVector) at t=0 and 0.6 and
			// falls to 0 (hintScale) at t=0.3.
			Vector3 scale = Vector3.Lerp(hintScale, InitGamePlay.iVector, Mathf.Abs(Mathf.Repeat(t, 0.6f) - 0.3f) / 0.3f);
			foreach (GameObject obj in hinted)
				if (obj != null)
					obj.transform.localScale = scale;
			yield return null;
		}
		// Play stopped while this hint was current, so it clears itself; after a reset the id no
		// longer matches and the reset has already cleared it.
		if (id == hint)
			ResetSuggestion();
	}

	// Hides the hint and restarts the wait.
	public void ResetSuggestion()
	{
		// Bumping the counter makes a running Hint loop exit on its next frame without calling
		// this method again.
		hint++;
		foreach (GameObject obj in hinted)
			if (obj != null)
				obj.transform.localScale = InitGamePlay.iVector;
		hinted = new GameObject[0];
		idle = 0;
	}
}
