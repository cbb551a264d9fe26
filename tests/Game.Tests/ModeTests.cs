/*
 * Plays levels 1 to 4 on the live board: arcade plates and star cookies against a timer, puzzle
 * targets against a move count, and animal catches. Play stocks boosters and marks their tutorials
 * seen before starting a level. Boosters are placed with drop commands at a row and column, and
 * swaps are picked from the board with the game's own match check. Time is skipped by writing a
 * timer bar's fillAmount, and results are read from texts, dialogs, the win and fail flags and
 * counts of played sounds.
 */
using System.Linq;
using mellania;
using mellania.models;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The four play modes through the host's GamePlay scene: arcade, puzzle, challenge and action.
public class ModeTests : World
{
	// Boosters in stock and their tutorials seen, saved as the game saves them; then the level.
	void Play(int level)
	{
		// Marking each booster's tutorial seen keeps its popup off the board. The cart then gives
		// 9 spiders and 30 each of popcorn and cookie boosters.
		foreach (string k in new[] {"SPIDER", "POPCORN", "COOKIEMAN"})
			PlayerPrefs.SetString("INSTRUCT_" + k + "_KEY", "true");
		DataUtil.SaveCartToPlayerPref(CartHandler.KEY_CART, new Cart { spider = 9, popcorn = 30, cookie = 30 });
		// 1.5 s reaches Home, and the level then gets half a second to build its board.
		Do("wait 1.5", "play " + level, "wait 0.5");
	}

	static GameObject Obj(string name) => Engine.Objects.First(g => g.name == name);
	static string Text(string name) => Obj(name).GetComponent<Text>().text;
	static Image Bar(string name) => Obj(name).GetComponent<Image>();
	static bool Open(string dlg) => Obj(dlg).activeInHierarchy;
	static int Sounds(string s) => Engine.Sounds.Count(x => x == s);

	/// <summary>
	/// Scans rows, then columns, over Level.row by Level.col. It returns as {row, column} the first
	/// cell whose item still has a game object and passes f, or null when none does.
	/// </summary>
	static int[] Find(System.Func<Cookie, bool> f)
	{
		for (int r = 0; r < Level.row; r++)
			for (int c = 0; c < Level.col; c++)
				if (ItemEventHandler.itemMatrix[r, c].GetGameObject() != null && f(ItemEventHandler.itemMatrix[r, c]))
					return new[] {r, c};
		return null;
	}

	static int[] Find(string type) => Find(k => k.GetItemType() == type);
	/// <summary>
	/// Gives the cell of a cookie that has the named decoration child as "row column", the form
	/// that drop commands take.
	/// </summary>
	static string At(string decoration) => string.Join(" ", Find(k => Common.GetChildGameObjectByName(k.GetGameObject(), decoration) != null));

	// The first swap of neighbours that makes a line or not, by the game's own line check.
	static string Swap(bool line) => Swap((m, r, c, r2, c2) => (ItemHandler.MatchAt(m, r, c) || ItemHandler.MatchAt(m, r2, c2)) == line);

	[Fact]
	public void ArcadeFailsWhenTheTimeRunsOutThenWinsWithPlatesAndStarCookie()
	{
		Play(1);
		Assert.Equal("Level 1: Clear 5 plates and collect 2 star cookies in 90 seconds", Text("mission"));
		Assert.Equal("arcadeTopbar", Obj("topbar").GetComponent<Image>().sprite.name);
		Do("wait 2");
		// This leaves 1% of 90 s, under a second, so the level runs out within the next wait.
		Bar("arcadeTimer").fillAmount = 0.01f;
		Do("wait 6");
		Assert.True(GamePlayController.isFail && !GamePlayController.isWin);
		Assert.True(Open("gameFailureDlg"));

		Do("click failReplayBtn", "wait 3");
		Assert.True(GamePlayController.isPlay && !GamePlayController.isFail);
		// Replaying refills the timer.
		Assert.True(Bar("arcadeTimer").fillAmount > 0.95f);
		// Popcorn goes on the five plate cells; 2 5 holds a double plate and is hit twice.
		foreach (string at in new[] {"2 2", "2 5", "2 5", "5 2", "5 5"})
			Do("drop popcorn " + at, "wait 2");
		// Each star that reaches the bottom is collected; only the last one ends play.
		for (int i = 0; i < 8 && ArcadeHandler.GetNumberMellaNia() == 2; i++)
			Do("drop popcorn 7 " + (Find(Cookie.cookie) ?? new[] {0, 0})[1], "wait 2");
		// After the first star is collected, one star is left and play goes on.
		Do("wait 6");
		Assert.True(GamePlayController.isPlay);
		Assert.Equal("1", Text("targetRemainTxt"));
		for (int i = 0; i < 8 && GamePlayController.isPlay; i++)
			Do("drop popcorn 7 " + (Find(Cookie.cookie) ?? new[] {0, 0})[1], "wait 2");
		Assert.False(GamePlayController.isPlay);
		// The bar stands still from the last star on: one pointer per full 20 s left on it.
		int pointers = (int)(Bar("arcadeTimer").fillAmount * 90) / 20;
		// For example, a bar at 0.5 holds 45 s, which gives 2 pointers. The test waits 25 s for
		// them all to fire before counting firePointerTime sounds.
		Assert.True(pointers > 0);
		Do("wait 25");
		Assert.True(GamePlayController.isWin && !GamePlayController.isFail);
		Assert.True(Open("gameCompleteDlg"));
		Assert.Equal(pointers, Sounds("firePointerTime"));
		// The target text is cleared on the win, and no special cookie is left on the board.
		Assert.Equal("", Text("targetRemainTxt"));
		foreach (string special in new[] {Cookie.boom, Cookie.h_thunder, Cookie.v_thunder, Cookie.magic})
			Assert.Null(Find(special));
	}

	[Fact]
	public void DoublePlateTakesTwoHitsStarCookiesWaitForTheLastPlateAndWinOnce()
	{
		Play(1);
		// A spider on 2 5 takes one plate off the count but leaves a plate there, since the double
		// plate is now single.
		Do("wait 2", "drop spider 2 5", "wait 2");
		Assert.Equal(4, ArcadeHandler.GetNumberPlate());
		Assert.Equal(Cell.plate, CellEventHandler.cellMatrix[2, 5].GetCellType());
		// Three more hits leave one plate and turn 2 5 plain; no star cookie shows until the last
		// plate goes.
		Do("drop spider 2 5", "wait 2", "drop spider 2 2", "wait 2", "drop spider 5 2", "wait 2");
		Assert.Equal(1, ArcadeHandler.GetNumberPlate());
		Assert.Equal(Cell.normal, CellEventHandler.cellMatrix[2, 5].GetCellType());
		Assert.Null(Find(Cookie.cookie));
		Do("drop spider 5 5", "wait 2");
		Assert.NotNull(Find(Cookie.cookie));
		Do("wait 8");
		// After 8 s both stars are targets, and the star target shows in place of the plate
		// target.
		Assert.Equal("2", Text("targetRemainTxt"));
		Assert.True(Obj("starTarget").activeSelf && !Obj("plateTarget").activeSelf);
		// Both stars collected within one flight: only the last collect wins, and once.
		ArcadeHandler arcade = Obj("arcadeMode").GetComponent<ArcadeHandler>();
		// Two cloned cookies collected back to back must end in one win and a single levelComplete
		// sound.
		for (int i = 0; i < 2; i++)
			arcade.CollectMellaNia(InitGamePlay.initGamePlay.CloneItem(InitGamePlay.initGamePlay.cookiePrefab, Vector3.zero));
		Do("wait 25");
		Assert.True(GamePlayController.isWin);
		Assert.Equal(1, Sounds("levelComplete"));
	}

	[Fact]
	public void ClockAddsBonusTimeButNeverBeyondTheLevelTime()
	{
		Play(1);
		Do("wait 12");
		TimeController.timeController.bonusTime = 60;
		float before = Bar("arcadeTimer").fillAmount;
		Do("drop spider " + At("clock"), "wait 10");
		// The bar must rise by at least 0.05, which is 4.5 of the 90 s, and stay at or below
		// 0.985.
		Assert.InRange(Bar("arcadeTimer").fillAmount, before + 0.05f, 0.985f);
	}

	[Fact]
	public void PuzzleFailsOutOfMovesThenWinsAndLeftoverMovesBecomePointers()
	{
		Play(2);
		Assert.Equal("Level 2: Collect 8 x Type1 8 x Type3 in 10 moves", Text("mission"));
		Assert.Equal("puzzleTopbar", Obj("topbar").GetComponent<Image>().sprite.name);
		Do("wait 2");
		// A swap that makes no line costs no move, so the count stays at 10.
		Do(Swap(false), "wait 1");
		Assert.Equal("10", Text("movesTxt"));
		// Up to 15 matching swaps spend the 10 moves until play ends in failure.
		for (int i = 0; i < 15 && GamePlayController.isPlay; i++)
			Do(Swap(true), "wait 2");
		Do("wait 6");
		Assert.True(GamePlayController.isFail && !GamePlayController.isWin);
		Assert.True(Open("gameFailureDlg"));
		Assert.Equal("0", Text("movesTxt"));

		Do("click failReplayBtn", "wait 3");
		// After the replay, one matching swap costs one move, from 10 to 9.
		Do(Swap(true), "wait 2");
		Assert.Equal("9", Text("movesTxt"));
		// Cookieman boosters at 8 0 clear the targets without spending moves. All 9 moves left
		// then turn into 9 firePointerMove sounds, and the move text ends at 0.
		for (int i = 0; i < 15 && GamePlayController.isPlay; i++)
			Do("drop cookieman 8 0", "wait 3");
		Do("wait 15");
		Assert.True(GamePlayController.isWin && !GamePlayController.isFail);
		Assert.True(Open("gameCompleteDlg"));
		Assert.Equal(9, Sounds("firePointerMove"));
		Assert.DoesNotContain(Engine.Objects, g => g.name == "remain" && g.activeInHierarchy);
		Assert.Equal("0", Text("movesTxt"));
	}

	[Fact]
	public void ChallengeCatchesAnAnimalAndActionKeepsTheBestCatch()
	{
		Play(3);
		Assert.Equal("Level 3: Catch as many animals as you can in 60 seconds", Text("mission"));
		// One spider on the animal's cell catches it, and the score text must match
		// ChallengeHandler.GetScore.
		Do("wait 2", "drop spider " + At("animal"), "wait 8");
		Assert.Equal("1", Text("challengeAnimalsTxt"));
		Assert.Equal(ChallengeHandler.GetScore().ToString(), Text("challengeScore"));
		Bar("challengeTimer").fillAmount = 0.01f;
		Do("wait 4");
		Assert.True(GamePlayController.isWin && Open("gameCompleteDlg"));
		// One catch is saved as the best catch.
		Assert.Equal(1, PlayerPrefs.GetInt(ChallengeHandler.KEY_BESTCATCH));

		Play(4);
		Assert.Equal("Level 4: Catch as many animals as you can in 60 seconds", Text("mission"));
		// Level 4 reads that best catch back; a win there with 0 animals leaves it at 1.
		Assert.Equal("1", Text("actionBestCatch"));
		Do("wait 2");
		Bar("actionTimer").fillAmount = 0.01f;
		Do("wait 4");
		Assert.True(GamePlayController.isWin && Open("gameCompleteDlg"));
		Assert.Equal("0", Text("actionAnimalsTxt"));
		Assert.Equal(1, PlayerPrefs.GetInt(ChallengeHandler.KEY_BESTCATCH));
	}
}
