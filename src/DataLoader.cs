using UnityEngine;

public class DataLoader : MonoBehaviour {
	// Set when leaving a level for the map, for the map to act on.
	public static bool hasPopup;
}
