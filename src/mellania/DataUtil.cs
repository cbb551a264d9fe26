/*
 * Persists a GameState and a Cart between sessions, either in Unity's PlayerPrefs or in a file
 * under the persistent data path. GameState is written with BinaryFormatter, either as a Base64
 * string under the key "MetaData" or as raw bytes in PlayerData.dat. The load methods replace the
 * caller's reference only when stored data exists and reads back. A Cart is kept as four
 * comma-separated integers under a key the caller chooses.
 */
using UnityEngine;
using System;
//***for binary formatter
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using mellania.models;

namespace mellania
{
	public class DataUtil
	{
		public DataUtil ()
		{
		}

		/// Save Meta Data
		///
		/// Saves the game to player prefs.
		///
		/// <param name="gameState">Game state.</param>
		public static void SaveGameToPlayerPref (GameState gameState)
		{
			UnityEngine.Debug.Log ("SaveGameToPlayerPref");
			try {
				BinaryFormatter bFormatter = new BinaryFormatter ();
				MemoryStream ms = new MemoryStream ();
				bFormatter.Serialize (ms, gameState);
				PlayerPrefs.SetString ("MetaData", Convert.ToBase64String (ms.GetBuffer ()));
			} catch (Exception ex) {
				Debug.LogError ("SaveDataException :" + ex.ToString ());
			}
		}

		/// Load Meta Data from Player prefs
		///
		/// Loads the game from player prefs.
		///
		/// <param name="gameState">Game state.</param>
		public static void LoadGameFromPlayerPref (ref GameState gameState)
		{
			Debug.Log ("LoadGameFromPlayerPref");
			// The literal "null" default marks a missing key, so when nothing was saved the
			// caller's gameState keeps the value passed in.
			string metaData = PlayerPrefs.GetString ("MetaData", "null");
			if (!metaData.Equals ("null")) {
				try {
					BinaryFormatter bFormatter = new BinaryFormatter ();
					MemoryStream ms = new MemoryStream (Convert.FromBase64String (metaData));
					// If decoding or the cast fails, the error is only logged and gameState is
					// left unchanged.
					gameState = (GameState)bFormatter.Deserialize (ms);					
				} catch (Exception ex) {
					Debug.LogError ("MetaData read error :" + ex.ToString ());
				}
			}
		}

		public static void SaveGameToFile (GameState gameState)
		{
			BinaryFormatter bFormatter = new BinaryFormatter ();
			// FileMode.Create overwrites any earlier save file.
			FileStream fs = new FileStream (Application.persistentDataPath + "/PlayerData.dat", FileMode.Create, FileAccess.Write);
			bFormatter.Serialize (fs, gameState);				
			fs.Close ();
		}
	
		public static void LoadGameFromFile (ref GameState gameState)
		{
			if (File.Exists (Application.persistentDataPath + "/PlayerData.dat")) {
				BinaryFormatter bFormatter = new BinaryFormatter ();
				FileStream fs = File.Open (Application.persistentDataPath + "/PlayerData.dat", FileMode.Open, FileAccess.Read);
				try {
					gameState = (GameState)bFormatter.Deserialize (fs);
				} finally {
					fs.Close ();
				}
			}
		}

		public static void SaveData (string key,string val)
		{
			if (key != null && key != string.Empty && val != null) {
				PlayerPrefs.SetString (key, val);
			}
		}

		public static string GetData(string key)
		{
			if (key != null && key != string.Empty) {
				// A key that was never set gives PlayerPrefs' default empty string, the same
				// result as an empty key.
				return PlayerPrefs.GetString(key);
			}
			return string.Empty;
		}

		public static void SaveCartToPlayerPref(string key,Cart cart)
		{
			try {
				if (cart != null) {
					// The order coin, spider, popcorn, cookie must match the indices read in
					// LoadCartFromPlayerPref. For example, 5 coins, 0 spiders, 2 popcorn and 1
					// cookie are stored as "5,0,2,1".
					String cartData = cart.coin + "," + cart.spider + "," + cart.popcorn + "," + cart.cookie;
					PlayerPrefs.SetString(key, cartData);
				}
			} catch (Exception ex) {
				Debug.LogError ("SaveDataException :" + ex.ToString ());
			}
		}

		public static Cart LoadCartFromPlayerPref(string key)
		{
			Debug.Log ("LoadCartFromPlayerPref");
			Cart cart = new Cart ();
			string cartData = PlayerPrefs.GetString (key, "null");
			if (!cartData.Equals ("null")) {
				try {
					string[] split = cartData.Split(',');
					// With fewer than four parts the new Cart keeps its defaults. A part that is
					// not an integer makes int.Parse throw, and fields already parsed before it
					// keep their new values.
					if(split.Length >= 4){
						cart.coin = int.Parse(split[0]);
						cart.spider = int.Parse(split[1]);
						cart.popcorn = int.Parse(split[2]);
						cart.cookie = int.Parse(split[3]);
					}
				} catch (Exception ex) {
					Debug.LogError ("MetaData read error :" + ex.ToString ());
				}
			}
			return cart;
		}
	}
}
