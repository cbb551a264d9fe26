/*
 * Tests the coin rewards: the free coin dialog with its rate, video and ad rows, the install-app
 * list with its per-install payment, and the shop's store purchases. Each reward is read back from
 * the dialog's text and from the cart saved in PlayerPrefs under CartHandler.KEY_CART, which
 * CartHandler.cart mirrors. Live and Rows only look at active objects, so closed dialogs and rows
 * are passed over.
 */
using System.Linq;
using mellania;
using mellania.models;
using UnityEngine;
using Xunit;

public class FreeCoinTests : World
{
	static GameObject Live(string name)
	{
		return Engine.Objects.First(g => g.name == name && g.activeInHierarchy);
	}

	static InstallAppItem[] Rows()
	{
		// Rows keep the order of Engine.Objects, and the tests take the first row as the first
		// listed app.
		return Engine.Objects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<InstallAppItem>()).Where(r => r != null).ToArray();
	}

	[Fact]
	public void RatePaysOnceAndEachVideoPaysIntoTheSharedCart()
	{
		// Start from 5 coins; the spider and popcorn counts must survive every payment.
		DataUtil.SaveCartToPlayerPref(CartHandler.KEY_CART, new Cart { coin = 5, spider = 2, popcorn = 1 });
		string shown = Do("wait 1.1", "click btnFreeCoin", "show");
		// The shown text lists the coin count 5 twice, then the rate row worth 20 and the video
		// row worth 10.
		Assert.Contains("coinNumber: 5 | coinNumber: 5 | coin: 20 | sentence: Rate App 5 star to get 20 coins | coin: 10 | sentence: Watch video to get 10 coins", shown);
		Assert.Contains("btnRateApp, btnWatchVideo, btnInstallApp, btnAdColony, btnUnityAds", shown);
		Assert.Contains("[url] https://example.com/store/cookie-match", Do("click btnRateApp"));
		// Once the app is rated, its button is no longer active and interactable, so a second
		// click finds nothing.
		Assert.Contains("no active interactable button", Do("click btnRateApp"));
		// Three video payments of 10 each make 5 + 20 + 30 = 55. That total is shown after 1.1 s
		// and saved with spider 2 and popcorn 1 unchanged.
		Do("click btnWatchVideo", "click btnAdColony", "click btnUnityAds", "wait 1.1");
		Assert.Equal("55", Live("coinNumber").GetComponent<UnityEngine.UI.Text>().text);
		Cart saved = DataUtil.LoadCartFromPlayerPref(CartHandler.KEY_CART);
		Assert.Equal(new[] { 55, 2, 1 }, new[] { saved.coin, saved.spider, saved.popcorn });
		// After a Home reload, the rate row that has already paid is left out of the dialog.
		Assert.DoesNotContain("btnRateApp", Do("scene Home", "click btnFreeCoin", "show"));
	}

	[Fact]
	public void InstallListShowsAppsAndPaysAnInstallOnce()
	{
		// One second lets the list build; the first app has its icon, while the second still waits
		// on its icon.
		string shown = Do("wait 1.1", "click btnFreeCoin", "click btnInstallApp", "wait 1", "show");
		Assert.Contains("installItem/appname: Jelly Jump | installItem/description: Bounce through the clouds | installItem/coin: 15 | installItem/appname: Candy Cars", shown);
		Assert.True(InstallAppController.hasItemInstall);
		InstallAppItem[] rows = Rows();
		Assert.True(rows[0].Loading == null && rows[0].icon.sprite != null);
		Assert.True(rows[1].Loading != null && rows[1].icon.sprite == null);
		// The first GetButton opens the first app's page. Two seconds later that install pays 15
		// coins and disables only that row's button.
		Assert.Contains("[url] https://example.com/apps/jelly-jump", Do("click GetButton", "wait 2"));
		Assert.False(rows[0].GetButton.interactable);
		Assert.True(rows[1].GetButton.interactable);
		Assert.Equal(15, DataUtil.LoadCartFromPlayerPref(CartHandler.KEY_CART).coin);
	}

	[Fact]
	public void UnpaidPurchaseGrantsNothingAndShopButtonsFollowTheStore()
	{
		PurchasableItem small = Unibiller.GetPurchasableItemById("coins.small");
		Assert.Contains("name: Bag of Coins | price: $0.99 | count: 0 | name: Chest of Coins", Do("wait 1.1", "click btnShop", "show"));
		// Buying without payment leaves both the purchase count and the gold balance at 0.
		Assert.Contains("not paid", Do("click btnBuy_coins.small"));
		Assert.Equal(0, Unibiller.GetPurchaseCount(small));
		Assert.Equal(0m, Unibiller.GetCurrencyBalance("gold"));
		// Approving from the test side completes the pending purchase, raising its count to 1.
		Unibiller.ApprovePurchaseForTest("coins.small");
		Assert.Contains("$0.99 | count: 1", Do("show"));
		Do("click btnUseGold");
		Assert.Equal(0m, Unibiller.GetCurrencyBalance("gold"));
		// btnClear takes the count back to 0.
		Assert.Contains("$0.99 | count: 0", Do("click btnClear", "show"));
		// A purchase that is approved and then wiped from the transactions is not brought back by
		// restore.
		Unibiller.ApprovePurchaseForTest("coins.small");
		Unibiller.clearTransactions();
		Assert.Contains("Bag of Coins | price: $0.99 | count: 0", Do("click btnRestore", "show"));
		// btnReload goes back to the Loading scene.
		Do("click btnReload");
		Assert.Equal("Loading", Engine.CurrentScene);
	}

	[Fact]
	public void OfflineHidesVideoRowsAndRatingWaitsForTheNetwork()
	{
		// With the network off before the dialog opens, only the rate, install and close rows
		// remain.
		string shown = Do("wait 1.1", "online off", "click btnFreeCoin", "show");
		Assert.Contains("btnRateApp, btnInstallApp, btnCloseFreeCoin", shown);
		// Offline, rating opens no page and pays nothing, and its button stays usable for a later
		// try.
		Assert.DoesNotContain("[url]", Do("click btnRateApp", "wait 1"));
		Assert.Equal(0, CartHandler.cart.coin);
		Assert.True(Live("btnRateApp").GetComponent<UnityEngine.UI.Button>().interactable);
	}

	[Fact]
	public void OnlyAFullViewPaysAndAReloadedHomePaysOnce()
	{
		Do("wait 1.1", "click btnFreeCoin");
		CartController cart = Live("freeCoinDlg").GetComponent<CartController>();
		// A videoViewed call with 12 and 30, followed by adFinished, pays nothing.
		cart.videoViewed(12, 30);
		cart.adFinished();
		Assert.Equal(0, CartHandler.cart.coin);
		// After a Home reload, a watched video pays 10 once; a repeated adFinished on the new
		// dialog adds nothing.
		Do("scene Home", "click btnFreeCoin", "click btnWatchVideo");
		Assert.Equal(10, CartHandler.cart.coin);
		Live("freeCoinDlg").GetComponent<CartController>().adFinished();
		Assert.Equal(10, CartHandler.cart.coin);
	}

	[Fact]
	public void InstalledAppIsNotListedAgainAndAFailedIconIsRetried()
	{
		Do("wait 1.1", "click btnFreeCoin", "click btnInstallApp", "wait 1", "click GetButton");
		InstallAppItem candy = Rows()[1];
		// Giving the second row the first row's icon URL lets the reopened list load its icon, so
		// its Loading indicator is gone and its sprite is set.
		PelneVia.pelneVia.InstallApp[1].iconUrl = PelneVia.pelneVia.InstallApp[0].iconUrl;
		Do("click btnCloseInstallApp", "click btnInstallApp", "wait 1");
		Assert.True(candy.Loading == null && candy.icon.sprite != null);
		// After a Home reload the installed app is no longer offered, which leaves one row.
		string shown = Do("scene Home", "click btnFreeCoin", "click btnInstallApp", "show");
		Assert.Contains("appname: Candy Cars", shown);
		Assert.DoesNotContain("Jelly Jump", shown);
		Assert.Single(Rows());
	}
}
