/*
 * On start, runs LoadingHandler's loading coroutine toward the Home scene with argument 1.
 */
using UnityEngine;

public class LoadingScene : MonoBehaviour {

	// Use this for initialization
	void Start () {
		StartCoroutine(LoadingHandler.loading.HandleLoading("Home", 1f));
	}

	void FinishLoading(){
		Application.LoadLevel ("Home");
	}
}
