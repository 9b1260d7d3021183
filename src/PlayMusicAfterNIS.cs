/*
 * Starts the main music after a NIS has played and ended. After a 2 s delay it polls every 0.1 s,
 * first for NisActive to become true and then for it to become false. It then waits timeToWait
 * before playing "Main".
 */
using UnityEngine;
using System.Collections;

public class PlayMusicAfterNIS : MonoBehaviour {
	
	public MusicMan musicScript;
	public NisManager nisManager;
	public float timeToWait;
	private bool hasActivated;
	// Use this for initialization
	void Start () 
	{
		hasActivated = false;
		StartCoroutine(CheckNISActive());
	}
	
	private IEnumerator CheckNISActive()
	{
		yield return new WaitForSeconds(2.0f);
		while(true)
		{
			// If NisActive never becomes true, polling goes on and this script never starts the
			// music.
			if(nisManager.NisActive && !hasActivated)
			{
				hasActivated = true;
			}
			else if(!nisManager.NisActive && hasActivated)
			{
				break;
			}
			yield return new WaitForSeconds(0.1f);
		}
		yield return new WaitForSeconds(timeToWait);
		musicScript.PlayMusic("Main",true,0);
	}
}
