/*
 * Slides the pause panel along x over a quarter second of real time. SlideIn activates the parent
 * and moves the panel from -3 to -5.5, and SlideOut moves it back. During a slide, time is almost
 * frozen and the panel's child colliders are disabled, so no button can be pressed mid-motion.
 */
using UnityEngine;
using System.Collections;

public class PausePanel : MonoBehaviour {
	public static PausePanel instance;
	
	private float target;
	private Transform myTransform;
	
	private Collider[] buttonColliders;
	public GameObject parentPanelObject;
	private void Awake() {
		instance = this;
		myTransform = transform;		
		buttonColliders = GetComponentsInChildren<Collider>();
	}
	
	public void SlideIn() {
		StopCoroutine("Slide");
		
		myTransform.localPosition = new Vector3(-3f,2.5f,0f);
		target = -5.5f;
		// SetActiveRecursively activates the parent and all its children, so the Slide coroutine
		// can start on this object.
		parentPanelObject.SetActiveRecursively(true);
		StartCoroutine("Slide");
	}

	public void SlideOut() {
		StopCoroutine("Slide");
		
		myTransform.localPosition = new Vector3(-5.5f,2.5f);
		target = -3f;
		// Coroutines cannot start on an inactive object, so calling SlideOut on a hidden panel
		// only sets its position.
		if(gameObject.activeSelf) {
			StartCoroutine("Slide");
		}
	}

	private IEnumerator Slide() {
		Time.timeScale = 0.00001f;
		
		foreach(Collider col in buttonColliders) {
			col.enabled = false;	
		}
		
		
		float startTime = Time.realtimeSinceStartup;
		
		Vector3 temp = myTransform.localPosition; 
		float startX = temp.x;
		
		// Real time is used because the timescale was just set near zero.
		while(Time.realtimeSinceStartup<startTime+0.25f) {
			
			temp.x = Mathf.Lerp(startX,target,(Time.realtimeSinceStartup - startTime)/0.25f);
			myTransform.localPosition = temp;
			
			yield return new WaitForEndOfFrame();
		}
		myTransform.localPosition = new Vector3(target,2.5f,0f);
		
		foreach(Collider col in buttonColliders) {
			col.enabled = true;	
		}
		
		// Fully paused once the panel rests in; sliding out leaves the time to GameFlow's resume.
		if(target < -3f)
			Time.timeScale = 0f;
	}
}
