// The host: registers the scenes, runs frames, feeds typed input and prints the screen as text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using mellania.models;
using mellania;

public static class Host
{
	/// <summary>
	/// Every simulated frame advances the engine by 1/30 s.
	/// </summary>
	const float dt = 1f / 30;
	/// <summary>
	/// Scene builders are registered only on the first Boot. Later Boots reset the engine and
	/// services but keep the registrations.
	/// </summary>
	static bool registered;
	/// <summary>
	/// Collects what the current command prints, through Say or through Console while Do redirects
	/// it.
	/// </summary>
	static StringBuilder output;
	public const string Help = "commands: play N | scene NAME | swap R1 C1 R2 C2 | drop BOOSTER R C | tap NAME | click NAME | key Escape | focus on|off | online on|off | seed N | wait SECONDS | show | quit";

	/// <summary>
	/// Resets the engine with the optional data path, then the service stubs, then loads the
	/// Loading scene and runs one frame so its builder runs before the first command.
	/// </summary>
	public static void Boot(string dataPath = null)
	{
		Engine.Reset(dataPath);
		PelneVia.Reset();
		SPFacebook.Reset();
		SPShareUtility.Tweets.Clear();
		Vungle.Reset();
		AdColony.Reset();
		Unibiller.Reset();
		if (!registered) {
			Engine.RegisterScene("Loading", LoadingSceneBuilder.Build);
			Engine.RegisterScene("Home", HomeScene.Build);
			Engine.RegisterScene("MapScene", HomeScene.BuildMap);
			Engine.RegisterScene("GamePlay", GamePlayScene.Build);
			registered = true;
		}
		Engine.LoadScene("Loading");
		Engine.Frame(dt);
	}

	public static string Do(string line)
	{
		// Splits on any whitespace and drops empty entries, so "  swap 1 2  1 3 " yields five
		// words.
		string[] a = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		output = new StringBuilder();
		TextWriter console = Console.Out;
		StringWriter w = new StringWriter(output);
		// Console output during a command goes into the same buffer as Say.
		Console.SetOut(w);
		try {
			Run(a);
		} catch {
			console.Write(output.ToString());
			throw;
		} finally {
			Console.SetOut(console);
		}
		return output.ToString();
	}

	static void Run(string[] a)
	{
		switch (a.Length > 0 ? a[0] : "") {
		// Each case matches on the word count too. A known command with the wrong number of
		// arguments falls through to the default and prints the help.
		case "play" when a.Length == 2:
			// The map offers only the levels there are.
			if (Resources.Load<TextAsset>("Levels/" + a[1]) == null) {
				Say("no level " + a[1]);
				break;
			}
			// The level must be set before loading, since the scene is built during Load's frames.
			InitGamePlay.currentLevel = int.Parse(a[1]);
			Load("GamePlay");
			break;
		case "scene" when a.Length == 2:
			Load(a[1]);
			break;
		case "swap" when a.Length == 5:
			// A swap presses on the first cell, runs one frame, moves to the second cell, runs
			// another frame, then releases and runs a third.
			Engine.SetMouse(Cell(a, 1));
			Engine.Press();
			Engine.Frame(dt);
			Engine.SetMouse(Cell(a, 3));
			Engine.Frame(dt);
			Engine.Release();
			Engine.Frame(dt);
			break;
		case "drop" when a.Length == 4:
			GameObject b = Find("combo_" + a[1], null);
			if (b == null) {
				Say("no active booster combo_" + a[1]);
				break;
			}
			Vector3 from = b.transform.position, to = Cell(a, 2);
			Engine.SetMouse(from);
			Engine.Press();
			Engine.Frame(dt);
			// Moves the pointer in four steps with one frame each: i = 1 to 4 gives 25 %, 50 %, 75
			// % and 100 % of the way to the cell.
			for (int i = 1; i <= 4; i++) {
				Engine.SetMouse(from + (to - from) * (i / 4f));
				Engine.Frame(dt);
			}
			Engine.Release();
			Engine.Frame(dt);
			break;
		case "tap" when a.Length == 2:
			// Tapping needs a Collider2D on the object, because the press goes through the pointer
			// at its position.
			GameObject t = Find(a[1], g => g.GetComponent<Collider2D>() != null);
			if (t == null) {
				Say("no active object " + a[1] + " with a collider");
				break;
			}
			Engine.SetMouse(t.transform.position);
			Engine.Press();
			Engine.Frame(dt);
			Engine.Release();
			Engine.Frame(dt);
			break;
		case "click" when a.Length == 2:
			GameObject c = Find(a[1], g => g.GetComponent<Button>() != null && g.GetComponent<Button>().interactable);
			if (c == null) {
				Say("no active interactable button " + a[1]);
				break;
			}
			// A click invokes the button's listeners directly, without moving the pointer, then
			// runs one frame.
			c.GetComponent<Button>().onClick.Invoke();
			Engine.Frame(dt);
			break;
		case "key" when a.Length == 2:
			// Key names are parsed ignoring case. An unknown name makes Enum.Parse throw.
			Engine.KeyDown((KeyCode)Enum.Parse(typeof(KeyCode), a[1], true));
			Engine.Frame(dt);
			break;
		case "focus" when a.Length == 2:
			Engine.SetFocus(On(a[1]));
			break;
		case "online" when a.Length == 2:
			Application.internetReachability = On(a[1]) ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
			break;
		case "seed" when a.Length == 2:
			UnityEngine.Random.InitState(int.Parse(a[1]));
			break;
		case "wait" when a.Length == 2:
			// The invariant culture makes "0.5" parse the same in every locale.
			Engine.Run(float.Parse(a[1], System.Globalization.CultureInfo.InvariantCulture), dt);
			break;
		case "show" when a.Length == 1:
			Show();
			break;
		// Quit does nothing here and prints nothing.
		case "quit":
			break;
		default:
			Say(Help);
			break;
		}
	}

	static void Say(string s)
	{
		output.Append(s).Append('\n');
	}

	static bool On(string s)
	{
		// Any word other than "on" or "off" throws a FormatException.
		return s == "on" ? true : s == "off" ? false : throw new FormatException("on or off, not " + s);
	}

	static void Load(string scene)
	{
		Application.LoadLevel(scene);
		Engine.Frame(dt);
		// Waits at most ten extra frames for the scene to change, then runs one more, so a load
		// takes between 2 and 12 frames.
		for (int i = 0; i < 10 && Engine.CurrentScene != scene; i++)
			Engine.Frame(dt);
		Engine.Frame(dt);
	}

	static Vector3 Cell(string[] a, int i)
	{
		int r = int.Parse(a[i]), c = int.Parse(a[i + 1]);
		// Rows count from the top: with 9 rows, r = 0 gives y = 8 and r = 8 gives y = 0. The
		// column is x, and both are offsets from the board object's position.
		return InitGamePlay.initGamePlay.transform.position + new Vector3(c, (Level.row - 1) - r, 0);
	}

	static GameObject Find(string name, Func<GameObject, bool> ok)
	{
		// Returns the first active object in Engine.Objects order with that name that passes `ok`.
		// A null `ok` accepts any object.
		return Engine.Objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy && (ok == null || ok(g)));
	}

	static string Group(GameObject g)
	{
		Transform t = g.transform;
		// Climbs to the nearest ancestor whose name ends in "Dlg", or to the root if there is
		// none. `show` groups texts under that name.
		while (t.parent != null && !t.gameObject.name.EndsWith("Dlg"))
			t = t.parent;
		return t.gameObject.name;
	}

	// A button's label is named by its button; a label inside a cloned prefab, by that prefab too.
	static string Name(GameObject g)
	{
		// For example, a "Text" under "GetButton" in an "installItem(Clone)" comes out as
		// "installItem/GetButton".
		Transform t = g.name == "Text" && g.transform.parent != null ? g.transform.parent : g.transform;
		for (Transform p = t.parent; p != null; p = p.parent)
			if (p.gameObject.name.EndsWith("(Clone)"))
				return p.gameObject.name.Replace("(Clone)", "/") + t.gameObject.name;
		return t.gameObject.name;
	}

	static void Show()
	{
		// Only objects active in the hierarchy are reported, so hidden dialogs and labels do not
		// appear.
		List<GameObject> live = Engine.Objects.Where(g => g.activeInHierarchy).ToList();
		Say("== " + Engine.CurrentScene + "  t=" + Time.time.ToString("0.00") + "s");
		Say("dialogs: " + string.Join(", ", live.Where(g => g.name.EndsWith("Dlg")).Select(g => g.name)));
		Say("buttons: " + string.Join(", ", live.Where(g => g.GetComponent<Button>() != null).Select(g => g.name + (g.GetComponent<Button>().interactable ? "" : "(off)"))));
		// Texts with empty strings are left out, which hides every blank label and unlabelled
		// button.
		var texts = live.Where(g => g.GetComponent<Text>() != null && !string.IsNullOrEmpty(g.GetComponent<Text>().text));
		foreach (var grp in texts.GroupBy(Group))
			Say("  " + grp.Key + "> " + string.Join(" | ", grp.Select(g => Name(g) + ": " + g.GetComponent<Text>().text.Replace("\n", " / "))));
		// Lists only active Images that were registered through Kit.Bar, each with its fill to two
		// decimals.
		Say("bars: " + string.Join(" | ", live.Select(g => g.GetComponent<Image>()).Where(Kit.Bars.Contains).Select(i => i.gameObject.name + " " + i.fillAmount.ToString("0.00"))));
		// The board is printed only in GamePlay and only once the item matrix exists.
		if (Engine.CurrentScene == "GamePlay" && ItemEventHandler.itemMatrix != null) {
			Say("level " + InitGamePlay.currentLevel + " mode " + InitGamePlay.GAME_MODE + "  play=" + GamePlayController.isPlay + " win=" + GamePlayController.isWin + " fail=" + GamePlayController.isFail);
			StringBuilder s = new StringBuilder("    ");
			for (int c = 0; c < Level.col; c++)
				s.Append(c.ToString().PadRight(5));
			Say(s.ToString().TrimEnd());
			for (int r = 0; r < Level.row; r++) {
				s = new StringBuilder(r.ToString().PadRight(4));
				for (int c = 0; c < Level.col; c++)
					s.Append(Token(r, c).PadRight(5));
				Say(s.ToString().TrimEnd());
			}
			Say("(1-6 colour, b boom, h/v thunder, M magic, * star, c/C lock, p/P plate, then t clock, $ coin, @ animal; # vacancy, . empty)");
		}
		Say("sounds: " + string.Join(" ", Engine.Sounds));
		// Sounds are cleared after printing, so each `show` lists only the sounds since the last
		// one.
		Engine.Sounds.Clear();
	}

	static string Token(int r, int c)
	{
		Cookie k = ItemEventHandler.itemMatrix[r, c];
		// A cell with no cell matrix or no cell object counts as type "", so only a real vacancy
		// prints "#".
		string cell = CellEventHandler.cellMatrix == null || CellEventHandler.cellMatrix[r, c] == null ? "" : CellEventHandler.cellMatrix[r, c].GetCellType();
		if (cell == mellania.models.Cell.vacancy)
			return "#";
		string t = k == null || k.GetGameObject() == null ? "." : k.GetGameObjectTagName(), type = k == null ? "" : k.GetItemType();
		// Booms and thunders keep the colour tag and add a letter. The other specials replace the
		// tag. For example, a boom tagged "3" prints "3b", and a magic prints "M".
		if (type == Cookie.boom) t += "b";
		else if (type == Cookie.h_thunder) t += "h";
		else if (type == Cookie.v_thunder) t += "v";
		else if (type == Cookie.magic) t = "M";
		else if (type == Cookie.cookie) t = "*";
		else if (type == Cookie.chocolate) t = "c";
		else if (type == Cookie.chocolatex2) t = "C";
		else if (t == "Untagged" && k.GetSelected()) t = ".";
		InitGamePlay g = InitGamePlay.initGamePlay;
		GameObject o = k == null ? null : k.GetGameObject();
		// Only one decoration is shown, in the order clock, coin, animal. The plate letter comes
		// before it, so a thunder tagged "2" on a plate with a coin prints "2hp$".
		string deco = Common.GetChildGameObjectByName(o, g.clockName) != null ? "t" : Common.GetChildGameObjectByName(o, g.coinName) != null ? "$"
			: Common.GetChildGameObjectByName(o, g.animalName) != null ? "@" : "";
		return t + (cell == mellania.models.Cell.plate ? "p" : cell == mellania.models.Cell.platex2 ? "P" : "") + deco;
	}
}
