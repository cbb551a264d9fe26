// Builds the Home scene (menu, free-coin, install-app and in-app shop panels) and the empty MapScene.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using ObraNor;

static class HomeScene
{
	public static void Build()
	{
		// The home controller's object is the parent for the title, the menu bar and the bottom
		// strip. The bottom strip is at y = -3 and the title at y = 3.
		HomeController home = Kit.Add<HomeController>("HomeController");
		GameObject h = home.gameObject;
		home.title = Kit.Sprite("title", h, 0, 3);
		home.menuBar = Kit.Obj("menuBar", h);
		home.bottom = Kit.Obj("bottom", h, 0, -3);
		home.group1 = Kit.Obj("group1", home.bottom);
		// Both coin groups sit under the bottom strip. The video group starts hidden and the
		// free-coins group starts shown.
		Kit.Label("Text", home.group1, "Watch a video for free coins");
		home.group1.SetActive(false);
		home.group2 = Kit.Obj("group2", home.bottom);
		Kit.Label("Text", home.group2, "Get free coins");
		home.vGAdsController = Kit.Add<VGAdsController>("VGAdsController", h);
		// Play loads MapScene, whose builder adds nothing.
		Kit.Btn("btnPlay", home.menuBar, () => Application.LoadLevel("MapScene"));
		Kit.Btn("btnMoreApp", home.menuBar, home.HandleMoreApp);
		// The login and logout buttons are stored as game objects, so the controller can show one
		// and hide the other.
		home.btnFacebookLogin = Kit.Btn("btnFacebookLogin", home.menuBar, home.LoginFaceBook).gameObject;
		home.btnFacebookLogout = Kit.Btn("btnFacebookLogout", home.menuBar, home.LogoutFacebook).gameObject;

		// The social buttons are children of the handler's own object and call its methods
		// directly.
		SocialHandler social = Kit.Add<SocialHandler>("SocialHandler", home.bottom);
		Kit.Btn("btnInvite", social.gameObject, social.Button_Invite);
		Kit.Btn("btnShareFB", social.gameObject, social.Button_ShareFB);
		Kit.Btn("btnShareTwitter", social.gameObject, social.Button_ShareTwitter);
		Kit.Btn("btnRate", social.gameObject, social.Button_Rate);
		Kit.Add<InviteHandler>("InviteHandler");

		// Both panels are built before the buttons, so each lambda captures a panel that already
		// exists and only activates it.
		GameObject freeCoin = FreeCoinPanel();
		GameObject iapShop = IapShopPanel();
		Kit.Btn("btnFreeCoin", home.bottom, () => freeCoin.SetActive(true));
		Kit.Btn("btnShop", home.bottom, () => iapShop.SetActive(true));

		// The fps display writes into its own child label.
		fpsdisplay1 fps = Kit.Add<fpsdisplay1>("fpsdisplay1");
		fps.textui = Kit.Label("Text", fps.gameObject);
		Kit.Add<CustomToggle>("customToggle").OnClick = new CustomToggle.myToggleEvent();
		// The leaderboard row is built once, with name, score and picture fields.
		ListItemLeaderboard row = Kit.Add<ListItemLeaderboard>("leaderboardRow");
		row.txtName = Kit.Label("txtName", row.gameObject);
		row.txtScore = Kit.Label("txtScore", row.gameObject);
		row.imgPic = Kit.Add<Image>("imgPic", row.gameObject);
	}

	// The map is not in this code.
	public static void BuildMap() { }

	static GameObject FreeCoinPanel()
	{
		// The install panel is built first because one of the cart's coin labels lives inside it
		// and the install row's button opens it.
		GameObject install = InstallAppPanel();
		GameObject dlg = Kit.Obj("freeCoinDlg");
		// Created before CartController, so AdColony is configured by the time it looks.
		AdColonyController adColony = dlg.AddComponent<AdColonyController>();
		adColony.appID = "app-cookie-match";
		adColony.zoneID = "zone-coins";
		dlg.AddComponent<UnityAdsController>();
		dlg.AddComponent<CoinManager>();
		CartController cart = dlg.AddComponent<CartController>();
		// The three labels share the name "coinNumber": one in the dialog, one in the install
		// panel and one under a "header" child.
		cart.coinNumbers = new Text[] { Kit.Label("coinNumber", dlg), Kit.Label("coinNumber", install), Kit.Label("coinNumber", Kit.Obj("header", dlg)) };
		// Only the install row gets a sentence. The other rows pass an empty string, which `show`
		// skips.
		cart.rateApp = Row("rateRow", dlg, "btnRateApp", cart.GetRewardRateApp, "");
		cart.watchVideo = Row("videoRow", dlg, "btnWatchVideo", cart.PlayVideo, "");
		cart.installApp = Row("installRow", dlg, "btnInstallApp", () => install.SetActive(true), "Install apps to get coins");
		cart.adcolony = Row("adcolonyRow", dlg, "btnAdColony", cart.PlayAdColonyVideo, "");
		cart.unityAds = Row("unityAdsRow", dlg, "btnUnityAds", cart.ShowUnityAds, "");
		// Closing only deactivates the dialog, so it keeps its state for the next open.
		Kit.Btn("btnCloseFreeCoin", dlg, () => dlg.SetActive(false));
		dlg.SetActive(false);
		return dlg;
	}

	// Row: child 1 is the button (its child 1 the coin amount), child 2 the sentence.
	static Button Row(string name, GameObject parent, string button, UnityAction onClick, string sentence)
	{
		GameObject row = Kit.Obj(name, parent);
		Kit.Sprite("icon", row);
		Button b = Kit.Btn(button, row, onClick);
		Kit.Label("coin", b.gameObject);
		Kit.Label("sentence", row, sentence);
		return b;
	}

	static GameObject InstallAppPanel()
	{
		GameObject dlg = Kit.Obj("installAppDlg");
		InstallAppController installer = dlg.AddComponent<InstallAppController>();
		// The list object gets a RectTransform that serves as the parent for the installer's item
		// rows.
		installer.ListParent = Kit.Obj("list", dlg).AddComponent<RectTransform>();
		GameObject prefab = Kit.Prefab("installItem");
		// Every field of the item prefab points into the prefab's own children, and its Get button
		// calls that item's InstallNow.
		InstallAppItem item = prefab.AddComponent<InstallAppItem>();
		item.icon = Kit.Add<Image>("icon", prefab);
		item.appname = Kit.Label("appname", prefab);
		item.description = Kit.Label("description", prefab);
		item.coin = Kit.Label("coin", prefab);
		item.Loading = Kit.Obj("Loading", prefab);
		item.GetButton = Kit.Btn("GetButton", prefab, item.InstallNow);
		installer.ItemPrefab = prefab;
		Kit.Btn("btnCloseInstallApp", dlg, () => dlg.SetActive(false));
		dlg.SetActive(false);
		return dlg;
	}

	static GameObject IapShopPanel()
	{
		GameObject dlg = Kit.Obj("iapShopDlg");
		// Created before IAPController, so it listens by the time billing is ready.
		GetCoinHandler handler = dlg.AddComponent<GetCoinHandler>();
		dlg.AddComponent<IAPController>();
		handler.textGold = Kit.Label("textGold", dlg);
		handler.itemButtonList = new List<ItemButtonController>();
		// Builds one row per purchasable item, named "item_" plus its id, each with name, price
		// and count labels and its own buy button.
		foreach (PurchasableItem p in Unibiller.AllPurchasableItems) {
			ItemButtonController item = Kit.Add<ItemButtonController>("item_" + p.Id, dlg);
			item.itemId = p.Id;
			item.nameTxt = Kit.Label("name", item.gameObject);
			item.priceTxt = Kit.Label("price", item.gameObject);
			item.countTxt = Kit.Label("count", item.gameObject);
			// The id is read into a local once, so each buy lambda passes the id its row was built
			// for.
			string id = p.Id;
			Kit.Btn("btnBuy_" + id, item.gameObject, () => handler.PurchaseItem(id));
			handler.itemButtonList.Add(item);
		}
		Kit.Btn("btnRestore", dlg, handler.Button_RestoreTransactions);
		Kit.Btn("btnClear", dlg, handler.Button_ClearTransactions);
		// The use-gold button always passes 100.
		Kit.Btn("btnUseGold", dlg, () => handler.Button_UseGold(100));
		Kit.Btn("btnReload", dlg, handler.Button_ReloadLevel);
		Kit.Btn("btnCloseIapShop", dlg, () => dlg.SetActive(false));
		dlg.SetActive(false);
		return dlg;
	}
}
