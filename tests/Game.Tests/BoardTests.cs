using System;
using System.Collections.Generic;
using System.Linq;
using mellania.models;
using UnityEngine;
using Xunit;

// The board. Shapes are set on a background of (c + 2r) % n + 1 (n = 4 or 6): no line and no move;
// with 4, colours 5 and 6 are left to the tests. Cells are written "rc" (row, column).
public class BoardTests : World
{
	static Cookie[,] M => ItemEventHandler.itemMatrix;

	void Play(int level)
	{
		Do("wait 1.5", "play " + level, "wait 2.1");
		Assert.True(GamePlayController.isPlay);
	}

	// The background (of n colours) on every free cell, then "rck" pieces: k = 1..6, 5b boom, 5h/5v thunder, M magic.
	static void Bg(string spec = "", int n = 4)
	{
		for (int r = 0; r < 9; r++)
			for (int c = 0; c < 8; c++)
				if (CellEventHandler.cellMatrix[r, c].GetCellType() != Cell.vacancy && !M[r, c].IsLock())
					Put(r, c, "" + ((c + 2 * r) % n + 1));
		foreach (string p in spec.Split(' ', StringSplitOptions.RemoveEmptyEntries))
			Put(p[0] - '0', p[1] - '0', p.Substring(2));
	}

	// As the board builds pieces: a pooled clone of the scene's prefab at the cell.
	static void Put(int r, int c, string k)
	{
		InitGamePlay g = InitGamePlay.initGamePlay;
		g.AddToPool(M[r, c].GetGameObject());
		int i = k[0] - '1';
		string type = k == "M" ? Cookie.magic : k.Length == 1 ? Cookie.normal : k[1] == 'b' ? Cookie.boom : k[1] == 'h' ? Cookie.h_thunder : Cookie.v_thunder;
		GameObject p = k == "M" ? g.magicPrefab : type == Cookie.normal ? g.itemPrefabs[i] : type == Cookie.boom ? g.boomPrefabs[i]
			: type == Cookie.h_thunder ? g.h_thunderPrefabs[i] : g.v_thunderPrefabs[i];
		M[r, c] = new Cookie(g.CloneItem(p, ItemHandler.LocalPosition(r, c)), type);
	}

	static bool Until(Func<bool> done, int frames)
	{
		for (int n = 0; n < frames && !done(); n++)
			Engine.Frame();
		return done();
	}

	static void Settle()
	{
		Assert.True(Until(() => ItemEventHandler.fillItemMatrix == ItemEventHandler.FILL_IEM_MATRIX_COMPLETE
			&& !ItemEventHandler.filling && ItemEventHandler.swapQueue == 0, 300));
	}

	// Swaps and runs until the swap has eaten, before the refill; returns the empty cells.
	string Eat(string swap)
	{
		Do("swap " + swap);
		Assert.True(Until(() => ItemEventHandler.swapQueue == 0 && !ItemEventHandler.fireMagic, 150));
		return Empty();
	}

	static string Cells(Func<int, int, bool> f)
	{
		return string.Join(" ", from r in Enumerable.Range(0, 9) from c in Enumerable.Range(0, 8) where f(r, c) select "" + r + c);
	}

	static string Empty()
	{
		return Cells((r, c) => M[r, c].GetGameObject() == null && CellEventHandler.cellMatrix[r, c].GetCellType() != Cell.vacancy);
	}

	static string K(int r, int c)
	{
		return M[r, c].GetGameObjectTagName() + M[r, c].GetItemType();
	}

	static string Lines()
	{
		return Cells((r, c) => ItemHandler.MatchAt(M, r, c));
	}

	[Fact]
	public void SwapMakingALineEatsItThenTheFallMakesAndEatsAnother()
	{
		Play(1);
		// 5s meet in row 5 over the plate at 52; the 6 at 42 then falls between the 6s at 50 51.
		Bg("506 516 426 525 535 445");
		GameObject fallsPastVacancy = M[3, 3].GetGameObject();
		Do("swap 4 4 5 4", "wait 2");
		Assert.Contains("notifyGood", Do("show"));
		Assert.Same(fallsPastVacancy, M[5, 3].GetGameObject());
		Assert.Equal("", Empty());
		Assert.Equal("", Lines());
		Assert.Equal("", Cells((r, c) => M[r, c].GetGameObject() != null && M[r, c].GetGameObject().transform.localPosition != ItemHandler.LocalPosition(r, c)));
		Assert.Equal(Cell.normal, CellEventHandler.cellMatrix[5, 2].GetCellType());
		Assert.Equal(ItemEventHandler.FILL_IEM_MATRIX_COMPLETE, ItemEventHandler.fillItemMatrix);
	}

	[Fact]
	public void ThirdWaveIsAwesomeAndFourthPerfect()
	{
		Play(4);
		// each line's fall brings the next into row 8: 3s, then 5s, 6s (and 4s)
		string chain = "703 813 823 725 835 845 746 856 866";
		Bg(chain);
		Do("swap 7 0 8 0");
		Settle();
		Assert.Contains("notifyAwesome", Do("show"));
		Bg(chain + " 754 764 874");
		Do("swap 7 0 8 0");
		Settle();
		Assert.Contains("notifyPerfect", Do("show"));
	}

	[Fact]
	public void FreshBoardsHaveNoLineButAMoveAndCountTheirLocks()
	{
		Do("wait 1.5");
		for (int level = 4; level >= 1; level--) {
			Do("play " + level, "wait 0.1");
			Assert.Equal("", Lines());
			Assert.NotNull(ItemHandler.FindMove(M));
			Assert.Equal("", Empty());
		}
		Assert.Equal(Cookie.chocolate, M[3, 1].GetItemType());
		Assert.Equal(Cookie.chocolatex2, M[3, 6].GetItemType());
		Assert.Equal(3, LockedController.lockItemNumber);
		Assert.True(ItemEventHandler.hasZiczac);
	}

	[Fact]
	public void SwapWithoutLineGoesBackFarSwapsDoNothingAndOnlyAMatchCostsAMove()
	{
		Play(2);
		Bg("725 805 815");
		GameObject a = M[0, 0].GetGameObject(), b = M[0, 1].GetGameObject();
		Do("swap 0 0 0 1", "wait 0.5");
		Assert.Same(a, M[0, 0].GetGameObject());
		Assert.Same(b, M[0, 1].GetGameObject());
		Assert.Equal(ItemHandler.LocalPosition(0, 1), b.transform.localPosition);
		Assert.Equal(10, PuzzleHandler.GetNumberMove());
		a = M[7, 2].GetGameObject();
		Do("swap 7 2 8 1", "swap 7 2 5 2");
		Assert.Equal(0, ItemEventHandler.swapQueue);
		Assert.Equal(ItemHandler.LocalPosition(7, 2), a.transform.localPosition);
		Assert.Equal("80 81 82", Eat("7 2 8 2"));
		Assert.Equal(9, PuzzleHandler.GetNumberMove());
	}

	[Fact]
	public void FourMakesAThunderAnLMakesABoomFiveMakesAMagic()
	{
		Play(4);
		Bg("805 825 835 715");
		Assert.Equal("80 82 83", Eat("7 1 8 1"));
		Assert.Equal("5h_thunder", K(8, 1));
		Settle();
		Bg("505 605 805 715");
		Assert.Equal("50 60 80", Eat("7 1 7 0"));
		Assert.Equal("5v_thunder", K(7, 0));
		Settle();
		Bg("805 815 625 725 835");
		Assert.Equal("62 72 80 81", Eat("8 3 8 2"));
		Assert.Equal("5boom", K(8, 2));
		Settle();
		Bg("805 815 835 845 725");
		Assert.Equal("80 81 83 84", Eat("7 2 8 2"));
		Assert.Equal(Cookie.magic, M[8, 2].GetItemType());
	}

	[Fact]
	public void ThunderEatsItsLineBoomItsSquareMagicOneColour()
	{
		Play(4);
		Bg("806v 716 826b");
		Assert.Equal(Cells((r, c) => c == 0 || (r >= 7 && c >= 1 && c <= 3)), Eat("7 1 8 1"));
		Settle();
		Bg("806h 816 726 86M");
		Assert.EndsWith(Cells((r, c) => r == 8), Eat("7 2 8 2"));
		Assert.Equal(1, "1234".Count(t => !M.Cast<Cookie>().Any(k => k.GetGameObjectTagName() == "" + t)));
	}

	[Fact]
	public void SpecialSwapsEatWhatTheirFireMarked()
	{
		Play(4);
		// magic + piece: every piece of its colour
		Bg("005 445 80M 815");
		Assert.Equal("00 44 80 81", Eat("8 0 8 1"));
		Settle();
		// magic + boom: each piece of its colour turns boom and eats its square
		Bg("005 445 80M 815b");
		Assert.Equal("00 01 10 11 33 34 35 43 44 45 53 54 55 70 71 80 81", Eat("8 0 8 1"));
		Settle();
		// magic + thunder: each piece of its colour turns thunder and eats its row or column
		Bg("445 80M 815h");
		Assert.Contains(Eat("8 0 8 1"), new[] {Cells((r, c) => r == 8 || r == 4), Cells((r, c) => r == 8 || c == 4)});
		Settle();
		// boom + thunder: three rows and three columns
		Bg("445b 455h");
		Assert.Equal(Cells((r, c) => Math.Abs(r - 4) <= 1 || Math.Abs(c - 5) <= 1), Eat("4 4 4 5"));
		Settle();
		// magic + magic: the whole board
		Bg("44M 45M");
		Assert.Equal(Cells((r, c) => true), Eat("4 4 4 5"));
	}

	[Fact]
	public void MatchesBreakLocksOneHitAtATimeAndLiftPlates()
	{
		Play(1);
		// row 2: over the double plate 25, beside the double lock 36
		Bg("255 265 175");
		Assert.Equal("25 26 27", Eat("1 7 2 7"));
		Assert.Equal(Cookie.chocolate, M[3, 6].GetItemType());
		Assert.Equal(Cell.plate, CellEventHandler.cellMatrix[2, 5].GetCellType());
		Assert.Equal(2, LockedController.lockItemNumber);
		Settle();
		// row 2: over the plate 22, beside the lock 31
		Bg("205 215 125");
		Assert.Equal("20 21 22", Eat("1 2 2 2"));
		Assert.Equal(Cell.normal, CellEventHandler.cellMatrix[2, 2].GetCellType());
		Assert.Equal(1, LockedController.lockItemNumber);
		Settle();
		Assert.Equal(Cookie.normal, M[3, 1].GetItemType());
		Assert.False(M[3, 1].GetSelected());
		Assert.Equal(Cookie.chocolate, M[3, 6].GetItemType());
		Assert.Equal("", Empty());
	}

	[Fact]
	public void IdleHintShowsTheOnlyMoveAndAnySwapHidesIt()
	{
		Play(4);
		Bg("725 805 815");
		Assert.Contains("Hint: swap 7 2 8 2", Do("wait 5.5"));
		Transform t = M[8, 2].GetGameObject().transform;
		Assert.True(Until(() => t.localScale.x > 1.1f, 30));
		Do("swap 0 0 0 1");
		Assert.Equal(1f, t.localScale.x);
		Settle();
		Assert.Equal("80 81 82", Eat("7 2 8 2"));
	}

	[Fact]
	public void BoardWithNoMoveIsReshuffled()
	{
		Play(4);
		Bg("", 6);
		Assert.Null(ItemHandler.FindMove(M));
		HashSet<GameObject> pieces = new HashSet<GameObject>(M.Cast<Cookie>().Select(k => k.GetGameObject()));
		ItemEventHandler.SetFillItemMatrix(ItemEventHandler.FILL_IEM_MATRIX_ACTIVATED);
		Assert.Contains("Reshuffle", Do("wait 0.5"));
		Assert.NotNull(ItemHandler.FindMove(M));
		Assert.Equal("", Lines());
		Assert.True(pieces.SetEquals(M.Cast<Cookie>().Select(k => k.GetGameObject())));
		Assert.Equal("", Cells((r, c) => M[r, c].GetGameObject().transform.localPosition != ItemHandler.LocalPosition(r, c)));
	}
}
