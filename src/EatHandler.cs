/*
 * Removes pieces from the board and chains the effects of special pieces. EatItem works on a wrap
 * matrix whose playable cells start at index 2, with a two-cell margin on every side, and
 * subtracts 2 to get board coordinates. It clears the cell, hits the locks on the four neighbours,
 * scores or collects the piece, and recurses for boom, thunder and magic pieces. EatMagicTime runs
 * after a win: it repeatedly sweeps a wrap copy of the shared item matrix, eats every special
 * left, writes the copy back and triggers a refill.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using mellania;
using mellania.models;

public class EatHandler : MonoBehaviour
{
	public LockedController lockedController;
	public CellEventHandler cellEventHandler;
	public CartHandler cartHandler;
	public ExplodedHandler explodedHandler;
	public PuzzleHandler puzzleHandler;
	public ChallengeHandler challengeHandler;
	public ActionHandler actionHandler;
	public int scoreEachItem = 10;

	// Eats the piece at [r, c] of the wrap matrix and returns the matrix.
	public Cookie[,] EatItem(Cookie[,] items, int r, int c)
	{
		// Margin cells are ignored, which also ends recursion at the edges. A boom at r = 2
		// reaches r = 1 and returns there.
		if (r < 2 || c < 2 || r >= items.GetLength(0) - 2 || c >= items.GetLength(1) - 2)
			return items;
		Cookie item = items[r, c];
		GameObject obj = item.GetGameObject();
		string type = item.GetItemType();
		// A cell without an object, one already selected, or a star cookie returns the matrix
		// unchanged.
		if (obj == null || item.GetSelected() || type == Cookie.cookie)
			return items;
		// For a locked piece, only the lock is hit and the piece stays.
		if (item.IsLock())
			return lockedController.ExplodedLockedItem(items, r, c, ItemEventHandler.fireMagic);
		string tag = item.GetGameObjectTagName();
		// The cell is emptied before the neighbours and the blast recursion, so a later visit to
		// [r, c] meets the empty item, not this special.
		items[r, c] = ItemHandler.Empty(r - 2, c - 2);
		cellEventHandler.RemoveCell(r - 2, c - 2, ItemEventHandler.fireMagic);
		// The locks on all four orthogonal neighbours are hit. Diagonal neighbours are not.
		items = lockedController.ExplodedLockedItem(items, r - 1, c, ItemEventHandler.fireMagic);
		items = lockedController.ExplodedLockedItem(items, r + 1, c, ItemEventHandler.fireMagic);
		items = lockedController.ExplodedLockedItem(items, r, c - 1, ItemEventHandler.fireMagic);
		items = lockedController.ExplodedLockedItem(items, r, c + 1, ItemEventHandler.fireMagic);

		// In puzzle mode, a normal piece of a wanted colour counts toward the target instead of
		// scoring.
		if (InitGamePlay.GAME_MODE.Equals(InitGamePlay.PUZZLE) && type == Cookie.normal && puzzleHandler.CheckInCollectType(tag)) {
			puzzleHandler.CollectType(item);
		} else {
			ScoreHandler.scoreHandler.BonusScore(item, scoreEachItem);
			InitGamePlay g = InitGamePlay.initGamePlay;
			bool animal = false;
			if (Common.GetChildGameObjectByName(obj, g.clockName) != null)
				TimeController.timeController.BonusTime(obj);
			if (Common.GetChildGameObjectByName(obj, g.coinName) != null)
				cartHandler.BonusCoin(obj);
			if (Common.GetChildGameObjectByName(obj, g.animalName) != null) {
				animal = true;
				// Its piece stays a while for the animal's flight; it takes no more taps.
				obj.GetComponent<Collider2D>().enabled = false;
				(InitGamePlay.GAME_MODE.Equals(InitGamePlay.ACTION) ? actionHandler : challengeHandler).CatchAnimal(obj);
			}
			// The animal's piece is destroyed by the mode handler.
			if (!animal)
				StartCoroutine(Explode(obj));
		}

		// The position is taken from `item`, which still refers to the eaten piece even though the
		// cell now holds the empty item.
		Vector3 pos = item.GetLocalPostion();
		if (type == Cookie.boom) {
			StartCoroutine(explodedHandler.ExplodedBoom(pos, ItemEventHandler.explodeBoomDuration));
			// Eats the 3 × 3 block around the boom, including its own cell, which is now empty.
			for (int i = -1; i <= 1; i++)
				for (int j = -1; j <= 1; j++)
					items = EatItem(items, r + i, c + j);
		} else if (type == Cookie.h_thunder) {
			StartCoroutine(explodedHandler.h_ExplodedThunderBomb(int.Parse(tag) - 1, pos, InitGamePlay.iVector, ItemEventHandler.explodeBoomDuration, false));
			// A horizontal thunder eats its whole row across the playable columns, 2 to width − 3.
			for (int j = 2; j < items.GetLength(1) - 2; j++)
				items = EatItem(items, r, j);
		} else if (type == Cookie.v_thunder) {
			StartCoroutine(explodedHandler.v_ExplodedThunderBomb(int.Parse(tag) - 1, pos, InitGamePlay.iVector, ItemEventHandler.explodeBoomDuration, false));
			for (int i = 2; i < items.GetLength(0) - 2; i++)
				items = EatItem(items, i, c);
		} else if (type == Cookie.magic) {
			// Every piece of one colour on the board.
			List<string> tags = new List<string>();
			foreach (Cookie k in items)
				if (ItemHandler.IsColour(k))
					tags.Add(k.GetGameObjectTagName());
			// With no colour piece left, the magic piece vanishes without a blast.
			if (tags.Count > 0) {
				// Tags are listed once per piece, so the colour is weighted by count: 5 reds and 1
				// blue pick red with a chance of 5/6.
				string colour = tags[Random.Range(0, tags.Count)];
				StartCoroutine(explodedHandler.MergeAndExplodedTwoMagic(pos, ItemEventHandler.explodeMagicDuration));
				for (int i = 2; i < items.GetLength(0) - 2; i++)
					for (int j = 2; j < items.GetLength(1) - 2; j++)
						if (ItemHandler.IsColour(items[i, j]) && items[i, j].GetGameObjectTagName() == colour)
							items = EatItem(items, i, j);
			}
		}
		return items;
	}

	bool Pending()
	{
		// Pending is true while any piece is selected, has an object and has no lock.
		foreach (Cookie item in ItemEventHandler.itemMatrix)
			if (item.GetSelected() && item.GetGameObject() != null && !item.IsLock())
				return true;
		return false;
	}

	IEnumerator Explode(GameObject obj)
	{
		// The piece shrinks to zero scale before it returns to the pool.
		yield return StartCoroutine(Common.ScaleLocalObject(obj, Vector3.zero, ItemEventHandler.explodeItemDuration, ItemEventHandler.epsilon));
		InitGamePlay.initGamePlay.AddToPool(obj);
	}

	// After a win: every special left explodes and the board refills, until none is left; then the win dialog.
	public IEnumerator EatMagicTime()
	{
		// Pointers still in flight land first.
		for (float t = 0; t < 3 && Pending(); t += 0.1f)
			yield return new WaitForSeconds(0.1f);
		// A sweep runs at most 30 rounds, and each round starts only once ItemEventHandler reports
		// it is not busy.
		for (int n = 0; n < 30; n++) {
			while (ItemEventHandler.Busy())
				yield return new WaitForSeconds(0.1f);
			bool found = false;
			// Each round takes a fresh wrap copy of the shared matrix, so it sees the pieces the
			// last refill brought in.
			Cookie[,] w = ItemHandler.CloneToWrapMatrix(ItemEventHandler.itemMatrix);
			for (int i = 2; i < w.GetLength(0) - 2; i++)
				for (int j = 2; j < w.GetLength(1) - 2; j++) {
					string type = w[i, j].GetItemType();
					if (w[i, j].GetGameObject() != null && (type == Cookie.boom || type == Cookie.h_thunder
						|| type == Cookie.v_thunder || type == Cookie.magic)) {
						// The selected flag is cleared first, or EatItem would return without
						// eating.
						w[i, j].SetSelected(false);
						found = true;
						w = EatItem(w, i, j);
					}
				}
			// The copy is written back every round, including the last round that finds nothing.
			ItemEventHandler.itemMatrix = ItemHandler.RestoreWrapToOrginalMatrix(w);
			if (!found)
				break;
			// Waits for the boom to play, then flags the matrix for refilling before the next
			// round.
			yield return new WaitForSeconds(ItemEventHandler.explodeBoomDuration);
			ItemEventHandler.SetFillItemMatrix(ItemEventHandler.FILL_IEM_MATRIX_ACTIVATED);
		}
		// The win dialog opens once the loop ends, whether it found no special or ran out of
		// rounds.
		GamePlayController.gamePlayController.LoadGameCompleteDlg();
	}
}
