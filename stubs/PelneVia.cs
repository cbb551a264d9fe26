// Stand-in for the game maker's ads, analytics and remote-settings library (PelneVia, also called as VGLib.vgLib); settings come from settings.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine;
using UnityEngine.UI;

public class InstallItem
{
	public int id;
	public string name, description, installUrl, iconUrl;
	public int coin;
}

public class PelneVia
{
	public class FacebookShare { public string picture, link, name, caption, description; }
	public class TwitterShare { public string message; [JsonIgnore] public Texture2D twitterImage; }
	public class RateCondition { public string rate_condition; }
	public class DataInfo { public FacebookShare facebook_share; public TwitterShare twiter_share; public RateCondition number_level_passed_to_rate; }
	public class Reward { public int coin; public string url; }
	public class RewardInfo { public Reward rate_reward, video_reward; }

	public class Videos
	{
		public Text[] CoinText;

		public void StartVideo ()
		{
			Vungle.playAd ();
		}

		// Hands the coins to the coin screen that registered CoinText, once, from its first live label.
		public void AddCoin (int coin)
		{
			foreach (Text label in CoinText ?? new Text[0]) {
				if (label != null) {
					label.SendMessageUpwards ("AddCoin", coin);
					return;
				}
			}
			Console.WriteLine ("[ads] no coin screen for " + coin + " coins");
		}
	}

	static PelneVia instance;
	public static PelneVia pelneVia {
		get { return instance ?? (instance = Load ()); }
	}

	public DataInfo dataInfo = new DataInfo ();
	public RewardInfo rewardInfo = new RewardInfo ();
	public string RateURL, MoreAppsURL;
	public List<InstallItem> InstallApp = new List<InstallItem> ();
	[JsonIgnore] public Sprite[] IconInstallAppList;
	[JsonIgnore] public Videos VideoAds = new Videos ();

	static PelneVia Load ()
	{
		string dir = AppContext.BaseDirectory;
		PelneVia lib = JsonSerializer.Deserialize<PelneVia> (File.ReadAllText (Path.Combine (dir, "settings.json")), new JsonSerializerOptions { IncludeFields = true });
		for (int i = 0; i < lib.InstallApp.Count; i++) {
			InstallItem item = lib.InstallApp [i];
			item.id = i;
			if (!item.iconUrl.Contains ("://"))
				item.iconUrl = new Uri (Path.Combine (dir, item.iconUrl)).AbsoluteUri;
		}
		lib.IconInstallAppList = new Sprite[lib.InstallApp.Count];
		return lib;
	}

	// Drops the loaded library (and the icons it cached); the next use reads settings.json again.
	public static void Reset ()
	{
		instance = null;
	}

	public void SendEvent (string category, string action, string label)
	{
		Console.WriteLine ("[event] " + category + " / " + action + " / " + label);
	}

	public void SendLogScreen (string name)
	{
		Console.WriteLine ("[screen] " + name);
	}

	public void Rate ()
	{
		Application.OpenURL (RateURL);
	}

	public void HideBanner ()
	{
		Console.WriteLine ("[ads] banner hidden");
	}

	public void ShowInterstitial ()
	{
		Console.WriteLine (IsInternetConnection () ? "[ads] interstitial shown" : "[ads] interstitial skipped: offline");
	}

	public bool IsInternetConnection ()
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}
}

public class VGAdsController : MonoBehaviour
{
	public void MoreAppShow ()
	{
		Application.OpenURL (PelneVia.pelneVia.MoreAppsURL);
	}
}

namespace VGLib
{
	public static class vgLib
	{
		public static PelneVia.DataInfo dataInfo { get { return PelneVia.pelneVia.dataInfo; } }
		public static PelneVia.RewardInfo rewardInfo { get { return PelneVia.pelneVia.rewardInfo; } }
		public static List<InstallItem> InstallApp { get { return PelneVia.pelneVia.InstallApp; } }
		public static void SendEvent (string category, string action, string label) { PelneVia.pelneVia.SendEvent (category, action, label); }
		public static void Rate () { PelneVia.pelneVia.Rate (); }
		public static void HideBanner () { PelneVia.pelneVia.HideBanner (); }
		public static bool IsInternetConnection () { return PelneVia.pelneVia.IsInternetConnection (); }
	}
}
