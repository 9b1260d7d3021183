/*
 * Pulses this object's scale from 1.25 back to 1 over half a second each time Throb is called; the
 * static instance holds the most recently awakened component.
 */
using UnityEngine;
using System.Collections;

public class HeartMeterThrob : MonoBehaviour 
{
	public static HeartMeterThrob instance;
	
	private Transform myTransform;
	
	void Awake()
	{
		instance = this;
		
		myTransform = transform;
	}
	
	public void 	Throb()
	{
		// Restarting the coroutine makes a new throb cut off the one in progress.
		StopCoroutine("ThrobRoutine");
		StartCoroutine("ThrobRoutine");
	}
	
	IEnumerator		ThrobRoutine()
	{
		float startTime = Time.time;
		
		Vector3 scale = myTransform.localScale;
		while(Time.time < startTime + 0.5f)
		{
			scale = Vector3.Lerp(Vector3.one*1.25f, Vector3.one, (Time.time-startTime) / 0.5f);
			myTransform.localScale = scale;
						
			yield return new WaitForEndOfFrame();
		}
		myTransform.localScale = Vector3.one;
	}
}
