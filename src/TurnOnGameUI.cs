using FenvaVel.Unity;
using Squid;
using UnityEngine;

/// <summary>
/// This work is done in Awake, so the GUI exists and instantiationDone is set before any Start
/// runs.
/// </summary>
public class TurnOnGameUI : MonoBehaviour {
	// Use this for initialization
	void Awake () {
		// Spawn GUI
		GameObject guiObj = Instantiate(Resources.Load("GameUI/Game UI")) as GameObject;
		
		// Turn off root tutorial objects if they're on for some reason
		GameObject gameflowObj = GameObject.Find("GameFlow");
		// This needs a scene object named GameFlow that has a GameFlow component with tutorialRoot
		// set.
		GameFlow gameflow = GameObjUtil.GetComponent<GameFlow>(gameflowObj);
		GameObject tutorialRoot = gameflow.tutorialRoot;
		foreach (Transform child in tutorialRoot.transform)
		{	
			child.gameObject.SetActive(false);
		}
		
		FunGame.instantiationDone = true;
	}
	
	// Update is called once per frame
	void Update () {
	}
}
