/*
 * Holds shared PlayerPrefs keys, event category names and item prices, plus a static action
 * reference that each Awake overwrites.
 */
using Configurations;
using UnityEngine;

public class CoinManager : MonoBehaviour
{
	/// <summary>
	/// An app's install url is appended to this prefix to form its PlayerPrefs key, which
	/// InstallNow sets to 1.
	/// </summary>
	public const string KEY_INSTALL = "installed-";

	public static CoinManager action;

	public static string KEY_RATE = "KEY_RATE";

	public const string GETFREECOIN_CATELORY = "get-free-coin-event";

	public Configurations.State gameState;

	public const string SHOP_CATELORY = "shop-event";

	public const int FREECOIN_RATING = 5;

	public const string KEY_COIN = "coin";
	
	public const float POPUP_DELAY_TIME = 1f;
	
	public const string POPUP_HIDE_ANIMATION = "HideCoinPopup";
	
	public const string POPUP_SHOW_ANIMATION = "OpenCoinPopup";
	
	public static string[] KEYITEM = new string[]{"rainbow", "superaim", "superswap", "dragonegg"};

	public static int FREECOIN_INSTALL_APP = 5;

	public static int FREECOIN_WATCH_VIDEO = 5;

	public const int COST_RAINBOW = 50;

	public const int COST_SUPERAIM = 50;

	public const int COST_SUPERSWAP = 50;

	public const int COST_DRAGONEGG = 50;

	void Awake ()
	{
		action = this;
	}
}
