/*
 * Builds the one-line mission text for the current level and writes it to a UI label. The text
 * depends on the game mode, the level config and the mode handlers' static counts. Other scripts
 * reach this component through the static instance that Awake sets.
 */
using UnityEngine;
using UnityEngine.UI;
using mellania.models;

public class MissionUI : MonoBehaviour
{
	public static MissionUI missionUI;
	public Text missionTxt;

	void Awake()
	{
		missionUI = this;
	}

	// Writes the level's goal from the mode handlers.
	public void InitMissionUI()
	{
		Level conf = InitGamePlay.levelConf;
		string mode = InitGamePlay.GAME_MODE;
		string text;
		if (mode.Equals(InitGamePlay.ARCADE)) {
			text = "Clear " + ArcadeHandler.GetNumberPlate() + " plates and collect " + ArcadeHandler.GetNumberMellaNia()
				+ " star cookies in " + conf.time + " seconds";
		} else if (mode.Equals(InitGamePlay.PUZZLE)) {
			text = "Collect";
			// Pairs each target with its type and stops at the shorter array; e.g. targets {10,5}
			// and types {a,b} give "Collect 10 x a 5 x b in N moves".
			for (int i = 0; i < conf.collectType.Length && i < conf.collectTarget.Length; i++)
				text += " " + conf.collectTarget[i] + " x " + conf.collectType[i];
			text += " in " + PuzzleHandler.GetNumberMove() + " moves";
		} else {
			// Every mode other than arcade and puzzle gets this text.
			text = "Catch as many animals as you can in " + conf.time + " seconds";
		}
		missionTxt.text = "Level " + conf.level + ": " + text;
	}
}
