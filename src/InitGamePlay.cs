/*
 * Builds the board for the current level and starts play. Awake loads the level and its mode.
 * Start lays out cells and pieces, activates the handler for that mode, counts locked pieces one
 * frame later, shows the mission popup and only then sets isPlay. CloneItem and AddToPool also
 * recycle piece objects per prefab, so effects and the fill share one store of instances.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using mellania;
using mellania.models;

public class InitGamePlay : MonoBehaviour
{
	public static InitGamePlay initGamePlay;
	public static readonly string ARCADE = "arcade";
	public static readonly string PUZZLE = "puzzle";
	public static readonly string CHALLENGE = "challenge";
	public static readonly string ACTION = "action";
	public static string GAME_MODE = ARCADE;
	public static Level levelConf;
	public static int row = Level.row;
	public static int col = Level.col;
	public static Vector3 iVector = new Vector3(1, 1, 1);
	public static readonly int PLATE_INDEX = 2;
	public static readonly int PLATEX2_INDEX = 3;
	public static readonly int CHOCOLATE_INDEX = 0;
	// Set by whoever loads GamePlay (the map, or the host's "play N").
	public static int currentLevel = 1;

	// 0 and 1 the checkered normal cell, then plate, double plate
	public GameObject[] cells;
	// six colours, tags "1".."6"
	public GameObject[] itemPrefabs;
	public GameObject[] boomPrefabs;
	public GameObject[] h_thunderPrefabs;
	public GameObject[] v_thunderPrefabs;
	public GameObject magicPrefab;
	public GameObject cookiePrefab;
	// plain, double
	public GameObject[] chocolatePrefabs;
	public GameObject clockPrefab;
	public GameObject coinPrefab;
	public GameObject animalPrefab;
	public string clockName = "clock";
	public string coinName = "coin";
	public string animalName = "animal";
	public float clockChance = 0.04f;
	public float coinChance = 0.04f;
	public float animalChance = 0.08f;

	public ArcadeHandler arcadeHandler;
	public PuzzleHandler puzzleHandler;
	public ChallengeHandler challengeHandler;
	public ActionHandler actionHandler;

	public float missionDropIn = 0.4f;
	public float missionStandBy = 1.2f;
	public float missionDropOut = 0.4f;

	private Dictionary<GameObject, List<GameObject>> pool = new Dictionary<GameObject, List<GameObject>>();
	/// <summary>
	/// Records which prefab each object made by CloneItem came from; only objects listed here go
	/// back into a pool list.
	/// </summary>
	private Dictionary<GameObject, GameObject> origin = new Dictionary<GameObject, GameObject>();

	void Awake()
	{
		initGamePlay = this;
		levelConf = Level.Load(currentLevel);
		GAME_MODE = levelConf.mode;
		GamePlayController.isPlay = false;
	}

	IEnumerator Start()
	{
		BuildBoard();
		if (GAME_MODE.Equals(ARCADE)) {
			arcadeHandler.gameObject.SetActive(true);
			arcadeHandler.InitArcadeConstraints();
		} else if (GAME_MODE.Equals(PUZZLE)) {
			puzzleHandler.gameObject.SetActive(true);
			puzzleHandler.InitPuzzleGameMode();
		} else if (GAME_MODE.Equals(CHALLENGE)) {
			challengeHandler.gameObject.SetActive(true);
			challengeHandler.InitChallengeConstraints();
		} else if (GAME_MODE.Equals(ACTION)) {
			actionHandler.gameObject.SetActive(true);
			actionHandler.InitChallengeConstraints();
		}
		// LockedController.Start zeroes the count in this first frame, so it is set after it.
		yield return null;
		int locks = 0;
		// A double chocolate takes two hits.
		foreach (Cookie item in ItemEventHandler.itemMatrix)
			locks += item.GetItemType() == Cookie.chocolatex2 ? 2 : item.IsLock() ? 1 : 0;
		// For example, three other locked pieces and two double chocolates give 3 + 2 × 2 = 7.
		LockedController.lockItemNumber = locks;
		// A board with no locks never lets pieces slide sideways in ItemEventHandler.Drop.
		ItemEventHandler.hasZiczac = locks > 0;
		yield return StartCoroutine(PopupController.popup.PopupMissionDlg(missionDropIn, missionStandBy, missionDropOut));
		GamePlayController.isPlay = true;
	}

	void BuildBoard()
	{
		Cell[,] cellMatrix = new Cell[row, col];
		Cookie[,] items = new Cookie[row, col];
		for (int r = 0; r < row; r++) {
			for (int c = 0; c < col; c++) {
				string code = levelConf.map[r, c] ?? Cell.normal;
				Vector3 pos = ItemHandler.LocalPosition(r, c);
				items[r, c] = ItemHandler.Empty(r, c);
				if (code.Equals(Cell.vacancy)) {
					cellMatrix[r, c] = new Cell(null, Cell.vacancy);
					continue;
				}
				// The double plate is tested before the plate, so a code matching both gets the
				// double plate. Normal cells alternate between cells[0] and cells[1]: for col 8,
				// [0, 0] gets 1, [0, 1] gets 0 and [1, 0] gets 0.
				if (code.Contains(Cell.platex2))
					cellMatrix[r, c] = new Cell(CreateCell(PLATEX2_INDEX, pos), Cell.platex2);
				else if (code.Contains(Cell.plate))
					cellMatrix[r, c] = new Cell(CreateCell(PLATE_INDEX, pos), Cell.plate);
				else
					cellMatrix[r, c] = new Cell(CreateCell((r * (col + 1) + c + 1) % 2, pos), Cell.normal);
				// "cc" is tested first because every code containing it also contains "c".
				if (code.Contains("cc"))
					items[r, c] = new Cookie(CloneItem(chocolatePrefabs[1], pos), Cookie.chocolatex2);
				else if (code.Contains("c"))
					items[r, c] = new Cookie(CloneItem(chocolatePrefabs[CHOCOLATE_INDEX], pos), Cookie.chocolate);
			}
		}
		CellEventHandler.cellMatrix = cellMatrix;
		// Cells are filled row by row, left to right, so the two cells to the left and the two
		// above already hold their final pieces.
		for (int r = 0; r < row; r++)
			for (int c = 0; c < col; c++)
				if (!cellMatrix[r, c].GetCellType().Equals(Cell.vacancy) && !items[r, c].IsLock()) {
					int colour;
					// A colour is drawn again while it would be a third in a row with the two left
					// neighbours, or a third in a column with the two above. At most two colours
					// are ruled out this way, so with three or more prefabs the loop ends.
					do {
						colour = Random.Range(0, itemPrefabs.Length);
					} while ((c >= 2 && SameTag(items[r, c - 1], colour) && SameTag(items[r, c - 2], colour))
						|| (r >= 2 && SameTag(items[r - 1, c], colour) && SameTag(items[r - 2, c], colour)));
					items[r, c] = CreateItem(colour, ItemHandler.LocalPosition(r, c));
				}
		ItemEventHandler.itemMatrix = items;
		// A board with no lines may still have no possible swap; Reshuffle then rearranges it.
		if (ItemHandler.FindMove(items) == null)
			ItemEventHandler.Reshuffle(items);
	}

	bool SameTag(Cookie item, int colour)
	{
		return item.GetGameObjectTagName() == itemPrefabs[colour].tag;
	}

	// A new plain piece of the colour (random when below 0), maybe carrying a decoration.
	public Cookie CreateItem(int colour, Vector3 pos)
	{
		if (colour < 0)
			colour = Random.Range(0, itemPrefabs.Length);
		GameObject obj = CloneItem(itemPrefabs[colour], pos);
		bool timed = !GAME_MODE.Equals(PUZZLE);
		bool animals = GAME_MODE.Equals(CHALLENGE) || GAME_MODE.Equals(ACTION);
		// Each decoration has its own draw and at most one is added. With the default chances a
		// timed game gives clock 0.04 and coin 0.96 × 0.04 = 0.0384; challenge or action adds an
		// animal at about 0.96 × 0.96 × 0.08 ≈ 0.074.
		if (timed && clockPrefab != null && Random.value < clockChance)
			Decorate(obj, clockPrefab, clockName);
		else if (coinPrefab != null && Random.value < coinChance)
			Decorate(obj, coinPrefab, coinName);
		else if (animals && animalPrefab != null && Random.value < animalChance)
			Decorate(obj, animalPrefab, animalName);
		return new Cookie(obj, Cookie.normal);
	}

	void Decorate(GameObject obj, GameObject prefab, string name)
	{
		GameObject d = Instantiate(prefab);
		d.name = name;
		d.transform.SetParent(obj.transform, false);
		d.transform.localPosition = Vector3.zero;
	}

	public GameObject CreateCell(int index, Vector3 localPos)
	{
		GameObject obj = Instantiate(cells[index]);
		obj.transform.SetParent(transform, false);
		obj.transform.localPosition = localPos;
		return obj;
	}

	// A copy of the prefab at localPos under the board, reusing a pooled one when there is one.
	public GameObject CloneItem(GameObject prefab, Vector3 localPos)
	{
		GameObject obj = null;
		List<GameObject> list;
		if (pool.TryGetValue(prefab, out list)) {
			// Entries whose object was destroyed while pooled compare equal to null and are
			// skipped.
			while (list.Count > 0 && obj == null) {
				obj = list[list.Count - 1];
				list.RemoveAt(list.Count - 1);
			}
		}
		if (obj == null) {
			obj = Instantiate(prefab);
			obj.name = prefab.name;
			origin[obj] = prefab;
			obj.transform.SetParent(transform, false);
		}
		obj.transform.localPosition = localPos;
		// Position, scale, renderer and sorting order are reset because effects such as
		// ExplodedMagic scale pieces or switch their renderer off before pooling them.
		obj.transform.localScale = prefab.transform.localScale;
		if (obj.renderer != null) {
			obj.renderer.enabled = true;
			obj.renderer.sortingOrder = prefab.renderer.sortingOrder;
		}
		obj.SetActive(true);
		return obj;
	}

	// Hides the object and keeps it for CloneItem; decorations are dropped.
	public void AddToPool(GameObject obj)
	{
		if (obj == null)
			return;
		foreach (string name in new string[] {clockName, coinName, animalName}) {
			GameObject d = Common.GetChildGameObjectByName(obj, name);
			if (d != null) {
				// Destroy only takes effect at the end of the frame, so the child is renamed
				// first. Otherwise a same-frame lookup by name, for example on this object reused
				// at once, would still find it.
				d.name = "";
				Destroy(d);
			}
		}
		obj.SetActive(false);
		GameObject prefab;
		if (origin.TryGetValue(obj, out prefab)) {
			if (!pool.ContainsKey(prefab))
				pool[prefab] = new List<GameObject>();
			// Without this check, an object pooled twice would sit in the list twice and be handed
			// to two callers.
			if (!pool[prefab].Contains(obj))
				pool[prefab].Add(obj);
		}
	}
}
