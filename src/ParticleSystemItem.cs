/*
 * Sets this object's particle renderer sorting order to 9 on start.
 */
using UnityEngine;

public class ParticleSystemItem : MonoBehaviour {

	private int sortingOrder = 9;

	void Start () {
		gameObject.particleSystem.renderer.sortingOrder = sortingOrder;
	}
}
