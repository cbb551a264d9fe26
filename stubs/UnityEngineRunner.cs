// Stand-in for the Unity engine: the world, its life cycle and frame loop, scenes, Instantiate's copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
	public static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
		internal static List<MonoBehaviour> starts = new List<MonoBehaviour>();
		internal static List<string> names = new List<string>();
		static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal static bool building;
		internal static string pending;
		static GameObject holder;
		public static string CurrentScene { get; private set; }
		public static List<string> Sounds = new List<string>();
		public static IEnumerable<GameObject> Objects { get { return objects.ToArray(); } }

		internal static string DataPath(string path)
		{
			return path ?? Environment.GetEnvironmentVariable("GAME_DATA_PATH")
				?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "match3-game");
		}

		public static void Reset(string persistentDataPath = null)
		{
			foreach (GameObject g in objects.ToArray()) if ((object)g.transform.parentTransform == null) Kill(g);
			objects.Clear(); coroutines.Clear(); destroys.Clear(); starts.Clear();
			pending = CurrentScene = null;
			holder = null;
			building = false;
			Time.t = 0; Time.timeScale = 1; Time.deltaTime = 1f / 30; Time.frameCount = 0;
			Input.down = Input.held = Input.up = Input.pressQ = Input.releaseQ = false;
			Input.keys.Clear(); Input.keysQ.Clear();
			Input.mousePosition = Vector3.zero;
			Screen.width = 480; Screen.height = 854;
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			Sounds.Clear();
			Application.persistentDataPath = DataPath(persistentDataPath);
			Directory.CreateDirectory(Application.persistentDataPath);
			PlayerPrefs.Reload();
		}

		public static void RegisterScene(string name, Action build)
		{
			if (!names.Contains(name)) names.Add(name);
			scenes[name] = build;
		}

		public static void LoadScene(string name)
		{
			Action build;
			if (!scenes.TryGetValue(name, out build)) {
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach (GameObject g in objects.ToArray()) if (!g.dead && (object)g.transform.parentTransform == null && !g.keep) Kill(g);
			CurrentScene = name;
			building = true;
			try { build(); } finally { building = false; }
			foreach (GameObject g in objects.ToArray())
				foreach (Component c in g.comps.ToArray())
					if (c is MonoBehaviour && !((MonoBehaviour)c).awoken && g.activeInHierarchy) Enable((MonoBehaviour)c);
		}

		public static void Frame(float dt = 1f / 30)
		{
			Time.frameCount++;
			Time.deltaTime = dt * Time.timeScale;
			Time.t += Time.deltaTime;
			Input.down = Input.up = false;
			Input.keys = new List<KeyCode>(Input.keysQ);
			Input.keysQ.Clear();
			if (Input.pressQ) { Input.pressQ = false; Input.down = Input.held = true; }
			else if (Input.releaseQ) { Input.releaseQ = false; Input.up = true; Input.held = false; }
			if (Input.down) {
				RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
				if (hit)
					foreach (Component c in hit.collider.gameObject.comps.ToArray())
						if (c is MonoBehaviour && ((MonoBehaviour)c).enabled) Call((MonoBehaviour)c, "OnMouseDown");
			}
			for (int i = 0; i < starts.Count; i++) {
				MonoBehaviour b = starts[i];
				if (b.dead || b.started) starts.RemoveAt(i--);
				else if (b.enabled && b.go.activeInHierarchy) {
					starts.RemoveAt(i--);
					b.started = true;
					Call(b, "Start");
				}
			}
			foreach (GameObject g in objects.ToArray())
				if (g.activeInHierarchy)
					foreach (Component c in g.comps.ToArray()) {
						MonoBehaviour b = c as MonoBehaviour;
						if ((object)b != null && b.started && b.enabled && !b.dead && g.activeInHierarchy) Call(b, "Update");
					}
			foreach (Coroutine c in coroutines.ToArray())
				if (!c.done && Time.frameCount >= c.frame && Time.t >= c.until && (c.wait == null || c.wait.done))
					Step(c);
			coroutines.RemoveAll(c => c.done);
			foreach (KeyValuePair<Object, double> d in destroys.ToArray())
				if (d.Value <= Time.t) { destroys.Remove(d); Kill(d.Key); }
			if (pending != null) {
				string n = pending;
				pending = null;
				LoadScene(n);
			}
		}

		public static void Run(float seconds, float dt = 1f / 30)
		{
			for (int n = Math.Max(1, (int)Math.Ceiling(seconds / dt - 1e-3)); n > 0; n--) Frame(dt);
		}

		public static GameObject Prefab(GameObject go)
		{
			if (holder == null) {
				holder = new GameObject("Prefabs");
				holder.self = false;
			}
			go.transform.SetParent(holder.transform, false);
			return go;
		}

		public static void SetMouse(Vector3 screenPos) { Input.mousePosition = screenPos; }
		public static void Press() { Input.pressQ = true; }
		public static void Release() { Input.releaseQ = true; }
		public static void KeyDown(KeyCode key) { Input.keysQ.Add(key); }

		public static void SetFocus(bool focus)
		{
			foreach (GameObject g in objects.ToArray())
				foreach (Component c in g.comps.ToArray())
					if (c is MonoBehaviour && ((MonoBehaviour)c).enabled && ((MonoBehaviour)c).awoken && g.activeInHierarchy)
						Call((MonoBehaviour)c, "OnApplicationFocus", focus, true);
			Application.Focus(focus);
		}

		// Life cycle.
		internal static bool Call(MonoBehaviour b, string name, object arg = null, bool withArg = false)
		{
			MethodInfo mi;
			(Type, string) key = (b.GetType(), name);
			if (!methods.TryGetValue(key, out mi)) {
				for (Type t = b.GetType(); mi == null && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (m.Name == name && m.GetParameters().Length <= (withArg ? 1 : 0)) { mi = m; break; }
				methods[key] = mi;
			}
			if (mi == null) return false;
			try {
				object r = mi.Invoke(b, BindingFlags.DoNotWrapExceptions, null, mi.GetParameters().Length == 0 ? null : new object[] { arg }, null);
				if (r is IEnumerator) b.StartCoroutine((IEnumerator)r);
			} catch (Exception e) {
				Debug.LogError(e);
			}
			return true;
		}

		internal static void Enable(MonoBehaviour b)
		{
			if (building || b.dead) return;
			if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
			if (b.enabled && !b.dead && b.go.activeInHierarchy) {
				Call(b, "OnEnable");
				if (!b.started && !starts.Contains(b)) starts.Add(b);
			}
		}

		internal static void Changed(GameObject g, bool was)
		{
			if (was != g.activeInHierarchy) Switch(g, !was);
		}

		static void Switch(GameObject g, bool on)
		{
			if (on && building) return;
			foreach (Component c in g.comps.ToArray()) {
				MonoBehaviour b = c as MonoBehaviour;
				if ((object)b == null) continue;
				if (on && g.activeInHierarchy) Enable(b);
				else if (!on) {
					if (b.awoken && b.enabled) Call(b, "OnDisable");
					b.StopAllCoroutines();
				}
			}
			foreach (Transform t in g.transform.kids.ToArray()) if (t.gameObject.self && t.gameObject.activeInHierarchy == on) Switch(t.gameObject, on);
		}

		internal static void Kill(Object o)
		{
			if (o.dead) return;
			GameObject g = o as GameObject;
			if ((object)g == null) {
				Component c = (Component)o;
				// Destroying a Transform here destroys its whole GameObject; Unity refuses to
				// destroy a Transform component and logs an error instead.
				if (c is Transform) { Kill(c.go); return; }
				End(c, c.go.activeInHierarchy);
				c.go.comps.Remove(c);
				return;
			}
			bool act = g.activeInHierarchy;
			foreach (Transform t in g.transform.kids.ToArray()) Kill(t.gameObject);
			foreach (Component c in g.comps.ToArray()) End(c, act);
			g.dead = true;
			if ((object)g.transform.parentTransform != null) g.transform.parentTransform.kids.Remove(g.transform);
			objects.Remove(g);
		}

		static void End(Component c, bool active)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if ((object)b != null) {
				if (active && b.awoken && b.enabled) Call(b, "OnDisable");
				b.StopAllCoroutines();
				if (b.awoken) Call(b, "OnDestroy");
			}
			c.dead = true;
		}

		// Coroutines: run up to the next yield and note what it waits for.
		internal static void Step(Coroutine c)
		{
			object y;
			try {
				if (c.done || !c.it.MoveNext()) { c.done = true; c.owner.coroutines.Remove(c); return; }
				y = c.it.Current;
			} catch (Exception e) {
				Debug.LogError(e);
				c.done = true; c.owner.coroutines.Remove(c);
				return;
			}
			c.frame = Time.frameCount + 1;
			c.until = 0; c.wait = null;
			if (y is WaitForSeconds) c.until = Time.t + ((WaitForSeconds)y).s;
			else if (y is Coroutine) c.wait = (Coroutine)y;
			else if (y is IEnumerator) c.wait = c.owner.StartCoroutine((IEnumerator)y);
		}

		// Instantiate: copy the hierarchy, then every component's fields with references into it remapped.
		internal static Object Clone(Object o, Vector3? pos, Quaternion rot = default(Quaternion))
		{
			if (o == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = o as GameObject ?? (o as Component)?.go;
			// Any Object that is neither a GameObject nor a Component is returned as it is;
			// Unity's Instantiate returns a new copy of it.
			if ((object)src == null) return o;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = Shell(src, map);
			// Every field of each copied component is copied, private and unserialized ones too,
			// and List and Dictionary fields are rebuilt; Unity's Instantiate copies only
			// serialized fields and leaves the rest at their initial values.
			foreach (KeyValuePair<object, object> kv in map)
				if (kv.Key is Component)
					for (Type t = kv.Key.GetType(); t != typeof(Component); t = t.BaseType)
						if (t != typeof(MonoBehaviour))
							foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
								if (t != typeof(Transform) || (f.Name != "parentTransform" && f.Name != "kids"))
									f.SetValue(kv.Value, Remap(f.GetValue(kv.Key), map));
			copy.name = src.name + "(Clone)";
			// Only the z turn of rot survives, since eulerAngles gives just z in this stub;
			// Unity's Instantiate applies the full rotation.
			if (pos != null) { copy.transform.localPosition = pos.Value; copy.transform.localEulerAngles = rot.eulerAngles; }
			if (copy.self) Switch(copy, true);
			return (Object)map[o];
		}

		static GameObject Shell(GameObject s, Dictionary<object, object> map)
		{
			GameObject g = new GameObject(s.name, false) { tag = s.tag, self = s.self };
			map[s] = g;
			foreach (Component c in s.comps) {
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.go = g;
				g.comps.Add(n);
				map[c] = n;
			}
			foreach (Transform k in s.transform.kids) {
				Transform kt = Shell(k.gameObject, map).transform;
				kt.parentTransform = g.transform;
				g.transform.kids.Add(kt);
			}
			return g;
		}

		static object Remap(object v, Dictionary<object, object> map)
		{
			object m;
			if (v == null || v is string) return v;
			if (map.TryGetValue(v, out m)) return m;
			Type t = v.GetType();
			if (v is Array) {
				Array a = (Array)((Array)v).Clone();
				if (a.Rank == 1 && !t.GetElementType().IsValueType)
					for (int i = 0; i < a.Length; i++) a.SetValue(Remap(a.GetValue(i), map), i);
				return a;
			}
			// Every listener is copied, and one aimed at an object of the original is aimed at its
			// copy; Unity's Instantiate copies only persistent listeners, not ones added with
			// AddListener.
			if (v is UnityEvent) {
				UnityEvent e = (UnityEvent)Activator.CreateInstance(t, true);
				foreach (UnityAction d in ((UnityEvent)v).calls)
					e.calls.Add(d.Target != null && map.TryGetValue(d.Target, out m) ? (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), m, d.Method) : d);
				return e;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				IList l = (IList)Activator.CreateInstance(t);
				foreach (object x in (IList)v) l.Add(Remap(x, map));
				return l;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>)) {
				IDictionary n = (IDictionary)Activator.CreateInstance(t);
				foreach (DictionaryEntry x in (IDictionary)v) n[x.Key] = Remap(x.Value, map);
				return n;
			}
			return v;
		}
	}
}
