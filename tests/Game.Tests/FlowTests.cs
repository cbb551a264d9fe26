/*
 * Drives the game through the scripted commands of Do, from a fresh launch in the Loading scene,
 * and checks the home screen, pausing, winning, failing, the rate prompt and the social buttons.
 * Results are read from named scene objects, from recorded sounds, from PlayerPrefs and from the
 * posts, tweets and app requests the social classes keep. Most tests first wait 2 s so that Home
 * has loaded before they act. Lookups go by object name, so when two objects share a name, the
 * first one in Engine.Objects is used.
 */
using System.Linq;
using mellania;
using ObraNor;
using UnityEngine;
using Xunit;

public class FlowTests : World
{
	/// <summary>
	/// PlayerPrefs key of the passed-level counter behind the rate prompt. A plain win raises it by
	/// one, a rate prompt resets it to 0, and a player with KEY_RATE saved leaves it untouched.
	/// </summary>
	const string Passed = "PASSED_NUMBER_KEY";

	/// <summary>
	/// xUnit builds a new instance for every test, but statics live on between tests. Clearing
	/// these keeps a login, a rate flag or a map popup from one test out of the next.
	/// </summary>
	public FlowTests()
	{
		// Statics of the game that a launch starts afresh.
		GamePlayController.isShowRate = false;
		SocialController.instance = null;
		SocialController.IsAuntificated = false;
		DataLoader.hasPopup = false;
	}

	/// <summary>
	/// Enumerable.First throws when no object has the name, so a missing object fails the test at
	/// the lookup. Inactive objects are found too, which lets On return false for them.
	/// </summary>
	static GameObject O(string name) => Engine.Objects.First(g => g.name == name);
	static bool On(string name) => O(name).activeInHierarchy;

	// Level 4 (action) is won when its 60 s run out; the win dialog follows the chef.
	void Win() => Do("wait 2", "play 4", "wait 65");

	[Fact]
	public void HomeScalesPlaysMusicShowsVideoGroupAndSwitchesFacebookButtons()
	{
		// A 1080 by 2160 screen, so height over width is 2.
		Screen.width = 1080;
		Screen.height = 2160;
		string o = Do("wait 2", "show");
		// The expected scale is 2 divided by 854/480 (about 1.779), which gives about 1.124,
		// compared to three decimals.
		float r = 2f / (854f / 480);
		Assert.Equal(r, O("title").transform.localScale.x, 3);
		Assert.Equal(r, O("menuBar").transform.localScale.y, 3);
		Assert.Equal(r, O("bottom").transform.localScale.x, 3);
		Assert.Contains("sounds: homeMusic", o);
		// Online, group1 shows and group2 stays hidden; the offline test checks the reverse.
		Assert.True(On("group1") && !On("group2"));
		Assert.True(On("btnFacebookLogin") && !On("btnFacebookLogout"));
		Assert.Contains("[url] https://example.com/more-apps", Do("click btnMoreApp"));

		Do("click btnFacebookLogin");
		Assert.True(SPFacebook.instance.IsLoggedIn && On("btnFacebookLogout") && !On("btnFacebookLogin"));
		Do("click btnFacebookLogout");
		Assert.True(On("btnFacebookLogin") && !On("btnFacebookLogout"));
		// Reloading Home after a logout still shows the login button, so the logged-out state
		// holds across a scene load.
		Do("scene Home");
		Assert.True(On("btnFacebookLogin") && !On("btnFacebookLogout"));
	}

	[Fact]
	public void OfflineHomeKeepsFallbackGroupAndSavedOffSettingsSilenceSoundAndMusic()
	{
		// Both settings are saved as off before launch, so after pausing a running level the list
		// of sounds shown must end empty.
		DataUtil.SaveData(AudioSetting.MUSIC, AudioSetting.OFF_STATE);
		DataUtil.SaveData(AudioSetting.SOUND, AudioSetting.OFF_STATE);
		// The network goes off before Home loads, so Home starts offline.
		Do("online off", "wait 2");
		Assert.True(On("group2") && !On("group1"));
		Do("play 4", "wait 4", "tap pauseBtn");
		Assert.True(On("gamePauseDlg"));
		Assert.EndsWith("sounds: \n", Do("show"));
	}

	[Fact]
	public void PauseByTapEscapeAndFocusThenContinueReplayAndHome()
	{
		// Two seconds reach Home, and four more run the level before the pause tap.
		Do("wait 2", "play 4", "wait 4", "tap pauseBtn");
		Assert.True(On("gamePauseDlg") && !GamePlayController.isPlay);
		Assert.Contains("click", Engine.Sounds);
		Do("click pauseContinueBtn", "wait 0.5");
		Assert.True(GamePlayController.isPlay && !On("gamePauseDlg"));

		Do("key Escape");
		Assert.True(On("gamePauseDlg") && !GamePlayController.isPlay);
		Do("key Escape", "wait 0.5");
		Assert.True(GamePlayController.isPlay && !On("gamePauseDlg"));

		// Losing focus pauses as well and freezes time with Time.timeScale at 0.
		Do("focus off", "wait 1");
		Assert.True(On("gamePauseDlg") && !GamePlayController.isPlay);
		Assert.Equal(0f, Time.timeScale);
		Do("focus on");

		// The controller from before the replay is kept, so the check can show that a replay loads
		// a fresh GamePlay scene with a new controller.
		GamePlayController before = GamePlayController.gamePlayController;
		Do("click pauseReplayBtn");
		// Right after the click the loading spiders show; half a second later the scene has loaded
		// and they are hidden again.
		Assert.True(LoadingTopController.loadingTop.spiders.activeSelf);
		Do("wait 0.5");
		Assert.Equal("GamePlay", Engine.CurrentScene);
		Assert.NotSame(before, GamePlayController.gamePlayController);
		Assert.False(LoadingTopController.loadingTop.spiders.activeSelf);
		Do("wait 4", "tap pauseBtn", "click pauseHomeBtn");
		Assert.Equal("Home", Engine.CurrentScene);
	}

	[Fact]
	public void WinShowsChefThenWinDialogIgnoresEscapeSharesAndGoesOn()
	{
		// 62 s passes the 60 s limit of level 4 and wins. Escape, a focus loss and a focus return
		// during the chef's show open no pause dialog.
		Do("wait 2", "play 4", "wait 62", "key Escape", "focus off", "focus on");
		Assert.True(GamePlayController.isWin);
		Assert.Contains(Engine.Objects, g => g.name == "chefWin(Clone)");
		Assert.False(On("gameCompleteDlg") || On("gamePauseDlg"));
		// 2.5 s later the chef clone is gone and the win dialog is up, and Escape opens neither
		// the pause dialog nor the rate dialog. With no count saved before, the win raises Passed
		// from 0 to 1.
		Do("wait 2.5", "key Escape");
		Assert.True(On("gameCompleteDlg") && !On("gamePauseDlg") && !On("rateDlg"));
		Assert.DoesNotContain(Engine.Objects, g => g.name == "chefWin(Clone)");
		Assert.Equal(1, PlayerPrefs.GetInt(Passed));

		// Each share button records exactly one post or one tweet carrying the game's link.
		Do("click shareFBBtn", "click shareTwitterBtn");
		Assert.Equal("https://example.com/cookie-match", SPFacebook.instance.Posts.Single().link);
		Assert.Equal(new[] { "Playing Cookie Match https://example.com/cookie-match" }, SPShareUtility.Tweets);
		// Going on sets DataLoader.hasPopup, which the constructor clears, and loads MapScene.
		Do("click nextLevelBtn");
		Assert.True(DataLoader.hasPopup);
		Assert.Equal("MapScene", Engine.CurrentScene);
	}

	[Fact]
	public void RateConditionWinShowsRateDialogAndRatingLeadsToWinDialog()
	{
		// With the rate condition in place, a saved count of 2 makes this win show the rate dialog
		// in place of the win dialog and resets the count to 0. Rating then gives way to the win
		// dialog after a second.
		PlayerPrefs.SetInt(Passed, 2);
		Win();
		Assert.True(On("rateDlg") && !On("gameCompleteDlg"));
		Assert.Equal(0, PlayerPrefs.GetInt(Passed));
		Assert.Contains("[url] https://example.com/store/cookie-match", Do("click rateBtn"));
		Do("wait 1");
		Assert.True(On("gameCompleteDlg") && !On("rateDlg"));
	}

	[Fact]
	public void WithoutRateConditionTheTenthCountedWinPromptsAndCloseLeadsToWinDialog()
	{
		// With no rate condition the prompt falls on the tenth counted win. This win turns 8 into
		// 9 with no prompt; the replay, won after 65 s, is the tenth, so it prompts and resets the
		// count to 0.
		PelneVia.pelneVia.dataInfo.number_level_passed_to_rate.rate_condition = null;
		PlayerPrefs.SetInt(Passed, 8);
		Win();
		Assert.True(On("gameCompleteDlg") && !On("rateDlg"));
		Assert.Equal(9, PlayerPrefs.GetInt(Passed));
		Do("click completeReplayBtn", "wait 65");
		Assert.True(On("rateDlg") && !On("gameCompleteDlg"));
		Assert.Equal(0, PlayerPrefs.GetInt(Passed));
		Do("click closeRateBtn", "wait 1");
		Assert.True(On("gameCompleteDlg") && !On("rateDlg"));
	}

	[Fact]
	public void PlayerWhoRatedIsNeverPromptedAndWinsAreNotCounted()
	{
		// With KEY_RATE saved as 10, a win shows no prompt and the count stays at 2.
		PlayerPrefs.SetInt(CoinManager.KEY_RATE, 10);
		PlayerPrefs.SetInt(Passed, 2);
		Win();
		Assert.True(On("gameCompleteDlg") && !On("rateDlg"));
		Assert.Equal(2, PlayerPrefs.GetInt(Passed));
	}

	[Fact]
	public void FailureShowsFailureDialogWhoseInviteSwapsInInviteDialogAndBack()
	{
		// Level 1 gives 90 s, so 97 s without a move ends it in failure; Escape then opens no
		// pause dialog.
		Do("wait 2", "play 1", "wait 97", "key Escape");
		Assert.True(GamePlayController.isFail && On("gameFailureDlg") && !On("gamePauseDlg"));
		Assert.Contains("levelFail", Engine.Sounds);
		Do("click askFriendsBtn");
		Assert.True(On("inviteDlg") && !On("gameFailureDlg"));
		// Inviting logs in when needed and sends exactly one app request; back on Home, the logout
		// button shows.
		Do("click inviteBtn");
		Assert.True(SPFacebook.instance.IsLoggedIn);
		Assert.Single(SPFacebook.instance.AppRequests);
		Do("click closeInviteBtn");
		Assert.True(On("gameFailureDlg") && !On("inviteDlg"));
		Do("click failHomeBtn", "wait 1");
		Assert.True(On("btnFacebookLogout") && !On("btnFacebookLogin"));
	}

	[Fact]
	public void HomeSocialButtonsPostThroughLoginTweetRateAndInviteOnce()
	{
		Do("wait 2");
		// Sharing while logged out logs in and then posts once, reporting success in the output.
		string o = Do("click btnShareFB");
		Assert.True(SocialController.IsAuntificated);
		Assert.Equal("Cookie Match", SPFacebook.instance.Posts.Single().name);
		Assert.Contains("Share Facebook OK", o);
		Do("click btnShareTwitter");
		Assert.Single(SPShareUtility.Tweets);
		Assert.Contains("[url] https://example.com/store/cookie-match", Do("click btnRate"));
		Do("click btnInvite");
		Assert.Single(SPFacebook.instance.AppRequests);

		// A later login posts nothing; a second share is counted once.
		Do("click btnFacebookLogin");
		Assert.Single(SPFacebook.instance.Posts);
		o = Do("click btnShareFB");
		Assert.Equal(2, SPFacebook.instance.Posts.Count);
		// Single with a predicate requires exactly one matching line in the output split at
		// newlines.
		Assert.Single(o.Split('\n'), l => l.Contains("Share Facebook OK"));
	}

	[Fact]
	public void FpsReadoutParticleOrderToggleEventAndLeaderboardRow()
	{
		Do("wait 3");
		// After 3 s the readout shows a frame time from 30.0 to 39.9 ms with one decimal, and a
		// two-digit frame rate.
		Assert.Matches(@"^3\d\.\d ms \(\d\d fps\)$", O("fpsdisplay1").GetComponent<fpsdisplay1>().textui.text);
		int clicks = 0;
		CustomToggle toggle = O("customToggle").GetComponent<CustomToggle>();
		// The listener counts calls, so invoking OnClick once proves the toggle's event reaches
		// its listeners once.
		toggle.OnClick.AddListener(() => clicks++);
		toggle.OnClick.Invoke();
		Assert.Equal(1, clicks);
		ListItemLeaderboard row = O("leaderboardRow").GetComponent<ListItemLeaderboard>();
		Sprite pic = new Sprite("pic");
		// AssignValues takes the id, picture URL, name, score and sprite in that order, as the
		// check below reads them back.
		row.AssignValues("42", "https://example.com/p.png", "Ann", "1200", pic);
		Assert.Equal(new[] { "42", "https://example.com/p.png", "Ann", "1200" }, new[] { row.fId, row.picUrl, row.txtName.text, row.txtScore.text });
		Assert.Same(pic, row.imgPic.sprite);

		Do("play 4");
		// In the level, the particles draw at sorting order 9.
		Assert.Equal(9, O("particles").renderer.sortingOrder);
	}
}
