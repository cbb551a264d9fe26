/*
 * Forwards mouse clicks on this object to the gameplay pause toggle.
 */
using UnityEngine;

public class PauseHandler : MonoBehaviour {

	private void OnMouseDown()
	{
		Debug.Log("OnMouseDown");
		GamePlayController.gamePlayController.HandleGamePauseBtn();
	}
}
