/*
 * On start, picks the top bar background from GAME_MODE: sprite 0 for arcade, sprite 1 for puzzle.
 * Any other mode keeps the Image's current sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class TopbarController : MonoBehaviour {

	public Sprite[] topbarBgSources;

	public Image topbarBg;

	// Use this for initialization
	void Start () {
		SetTopbarBg();
	}

	void SetTopbarBg() {
		if(InitGamePlay.GAME_MODE.Equals(InitGamePlay.ARCADE)) {
			topbarBg.sprite = topbarBgSources[0];
		} else if(InitGamePlay.GAME_MODE.Equals(InitGamePlay.PUZZLE)) {
			topbarBg.sprite = topbarBgSources[1];
		} 
	}
}
