/*
 * Opens a chest once when an object tagged Player enters its trigger: the trigger is disabled, a
 * treasure-chest score popup is queued, the glow particles stop, the open particles and chest
 * sound play, and the lid swings about its local x axis.
 */
using UnityEngine;
using System.Collections;

public class TreasureChest : MonoBehaviour {

    public Transform chestTop;
    public Transform chestBot;
    public ParticleSystem glowParticles;
    public ParticleSystem openParticles;

    float startRotation = 295f;
    float endRotation = 450f;

    void OnTriggerEnter (Collider other) {
        if(other.CompareTag("Player")) {
            collider.enabled = false;
            StartCoroutine(OpenChest());
        }
	}

    IEnumerator OpenChest() {
        ScorePopupManager.instance.ShowPopup(ScorePopupManager.instance.treasureChestPopup, WorldInfo.TREASURE_CHEST_SCORE);

        if (glowParticles != null) glowParticles.Stop();
        if (openParticles != null) openParticles.Play();
        audio.volume = AudioSettings.instance.SfxVolume;
        audio.Play();

        float startTime = Time.time;
        Vector3 temp = chestTop.localRotation.eulerAngles;


        while (Time.time < startTime + 1.0f) {
            // The lid's x angle goes from 295 to 450 degrees, a 155-degree sweep, over one second
            // while its y and z angles are kept; the loop exits just before 450.
            temp.x = Mathf.Lerp(startRotation, endRotation, (Time.time - startTime) / 1.0f);
            chestTop.localRotation = Quaternion.Euler(temp);
            yield return new WaitForEndOfFrame();
        }
    }
}
