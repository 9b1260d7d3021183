using UnityEngine;

/// <summary>
/// Destroys its object once its AudioSource has finished playing.
/// </summary>
public class KillAudioAfterPlay : MonoBehaviour
{
	void Update()
	{
		if (audio == null || !audio.isPlaying)
		{
			Destroy(gameObject);
		}
	}
}
