/*
 * Runs the board's moves. Update turns a press-and-drag onto a neighbouring cell into Swap, which
 * either fires a special pair or swaps, finds lines with FindGroups, eats them and raises
 * fillItemMatrix. Update then starts Fill, which drops pieces and eats new lines until the board
 * is still, then reshuffles a stuck board. Busy, swapQueue and filling keep input, swaps and fills
 * from overlapping on the shared static itemMatrix.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using mellania;
using mellania.models;

public class ItemEventHandler : MonoBehaviour
{
	public static Cookie[,] itemMatrix;
	public static bool fireMagic;
	public static bool reseting;
	public static bool filling;
	public static bool hasZiczac;
	public static int swapQueue;
	public static readonly int FILL_IEM_MATRIX_COMPLETE = 0;
	public static readonly int FILL_IEM_MATRIX_ACTIVATED = 1;
	public static int fillItemMatrix;
	public static float swapTime = 0.2f;
	public static float epsilon = 0.01f;
	public static float timeToBoost = 0.3f;
	public static float explodeItemDuration = 0.25f;
	public static float explodeBoomDuration = 0.35f;
	public static float explodeMagicDuration = 0.3f;
	public static float collectItemDuration = 0.3f;

	public FireController fireController;
	public EatHandler eatHandler;
	public ArcadeHandler arcadeHandler;
	public PuzzleHandler puzzleHandler;
	public float fallDuration = 0.08f;

	private int pressRow = -1;
	private int pressCol = -1;
	/// <summary>
	/// Length of the current chain: Swap sets 1 and each cascade in Fill adds one; the total picks
	/// the praise popup.
	/// </summary>
	private int waves;
	// The puzzle's end (no moves, or targets met) goes to CheckMoves once, even if play is given back before isWin is set.
	private bool puzzleEnded;

	/// <summary>
	/// One connected set of same-colour cells in lines of three or more. cells holds board [row,
	/// col] pairs in search order, at is the one that receives the special piece, and tag is the
	/// colour.
	/// </summary>
	class Group
	{
		public List<int[]> cells = new List<int[]>();
		public string special;
		public int[] at;
		public string tag;
	}

	public static void SetFillItemMatrix(int val)
	{
		fillItemMatrix = val;
	}

	// A swap or a fill is running or due.
	public static bool Busy()
	{
		return filling || swapQueue > 0 || fillItemMatrix != FILL_IEM_MATRIX_COMPLETE;
	}

	void Awake()
	{
		// Statics outlive scene loads.
		itemMatrix = null;
		fireMagic = reseting = filling = hasZiczac = false;
		swapQueue = 0;
		fillItemMatrix = FILL_IEM_MATRIX_COMPLETE;
	}

	void Update()
	{
		if (itemMatrix == null)
			return;
		// The fill starts before input is read and the method returns, so a touch can't start a
		// swap in the same frame.
		if (fillItemMatrix == FILL_IEM_MATRIX_ACTIVATED && !filling && swapQueue == 0 && !ComboController.usingCombo) {
			StartCoroutine(Fill());
			return;
		}
		// (reseting is only set during a fill, fireMagic during a swap.)
		if (!GamePlayController.isPlay || Busy() || ComboController.usingCombo) {
			pressRow = -1;
			return;
		}
		if (Input.GetButtonDown("0")) {
			int[] cell = CellAt(Input.mousePosition);
			pressRow = cell != null && CanPick(cell[0], cell[1]) ? cell[0] : -1;
			pressCol = cell != null ? cell[1] : -1;
		} else if (pressRow >= 0 && (Input.GetButton("0") || Input.GetButtonUp("0"))) {
			int[] cell = CellAt(Input.mousePosition);
			// Only an orthogonal neighbour counts: from [3, 4], [3, 5] is at distance 1 and swaps,
			// while [4, 5] is at 2 and the drag keeps waiting.
			if (cell != null && Mathf.Abs(cell[0] - pressRow) + Mathf.Abs(cell[1] - pressCol) == 1) {
				if (CanPick(cell[0], cell[1]))
					StartCoroutine(Swap(pressRow, pressCol, cell[0], cell[1]));
				pressRow = -1;
			} else if (Input.GetButtonUp("0")) {
				pressRow = -1;
			}
		}
	}

	bool CanPick(int r, int c)
	{
		return ItemHandler.IsMovable(itemMatrix[r, c]) && !itemMatrix[r, c].GetDisableSelect();
	}

	int[] CellAt(Vector3 screen)
	{
		Vector3 local = Camera.main.ScreenToWorldPoint(screen) - InitGamePlay.initGamePlay.transform.position;
		// Pieces sit one unit apart with row 0 at the top, as in ItemHandler.LocalPosition. With 9
		// rows, a local point (2.2, 7.9) rounds to column 2 and row 8 - 8 = 0.
		int c = Mathf.RoundToInt(local.x), r = (InitGamePlay.row - 1) - Mathf.RoundToInt(local.y);
		if (r < 0 || c < 0 || r >= InitGamePlay.row || c >= InitGamePlay.col)
			return null;
		return new int[] {r, c};
	}

	void MinusMove()
	{
		if (InitGamePlay.GAME_MODE.Equals(InitGamePlay.PUZZLE))
			puzzleHandler.MinusMoves();
	}

	IEnumerator Swap(int r1, int c1, int r2, int c2)
	{
		swapQueue++;
		SupportController.support.ResetSuggestion();
		waves = 1;
		if (ItemHandler.IsSpecialPair(itemMatrix[r1, c1], itemMatrix[r2, c2])) {
			MinusMove();
			yield return StartCoroutine(SpecialSwap(r1, c1, r2, c2));
			SetFillItemMatrix(FILL_IEM_MATRIX_ACTIVATED);
		} else {
			yield return StartCoroutine(SwapMove(r1, c1, r2, c2));
			List<Group> groups = FindGroups(r1, c1, r2, c2);
			// When no group forms, a second SwapMove on the same cells undoes the swap, because
			// itemMatrix already holds the exchanged pieces; no move is charged.
			if (groups.Count == 0) {
				// No line: the pieces go back.
				yield return StartCoroutine(SwapMove(r1, c1, r2, c2));
			} else {
				MinusMove();
				EatGroups(groups);
				yield return new WaitForSeconds(explodeItemDuration);
				SetFillItemMatrix(FILL_IEM_MATRIX_ACTIVATED);
			}
		}
		swapQueue--;
	}

	IEnumerator SwapMove(int r1, int c1, int r2, int c2)
	{
		// b is read before the first Place overwrites [r2, c2]. Both slides start together and
		// last equally long, so waiting on the second waits on both.
		Cookie b = itemMatrix[r2, c2];
		Place(itemMatrix[r1, c1], r2, c2, swapTime);
		yield return Place(b, r1, c1, swapTime);
	}

	// Puts the item at [r, c] and slides its object there.
	Coroutine Place(Cookie item, int r, int c, float duration)
	{
		Vector3 pos = ItemHandler.LocalPosition(r, c);
		item.SetLocalPostion(pos);
		itemMatrix[r, c] = item;
		return StartCoroutine(Common.MoveLocalObject(item.GetGameObject(), pos, duration, epsilon));
	}

	IEnumerator SpecialSwap(int r1, int c1, int r2, int c2)
	{
		Cookie a = itemMatrix[r1, c1], b = itemMatrix[r2, c2];
		string ta = a.GetItemType(), tb = b.GetItemType();
		Vector3 pos = b.GetLocalPostion();
		// Two magics: both cells are emptied first, and EatHeld with no tag eats the held pieces
		// of every colour.
		if (ta == Cookie.magic && tb == Cookie.magic) {
			fireMagic = true;
			itemMatrix[r1, c1] = ItemHandler.Empty(r1, c1);
			itemMatrix[r2, c2] = ItemHandler.Empty(r2, c2);
			yield return StartCoroutine(fireController.FireMagicToAllMatrix(itemMatrix, a.GetGameObject(), b.GetGameObject(), pos));
			yield return new WaitForSeconds(2 * explodeMagicDuration + timeToBoost);
			EatHeld(null, -1, -1);
		} else if (ta == Cookie.magic || tb == Cookie.magic) {
			yield return StartCoroutine(SwapMove(r1, c1, r2, c2));
			// After the swap the magic stands where the other piece was: at [r2, c2] if a was the
			// magic, else at [r1, c1].
			int mr = ta == Cookie.magic ? r2 : r1, mc = ta == Cookie.magic ? c2 : c1;
			Cookie other = ta == Cookie.magic ? b : a;
			string tag = other.GetGameObjectTagName(), type = other.GetItemType();
			fireMagic = true;
			// A boom or thunder partner is made unselectable, and every piece of its colour is
			// turned into its kind before the magic fires.
			if (type != Cookie.normal) {
				other.DisableSelect(true);
				itemMatrix = type == Cookie.boom ? fireController.BoostItemsToBooms(itemMatrix, tag) : fireController.BoostItemsToThunders(itemMatrix, tag);
				yield return new WaitForSeconds(timeToBoost);
			}
			yield return StartCoroutine(fireController.FireMagicToItems(itemMatrix, mr, mc, tag, type == Cookie.normal));
			yield return new WaitForSeconds(2 * explodeMagicDuration + timeToBoost);
			EatHeld(tag, mr, mc);
		} else {
			// boom + thunder: three rows and three columns
			itemMatrix[r1, c1] = ItemHandler.Empty(r1, c1);
			itemMatrix[r2, c2] = ItemHandler.Empty(r2, c2);
			// The colour index is the swiped-onto piece's tag minus one, so tag "3" gives index 2.
			yield return StartCoroutine(fireController.FireCombineBoomThunder(a.GetGameObject(), b.GetGameObject(),
				int.Parse(b.GetGameObjectTagName()) - 1, pos, explodeBoomDuration));
			Cookie[,] w = ItemHandler.CloneToWrapMatrix(itemMatrix);
			// Eats whole rows r2 - 1 to r2 + 1 and columns c2 - 1 to c2 + 1. The two-cell padding
			// keeps rows and columns past an edge in range: r2 = 0 with d = -1 gives wrap row 1.
			for (int d = -1; d <= 1; d++) {
				for (int j = 0; j < InitGamePlay.col; j++)
					w = eatHandler.EatItem(w, r2 + d + 2, j + 2);
				for (int i = 0; i < InitGamePlay.row; i++)
					w = eatHandler.EatItem(w, i + 2, c2 + d + 2);
			}
			itemMatrix = ItemHandler.RestoreWrapToOrginalMatrix(w);
			yield return new WaitForSeconds(explodeBoomDuration);
		}
		fireMagic = false;
	}

	// Eats every piece an effect holds (of the tag, if given), then the magic that fired, as a plain piece.
	void EatHeld(string tag, int mr, int mc)
	{
		Cookie[,] w = ItemHandler.CloneToWrapMatrix(itemMatrix);
		for (int i = 0; i < InitGamePlay.row; i++)
			for (int j = 0; j < InitGamePlay.col; j++) {
				Cookie item = w[i + 2, j + 2];
				if (item.GetGameObject() != null && item.GetDisableSelect() && !item.GetSelected()
					&& (tag == null || item.GetGameObjectTagName() == tag))
					w = eatHandler.EatItem(w, i + 2, j + 2);
			}
		if (mr >= 0) {
			w[mr + 2, mc + 2].SetItemType(Cookie.normal);
			w[mr + 2, mc + 2].SetSelected(false);
			w = eatHandler.EatItem(w, mr + 2, mc + 2);
		}
		itemMatrix = ItemHandler.RestoreWrapToOrginalMatrix(w);
	}

	// Lines of 3 or more, joined where they touch; 5 in a line leaves a magic, an L/T a boom (where its lines cross), 4 a thunder;
	// a magic or thunder goes to the swapped cell when it is in the group, else to one of its cells.
	List<Group> FindGroups(int r1, int c1, int r2, int c2)
	{
		int row = InitGamePlay.row, col = InitGamePlay.col;
		int[,] h = new int[row, col], v = new int[row, col];
		bool[,] seen = new bool[row, col];
		for (int i = 0; i < row; i++)
			for (int j = 0; j < col; j++) {
				// h and v hold each cell's horizontal and vertical same-colour line length, for
				// example 3 for every cell of a row of three.
				h[i, j] = ItemHandler.Line(itemMatrix, i, j, 0, 1);
				v[i, j] = ItemHandler.Line(itemMatrix, i, j, 1, 0);
			}
		List<Group> groups = new List<Group>();
		for (int i = 0; i < row; i++)
			for (int j = 0; j < col; j++) {
				if (seen[i, j] || (h[i, j] < 3 && v[i, j] < 3))
					continue;
				Group g = new Group();
				g.tag = itemMatrix[i, j].GetGameObjectTagName();
				Queue<int[]> queue = new Queue<int[]>();
				queue.Enqueue(new int[] {i, j});
				seen[i, j] = true;
				int maxH = 0, maxV = 0;
				int[] cross = null, swapped = null;
				// Breadth-first search over orthogonal neighbours that lie in some line of three
				// or more and share the tag. Two stacked rows of three in one colour thus form one
				// group of six with no special, since no line reaches four.
				while (queue.Count > 0) {
					int[] p = queue.Dequeue();
					g.cells.Add(p);
					int hp = h[p[0], p[1]], vp = v[p[0], p[1]];
					maxH = Mathf.Max(maxH, hp);
					maxV = Mathf.Max(maxV, vp);
					// A cell in both a horizontal and a vertical line marks an L or T; the last
					// such cell found is kept.
					if (hp >= 3 && vp >= 3)
						cross = p;
					if ((p[0] == r1 && p[1] == c1) || (p[0] == r2 && p[1] == c2))
						swapped = p;
					for (int d = 0; d < 4; d++) {
						int ni = p[0] + (d == 0 ? 1 : d == 1 ? -1 : 0), nj = p[1] + (d == 2 ? 1 : d == 3 ? -1 : 0);
						if (ni >= 0 && nj >= 0 && ni < row && nj < col && !seen[ni, nj] && (h[ni, nj] >= 3 || v[ni, nj] >= 3)
							&& itemMatrix[ni, nj].GetGameObjectTagName() == g.tag) {
							seen[ni, nj] = true;
							queue.Enqueue(new int[] {ni, nj});
						}
					}
				}
				if (maxH >= 5 || maxV >= 5)
					g.special = Cookie.magic;
				else if (cross != null)
					g.special = Cookie.boom;
				else if (maxH == 4)
					g.special = Cookie.h_thunder;
				else if (maxV == 4)
					g.special = Cookie.v_thunder;
				// A boom goes to the crossing; other specials go to the swapped cell, or failing
				// that to the cell halfway through the search order, for example index 2 of a
				// four-cell group.
				g.at = g.special == Cookie.boom ? cross : swapped ?? g.cells[g.cells.Count / 2];
				groups.Add(g);
			}
		return groups;
	}

	void EatGroups(List<Group> groups)
	{
		Cookie[,] w = ItemHandler.CloneToWrapMatrix(itemMatrix);
		foreach (Group g in groups) {
			foreach (int[] p in g.cells)
				w = eatHandler.EatItem(w, p[0] + 2, p[1] + 2);
			if (g.special != null && w[g.at[0] + 2, g.at[1] + 2].GetGameObject() == null)
				w[g.at[0] + 2, g.at[1] + 2] = CreateSpecial(g.special, g.tag, g.at[0], g.at[1]);
		}
		itemMatrix = ItemHandler.RestoreWrapToOrginalMatrix(w);
	}

	Cookie CreateSpecial(string kind, string tag, int r, int c)
	{
		InitGamePlay g = InitGamePlay.initGamePlay;
		// Tags are read as 1-based colour numbers: tag "3" picks index 2 of the boom and thunder
		// arrays, while magic has one prefab for all colours.
		int colour = int.Parse(tag) - 1;
		GameObject prefab = kind == Cookie.magic ? g.magicPrefab : kind == Cookie.boom ? g.boomPrefabs[colour]
			: kind == Cookie.h_thunder ? g.h_thunderPrefabs[colour] : g.v_thunderPrefabs[colour];
		return new Cookie(g.CloneItem(prefab, ItemHandler.LocalPosition(r, c)), kind);
	}

	IEnumerator Fill()
	{
		// filling stays true for the whole refill, so Update neither starts a second Fill nor
		// reads input.
		filling = true;
		while (true) {
			yield return StartCoroutine(Drop());
			List<Group> groups = FindGroups(-1, -1, -1, -1);
			if (groups.Count > 0) {
				waves++;
				EatGroups(groups);
				yield return new WaitForSeconds(explodeItemDuration);
			} else if (InitGamePlay.GAME_MODE.Equals(InitGamePlay.ARCADE) && arcadeHandler.CheckMellaNiaInBottom()) {
				Vector2 p = arcadeHandler.GetMellaNiaPosition();
				// GetMellaNiaPosition gives the row in x and the column in y; the cell is emptied
				// so the next Drop refills it.
				int r = Mathf.RoundToInt(p.x), c = Mathf.RoundToInt(p.y);
				GameObject obj = itemMatrix[r, c].GetGameObject();
				itemMatrix[r, c] = ItemHandler.Empty(r, c);
				arcadeHandler.CollectMellaNia(obj);
			} else {
				break;
			}
		}
		// A swap followed by two cascades gives waves 3 and the Awesome popup; a single line gives
		// 1 and no popup.
		if (waves >= 4)
			PopupController.popup.PopupPerfectDlg(1f);
		else if (waves == 3)
			PopupController.popup.PopupAwesomeDlg(1f);
		else if (waves == 2)
			PopupController.popup.PopupGoodDlg(1f);
		waves = 0;
		if (!GamePlayController.isWin && !GamePlayController.isFail && ItemHandler.FindMove(itemMatrix) == null) {
			reseting = true;
			Reshuffle(itemMatrix);
			yield return new WaitForSeconds(swapTime);
			reseting = false;
		}
		filling = false;
		SetFillItemMatrix(FILL_IEM_MATRIX_COMPLETE);
		if (InitGamePlay.GAME_MODE.Equals(InitGamePlay.PUZZLE) && !GamePlayController.isWin && !GamePlayController.isFail && !puzzleEnded) {
			// puzzleEnded latches once moves run out or the targets are collected, so later fills
			// don't repeat the end check.
			puzzleEnded = PuzzleHandler.GetNumberMove() == 0 || puzzleHandler.CheckCompleteCollect();
			puzzleHandler.CheckMoves();
		}
	}

	bool Vacant(int r, int c)
	{
		return CellEventHandler.cellMatrix[r, c].GetCellType().Equals(Cell.vacancy);
	}

	// Pieces fall one cell a step (through vacancies, round locks when hasZiczac); new ones drop in at the top.
	IEnumerator Drop()
	{
		int row = InitGamePlay.row, col = InitGamePlay.col;
		bool moved = true;
		while (moved) {
			moved = false;
			// Empty cells and pieces already selected for eating become placeholders, so both
			// count as holes to fill.
			for (int r = 0; r < row; r++)
				for (int c = 0; c < col; c++)
					if (!Vacant(r, c) && (itemMatrix[r, c].GetGameObject() == null || itemMatrix[r, c].GetSelected()))
						itemMatrix[r, c] = ItemHandler.Empty(r, c);
			// Going bottom-up lets a whole column sink one cell in a single pass, since the hole
			// left above a moved piece is visited later in the same pass.
			for (int r = row - 1; r >= 0; r--)
				for (int c = 0; c < col; c++) {
					if (Vacant(r, c) || itemMatrix[r, c].GetGameObject() != null)
						continue;
					// Vacancies are skipped, so a piece falls through them: with [5, c] empty, [4,
					// c] vacant and a piece at [3, c], that piece moves straight to [5, c].
					int up = r - 1;
					while (up >= 0 && Vacant(up, c))
						up--;
					if (up < 0) {
						Spawn(r, c);
						moved = true;
						continue;
					}
					if (ItemHandler.IsMovable(itemMatrix[up, c])) {
						Move(up, c, r, c);
						moved = true;
						continue;
					}
					// A hole above waits for a later pass; a fixed piece above blocks the column,
					// and a diagonal is tried only when hasZiczac is set.
					if (itemMatrix[up, c].GetGameObject() == null || !hasZiczac)
						continue;
					// Left first, then right. up >= 0 was found to get here, so r is at least 1
					// and r - 1 is a valid row.
					for (int d = -1; d <= 1; d += 2) {
						int cc = c + d;
						// A neighbour slides in diagonally only if it is a movable piece on a real
						// cell and the cell below it is not a hole, so pieces fall straight before
						// falling sideways.
						if (cc < 0 || cc >= col || Vacant(r - 1, cc) || !ItemHandler.IsMovable(itemMatrix[r - 1, cc])
							|| (!Vacant(r, cc) && itemMatrix[r, cc].GetGameObject() == null))
							continue;
						Move(r - 1, cc, r, c);
						moved = true;
						break;
					}
				}
			// Each pass that moved something waits one fall time, so pieces travel one cell per
			// step; the loop ends on the first pass with no change.
			if (moved)
				yield return new WaitForSeconds(fallDuration);
		}
	}

	void Move(int r1, int c1, int r2, int c2)
	{
		Place(itemMatrix[r1, c1], r2, c2, fallDuration);
		itemMatrix[r1, c1] = ItemHandler.Empty(r1, c1);
	}

	// A new piece (or the arcade star cookie) drops into [r, c] from one cell above.
	void Spawn(int r, int c)
	{
		InitGamePlay g = InitGamePlay.initGamePlay;
		Vector3 from = ItemHandler.LocalPosition(r - 1, c);
		Cookie item;
		if (InitGamePlay.GAME_MODE.Equals(InitGamePlay.ARCADE) && arcadeHandler.CheckToCreateMellaNia())
			item = new Cookie(g.CloneItem(g.cookiePrefab, from), Cookie.cookie);
		else
			item = g.CreateItem(-1, from);
		Place(item, r, c, fallDuration);
	}

	// Shuffles the plain pieces until a move exists and no line does.
	public static void Reshuffle(Cookie[,] items)
	{
		Debug.Log("Reshuffle");
		List<int[]> places = new List<int[]>();
		List<Cookie> pieces = new List<Cookie>();
		for (int i = 0; i < items.GetLength(0); i++)
			for (int j = 0; j < items.GetLength(1); j++)
				if (items[i, j].GetItemType() == Cookie.normal && ItemHandler.IsMovable(items[i, j])) {
					places.Add(new int[] {i, j});
					pieces.Add(items[i, j]);
				}
		for (int tries = 0; tries < 100; tries++) {
			for (int k = pieces.Count - 1; k > 0; k--) {
				int n = Random.Range(0, k + 1);
				Cookie tmp = pieces[k];
				pieces[k] = pieces[n];
				pieces[n] = tmp;
			}
			bool match = false;
			for (int k = 0; k < places.Count; k++)
				items[places[k][0], places[k][1]] = pieces[k];
			// A new line can only pass through a moved place, so checking those places is enough;
			// after 100 failed tries the last arrangement stays.
			foreach (int[] p in places)
				match = match || ItemHandler.MatchAt(items, p[0], p[1]);
			if (!match && ItemHandler.FindMove(items) != null)
				break;
		}
		foreach (int[] p in places) {
			Vector3 pos = ItemHandler.LocalPosition(p[0], p[1]);
			items[p[0], p[1]].SetLocalPostion(pos);
			items[p[0], p[1]].GetGameObject().transform.localPosition = pos;
		}
	}
}
