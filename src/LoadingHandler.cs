using UnityEngine;
using System.Collections;

public class LoadingHandler : MonoBehaviour {

	public static LoadingHandler loading;

	void Awake () {
		// Keeps one instance across scenes and destroys duplicates.
		if (loading == null) {
			loading = this;
			DontDestroyOnLoad (gameObject);
		} else if (loading != this)
			Destroy (gameObject);
	}

	/// <summary>
	/// The caller's object goes with the old scene, so the work runs on this persistent one.
	/// </summary>
	public IEnumerator HandleLoading (string scene, float delay) {
		yield return StartCoroutine (Load (scene, delay));
	}

	IEnumerator Load (string scene, float delay) {
		LoadingTopController.loadingTop.EnalbeLoadingTop ();
		yield return new WaitForSeconds (delay);
		Application.LoadLevel (scene);
		// The new scene is in place by the next frame.
		yield return null;
		LoadingTopController.loadingTop.DisableLoadingTop ();
	}
}
