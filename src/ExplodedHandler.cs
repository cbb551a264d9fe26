/*
 * Plays short-lived explosion effects for matched pieces. Each public coroutine picks a prefab, a
 * position and a scale and hands them to Effect. Effect takes a pooled copy from InitGamePlay,
 * shows it for the given time, then gives it back to the pool.
 */
using UnityEngine;
using System.Collections;
using mellania;
using mellania.models;

public class ExplodedHandler : MonoBehaviour
{
	public GameObject magicExplodePrefab;
	public GameObject boomExplodePrefab;
	// six colours, then the combined bomb
	public GameObject[] thunderPrefabs;
	public Vector3 bigThunderScale = new Vector3(3, 3, 1);
	private Vector3 magicScale = new Vector3(1.3f, 1.3f, 1);

	public IEnumerator ExplodedMagic(Cookie item, float t, bool hide)
	{
		GameObject obj = item.GetGameObject();
		if (obj == null)
			yield break;
		// Started without waiting, so the burst plays while the piece itself grows to magicScale
		// over the same time.
		StartCoroutine(Effect(magicExplodePrefab, item.GetLocalPostion(), InitGamePlay.iVector, t));
		yield return StartCoroutine(Common.ScaleLocalObject(obj, magicScale, t, ItemEventHandler.epsilon));
		// obj is checked again because the object may have been destroyed during the scaling.
		if (hide && obj != null)
			obj.renderer.enabled = false;
	}

	public IEnumerator MergeAndExplodedTwoMagic(Vector3 position, float t)
	{
		// Two merged magics get twice the size and twice the time of one.
		yield return StartCoroutine(Effect(magicExplodePrefab, position, 2 * InitGamePlay.iVector, 2 * t));
	}

	public IEnumerator ExplodedBoom(Vector3 position, float t)
	{
		yield return StartCoroutine(Effect(boomExplodePrefab, position, InitGamePlay.iVector, t));
	}

	// type 0..5 a colour, 6 the combined bomb
	public IEnumerator h_ExplodedThunderBomb(int type, Vector3 position, Vector3 scale, float t, bool big)
	{
		// The sprite is stretched across the whole row: with col 9 and scale (1, 1), the effect is
		// 9 by 1.
		yield return StartCoroutine(Effect(thunderPrefabs[type], position, new Vector3(scale.x * InitGamePlay.col, scale.y, 1), t));
	}

	public IEnumerator v_ExplodedThunderBomb(int type, Vector3 position, Vector3 scale, float t, bool big)
	{
		yield return StartCoroutine(Effect(thunderPrefabs[type], position, new Vector3(scale.x, scale.y * InitGamePlay.row, 1), t));
	}

	IEnumerator Effect(GameObject prefab, Vector3 position, Vector3 scale, float t)
	{
		if (prefab == null)
			yield break;
		GameObject obj = InitGamePlay.initGamePlay.CloneItem(prefab, position);
		obj.transform.localScale = scale;
		yield return new WaitForSeconds(t);
		InitGamePlay.initGamePlay.AddToPool(obj);
	}
}
