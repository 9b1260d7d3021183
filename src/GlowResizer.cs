/*
 * Every 0.1 seconds, scales this object uniformly from the main camera's local z position: a
 * camera at z = -14 gives a scale of 2.
 */
using UnityEngine;

public class GlowResizer : MonoBehaviour {

	private Transform mainCamTrans;
	private Transform myTransform;
	
	//-----------------------------------
	// Started
	//-----------------------------------
	void Start () 
	{
	   mainCamTrans = Camera.main.transform;
	   myTransform = transform;
		
	   InvokeRepeating("SlowUpdate", .1f, .1f);
	}
	
	//-----------------------------------
	// Slow Update
	//-----------------------------------
	void SlowUpdate()
	{
		myTransform.localScale = Vector3.one * (mainCamTrans.localPosition.z / -7.0f);
	}
}
