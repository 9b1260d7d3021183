/*
 * Keeps one music player alive across scene loads. Any later copy destroys itself in Awake, and
 * the listener starts disabled. TurnOn enables the listener and plays at a given volume, while
 * TurnOffMusic fades the volume to zero over one second and then stops the source.
 */
using UnityEngine;
using System.Collections;

public class LoadMusic : MonoBehaviour {

	public static LoadMusic instance;
	
	private AudioListener myListener;
	private AudioSource mySource;
	
	private void Awake() {
		if(instance!=null) {
			Destroy(gameObject);
			return;
		}
		
		instance = this;
		
		myListener = GetComponent<AudioListener>();
		mySource = audio;
		
		DontDestroyOnLoad(gameObject);
		
		TurnOffListener();
	}
	
	public void TurnOn(float vol) {
		myListener.enabled = true;
		mySource.volume = vol;
		mySource.Play();
	}
	
	public void TurnOffListener() {
		myListener.enabled = false;
	}
	
	public void TurnOffMusic() {
		StartCoroutine(FadeOutMusic());
	}
	
	private IEnumerator FadeOutMusic() {
		float startTime = Time.time;
		float startVol = mySource.volume;
		while(Time.time<startTime+1f) {
			// The fade is linear: half a second in, the volume is half of startVol.
			mySource.volume = Mathf.Lerp(startVol, 0f, (Time.time - startTime)/1f);
			yield return new WaitForEndOfFrame();
		}
		
		mySource.Stop();
	}
}
