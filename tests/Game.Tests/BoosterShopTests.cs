/*
 * Checks how boosters, their stock, the tutorials that give them, the in-play shop and coins taken
 * from pieces behave. Each test drives the game with Do command strings. It begins with Play,
 * which writes the cart and tutorial flags to PlayerPrefs before Do opens a level, and then polls
 * game state with Until. Results come from static game state (CartHandler.cart,
 * ItemEventHandler.itemMatrix, GamePlayController.isPlay), from active GameObjects found by name
 * and from the cart read back out of PlayerPrefs, so a test can compare what the game holds with
 * what it saved. Two tests call Host.Boot(dataPath) midway and then play again, to check that
 * counts and labels come back from the saved data.
 */
using System;
using System.Linq;
using mellania;
using mellania.models;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BoosterShopTests : World
{
	static readonly string[] Boosters = {"spider", "popcorn", "cookieman"};

	// Home, then level n with this cart (and every tutorial seen when taught), until play starts.
	void Play(int level, Cart cart = null, bool taught = false)
	{
		if (cart != null)
			DataUtil.SaveCartToPlayerPref(CartHandler.KEY_CART, cart);
		// Where(b => taught) keeps all three names when taught is true and none otherwise, so
		// either every tutorial flag is set or none is touched.
		foreach (string b in Boosters.Where(b => taught))
			PlayerPrefs.SetString("INSTRUCT_" + b.ToUpper() + "_KEY", "true");
		Do("wait 1.5", "play " + level);
		Until(() => GamePlayController.isPlay, 5);
	}

	void Until(Func<bool> ok, float seconds)
	{
		// Each pass runs one "wait 0.03" step and counts 1/30 s, so seconds bounds the number of
		// steps (5 gives about 150), and ok is checked again after the loop so that a timeout
		// fails the assert.
		for (float t = 0; t < seconds && !ok(); t += 1 / 30f)
			Do("wait 0.03");
		Assert.True(ok());
	}

	static bool Empty(int r, int c) => ItemEventHandler.itemMatrix[r, c].GetGameObject() == null;

	// Refilled and at rest: every real cell has a piece.
	static bool Settled() => !ItemEventHandler.filling && ItemEventHandler.fillItemMatrix == ItemEventHandler.FILL_IEM_MATRIX_COMPLETE
		&& Enumerable.Range(0, 72).All(i => !Empty(i / 8, i % 8) || CellEventHandler.cellMatrix[i / 8, i % 8].GetCellType() == mellania.models.Cell.vacancy);

	/// <summary>
	/// Gives the first active GameObject with exactly this name, or null, so tests use it both to
	/// find an object and to check that a dialog or arrow is gone.
	/// </summary>
	static GameObject Live(string name) => Engine.Objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

	static string Txt(string name) => Live(name).GetComponent<Text>().text;

	/// <summary>
	/// Order is coin, spider, popcorn, cookie, so Count(level) for levels 1 to 3 reads spider,
	/// popcorn and cookie stock, in the same order as Boosters.
	/// </summary>
	static int[] Counts(Cart c) => new[] {c.coin, c.spider, c.popcorn, c.cookie};

	static int[] Saved() => Counts(DataUtil.LoadCartFromPlayerPref(CartHandler.KEY_CART));

	static int Count(int booster) => Counts(CartHandler.cart)[booster];

	static string ShopLabel() => Common.GetChildGameObjectByName(Live("shopBtn"), "Text").GetComponent<Text>().text;

	[Fact]
	public void SpiderEatsThePieceUnderItAndTakesOneFromStock()
	{
		Play(1, new Cart {coin = 50});
		// Saved with coin 50 and no boosters, the cart reads 50, 1, 1, 1 once level 1 plays.
		Assert.Equal(new[] {50, 1, 1, 1}, Counts(CartHandler.cart));
		Assert.Equal("50", ShopLabel());
		Do("drop spider 5 5", "wait 0.2");
		Assert.True(Empty(5, 5));
		SkeletonAnimation spoon = Live("spoon").GetComponent<SkeletonAnimation>();
		Assert.Equal(1, spoon.restarts);
		Until(Settled, 3);
		Assert.Equal(new[] {50, 0, 1, 1}, Saved());
		Assert.Equal("0", Txt("spiderCount"));
		Assert.Equal(Vector3.zero, Live("combo_spider").transform.localPosition);
	}

	[Fact]
	public void ADropThatEatsNothingGoesBackAndTakesNoStock()
	{
		Play(1, new Cart {spider = 1, popcorn = 1, cookie = 1}, true);
		// Off the board, onto a lock, onto another booster.
		Do("drop spider 12 0", "wait 0.5", "drop spider 3 1", "wait 0.5", "drop cookieman 10 1", "wait 3");
		Assert.Equal(Cookie.chocolate, ItemEventHandler.itemMatrix[3, 1].GetItemType());
		// None of the three drops eats a piece, so stock stays at 0 coins and 1 of each, both in
		// memory and saved.
		Assert.Equal(new[] {0, 1, 1, 1}, Counts(CartHandler.cart));
		Assert.Equal(new[] {0, 1, 1, 1}, Saved());
		Assert.Equal(Vector3.zero, Live("combo_spider").transform.localPosition);
		Assert.Equal(Vector3.zero, Live("combo_cookieman").transform.localPosition);
	}

	[Fact]
	public void PopcornBlastsItsSquareAndCookieManItsRow()
	{
		Play(4);
		Do("drop popcorn 4 4");
		// i / 3 and i % 3 walk the 3 by 3 square from (3,3) to (5,5) around the drop at (4,4); for
		// example, i = 5 gives cell (4,5).
		Assert.All(Enumerable.Range(0, 9), i => Assert.True(Empty(3 + i / 3, 3 + i % 3)));
		Until(Settled, 3);
		Do("drop cookieman 6 0");
		Until(() => Enumerable.Range(0, 8).All(c => Empty(6, c)), 4);
		Until(Settled, 3);
		// Skip(1) leaves out coins; after one popcorn and one cookie man, the saved stock is
		// spider 1, popcorn 0, cookie 0.
		Assert.Equal(new[] {1, 0, 0}, Saved().Skip(1));
	}

	[Fact]
	public void EachTutorialGivesItsBoosterOnceAndClosesOnFirstUse()
	{
		Play(1);
		// Level n teaches Boosters[n - 1], raises its stock to 2 and shows hint 4 + n; for
		// example, level 2 teaches popcorn with hint6.
		for (int level = 1; level <= 3; level++) {
			string mine = Boosters[level - 1];
			if (level > 1)
				Play(level);
			Until(() => Live("instructionDlg") != null, 8);
			Assert.NotNull(Live("hint" + (4 + level)));
			Assert.NotNull(Live("arrow"));
			Assert.Equal(2, Count(level));
			foreach (string other in Boosters.Where(n => n != mine))
				Assert.False(Live("combo_" + other).GetComponent<Collider2D>().enabled);
			if (level == 1) {
				// With popcorn's collider off during the spider tutorial, this drop leaves popcorn
				// stock at 1.
				Do("drop popcorn 6 4", "wait 0.5");
				Assert.Equal(1, CartHandler.cart.popcorn);
			}
			Do("drop " + mine + " 6 4");
			Until(() => Live("instructionDlg") == null && Live("arrow") == null, 3);
			Until(() => Count(level) == 1 && Settled(), 4);
			Assert.All(Boosters, n => Assert.True(Live("combo_" + n).GetComponent<Collider2D>().enabled));
		}
		// After Host.Boot each level is played again: within 7 s no dialog opens and stock stays
		// 1, so each booster is given only once.
		Host.Boot(dataPath);
		for (int level = 1; level <= 3; level++) {
			Play(level);
			Do("wait 7");
			Assert.Null(Live("instructionDlg"));
			Assert.Equal(1, Count(level));
		}
	}

	[Fact]
	public void ShopButtonPausesPlayAndABuySpendsCoins()
	{
		Play(4, new Cart {coin = 100, spider = 1, popcorn = 1, cookie = 1}, true);
		Assert.Equal("100", ShopLabel());
		Do("click shopBtn");
		Assert.False(GamePlayController.isPlay);
		Assert.Null(Live("shopBtn"));
		Assert.Equal(new[] {"100", "1"}, new[] {Txt("shopCoin"), Txt("shopSpider")});
		Do("click buySpiderBtn");
		// A spider costs 30 here: 100 coins become 70 and stock goes from 1 to 2, both in the shop
		// and on the spiderCount label.
		Assert.Equal(new[] {"70", "2", "2"}, new[] {Txt("shopCoin"), Txt("shopSpider"), Txt("spiderCount")});
		Assert.Equal(new[] {70, 2, 1, 1}, Saved());
		Do("click closeShopBtn", "wait 0.5");
		Assert.Null(Live("shopDlg"));
		Assert.True(GamePlayController.isPlay);
		Assert.Equal("70", ShopLabel());
	}

	[Fact]
	public void AnEmptyBoosterOpensTheShopAndTooFewCoinsBuyNothing()
	{
		Play(4, new Cart {coin = 30}, true);
		Do("drop spider 4 4", "wait 0.5");
		Assert.False(GamePlayController.isPlay);
		Assert.NotNull(Live("shopDlg"));
		Assert.False(Empty(4, 4));
		// With 30 coins, popcorn and cookie man buy nothing, while a spider at 30 spends them all.
		Do("click buyPopcornBtn", "click buyCookieManBtn");
		Assert.Equal(new[] {30, 0, 0, 0}, Saved());
		Do("click buySpiderBtn");
		Assert.Equal(new[] {0, 1, 0, 0}, Saved());
		Assert.Equal("0", Txt("shopCoin"));
	}

	static bool HasCoin(int r, int c) => !Empty(r, c) && Common.GetChildGameObjectByName(ItemEventHandler.itemMatrix[r, c].GetGameObject(), "coin") != null;

	[Fact]
	public void ACoinEatenFliesToTheShopButtonAndIsKept()
	{
		Play(1, new Cart {spider = 2}, true);
		// The first of the 72 cells (row i / 8, column i % 8) that holds a coin; for example, i =
		// 19 is row 2, column 3.
		int at = Enumerable.Range(0, 72).First(i => HasCoin(i / 8, i % 8));
		Do("drop spider " + at / 8 + " " + at % 8, "wait 0.2");
		Assert.NotNull(Live("flyingCoin(Clone)"));
		Do("wait 6");
		Assert.Null(Live("flyingCoin(Clone)"));
		// Coin 1 and spider 1: the coin eaten is saved, and one of the two spiders was used.
		Assert.Equal(new[] {1, 1, 0, 0}, Saved());
		Assert.Equal("1", ShopLabel());
		Host.Boot(dataPath);
		Do("seed 1");
		Play(1);
		Assert.Equal(new[] {"1", "1"}, new[] {ShopLabel(), Txt("spiderCount")});
		// A coin taken by a swap, and the shop opened and closed while it flies: the button shows the saved count.
		Do(Swap((m, r, c, r2, c2) => HasCoin(r2, c2) && ItemHandler.MatchAt(m, r2, c2) || HasCoin(r, c) && ItemHandler.MatchAt(m, r, c)), "wait 1", "click shopBtn", "click closeShopBtn", "wait 1");
		Assert.Equal(2, Saved()[0]);
		Assert.Equal("2", ShopLabel());
	}
}
