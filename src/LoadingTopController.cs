/*
 * Singleton that shows or hides the spiders object. In Awake, any later duplicate destroys its own
 * GameObject, so the first instance is kept.
 */
using UnityEngine;

public class LoadingTopController : MonoBehaviour {

	public static LoadingTopController loadingTop;
	public GameObject spiders;

	// Use this for initialization
	void Awake () {
		if (loadingTop == null)
			loadingTop = this;
		else if (loadingTop != this) 
			Destroy(gameObject);


	}

	public void EnalbeLoadingTop(){
		spiders.SetActive(true);
	}
	
	public void DisableLoadingTop(){
		spiders.SetActive(false);
	}
}
