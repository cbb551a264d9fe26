/*
 * A board piece: wraps its GameObject together with a type string taken from the constants below,
 * selection and held flags, and a cached local position. Both chocolate types count as locked. A
 * piece can be eaten only when it has an object, is not locked and is not of the cookie type.
 */
using UnityEngine;

namespace mellania.models
{
	public class Cookie
	{
		public const string normal = "normal";
		public const string chocolate = "chocolate";
		public const string chocolatex2 = "chocolatex2";
		public const string boom = "boom";
		public const string h_thunder = "h_thunder";
		public const string v_thunder = "v_thunder";
		public const string cookie = "cookie";
		public const string magic = "magic";

		private GameObject gameObject;
		private string itemType;
		private bool selected;
		private bool disabled;
		private Vector3 localPosition;

		public Cookie(GameObject obj, string type)
		{
			gameObject = obj;
			itemType = type;
			if (obj != null)
				localPosition = obj.transform.localPosition;
		}

		public GameObject GetGameObject() { return gameObject; }
		public string GetItemType() { return itemType; }
		public void SetItemType(string type) { itemType = type; }
		public bool GetSelected() { return selected; }
		public void SetSelected(bool val) { selected = val; }
		// Held by an effect: the player cannot pick it.
		public void DisableSelect(bool val) { disabled = val; }
		public bool GetDisableSelect() { return disabled; }
		public Vector3 GetLocalPostion() { return localPosition; }
		public void SetLocalPostion(Vector3 pos) { localPosition = pos; }

		public string GetGameObjectTagName()
		{
			return gameObject != null ? gameObject.tag : "";
		}

		public bool IsLock()
		{
			return itemType == chocolate || itemType == chocolatex2;
		}

		public bool GetCanEat()
		{
			return gameObject != null && !IsLock() && itemType != cookie;
		}
	}
}
