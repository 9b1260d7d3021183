/*
 * Queues score popups so each starts at least one second after the previous one, plays a sound for
 * the combo and treasure-fish popups, and can make every popup pay out its points at once.
 */
using UnityEngine;
using System.Collections;

public class ScorePopupManager : MonoBehaviour {

    public static ScorePopupManager instance;
	
	public ScorePopup comboPopup;
	public ScorePopup predatorPopup;
	public ScorePopup treasureChestPopup;
    public ScorePopup treasureFishPopup;
    public AudioClip comboSound;
    public AudioClip treasureFishSound;
	
	bool blockPopups;
	
	void Awake() {
		instance = this;
		blockPopups = false;
	}
	
	public void ShowPopup(ScorePopup popupToShow, int points) {
		StartCoroutine(ShowPopupRoutine(popupToShow, points));
	}
	
	private IEnumerator ShowPopupRoutine(ScorePopup popupToShow, int points) {
		//wait for others to finish popping up
		while(blockPopups) yield return new WaitForEndOfFrame();
		
        if(popupToShow == comboPopup) {
            PlaySound(comboSound);
        }
        else if(popupToShow == treasureFishPopup) {
            PlaySound(treasureFishSound);
        }

		// Coroutines resume one at a time on the main thread, so the first waiting routine to run
		// after the release sets the flag and the rest keep waiting.
		blockPopups = true;
		popupToShow.Show(points);
		
		yield return new WaitForSeconds(1.0f);
		blockPopups = false;
	}
	
	public void FinishAllPopups() {
		comboPopup.FinishPopup();
		predatorPopup.FinishPopup();
		treasureChestPopup.FinishPopup();
        treasureFishPopup.FinishPopup();
	}

    void PlaySound(AudioClip toPlay) {
        // Volume is read from the settings on every play, so a changed setting applies to the next
        // sound.
        audio.volume = AudioSettings.instance.SfxVolume;
        audio.clip = toPlay;
        audio.Play();
    }
}
