// Scene-building helpers (the editor's part): named objects, sprites, labels, buttons, prefabs.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public static class Kit
{
	// The Images a scene fills as bars (the editor's Filled type), listed by `show`.
	public static readonly List<Image> Bars = new List<Image>();

	/// <summary>
	/// Records the image in Bars and returns it unchanged, so it can wrap a creation call.
	/// </summary>
	public static Image Bar(Image i)
	{
		Bars.Add(i);
		return i;
	}

	public static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.SetParent(parent.transform, false);
		go.transform.localPosition = new Vector3(x, y, 0);
		return go;
	}

	public static T Add<T>(string name, GameObject parent = null, float x = 0, float y = 0) where T : Component
	{
		return Obj(name, parent, x, y).AddComponent<T>();
	}

	public static GameObject Sprite(string name, GameObject parent = null, float x = 0, float y = 0)
	{
		GameObject go = Obj(name, parent, x, y);
		go.AddComponent<SpriteRenderer>();
		return go;
	}

	/// <summary>
	/// The text defaults to "", and `show` skips empty labels.
	/// </summary>
	public static Text Label(string name, GameObject parent, string text = "")
	{
		Text t = Add<Text>(name, parent);
		t.text = text;
		return t;
	}

	/// <summary>
	/// A button is an Image plus a Button with a child label named "Text". A null onClick leaves
	/// the button without a listener.
	/// </summary>
	public static Button Btn(string name, GameObject parent, UnityAction onClick)
	{
		GameObject go = Obj(name, parent);
		go.AddComponent<Image>();
		Button b = go.AddComponent<Button>();
		if (onClick != null)
			b.onClick.AddListener(onClick);
		Label("Text", go);
		return b;
	}

	public static GameObject Prefab(string name)
	{
		// Engine.Prefab takes the fresh object. Scene code fills the returned object with children
		// and components afterwards.
		return Engine.Prefab(new GameObject(name));
	}
}
