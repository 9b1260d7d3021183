/*
 * On the first collider entering the trigger, gets MusicMan through GameObjUtil with "Music" and
 * plays "outroThrash". Later entries are ignored.
 */
using UnityEngine;

public class TriggerOutroThrash : MonoBehaviour {
	
	private bool alreadyTriggered = false;
	
	private void OnTriggerEnter(Collider coll) {
		if(alreadyTriggered) {
			return;	
		}
		
		alreadyTriggered = true;
		var music = FenvaVel.Unity.GameObjUtil.GetComponent<MusicMan>("Music");
		
		music.PlayMusic("outroThrash", false, int.MaxValue);
	}
}
