/*
 * A trigger checkpoint that streams in the next area. Entering it nearly freezes time and shows
 * the load screen. It then instantiates each encounter prefab under a shared parent, one per
 * frame, and re-runs the next checkpoint's Start. Finally it hides the screen and restores normal
 * time. Start records the parent's current children.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LoadNextArea : MonoBehaviour {
	public LoadNextArea nextCheckpoint;
	public Transform encounterParent;
	public Transform[] encountersToSpawn;
	private List<Transform> encountersToDestroy;
	
	public void Start () {
		encountersToDestroy = new List<Transform>();
		
		foreach(Transform encounter in encounterParent) {			
			encountersToDestroy.Add(encounter);
		}
	}
	
	private void OnTriggerEnter() {
		StartCoroutine(LoadNextZone());
		
	}
	
	private IEnumerator LoadNextZone() {
		// Disabling the collider stops a second trigger entry from starting the load again.
		collider.enabled = false;
		
		// A near-zero timescale freezes gameplay, so every wait below uses realtimeSinceStartup,
		// because scaled time would hardly advance.
		Time.timeScale = 0.0001f;
		
		LoadScreen loadScreen = LoadScreen.instance;
		// The loading text is shown only for world index 0, level 1.
		loadScreen.ShowLoadScreen("Loading next area...", MetaGame.currentWorld==0 && MetaGame.currentLevel==1);
		
		//Wait long enough for load screen to fade in, then a little more for good measure
		float startTime = Time.realtimeSinceStartup;
		while(Time.realtimeSinceStartup<startTime+LoadScreen.FADE_TIME+0.1f) {
			yield return null;
		}
		
		foreach(Transform encounter in encountersToSpawn) {			
			Transform newEncounter = Instantiate(encounter, encounterParent.position, Quaternion.identity) as Transform;
			newEncounter.parent = encounterParent;
			
			// Yielding after each spawn spreads the instantiation cost over several frames.
			yield return null;
		}
		
		yield return null;
	
		if(nextCheckpoint)
		nextCheckpoint.Start();
		
		loadScreen.HideLoadScreen();
		startTime = Time.realtimeSinceStartup;
		while(Time.realtimeSinceStartup<startTime+LoadScreen.FADE_TIME) {
			yield return null;
		}
		Time.timeScale = 1f;
	}
	
	
}
