using UnityEngine;

namespace mellania.models
{
	public class Cell
	{
		// Level map codes; ArcadeHandler counts with Contains, so no code contains another.
		public const string normal = "N";
		public const string plate = "P";
		public const string platex2 = "D";
		public const string vacancy = "X";

		private GameObject gameObject;
		private string cellType;

		public Cell(GameObject obj, string type)
		{
			gameObject = obj;
			cellType = type;
		}

		public GameObject GetGameObject() { return gameObject; }
		public string GetCellType() { return cellType; }
		public void SetCellType(string type) { cellType = type; }
	}
}
