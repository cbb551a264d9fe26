/*
 * Runs the firing effects for special items on a grid of Cookie items and turns chosen normal
 * items into boom or thunder items. Each firing coroutine sends a cloned fire-magic object from a
 * source position to every matching cell, then ScaleItemAfterFire pulses the target's scale up and
 * back. The Boost methods and FirePointer share one replacement step: clone a prefab picked by the
 * item's numeric tag, return the old GameObject to the pool, and write a new locked Cookie into
 * the same cell. FirePointer edits the static ItemEventHandler.itemMatrix instead of taking an
 * array.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using mellania;
using mellania.models;

public class FireController : MonoBehaviour
{
	public ExplodedHandler explodedHandler;
	public GameObject firePointerPrefab;
	public GameObject fireMagicPrefab;
	public Vector3 fireMagicScale;
	public GameObject pointerPrefab;
	public GameObject pointerCirclePrefab;
	/// <summary>
	/// Tolerance passed to the move and scale helpers.
	/// </summary>
	private float epsilon = 0.01f;
	private float firePointerDuration = 1.5f;
	private float firePointerCircleDuration = 0.5f;
	/// <summary>
	/// Peak scale of the pulse after a hit; z stays 1.
	/// </summary>
	private Vector3 itemAfterFireScale = new Vector3 (1.15f, 1.15f, 1);
	/// <summary>
	/// Type passed to both the horizontal and vertical thunder bomb explosions in
	/// FireCombineBoomThunder.
	/// </summary>
	public int typeCombineThunderBomb = 6;

	public IEnumerator FireMagicToItems(Cookie[, ] items, int rowIndex, int colIndex, string tagName, bool scaling = true)
	{
		// The source is marked selected first, so the check in the loop below skips it.
		items [rowIndex, colIndex].SetSelected (true);
		items [rowIndex, colIndex].DisableSelect (true);

		StartCoroutine (explodedHandler.ExplodedMagic (items [rowIndex, colIndex], ItemEventHandler.explodeMagicDuration, false));
		// The loop yields nothing, so all cells are handled in one frame; an exception stops the
		// remaining cells but keeps those already started.
		try {
			int row = items.GetLength (0);
			int col = items.GetLength (1);

			for (int i = 0; i < row; i++) {
				for (int j = 0; j < col; j++) {
					if (!items[i, j].GetSelected () && items[i, j].GetGameObjectTagName ().Equals (tagName)) {
						items [i, j].DisableSelect (true);
						// With d = explodeMagicDuration, FireMagic waits d (half of 2*d) before
						// launching, and ScaleItemAfterFire waits 2*d before pulsing.
						StartCoroutine (FireMagic (items [rowIndex, colIndex].GetLocalPostion (), items [i, j].GetLocalPostion (), 2 * ItemEventHandler.explodeMagicDuration));
						if (scaling) {
							StartCoroutine (ScaleItemAfterFire (items [i, j], itemAfterFireScale, 2 * ItemEventHandler.explodeMagicDuration, ItemEventHandler.timeToBoost));
						}
					}

				}
			}

		} catch (System.Exception e) {
			Debug.Log ("Errors in FireMagicToItems");
			Debug.Log (e.Message);
			yield break;
		}
		yield return null;
	}

	public IEnumerator FireMagicToAllMatrix(Cookie[, ] items, GameObject a, GameObject b, Vector3 firePosition)
	{
		Debug.Log ("FireMagicToAllMatrix.....................");

		// a is not awaited; both moves use the same duration, so awaiting b also covers a before
		// both are destroyed.
		StartCoroutine(Common.MoveLocalObject(a,firePosition, ItemEventHandler.swapTime * 0.5f, ItemEventHandler.epsilon));
		yield return StartCoroutine (Common.MoveLocalObject (b, firePosition, ItemEventHandler.swapTime * 0.5f, ItemEventHandler.epsilon));
		Destroy (a);
		Destroy (b);
		StartCoroutine (explodedHandler.MergeAndExplodedTwoMagic (firePosition, ItemEventHandler.explodeMagicDuration));

		try {
			int row = items.GetLength (0);
			int col = items.GetLength (1);


			for (int i = 0; i < row; i++) {
				for (int j = 0; j < col; j++) {
					// Targets every edible cell that is not already selected, whatever its tag.
					if (items [i, j].GetCanEat () && !items [i, j].GetSelected ()) {
						items [i, j].DisableSelect (true);
						StartCoroutine (FireMagic (firePosition, items [i, j].GetLocalPostion (), 2 * ItemEventHandler.explodeMagicDuration));
						StartCoroutine (ScaleItemAfterFire (items [i, j], itemAfterFireScale, 2 * ItemEventHandler.explodeMagicDuration, ItemEventHandler.timeToBoost));
					}

				}
			}

		} catch (System.Exception) {
			Debug.Log ("Errors in FireMagicToAllMatrix");
			yield break;
		}
		yield return null;
	}

	private IEnumerator FireMagic(Vector3 source, Vector3 dest, float t)
	{
		yield return new WaitForSeconds (t *0.5f);
		GameObject tmpFireMagic = InitGamePlay.initGamePlay.CloneItem (fireMagicPrefab, source);
		tmpFireMagic.transform.localScale = fireMagicScale;

		float deltaX = source.x - dest.x;
		float deltaY = source.y - dest.y;
		// Angle of the vector from dest back to source: source (0,0), dest (1,0) gives 180
		// degrees. FirePointer uses the opposite vector plus 90.
		float angle = Mathf.Atan2 (deltaY, deltaX) * 180 / Mathf.PI;
		tmpFireMagic.transform.Rotate (0, 0, angle);

		yield return StartCoroutine (Common.MoveLocalObject (tmpFireMagic, dest, t, ItemEventHandler.epsilon));
		Destroy (tmpFireMagic);
		yield return null;
	}

	/// <summary>
	/// Replaces every normal item whose tag equals tagName with a boom item in place and returns
	/// the same array.
	/// </summary>
	public Cookie[,] BoostItemsToBooms(Cookie[, ] items, string tagName)
	{
		Debug.Log ("BoostItemsToThunders");
		try {
			int row = items.GetLength (0);
			int col = items.GetLength (1);

			for (int i = 0; i < row; i++) {
				for (int j = 0; j < col; j++) {
					if (items [i, j].GetGameObjectTagName ().Equals (tagName) && items [i, j].GetItemType ().Equals (Cookie.normal)) {
						// The tag is read as a number, minus one, to index the prefab array: tag
						// "3" uses boomPrefabs[2]. A non-numeric tag throws, and the catch ends
						// the scan.
						int type = int.Parse (items [i, j].GetGameObjectTagName ()) - 1;
						GameObject obj = items [i, j].GetGameObject ();
						GameObject tmp = InitGamePlay.initGamePlay.CloneItem (InitGamePlay.initGamePlay.boomPrefabs [type], items [i, j].GetLocalPostion ());
						// If either object is null, the cell keeps its old item.
						if (tmp != null && obj != null) {
							InitGamePlay.initGamePlay.AddToPool(obj);
							Cookie item = new Cookie (tmp, Cookie.boom);
							item.SetLocalPostion (items [i, j].GetLocalPostion ());
							items [i, j] = item;
							items [i, j].DisableSelect (true);
							// The wait of 0.001 makes the pulse start almost at once.
							StartCoroutine (ScaleItemAfterFire (items [i, j], itemAfterFireScale, 0.001f, ItemEventHandler.timeToBoost));
						}
					}

				}
			}

		} catch (System.Exception e) {
			Debug.Log ("Errors in BoostItemsToBooms");
			Debug.Log (e.Message);
		}
		return items;
	}

	public Cookie[,] BoostItemsToThunders(Cookie[, ] items, string tagName)
	{
		try {
			int row = items.GetLength (0);
			int col = items.GetLength (1);
			int rand = 0;
			string cookieType = Cookie.h_thunder;

			for (int i = 0; i < row; i++) {
				for (int j = 0; j < col; j++) {
					if (items [i, j].GetGameObjectTagName ().Equals (tagName) && items [i, j].GetItemType ().Equals (Cookie.normal)) {
						// The integer Random.Range excludes its upper bound, so each cell gets 0
						// (horizontal) or 1 (vertical) on its own.
						rand = Random.Range (0, 2);
						int type = int.Parse (items [i, j].GetGameObjectTagName ()) - 1;
						GameObject obj = items [i, j].GetGameObject ();
						GameObject tmp = null;

						if (rand == 0) {
							tmp = InitGamePlay.initGamePlay.CloneItem (InitGamePlay.initGamePlay.h_thunderPrefabs [type], items [i, j].GetLocalPostion ());
							cookieType = Cookie.h_thunder;
						} else {
							tmp = InitGamePlay.initGamePlay.CloneItem (InitGamePlay.initGamePlay.v_thunderPrefabs [type], items [i, j].GetLocalPostion ());
							cookieType = Cookie.v_thunder;
						}
						if (tmp != null && obj != null) {
							InitGamePlay.initGamePlay.AddToPool(obj);
							Cookie item = new Cookie (tmp, cookieType);
							item.SetLocalPostion (items [i, j].GetLocalPostion ());
							items [i, j] = item;
							items [i, j].DisableSelect (true);
							StartCoroutine (ScaleItemAfterFire (items [i, j], itemAfterFireScale, 0.001f, ItemEventHandler.timeToBoost));
						}
					}

				}
			}

		} catch (System.Exception e) {
			Debug.Log ("Errors in BoostItemsToThunders");
			Debug.Log (e.Message);
		}
		return items;
	}

	/// <summary>
	/// Waits waitTime, then grows to scale over half of scaleTime. The shrink back to
	/// InitGamePlay.iVector is started but not awaited, so this coroutine ends before the shrink
	/// does.
	/// </summary>
	public IEnumerator ScaleItemAfterFire(Cookie item, Vector3 scale, float waitTime, float scaleTime)
	{
		yield return new WaitForSeconds (waitTime);
		yield return StartCoroutine (ItemHandler.ScaleItemByTime (item, scale, scaleTime*0.5f, epsilon));
		StartCoroutine (ItemHandler.ScaleItemByTime (item, InitGamePlay.iVector, scaleTime*0.5f , epsilon));
		yield return null;
	}

	/// <summary>
	/// Moves both objects onto firePosition, destroys them, and fires a horizontal big thunder
	/// bomb, then a vertical one t*0.5 seconds later.
	/// </summary>
	public IEnumerator FireCombineBoomThunder(GameObject a, GameObject b, int type, Vector3 firePosition, float t)
	{
		Debug.Log ("FireCombineBoomThunder");
		StartCoroutine(Common.MoveLocalObject(a,firePosition, ItemEventHandler.swapTime * 0.5f, ItemEventHandler.epsilon));
		yield return StartCoroutine (Common.MoveLocalObject (b, firePosition, ItemEventHandler.swapTime * 0.5f, ItemEventHandler.epsilon));

		Destroy (a);
		Destroy (b);
		StartCoroutine(explodedHandler.h_ExplodedThunderBomb(typeCombineThunderBomb, firePosition, explodedHandler.bigThunderScale, t, true));
		yield return new WaitForSeconds (t*0.5f);
		StartCoroutine (explodedHandler.v_ExplodedThunderBomb(typeCombineThunderBomb, firePosition, explodedHandler.bigThunderScale, t, true));

		yield return null;
	}

	public IEnumerator FirePointer(Vector3 source, Vector3 dest, int rowIndex, int colIndex)
	{
		// Uses Instantiate and MoveObject rather than CloneItem and MoveLocalObject, so source and
		// dest are treated as world positions here.
		GameObject pointerTmp = (GameObject)Instantiate(pointerPrefab, source, Quaternion.identity);
		float deltaX = dest.x - source.x;
		float deltaY = dest.y - source.y;
		float angle = Mathf.Atan2(deltaY, deltaX) * 180 / Mathf.PI;
		pointerTmp.transform.Rotate (0, 0, angle + 90);

		// The cell is changed only after the pointer reaches dest and is destroyed.
		yield return StartCoroutine(Common.MoveObject(pointerTmp, dest, firePointerDuration, epsilon));

		Destroy (pointerTmp);
		// 0 gives a horizontal thunder, 1 a vertical thunder, 2 a boom, each with the same chance.
		int rand = Random.Range (0, 3);
		int type = int.Parse (ItemEventHandler.itemMatrix [rowIndex, colIndex].GetGameObjectTagName ()) - 1;
		GameObject obj = ItemEventHandler.itemMatrix [rowIndex, colIndex].GetGameObject ();
		GameObject tmp = null;
		string typeItem = Cookie.boom;

		if (rand == 0) {
			tmp = InitGamePlay.initGamePlay.CloneItem (InitGamePlay.initGamePlay.h_thunderPrefabs [type], ItemEventHandler.itemMatrix [rowIndex, colIndex].GetLocalPostion () );
			typeItem = Cookie.h_thunder;
		} else if (rand == 1) {
			tmp = InitGamePlay.initGamePlay.CloneItem (InitGamePlay.initGamePlay.v_thunderPrefabs [type], ItemEventHandler.itemMatrix [rowIndex, colIndex].GetLocalPostion () );
			typeItem = Cookie.v_thunder;
		} else {
			tmp = InitGamePlay.initGamePlay.CloneItem (InitGamePlay.initGamePlay.boomPrefabs [type], ItemEventHandler.itemMatrix [rowIndex, colIndex].GetLocalPostion () );
			typeItem = Cookie.boom;
		}
		if (tmp != null && obj != null) {
			InitGamePlay.initGamePlay.AddToPool(obj);
			Cookie item = new Cookie (tmp, typeItem);
			item.SetLocalPostion (ItemEventHandler.itemMatrix [rowIndex, colIndex].GetLocalPostion ());
			ItemEventHandler.itemMatrix [rowIndex, colIndex] = item;
			ItemEventHandler.itemMatrix [rowIndex, colIndex].DisableSelect (true);
			StartCoroutine (ScaleItemAfterFire (ItemEventHandler.itemMatrix [rowIndex, colIndex], itemAfterFireScale, 0.001f, ItemEventHandler.timeToBoost));

			// The circle marker appears only when the replacement succeeded.
			StartCoroutine (FirePointerCircle (ItemEventHandler.itemMatrix [rowIndex, colIndex].GetLocalPostion ()));
		}
		yield return null;
	}

	/// <summary>
	/// Shows the circle marker at dest for firePointerCircleDuration (0.5 s) and then removes it.
	/// </summary>
	private IEnumerator FirePointerCircle(Vector3 dest)
	{
		GameObject tmp = InitGamePlay.initGamePlay.CloneItem (pointerCirclePrefab, dest);
		yield return new WaitForSeconds (firePointerCircleDuration);
		Destroy (tmp);
		yield return null;
	}
}
