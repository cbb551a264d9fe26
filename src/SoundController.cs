/*
 * Plays named sound effects through one AudioSource and is kept as a single instance across
 * scenes. Each public method plays its clip as a one-shot, unless sound is switched off or the
 * clip is unassigned.
 */
using UnityEngine;

public class SoundController : MonoBehaviour {

	public static SoundController sound;

	public AudioSource audioSource;

	public AudioClip click, getCoin, getCookie, getTime, catchAnimal, hammer, exlodedThunder, firePointerMove, firePointerTime,
		resolveImpediment, notifyGood, notifyAwesome, notifyPerfect, notifyMagicTime, notifyCompleteTarget,
		notifyCompleteTargetVoice, levelComplete, levelCompleteVoice, levelFail, levelFailVoice;

	/// <summary>
	/// Kept only in this field and never saved, so every new instance starts with sound on.
	/// </summary>
	private bool isSoundOn = true;

	void Awake () {
		// Keeps one instance across scenes and destroys duplicates.
		if (sound == null) {
			sound = this;
			DontDestroyOnLoad (gameObject);
		} else if (sound != this)
			Destroy (gameObject);
	}

	private void Play (AudioClip clip) {
		// PlayOneShot lets clips overlap on the one source instead of cutting off a clip that is
		// already playing; an unassigned clip is skipped without a sound.
		if (isSoundOn && clip != null)
			audioSource.PlayOneShot (clip);
	}

	public void SoundOn () { isSoundOn = true; }
	public void SoundOff () { isSoundOn = false; }

	/// <summary>
	/// Each method below passes its matching clip field to Play, so all of them obey the on/off
	/// switch.
	/// </summary>
	public void Click () { Play (click); }
	public void GetCoin () { Play (getCoin); }
	public void GetCookie () { Play (getCookie); }
	public void GetTime () { Play (getTime); }
	public void CatchAnimal () { Play (catchAnimal); }
	public void Hammer () { Play (hammer); }
	public void ExlodedThunder () { Play (exlodedThunder); }
	public void FirePointerMove () { Play (firePointerMove); }
	public void FirePointerTime () { Play (firePointerTime); }
	public void ResolveImpediment () { Play (resolveImpediment); }
	public void NotifyGood () { Play (notifyGood); }
	public void NotifyAwesome () { Play (notifyAwesome); }
	public void NotifyPerfect () { Play (notifyPerfect); }
	public void NotifyMagicTime () { Play (notifyMagicTime); }
	public void NotifyCompleteTarget () { Play (notifyCompleteTarget); }
	public void NotifyCompleteTargetVoice () { Play (notifyCompleteTargetVoice); }
	public void LevelComplete () { Play (levelComplete); }
	public void LevelCompleteVoice () { Play (levelCompleteVoice); }
	public void LevelFail () { Play (levelFail); }
	public void LevelFailVoice () { Play (levelFailVoice); }
}
