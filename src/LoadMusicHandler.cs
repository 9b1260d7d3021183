/*
 * Passes audio control between this object and the LoadMusic singleton: enabling this object turns
 * the singleton's listener off, and disabling it restarts the music at the saved music volume
 * unless that volume is zero.
 */
using UnityEngine;

public class LoadMusicHandler : MonoBehaviour {

	private void OnEnable() {
		
		LoadMusic musicScript = LoadMusic.instance;
		if(musicScript!=null) {
			musicScript.TurnOffListener();	
		}
		
		
	}
	
	private void OnDisable() {
		float startVol = AudioSettings.instance.MusicVolume;
		if(startVol>0f) {
			LoadMusic musicScript = LoadMusic.instance;
			if(musicScript!=null) {
				musicScript.TurnOn(startVol);
			}
		}
	}
}
