/*
 * Static coroutine and hierarchy helpers. The three tweens share one Tween routine, which lerps
 * whichever transform property its getter and setter pick. There is also a sprite fade, a
 * recursive child lookup by name and a recursive renderer toggle. The coroutines only advance when
 * started with StartCoroutine on some MonoBehaviour.
 */
using UnityEngine;
using System.Collections;

namespace mellania
{
	public static class Common
	{
		// Each takes obj's world position, local position or local scale to target over duration seconds,
		// ending within epsilon of it, or early when the object is gone.
		public static IEnumerator MoveObject(GameObject obj, Vector3 target, float duration, float epsilon)
		{
			return Tween(obj, target, duration, epsilon, t => t.position, (t, v) => t.position = v);
		}

		public static IEnumerator MoveLocalObject(GameObject obj, Vector3 target, float duration, float epsilon)
		{
			return Tween(obj, target, duration, epsilon, t => t.localPosition, (t, v) => t.localPosition = v);
		}

		public static IEnumerator ScaleLocalObject(GameObject obj, Vector3 target, float duration, float epsilon)
		{
			return Tween(obj, target, duration, epsilon, t => t.localScale, (t, v) => t.localScale = v);
		}

		static IEnumerator Tween(GameObject obj, Vector3 target, float duration, float epsilon,
			System.Func<Transform, Vector3> get, System.Action<Transform, Vector3> set)
		{
			if (obj == null)
				yield break;
			// The start value is read when the coroutine first runs, not when it is created.
			Vector3 start = get(obj.transform);
			float t = 0;
			while (obj != null) {
				t += Time.deltaTime;
				// A duration of zero or less jumps straight to the target; e.g. duration 0.5 with
				// 0.1 s elapsed gives k=0.2.
				float k = duration > 0 ? Mathf.Clamp01(t / duration) : 1;
				Vector3 p = Vector3.Lerp(start, target, k);
				// Snaps to the exact target once it is close enough or time is up, so the check
				// below can end the loop.
				if (k >= 1 || Vector3.Distance(p, target) < epsilon)
					p = target;
				set(obj.transform, p);
				if (p == target)
					yield break;
				yield return null;
			}
		}

		public static IEnumerator FadeOut(SpriteRenderer spr, float alpha, float duration)
		{
			float t = 0;
			// Stops early if the renderer is destroyed; a duration of zero or less leaves the
			// colour unchanged.
			while (spr != null && t < duration) {
				t += Time.deltaTime;
				Color c = spr.color;
				// Alpha runs from the given alpha down to 0, whatever the sprite's alpha was
				// before.
				spr.color = new Color(c.r, c.g, c.b, Mathf.Lerp(alpha, 0, Mathf.Clamp01(t / duration)));
				yield return null;
			}
		}

		// Any descendant with the name, else null.
		public static GameObject GetChildGameObjectByName(GameObject obj, string name)
		{
			if (obj == null)
				return null;
			// Depth-first: a child's whole subtree is searched before its next sibling, and the
			// first match in that order wins.
			for (int i = 0; i < obj.transform.childCount; i++) {
				GameObject child = obj.transform.GetChild(i).gameObject;
				if (child.name == name)
					return child;
				GameObject found = GetChildGameObjectByName(child, name);
				if (found != null)
					return found;
			}
			return null;
		}

		public static void SetRendererAllChild(GameObject obj, bool val)
		{
			if (obj == null)
				return;
			if (obj.renderer != null)
				obj.renderer.enabled = val;
			for (int i = 0; i < obj.transform.childCount; i++)
				SetRendererAllChild(obj.transform.GetChild(i).gameObject, val);
		}

		public static Transform[] GetTransformsOfChilds(GameObject obj)
		{
			// Direct children only, in sibling order.
			Transform[] ts = new Transform[obj.transform.childCount];
			for (int i = 0; i < ts.Length; i++)
				ts[i] = obj.transform.GetChild(i);
			return ts;
		}
	}
}
