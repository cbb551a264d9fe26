// Stand-in for the Unity engine: objects, game objects, components, transforms, behaviours, coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		string nm;
		internal bool dead;
		public virtual string name { get { return nm; } set { nm = value; } }
		public static bool operator ==(Object a, Object b)
		{
			bool an = (object)a == null || a.dead, bn = (object)b == null || b.dead;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o == null ? dead : ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Clone(original, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, null); }
		public static void Destroy(Object obj, float t = 0) { if ((object)obj != null) Engine.destroys.Add(new KeyValuePair<Object, double>(obj, Time.t + t)); }
		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject g = obj as GameObject ?? (obj as Component)?.gameObject;
			if ((object)g != null) g.transform.root.gameObject.keep = true;
		}
	}

	public class GameObject : Object
	{
		internal List<Component> comps = new List<Component>();
		internal bool keep, self = true;
		public string tag = "Untagged";
		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool withTransform)
		{
			this.name = name;
			Engine.objects.Add(this);
			if (withTransform) AddComponent<Transform>();
		}
		public Transform transform { get { return (Transform)comps[0]; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public bool activeSelf { get { return self; } }
		public bool activeInHierarchy { get { return self && !dead && ((object)transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public void SetActive(bool value)
		{
			if (self == value) return;
			bool was = activeInHierarchy;
			self = value;
			Engine.Changed(this, was);
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type t)
		{
			Component c = (Component)Activator.CreateInstance(t, true);
			c.go = this;
			if (c is Transform && comps.Count > 0) {
				Transform old = transform;
				((Transform)c).Take(old);
				old.dead = true;
				comps[0] = c;
				return c;
			}
			comps.Add(c);
			if (c is MonoBehaviour && activeInHierarchy) Engine.Enable((MonoBehaviour)c);
			return c;
		}
		public T GetComponent<T>() { foreach (Component c in comps) if (c is T) return (T)(object)c; return default(T); }
		public T[] GetComponents<T>() { List<T> l = new List<T>(); foreach (Component c in comps) if (c is T) l.Add((T)(object)c); return l.ToArray(); }
		public void SendMessageUpwards(string method, object arg = null)
		{
			bool got = false;
			for (Transform t = transform; (object)t != null; t = t.parent) {
				if (!t.gameObject.activeInHierarchy) continue;
				foreach (Component c in t.gameObject.comps.ToArray())
					if (c is MonoBehaviour && Engine.Call((MonoBehaviour)c, method, arg, true)) got = true;
			}
			if (!got) Debug.LogError("SendMessage " + method + " has no receiver!");
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public Renderer renderer { get { return go.renderer; } }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public void SendMessageUpwards(string method, object arg = null) { go.SendMessageUpwards(method, arg); }
	}

	public class Transform : Component
	{
		internal Transform parentTransform;
		internal List<Transform> kids = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Vector3 localEulerAngles;
		internal void Take(Transform o)
		{
			parentTransform = o.parentTransform; kids = o.kids; localPosition = o.localPosition; localScale = o.localScale; localEulerAngles = o.localEulerAngles;
			if ((object)parentTransform != null) parentTransform.kids[parentTransform.kids.IndexOf(o)] = this;
			foreach (Transform k in kids) k.parentTransform = this;
		}
		public Transform parent { get { return parentTransform; } }
		public Transform root { get { return (object)parentTransform == null ? this : parentTransform.root; } }
		/// <summary>
		/// World position here is the parent's position plus localPosition, ignoring the rotation
		/// and scale of the parents, which Unity's Transform applies.
		/// </summary>
		public Vector3 position
		{
			get { return (object)parentTransform == null ? localPosition : parentTransform.position + localPosition; }
			set { localPosition = (object)parentTransform == null ? value : value - parentTransform.position; }
		}
		/// <summary>
		/// Only z turns the transform; x and y are ignored, unlike Unity.
		/// </summary>
		public void Rotate(float x, float y, float z) { localEulerAngles.z = Mathf.Repeat(localEulerAngles.z + z, 360); }
		public void SetParent(Transform p, bool worldPositionStays = true)
		{
			bool was = gameObject.activeInHierarchy;
			Vector3 pos = position;
			if ((object)parentTransform != null) parentTransform.kids.Remove(this);
			parentTransform = p;
			if ((object)p != null) p.kids.Add(this);
			if (worldPositionStays) position = pos;
			Engine.Changed(gameObject, was);
		}
		public int childCount { get { return kids.Count; } }
		public Transform GetChild(int i) { return kids[i]; }
	}

	public class RectTransform : Transform
	{
		/// <summary>
		/// anchoredPosition is just localPosition's x and y here; in Unity it is measured from the
		/// anchors and depends on the pivot.
		/// </summary>
		public Vector2 anchoredPosition
		{
			get { return localPosition; }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}
	}

	public class Behaviour : Component
	{
		bool en = true;
		public bool enabled
		{
			get { return en; }
			set
			{
				if (en == value) return;
				en = value;
				MonoBehaviour b = this as MonoBehaviour;
				if ((object)b != null && b.awoken && go.activeInHierarchy && !Engine.building) {
					if (value) Engine.Enable(b);
					else Engine.Call(b, "OnDisable");
				}
			}
		}
	}

	public class YieldInstruction { }

	public class WaitForSeconds : YieldInstruction
	{
		internal float s;
		public WaitForSeconds(float seconds) { s = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal IEnumerator it;
		internal MonoBehaviour owner;
		internal bool done;
		internal int frame;
		internal double until;
		internal Coroutine wait;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		internal List<Coroutine> coroutines = new List<Coroutine>();
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!go.activeInHierarchy || dead) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { it = routine, owner = this };
			coroutines.Add(c);
			Engine.coroutines.Add(c);
			Engine.Step(c);
			return c;
		}
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in coroutines.ToArray())
				if (c.it.GetType().Name.StartsWith("<" + methodName + ">")) Stop(c);
		}
		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in coroutines.ToArray())
				if (c.it == routine) Stop(c);
		}
		public void StopAllCoroutines() { foreach (Coroutine c in coroutines.ToArray()) Stop(c); }
		void Stop(Coroutine c) { c.done = true; coroutines.Remove(c); }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public int sortingOrder;
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class MeshRenderer : Renderer { }

	public class ParticleSystem : Component { }

	public class Animator : Behaviour
	{
		Dictionary<string, bool> bools = new Dictionary<string, bool>();
		public void SetBool(string name, bool value) { bools[name] = value; }
		public bool GetBool(string name) { bool v; return bools.TryGetValue(name, out v) && v; }
	}

	public class Collider2D : Behaviour { }

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1, 1);
	}

	public class Camera : Behaviour
	{
		/// <summary>
		/// main is one fixed Camera on no GameObject, unlike Unity, which finds the enabled camera
		/// tagged MainCamera; ScreenToWorldPoint returns its input, so screen and world positions
		/// are the same here.
		/// </summary>
		public static Camera main { get; } = new Camera();
		public Vector3 ScreenToWorldPoint(Vector3 p) { return p; }
	}

	public class AudioClip : Object
	{
		public AudioClip(string name = "clip") { this.name = name; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// No sound is made; the clip name goes into Engine.Sounds. isPlaying stays true until
		/// Stop, even for a clip that does not loop, unlike Unity, where it turns false when the
		/// clip ends.
		/// </summary>
		public void Play() { isPlaying = Record(clip); }
		public void Stop() { isPlaying = false; }
		/// <summary>
		/// volumeScale is ignored here.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale = 1) { Record(clip); }
		bool Record(AudioClip c)
		{
			if ((object)c == null || !enabled || !gameObject.activeInHierarchy) return false;
			Engine.Sounds.Add(c.name);
			return true;
		}
	}
}
