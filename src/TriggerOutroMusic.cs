/*
 * On the first collider entering the trigger, gets MusicMan through GameObjUtil with "Music" and
 * plays "introToOutro". Later entries are ignored.
 */
using UnityEngine;

public class TriggerOutroMusic : MonoBehaviour {
	private bool alreadyTriggered = false;
	
	private void OnTriggerEnter(Collider coll) {
		if(alreadyTriggered) {
			return;	
		}
		
		alreadyTriggered = true;
		var music = FenvaVel.Unity.GameObjUtil.GetComponent<MusicMan>("Music");
		
		music.PlayMusic("introToOutro", false, int.MaxValue);
	}
}
