using UnityEngine;

namespace mellania.models
{
	/// Level file (Resources/Levels/N.txt): "key value" lines (level, mode, time, move, starCookie,
	/// collectType Type1,Type3, collectTarget 10,8), then "map" and one line per row of space-separated
	/// cell codes: N normal, P plate, D double plate, X vacancy; a suffix c is chocolate, cc double chocolate.
	public class Level
	{
		public static int row = 9;
		public static int col = 8;

		public int level;
		public string mode = "arcade";
		public int time;
		public int move;
		public int starCookie;
		public string[,] map = new string[row, col];
		public string[] collectType = new string[0];
		public int[] collectTarget = new int[0];

		public static Level Load(int number)
		{
			TextAsset asset = Resources.Load<TextAsset>("Levels/" + number);
			if (asset == null) {
				Debug.LogError("Level " + number + " not found");
				return null;
			}
			return Parse(asset.text);
		}

		static Level Parse(string text)
		{
			Level conf = new Level();
			string[] lines = text.Replace("\r", "").Split('\n');
			int r = -1;
			foreach (string line in lines) {
				string[] parts = line.Trim().Split(new char[] {' ', '\t'}, System.StringSplitOptions.RemoveEmptyEntries);
				if (parts.Length == 0)
					continue;
				if (r >= 0) {
					if (r < row)
						for (int c = 0; c < col; c++)
							conf.map[r, c] = c < parts.Length ? parts[c] : Cell.vacancy;
					r++;
					continue;
				}
				string val = parts.Length > 1 ? parts[1] : "";
				switch (parts[0]) {
				case "level": conf.level = int.Parse(val); break;
				case "mode": conf.mode = val; break;
				case "time": conf.time = int.Parse(val); break;
				case "move": conf.move = int.Parse(val); break;
				case "starCookie": conf.starCookie = int.Parse(val); break;
				case "collectType": conf.collectType = val.Length > 0 ? val.Split(',') : new string[0]; break;
				case "collectTarget": conf.collectTarget = val.Length > 0 ? System.Array.ConvertAll(val.Split(','), int.Parse) : new int[0]; break;
				case "map": r = 0; break;
				}
			}
			return conf;
		}
	}
}
