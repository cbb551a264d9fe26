// Builds the GamePlay scene as the editor would: board, the four mode panels, boosters, shop, dialogs and prefabs, blank art.
using UnityEngine;
using UnityEngine.UI;
using ObraNor;

static class GamePlayScene
{
	public static void Build()
	{
		// Empties the shared bar list first, so `show` does not list bars registered by an earlier
		// build next to this scene's bars.
		Kit.Bars.Clear();
		// Dialogs and popups
		GamePlayController game = Kit.Add<GamePlayController>("GamePlayController");
		PopupController popup = Kit.Add<PopupController>("PopupController");
		// The blur and arrow sprites exist from the start but stay inactive.
		popup.blurObject = Hidden(Kit.Sprite("blur"));
		popup.arrow = Hidden(Kit.Sprite("arrow"));
		popup.magicTimeDialog = Dlg("magicTimeDlg");
		popup.completeTargetDialog = Dlg("completeTargetDlg");
		popup.missionDialog = Dlg("missionDlg");
		popup.instructionDialog = Dlg("instructionDlg");
		Kit.Sprite("figure", popup.instructionDialog);
		GameObject hints = Kit.Obj("hints", popup.instructionDialog);
		// Builds eight hints, all inactive. Hints 0 to 4 share the swap sentence. Hints 5 to 7
		// take a booster name from the array at index i - 5: i = 6 picks "popcorn".
		for (int i = 0; i < 8; i++)
			Kit.Label("hint" + i, hints, i < 5 ? "Swap two cookies to make a line" : "Drag the " + new string[] {"spider", "popcorn", "cookie man"}[i - 5] + " onto a cookie").gameObject.SetActive(false);
		MissionUI mission = Kit.Add<MissionUI>("MissionUI");
		mission.missionTxt = Kit.Label("mission", popup.missionDialog);

		game.gamePauseDlg = Dlg("gamePauseDlg");
		Kit.Btn("pauseContinueBtn", game.gamePauseDlg, game.HandleGameContinueBtn);
		Kit.Btn("pauseReplayBtn", game.gamePauseDlg, game.HandleGameReplayBtn);
		Kit.Btn("pauseHomeBtn", game.gamePauseDlg, game.HandleHomeBtn);
		game.gameCompleteDlg = Dlg("gameCompleteDlg");
		Kit.Btn("nextLevelBtn", game.gameCompleteDlg, game.HandleNextLevelBtn);
		Kit.Btn("completeReplayBtn", game.gameCompleteDlg, game.HandleGameReplayBtn);
		Kit.Btn("completeHomeBtn", game.gameCompleteDlg, game.HandleHomeBtn);
		Kit.Btn("shareFBBtn", game.gameCompleteDlg, game.ShareFacebook);
		Kit.Btn("shareTwitterBtn", game.gameCompleteDlg, game.ShareTwiter);
		game.gameFailureDlg = Dlg("gameFailureDlg");
		Kit.Btn("failReplayBtn", game.gameFailureDlg, game.HandleGameReplayBtn);
		Kit.Btn("failHomeBtn", game.gameFailureDlg, game.HandleHomeBtn);
		Kit.Btn("askFriendsBtn", game.gameFailureDlg, () => game.ShowInviteDlg(true));
		game.inviteDlg = Dlg("inviteDlg");
		Kit.Btn("inviteBtn", game.inviteDlg, game.InviteFacebookFriends);
		Kit.Btn("closeInviteBtn", game.inviteDlg, game.CloseInviteDgl);
		game.rateDlg = Dlg("rateDlg");
		Kit.Btn("rateBtn", game.rateDlg, game.RateApp);
		Kit.Btn("closeRateBtn", game.rateDlg, game.CloseRate);
		// Chef prefabs use sorting order 8, the same order as the finish banners and the flying
		// coin, above the effects at 7.
		game.chefWinPrefab = PrefabSprite("chefWin", 8);
		game.chefFailPrefab = PrefabSprite("chefFail", 8);
		Kit.Add<SocialHandler>("SocialHandler");
		Kit.Add<InviteHandler>("InviteHandler");

		// Board: cells and pieces are children of InitGamePlay's object, one unit a cell.
		GameObject board = Kit.Obj("board");
		// Every board component sits on one object, and the wiring below refers to them by local
		// variable, so none is looked up at run time.
		LockedController locked = board.AddComponent<LockedController>();
		CellEventHandler cellEvents = board.AddComponent<CellEventHandler>();
		InitGamePlay init = board.AddComponent<InitGamePlay>();
		ItemEventHandler itemEvents = board.AddComponent<ItemEventHandler>();
		EatHandler eat = board.AddComponent<EatHandler>();
		ExplodedHandler exploded = board.AddComponent<ExplodedHandler>();
		FireController fire = board.AddComponent<FireController>();
		ScoreHandler score = board.AddComponent<ScoreHandler>();
		board.AddComponent<SupportController>();
		// Cell backgrounds use sorting order 0. Plates use order 1 and get an Animator. Pieces use
		// order 2, so they draw on top of both.
		init.cells = new GameObject[] {PrefabSprite("cell0", 0), PrefabSprite("cell1", 0), Animated(PrefabSprite("plate", 1)), Animated(PrefabSprite("platex2", 1))};
		string[] colours = {"1", "2", "3", "4", "5", "6"};
		// Each family has one prefab per colour, in the order of `colours`, tagged with that
		// colour string.
		init.itemPrefabs = Pieces("cookie", colours);
		init.boomPrefabs = Pieces("boom", colours);
		init.h_thunderPrefabs = Pieces("hThunder", colours);
		init.v_thunderPrefabs = Pieces("vThunder", colours);
		init.magicPrefab = Piece("magic", "Untagged");
		init.cookiePrefab = Piece("starCookie", "Untagged");
		GameObject chocolatex2 = Piece("chocolatex2", "Untagged");
		// The double chocolate gets two animated shard sprites whose renderers start disabled.
		for (int i = 0; i < 2; i++)
			Animated(Kit.Sprite("shard" + i, chocolatex2)).renderer.enabled = false;
		init.chocolatePrefabs = new GameObject[] {Piece("chocolate", "Untagged"), chocolatex2};
		init.clockPrefab = PrefabSprite("clock", 3);
		init.coinPrefab = PrefabSprite("coin", 3);
		init.animalPrefab = PrefabSprite("animal", 3);
		exploded.magicExplodePrefab = PrefabSprite("magicExplode", 7);
		exploded.boomExplodePrefab = PrefabSprite("boomExplode", 7);
		exploded.thunderPrefabs = new GameObject[7];
		// Indices 0 to 5 become "thunder1" to "thunder6", and index 6 becomes "thunderBig".
		for (int i = 0; i < 7; i++)
			exploded.thunderPrefabs[i] = PrefabSprite(i < 6 ? "thunder" + (i + 1) : "thunderBig", 7);
		// Stretches the big thunder three times along y and leaves x unchanged.
		exploded.bigThunderScale = new Vector3(1, 3, 1);
		fire.explodedHandler = exploded;
		fire.firePointerPrefab = PrefabSprite("firePointer", 7);
		fire.fireMagicPrefab = PrefabSprite("fireMagic", 7);
		fire.fireMagicScale = new Vector3(0.5f, 0.5f, 1);
		fire.pointerPrefab = PrefabSprite("pointer", 7);
		fire.pointerCirclePrefab = PrefabSprite("pointerCircle", 7);
		// Pointer and fire effects reach ExplodedHandler through FireController, and eating goes
		// through EatHandler. These assignments link the chain.
		itemEvents.fireController = fire;
		itemEvents.eatHandler = eat;
		eat.lockedController = locked;
		eat.cellEventHandler = cellEvents;
		eat.explodedHandler = exploded;

		// Top bar and the four mode panels; InitGamePlay activates the level's one.
		TopbarController topbar = Kit.Add<TopbarController>("topbar", null, 3.5f, 10);
		topbar.topbarBg = topbar.gameObject.AddComponent<Image>();
		// Background choices are listed in the order arcade, then puzzle.
		topbar.topbarBgSources = new Sprite[] {new Sprite("arcadeTopbar"), new Sprite("puzzleTopbar")};
		ScoreProgressController progress = Kit.Add<ScoreProgressController>("scoreProgress", topbar.gameObject);
		// Registers the progress image as a bar so `show` reports its fill, which starts at 0.
		progress.progress = Kit.Bar(progress.gameObject.AddComponent<Image>());
		progress.progress.fillAmount = 0;

		ArcadeHandler arcade = Mode<ArcadeHandler>("arcadeMode");
		GameObject a = arcade.gameObject;
		arcade.fireController = fire;
		arcade.eatHandler = eat;
		arcade.scoreText = Kit.Label("arcadeScore", a);
		arcade.levelTxt = Kit.Label("arcadeLevel", a);
		arcade.targetRemainObject = Kit.Obj("targetRemain", a);
		arcade.targetRemainTxt = Kit.Label("targetRemainTxt", arcade.targetRemainObject);
		// The plate and star target sprites share x = -1 under targetRemain. Only the plate starts
		// visible.
		arcade.plateObject = Kit.Sprite("plateTarget", arcade.targetRemainObject, -1, 0);
		arcade.mellaNiaObject = Hidden(Kit.Sprite("starTarget", arcade.targetRemainObject, -1, 0));
		arcade.finishPrefab = PrefabSprite("arcadeFinish", 8);
		// The arcade timer image is registered as a bar so `show` lists its fill.
		arcade.timerProgress = Kit.Bar(Kit.Add<Image>("arcadeTimer", a));
		arcade.clock = Clock("arcadeClock", a);

		PuzzleHandler puzzle = Mode<PuzzleHandler>("puzzleMode");
		GameObject p = puzzle.gameObject;
		puzzle.fireController = fire;
		puzzle.eatHandler = eat;
		puzzle.scoreText = Kit.Label("puzzleScore", p);
		puzzle.levelTxt = Kit.Label("puzzleLevel", p);
		// The moves box is at x = -2 and the target box at x = 2, on either side of the puzzle
		// panel.
		puzzle.moveBg = Kit.Sprite("moveBg", p, -2, 0);
		puzzle.moveRemainText = Kit.Label("movesTxt", puzzle.moveBg);
		puzzle.targetBg = Kit.Sprite("targetBg", p, 2, 0);
		// These names must match the child names "remain" and "collect" that the loop below gives
		// each target prefab.
		puzzle.targetRemainName = "remain";
		puzzle.collectName = "collect";
		puzzle.finishPrefab = PrefabSprite("puzzleFinish", 8);
		puzzle.targetPrefabs = new GameObject[6];
		// Builds six target prefabs, "target1" to "target6", each with a "collect" sprite and a
		// "remain" label.
		for (int i = 0; i < 6; i++) {
			GameObject t = Kit.Prefab("target" + (i + 1));
			Kit.Sprite("collect", t);
			Kit.Label("remain", t);
			puzzle.targetPrefabs[i] = t;
		}

		// ActionHandler is assignable to ChallengeHandler, so Challenge fills the same fields for
		// both. The cast recovers the derived type that the action handler fields expect.
		ChallengeHandler challenge = Challenge(Mode<ChallengeHandler>("challengeMode"), "challenge");
		ActionHandler action = (ActionHandler)Challenge(Mode<ActionHandler>("actionMode"), "action");
		// Each chained assignment hands one mode handler to several components. EatHandler
		// receives the puzzle, challenge and action handlers but not the arcade one.
		init.arcadeHandler = itemEvents.arcadeHandler = cellEvents.arcadeHandler = score.arcadeHandler = arcade;
		init.puzzleHandler = itemEvents.puzzleHandler = eat.puzzleHandler = score.puzzleHandler = puzzle;
		init.challengeHandler = eat.challengeHandler = score.challengeHandler = challenge;
		init.actionHandler = eat.actionHandler = score.actionHandler = action;
		// CellEventHandler receives the arcade plate target sprite itself, not a copy.
		cellEvents.plateGameObject = arcade.plateObject;
		TimeController time = Kit.Add<TimeController>("TimeController");
		time.arcadeHandler = arcade;
		time.challengeHandler = challenge;
		time.actionHandler = action;
		// TimeController gets a bonusTime of 5.
		time.bonusTime = 5;

		// Shop button (CartHandler; its child "Text" shows the coins) and the shop dialog
		CartHandler cart = null;
		Button shopBtn = Kit.Btn("shopBtn", null, () => cart.HandleShopBtn());
		cart = shopBtn.gameObject.AddComponent<CartHandler>();
		cart.shopBtn = shopBtn.gameObject;
		cart.coinPrefab = PrefabSprite("flyingCoin", 8);
		// EatHandler pays coin bonuses through this cart, and the shop writes back through
		// `shop.cartHandler`, so both sides share one instance.
		eat.cartHandler = cart;
		ShopController shop = Kit.Add<ShopController>("shopDlg");
		cart.shopDlg = shop.gameObject;
		cart.shopController = shop;
		shop.cartHandler = cart;
		shop.coinTxt = Kit.Label("shopCoin", shop.gameObject);
		shop.spiderTxt = Kit.Label("shopSpider", shop.gameObject);
		shop.popcornTxt = Kit.Label("shopPopcorn", shop.gameObject);
		shop.cookieTxt = Kit.Label("shopCookieMan", shop.gameObject);
		Kit.Btn("buySpiderBtn", shop.gameObject, shop.BuySpider);
		Kit.Btn("buyPopcornBtn", shop.gameObject, shop.BuyPopcorn);
		Kit.Btn("buyCookieManBtn", shop.gameObject, shop.BuyCookieMan);
		Kit.Btn("closeShopBtn", shop.gameObject, shop.Close);
		// The shop gets an Animator and starts inactive, like the dialogs made by Dlg.
		shop.gameObject.AddComponent<Animator>();
		shop.gameObject.SetActive(false);

		// Boosters: each sits at localPosition 0 of its slot, where ComboController puts it back.
		ComboController combo = Kit.Add<ComboController>("ComboController");
		// These names match the sprite names Booster creates as "combo_" plus the kind. Host's
		// `drop` command looks boosters up by the same names.
		combo.preNameOfCombo = "combo_";
		combo.nameOfHammer = "combo_spider";
		combo.nameOfBoom = "combo_popcorn";
		combo.nameOfThunder = "combo_cookieman";
		combo.eatHandler = eat;
		combo.cartHandler = cart;
		// The slots sit at x = 1, 3.5 and 6 on y = -2. Each `out` argument stores that slot's
		// count label directly in the cart's text field.
		combo.spiderBooster = Booster("spider", 1, out cart.spiderTxt);
		combo.popcornBooster = Booster("popcorn", 3.5f, out cart.popcornTxt);
		combo.cookieManBooster = Booster("cookieman", 6, out cart.cookieTxt);
		// Booster effects live under the board. The xray starts with its renderer disabled and the
		// cookie man starts inactive.
		combo.xrayObject = Animated(Kit.Sprite("xray", board));
		combo.xrayObject.renderer.enabled = false;
		combo.hammerFallObject = Animated(Kit.Obj("hammerFall", board));
		combo.cookieMan = Hidden(Animated(Kit.Sprite("cookieMan", board)));
		combo.spoon = Kit.Obj("spoon", board);
		// The spoon carries a skeleton animation whose mesh renderer starts disabled.
		combo.spoon.AddComponent<SkeletonAnimation>();
		combo.spoon.AddComponent<MeshRenderer>().enabled = false;

		// The pause button is a sprite at (7, 11) with a collider, which Host's `tap` needs, and
		// sorting order 5, above the pieces.
		GameObject pause = Kit.Sprite("pauseBtn", null, 7, 11);
		pause.AddComponent<BoxCollider2D>();
		pause.AddComponent<PauseHandler>();
		pause.renderer.sortingOrder = 5;
		// Each call in the chain returns a component, and `.gameObject` returns to the same
		// object, so all three components land on "particles".
		Kit.Obj("particles").AddComponent<ParticleSystem>().gameObject.AddComponent<Renderer>().gameObject.AddComponent<ParticleSystemItem>();
	}

	/// <summary>
	/// Fills the fields that challenge and action mode share. Every child name starts with the
	/// prefix, so both panels can coexist. The animals counter sits at x = 2 and the clock at x =
	/// -3.
	/// </summary>
	static ChallengeHandler Challenge(ChallengeHandler h, string prefix)
	{
		GameObject g = h.gameObject;
		h.scoreObject = Kit.Obj(prefix + "ScoreBg", g);
		h.scoreText = Kit.Label(prefix + "Score", h.scoreObject);
		h.catchAnimal = Kit.Sprite(prefix + "Animals", g, 2, 0);
		h.animalCatchedText = Kit.Label(prefix + "AnimalsTxt", h.catchAnimal);
		h.bestCatchedText = Kit.Label(prefix + "BestCatch", g);
		h.timerProgress = Kit.Bar(Kit.Add<Image>(prefix + "Timer", g));
		h.clock = Clock(prefix + "Clock", g);
		h.animalName = "animal";
		return h;
	}

	/// <summary>
	/// Each mode panel starts inactive at (3.5, 10), and its handler is added while the object is
	/// inactive. Only the panel that InitGamePlay activates shows.
	/// </summary>
	static T Mode<T>(string name) where T : MonoBehaviour
	{
		GameObject g = Kit.Obj(name, null, 3.5f, 10);
		g.SetActive(false);
		return g.AddComponent<T>();
	}

	// The clock's fifth child carries the bonus Animator.
	static GameObject Clock(string name, GameObject parent)
	{
		// The clock sits at x = -3 in its panel and gets five part sprites, "Part0" to "Part4".
		// GetChild(4) is "Part4", the last one added.
		GameObject clock = Kit.Sprite(name, parent, -3, 0);
		for (int i = 0; i < 5; i++)
			Kit.Sprite(name + "Part" + i, clock);
		clock.transform.GetChild(4).gameObject.AddComponent<Animator>();
		return clock;
	}

	/// <summary>
	/// A slot object at (x, -2) holds the tappable booster sprite and, as a sibling, the count
	/// label returned through `count`.
	/// </summary>
	static GameObject Booster(string kind, float x, out Text count)
	{
		GameObject slot = Kit.Obj(kind + "Slot", null, x, -2);
		GameObject b = Animated(Kit.Sprite("combo_" + kind, slot));
		b.AddComponent<BoxCollider2D>();
		// Sorting order 5 draws boosters above the pieces (order 2).
		b.renderer.sortingOrder = 5;
		count = Kit.Label(kind + "Count", slot);
		return b;
	}

	/// <summary>
	/// Every dialog gets an Animator and starts inactive. Host's `show` lists active objects whose
	/// names end in "Dlg" as dialogs.
	/// </summary>
	static GameObject Dlg(string name)
	{
		GameObject d = Kit.Obj(name);
		d.AddComponent<Animator>();
		d.SetActive(false);
		return d;
	}

	static GameObject Hidden(GameObject g)
	{
		g.SetActive(false);
		return g;
	}

	static GameObject Animated(GameObject g)
	{
		g.AddComponent<Animator>();
		return g;
	}

	/// <summary>
	/// Kit.Prefab hands the new object to Engine.Prefab. The sorting order layers the board: 0
	/// cells, 1 plates, 2 pieces, 3 decorations, 7 effects, 8 banners.
	/// </summary>
	static GameObject PrefabSprite(string name, int order)
	{
		GameObject g = Kit.Prefab(name);
		g.AddComponent<SpriteRenderer>().sortingOrder = order;
		return g;
	}

	// A piece the player taps: sprite, collider, animator, colour tag.
	static GameObject Piece(string name, string tag)
	{
		GameObject g = Animated(PrefabSprite(name, 2));
		g.AddComponent<BoxCollider2D>();
		g.tag = tag;
		return g;
	}

	/// <summary>
	/// Builds one piece per tag, named by name plus tag. For example, "cookie" with tags "1" to "6"
	/// gives "cookie1" tagged "1" through "cookie6" tagged "6", in tag order.
	/// </summary>
	static GameObject[] Pieces(string name, string[] tags)
	{
		GameObject[] a = new GameObject[tags.Length];
		for (int i = 0; i < tags.Length; i++)
			a[i] = Piece(name + tags[i], tags[i]);
		return a;
	}
}
