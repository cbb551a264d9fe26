/*
 * Keeps one music player alive across scene loads and loops the home track when home is reached,
 * unless music was switched off.
 */
using UnityEngine;

public class MusicController : MonoBehaviour {

	public static MusicController music;

	public AudioSource audioSource;
	public AudioClip homeMusic;

	private bool isMusicOn = true;

	/// <summary>
	/// A later copy destroys its own object, so the first instance keeps playing.
	/// </summary>
	void Awake () {
		if (music == null) {
			music = this;
			DontDestroyOnLoad (gameObject);
		} else if (music != this)
			Destroy (gameObject);
	}

	/// <summary>
	/// Only lifts the block; nothing sounds until the next PlayOnHome.
	/// </summary>
	public void MusicOn () {
		isMusicOn = true;
	}

	public void MusicOff () {
		isMusicOn = false;
		audioSource.Stop ();
	}

	public void PlayOnHome () {
		// Coming back home keeps the music going rather than restarting it.
		if (isMusicOn && !audioSource.isPlaying) {
			audioSource.clip = homeMusic;
			audioSource.loop = true;
			audioSource.Play ();
		}
	}
}
