/*
 * Clears plate obstacles from arcade-mode board cells. RemoveCell swaps the entry in the shared
 * static cellMatrix for a downgraded cell at once: a plate becomes a normal cell and a double
 * plate becomes a single plate. The RemovePlate coroutine then flies a temporary copy of the old
 * plate sprite to plateGameObject and only afterwards reports the collection to arcadeHandler.
 * Other cell types and other game modes are left untouched.
 */
using UnityEngine;
using System.Collections;
using mellania;
using models = mellania.models;

public class CellEventHandler : MonoBehaviour {

	public GameObject plateGameObject;
	public ArcadeHandler arcadeHandler;

	private int sortingOrder = 6;
	public static readonly float removeDuration = 8.0f;
	public static readonly float epsilon = 0.1f;
	private Vector3 plateScale = new Vector3(0.5f, 0.5f, 1f);

	public static models.Cell[,] cellMatrix;

	public void RemoveCell(int rowIndex, int colIndex, bool fireMagic = false){
		if (InitGamePlay.GAME_MODE.Equals (InitGamePlay.ARCADE)) {
			if (cellMatrix [rowIndex, colIndex].GetCellType ().Equals (models.Cell.plate)) {
				
				cellMatrix[rowIndex, colIndex].SetCellType(models.Cell.normal);
				// Index parity picks type 0 or 1 for CreateCell; e.g. with InitGamePlay.col = 5,
				// row 1, column 2 gives 1*6+2+1 = 9, so type 1.
				int index = rowIndex * (InitGamePlay.col + 1) + colIndex + 1;
				GameObject obj = InitGamePlay.initGamePlay.CreateCell(index % 2, cellMatrix[rowIndex, colIndex].GetGameObject().transform.localPosition);
				models.Cell cell = new models.Cell(obj, models.Cell.normal);
				cell.GetGameObject().renderer.enabled = false;
				// The old cell is passed before the grid entry is replaced below, so the animation
				// works on the plate's own GameObject while the grid already holds the
				// replacement.
				StartCoroutine(RemovePlate(cellMatrix[rowIndex, colIndex], InitGamePlay.PLATE_INDEX, removeDuration, fireMagic));
				cellMatrix[rowIndex, colIndex] = cell;
			}else if (cellMatrix [rowIndex, colIndex].GetCellType ().Equals (models.Cell.platex2)) {

				cellMatrix[rowIndex, colIndex].SetCellType(models.Cell.plate);
				GameObject obj = InitGamePlay.initGamePlay.CreateCell(InitGamePlay.PLATE_INDEX, cellMatrix[rowIndex, colIndex].GetGameObject().transform.localPosition);
				models.Cell cell = new models.Cell(obj, models.Cell.plate);
				StartCoroutine(RemovePlate(cellMatrix[rowIndex, colIndex], InitGamePlay.PLATEX2_INDEX, removeDuration, fireMagic));
				cellMatrix[rowIndex, colIndex] = cell;
			}


		}
	}

	IEnumerator RemovePlate(models.Cell cell, int type, float t, bool fireMagic = false)
	{
		GameObject obj = cell.GetGameObject ();
		if (ItemEventHandler.fireMagic) {
			yield return new WaitForSeconds(2.0f * ItemEventHandler.explodeMagicDuration);
		}
		if(null != obj){

			arcadeHandler.UpdateNumberPlateRemain();

			GameObject objTmp = InitGamePlay.initGamePlay.CreateCell(type, obj.transform.localPosition);
			objTmp.renderer.sortingOrder = sortingOrder;
			
			obj.renderer.enabled = false;
			
			//Set animation
			Animator anim = objTmp.GetComponent<Animator>();
			if (null != anim){
				anim.SetBool("removed", true);
				SoundController.sound.ResolveImpediment();
			}

			// With t = 8: a 0.16 s pause, then a 4 s shrink alongside a 7.84 s move, so the copy
			// is destroyed 8 s after this pause begins.
			yield return new WaitForSeconds(t/50.0f);
			
			StartCoroutine(mellania.Common.ScaleLocalObject(objTmp, plateScale, t/2.0f, epsilon));
			
			yield return StartCoroutine(mellania.Common.MoveObject(objTmp, plateGameObject.transform.position, (49.0f*t)/50.0f, epsilon));
			
			Destroy(objTmp);
			arcadeHandler.HandleCollectPlate();

		}
		yield return null;
	}
}
