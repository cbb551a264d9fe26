/*
 * Declares a startup status key and two status values; the class holds no behaviour.
 */
using UnityEngine;

public class MenuController : MonoBehaviour {
	public const string STARTUP_APP_STATUS_KEY = "STARTUP_APP_STATUS_KEY";
	public const string STARTUP_APP_STATUS_NONE = "none";
	public const string STARTUP_APP_STATUS_FIRST = "first";
}
