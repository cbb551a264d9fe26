/*
 * Checks the start-up hand-over from Loading to Home, and the DataUtil store helpers for carts,
 * plain keys and whole game states, both in PlayerPrefs and in a file.
 */
using mellania;
using mellania.models;
using UnityEngine;
using Xunit;

public class StartAndDataTests : World
{
	[Fact]
	public void LoadingHandsOverToHomeAfterItsSecond()
	{
		// A test starts in Loading with its spiders showing; Home arrives between 0.5 and 1.5 s
		// later.
		Assert.Equal("Loading", Engine.CurrentScene);
		Assert.True(LoadingTopController.loadingTop.spiders.activeSelf);
		Do("wait 0.5");
		Assert.Equal("Loading", Engine.CurrentScene);
		Do("wait 1");
		Assert.Equal("Home", Engine.CurrentScene);
		Assert.False(LoadingTopController.loadingTop.spiders.activeSelf);
		Assert.Contains("Home", Do("show"));
	}

	[Fact]
	public void CartComesBackAndShortCartsLoadEmpty()
	{
		DataUtil.SaveCartToPlayerPref("cart", new Cart { coin = 12, spider = 1, popcorn = 2, cookie = 3 });
		Cart cart = DataUtil.LoadCartFromPlayerPref("cart");
		Assert.Equal(new[] { 12, 1, 2, 3 }, new[] { cart.coin, cart.spider, cart.popcorn, cart.cookie });

		// A stored cart with three fields instead of four loads as all zeros.
		PlayerPrefs.SetString("short", "5,6,7");
		cart = DataUtil.LoadCartFromPlayerPref("short");
		Assert.Equal(new[] { 0, 0, 0, 0 }, new[] { cart.coin, cart.spider, cart.popcorn, cart.cookie });
	}

	[Fact]
	public void EmptyKeysAreIgnoredAndGameStateSerializes()
	{
		// Only the named key keeps its value; the save under the empty key is not kept.
		DataUtil.SaveData("", "x");
		DataUtil.SaveData("k", "v");
		Assert.Equal(string.Empty, DataUtil.GetData(""));
		Assert.Equal("v", DataUtil.GetData("k"));

		// Console output is captured during the saves and loads, then standard output is restored;
		// no captured line may carry an error tag.
		var log = new System.IO.StringWriter();
		System.Console.SetOut(log);
		DataUtil.SaveGameToPlayerPref(new GameState());
		Assert.NotEqual("null", PlayerPrefs.GetString("MetaData", "null"));
		GameState loaded = null;
		DataUtil.LoadGameFromPlayerPref(ref loaded);
		Assert.NotNull(loaded);
		DataUtil.SaveGameToFile(new GameState());
		loaded = null;
		DataUtil.LoadGameFromFile(ref loaded);
		Assert.NotNull(loaded);
		System.Console.SetOut(new System.IO.StreamWriter(System.Console.OpenStandardOutput()) { AutoFlush = true });
		Assert.DoesNotContain("[error]", log.ToString());
		// The file save writes PlayerData.dat under Application.persistentDataPath.
		Assert.True(System.IO.File.Exists(Application.persistentDataPath + "/PlayerData.dat"));
	}
}
