/// <summary>
/// Names the keys for the music and sound settings and their off value.
/// </summary>
public static class AudioSetting {
	public const string MUSIC = "MUSIC";
	public const string SOUND = "SOUND";
	public const string OFF_STATE = "OFF";
}
