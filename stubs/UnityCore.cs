// Stand-in for the Unity engine: application, input, 2D physics, player prefs, assets, web requests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public static class Application
	{
		public static string persistentDataPath { get; internal set; } = Engine.DataPath(null);
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static event Action<bool> focusChanged;
		internal static void Focus(bool f) { if (focusChanged != null) focusChanged(f); }
		public static void LoadLevel(string name) { Engine.pending = name; }
		public static void LoadLevel(int index) { Engine.pending = index >= 0 && index < Engine.names.Count ? Engine.names[index] : "#" + index; }
		/// <summary>
		/// Only prints the URL, whereas Unity opens it in the browser.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("[url] " + url); }
	}

	public static class Input
	{
		internal static bool down, held, up, pressQ, releaseQ;
		internal static List<KeyCode> keys = new List<KeyCode>(), keysQ = new List<KeyCode>();
		public static Vector3 mousePosition;
		/// <summary>
		/// Only button name "0" ever answers in this stub, whereas Unity throws for a button that
		/// is not defined.
		/// </summary>
		public static bool GetButtonDown(string name) { return name == "0" && down; }
		public static bool GetButton(string name) { return name == "0" && held; }
		public static bool GetButtonUp(string name) { return name == "0" && up; }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
		public static implicit operator bool(RaycastHit2D h) { return h.collider != null; }
	}

	public static class Physics2D
	{
		/// <summary>
		/// This stub ignores direction and only tests whether origin lies inside an active collider
		/// box, choosing the highest sorting order. Unity casts along the direction and returns the
		/// nearest hit.
		/// </summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
		{
			Collider2D best = null;
			int bestOrder = 0;
			foreach (GameObject g in Engine.objects) {
				if (!g.activeInHierarchy) continue;
				foreach (Collider2D c in g.GetComponents<Collider2D>()) {
					BoxCollider2D b = c as BoxCollider2D;
					Vector2 size = b == null ? new Vector2(1, 1) : b.size, p = g.transform.position;
					if (!c.enabled || Math.Abs(origin.x - p.x) > size.x / 2 || Math.Abs(origin.y - p.y) > size.y / 2) continue;
					int order = g.renderer == null ? 0 : g.renderer.sortingOrder;
					if (best == null || order >= bestOrder) { best = c; bestOrder = order; }
				}
			}
			return new RaycastHit2D { collider = best };
		}
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> d;
		static string File { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }
		internal static void Reload() { d = null; }
		static Dictionary<string, string> D
		{
			get
			{
				if (d == null)
					d = System.IO.File.Exists(File) ? JsonSerializer.Deserialize<Dictionary<string, string>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, string>();
				return d;
			}
		}
		static string Get(string key, string kind) { string v; return D.TryGetValue(key, out v) && v.StartsWith(kind) ? v.Substring(2) : null; }
		/// <summary>
		/// Writes the file on every set, whereas Unity keeps changes in memory until Save or quit.
		/// </summary>
		static void Set(string key, string v) { D[key] = v; Save(); }
		public static int GetInt(string key, int defaultValue = 0) { string v = Get(key, "i:"); return v == null ? defaultValue : int.Parse(v); }
		public static void SetInt(string key, int value) { Set(key, "i:" + value); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, "s:") ?? defaultValue; }
		public static void SetString(string key, string value) { Set(key, "s:" + value); }
		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			System.IO.File.WriteAllText(File, JsonSerializer.Serialize(D));
		}
	}

	public class Texture2D : Object
	{
		public int width, height;
		public Texture2D(int width, int height, TextureFormat format = TextureFormat.ARGB32, bool mipmap = false) { this.width = width; this.height = height; }
		/// <summary>
		/// Only reads width and height from the image header and loads no pixels, whereas Unity
		/// decodes the full PNG or JPG pixel data.
		/// </summary>
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != 'P' || Encoding.ASCII.GetString(data, 12, 4) != "IHDR") return false;
			width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
			height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
			return true;
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture;
		public Rect rect;
		public Sprite(string name = "sprite") { this.name = name; }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite(texture.name) { texture = texture, rect = rect }; }
	}

	public class TextAsset : Object
	{
		public string text;
		public TextAsset(string text) { this.text = text; }
	}

	public static class Resources
	{
		/// <summary>
		/// Only ever loads a TextAsset from a .txt file and gives null for other types, whereas
		/// Unity loads assets of any type.
		/// </summary>
		public static T Load<T>(string path) where T : Object
		{
			string f = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
			return System.IO.File.Exists(f) ? new TextAsset(System.IO.File.ReadAllText(f)) { name = Path.GetFileName(path) } as T : null;
		}
	}

	// Done when made (a file is read at once, other URLs fail at once): a coroutine that yields one goes on next frame.
	public class WWW : IDisposable
	{
		public string error;
		public byte[] bytes;
		public WWW(string url)
		{
			if (!url.StartsWith("file://")) { error = "Couldn't resolve host: no network"; return; }
			try { bytes = System.IO.File.ReadAllBytes(Uri.UnescapeDataString(url.Substring(7))); }
			catch (Exception e) { error = e.Message; }
		}
		public void Dispose() { }
	}
}
