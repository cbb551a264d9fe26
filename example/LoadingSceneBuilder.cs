// Builds the Loading scene: the persistent sound, music and loading singletons, then LoadingScene goes Home.
using System.Reflection;
using UnityEngine;

static class LoadingSceneBuilder
{
	public static void Build()
	{
		SoundController sound = Kit.Add<SoundController>("SoundController");
		sound.audioSource = sound.gameObject.AddComponent<AudioSource>();
		Clips(sound);
		MusicController music = Kit.Add<MusicController>("MusicController");
		music.audioSource = music.gameObject.AddComponent<AudioSource>();
		Clips(music);
		// The loading top rides on the persistent LoadingHandler object.
		LoadingHandler loading = Kit.Add<LoadingHandler>("LoadingHandler");
		LoadingTopController top = Kit.Add<LoadingTopController>("LoadingTop", loading.gameObject);
		top.spiders = Kit.Sprite("loadingTopDlg", top.gameObject);
		top.spiders.SetActive(false);
		Kit.Add<LoadingScene>("LoadingScene");
	}

	// Each clip slot gets a clip named after it, standing in for the sound file.
	static void Clips(MonoBehaviour b)
	{
		foreach (FieldInfo f in b.GetType().GetFields())
			if (f.FieldType == typeof(AudioClip))
				f.SetValue(b, new AudioClip(f.Name));
	}
}
