/*
 * Static helpers for the board matrices. They map grid cells to positions, make empty
 * placeholders, and build a copy padded by two cells on each side for eating near edges. They also
 * test colour, lines, special pairs and possible moves, which ItemEventHandler and InitGamePlay
 * use to find lines and detect a stuck board.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using mellania;
using mellania.models;

public static class ItemHandler
{
	// Padding of the wrap matrix on each side.
	const int pad = 2;

	public static Vector3 LocalPosition(int r, int c)
	{
		// x is the column and y counts rows from the bottom, so with 9 rows [0, 3] sits at (3, 8,
		// 0).
		return new Vector3(c, (Level.row - 1) - r, 0);
	}

	public static Cookie Empty(int r, int c)
	{
		Cookie item = new Cookie(null, Cookie.normal);
		item.SetLocalPostion(LocalPosition(r, c));
		return item;
	}

	// An empty Cookie when obj is not on the board, so callers can use the result at once.
	public static Cookie FindItemWithGameObject(Cookie[,] items, GameObject obj)
	{
		if (obj != null && items != null)
			foreach (Cookie item in items)
				if (item.GetGameObject() == obj)
					return item;
		return new Cookie(null, Cookie.normal);
	}

	public static Cookie[,] CloneToWrapMatrix(Cookie[,] items)
	{
		int row = items.GetLength(0), col = items.GetLength(1);
		// For a 9 by 9 board the wrap is 13 by 13 and board [0, 0] is wrap[2, 2]; the padding
		// holds empty placeholders placed off the board.
		Cookie[,] wrap = new Cookie[row + 2 * pad, col + 2 * pad];
		for (int i = 0; i < row + 2 * pad; i++)
			for (int j = 0; j < col + 2 * pad; j++) {
				bool inside = i >= pad && j >= pad && i < row + pad && j < col + pad;
				wrap[i, j] = inside ? items[i - pad, j - pad] : Empty(i - pad, j - pad);
			}
		return wrap;
	}

	public static Cookie[,] RestoreWrapToOrginalMatrix(Cookie[,] wrap)
	{
		int row = wrap.GetLength(0) - 2 * pad, col = wrap.GetLength(1) - 2 * pad;
		Cookie[,] items = new Cookie[row, col];
		for (int i = 0; i < row; i++)
			for (int j = 0; j < col; j++)
				items[i, j] = wrap[i + pad, j + pad];
		return items;
	}

	public static bool IsColour(Cookie item)
	{
		string t = item.GetItemType();
		// Magic, cookie and other kinds fail the type test, and only single-character tags count
		// as colours.
		return item.GetGameObject() != null && !item.GetSelected()
			&& (t == Cookie.normal || t == Cookie.boom || t == Cookie.h_thunder || t == Cookie.v_thunder)
			&& item.GetGameObjectTagName().Length == 1;
	}

	public static bool IsMovable(Cookie item)
	{
		return item.GetGameObject() != null && !item.IsLock() && !item.GetSelected();
	}

	// Marks up to n random plain pieces on real cells selected.
	public static Cookie[,] GetItemsToFirePointer(Cell[,] cells, Cookie[,] items, int n)
	{
		List<Cookie> plain = new List<Cookie>();
		for (int i = 0; i < items.GetLength(0); i++)
			for (int j = 0; j < items.GetLength(1); j++)
				if (IsColour(items[i, j]) && items[i, j].GetItemType() == Cookie.normal
					&& !cells[i, j].GetCellType().Equals(Cell.vacancy))
					plain.Add(items[i, j]);
		// Each pick is removed from the list, so no piece is chosen twice; when n exceeds the
		// count, all are chosen.
		for (int k = 0; k < n && plain.Count > 0; k++) {
			int index = Random.Range(0, plain.Count);
			plain[index].SetSelected(true);
			plain.RemoveAt(index);
		}
		return items;
	}

	public static IEnumerator ScaleItemByTime(Cookie item, Vector3 scale, float t, float epsilon)
	{
		// Only creates the enumerator; the caller must run it with StartCoroutine.
		return Common.ScaleLocalObject(item.GetGameObject(), scale, t, epsilon);
	}

	// Length of the same-colour line through (r, c) along (dr, dc), both ways.
	public static int Line(Cookie[,] items, int r, int c, int dr, int dc)
	{
		if (!IsColour(items[r, c]))
			return 0;
		string tag = items[r, c].GetGameObjectTagName();
		int n = 1;
		// Counts outward both ways from the centre: for tags 2, 2, 2, 5 along a row, (r, 1) gives
		// 1 + 1 + 1 = 3.
		for (int s = -1; s <= 1; s += 2)
			for (int i = r + s * dr, j = c + s * dc; i >= 0 && j >= 0 && i < items.GetLength(0) && j < items.GetLength(1)
				&& IsColour(items[i, j]) && items[i, j].GetGameObjectTagName() == tag; i += s * dr, j += s * dc)
				n++;
		return n;
	}

	public static bool MatchAt(Cookie[,] items, int r, int c)
	{
		return Line(items, r, c, 0, 1) >= 3 || Line(items, r, c, 1, 0) >= 3;
	}

	// A swap that a special pair makes valid without a line.
	public static bool IsSpecialPair(Cookie a, Cookie b)
	{
		string ta = a.GetItemType(), tb = b.GetItemType();
		bool thunder = ta == Cookie.h_thunder || ta == Cookie.v_thunder, thunderB = tb == Cookie.h_thunder || tb == Cookie.v_thunder;
		// A magic pairs with another magic or any colour piece; a boom pairs with a thunder in
		// either order.
		if (ta == Cookie.magic)
			return tb == Cookie.magic || IsColour(b);
		if (tb == Cookie.magic)
			return IsColour(a);
		return (ta == Cookie.boom && thunderB) || (thunder && tb == Cookie.boom);
	}

	// One valid swap as {r1, c1, r2, c2}, or null when none is left.
	public static int[] FindMove(Cookie[,] items)
	{
		int row = items.GetLength(0), col = items.GetLength(1);
		for (int i = 0; i < row; i++)
			for (int j = 0; j < col; j++)
				for (int d = 0; d < 2; d++) {
					// d 0 tries the right neighbour and d 1 the one below, covering each adjacent
					// pair once.
					int i2 = i + d, j2 = j + 1 - d;
					if (i2 >= row || j2 >= col || !IsMovable(items[i, j]) || !IsMovable(items[i2, j2]))
						continue;
					if (IsSpecialPair(items[i, j], items[i2, j2]))
						return new int[] {i, j, i2, j2};
					// The pair is swapped in place and put back before the result is used, so
					// items is unchanged on return. Only the two moved cells are checked, since a
					// new line must pass through one of them.
					Cookie tmp = items[i, j];
					items[i, j] = items[i2, j2];
					items[i2, j2] = tmp;
					bool match = MatchAt(items, i, j) || MatchAt(items, i2, j2);
					items[i2, j2] = items[i, j];
					items[i, j] = tmp;
					if (match)
						return new int[] {i, j, i2, j2};
				}
		return null;
	}
}
