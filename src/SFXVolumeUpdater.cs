/*
 * Copies the SFX volume from AudioSettings into this object's audio source every 0.2 s, starting
 * at once.
 */
using UnityEngine;

public class SFXVolumeUpdater : MonoBehaviour
{	
	// Use this for initialization
	void Start ()
	{
		InvokeRepeating("SlowUpdate", 0, 0.2f);
	}
	
	void SlowUpdate()
	{
		audio.volume = AudioSettings.instance.SfxVolume;
	}
}
