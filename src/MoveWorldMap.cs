/*
 * Lets the player drag the world map sideways with one touch. While the finger moves, the map
 * eases toward a fixed right or left target depending on which side of the starting touch it is,
 * faster for longer drags. On release, SlowFinish keeps easing for half a second with decaying
 * strength. Enabling the map zooms the main camera to size 4.25 and snaps the map to the left
 * target; disabling sets the size back to 6.
 */
using UnityEngine;
using System.Collections;

public class MoveWorldMap : MonoBehaviour {

	private Vector3 touchPos;
	private Transform myTransform;
	
	private Vector3 startTouchPos = Vector3.zero;
	private float startTouchTime = -1f;
	
	
	private Vector2 xRange = new Vector2(12f,-2f);
	private Vector2 yRange = new Vector2(0.5f,1.5f);
	
	
	
	private Vector3 targetLeft = new Vector3(14f,-1.5f,4f);
	private Vector3 targetRight = new Vector3(-8f,3.3f,4f);
	
	private bool blockInput;
	
	
	private float smooth = 0.015f; 
	// Use this for initialization
	private void Start () {
		myTransform = transform;
		
		// Scales drag sensitivity by screen width, so at 800 px wide smooth becomes 0.015*0.5 =
		// 0.0075.
		smooth *= 400f/Screen.width;
	}
	
	private void OnEnable() {
		if(Camera.main!=null) {
			Camera.main.orthographicSize = 4.25f;	
		}
		
		transform.localPosition = targetLeft;
	}
	
	private void OnDisable() {
		if(Camera.main!=null) {
			Camera.main.orthographicSize = 6f;	
		}
	}
	
	// Update is called once per frame
	private void Update () {
		
		if(blockInput)
			return;
		
		if(Input.touchCount>0) {
			
			Touch t = Input.touches[0];
			
			// A new touch records its start point and time and returns; all movement is measured
			// against this start.
			if(t.phase==TouchPhase.Began) {
				startTouchPos = t.position;
				touchPos = t.position;
				startTouchTime = Time.time;
				return;
			}
			else if(t.phase==TouchPhase.Ended) {
				StartCoroutine("SlowFinish");
				return;
			}
			else {
				touchPos = t.position;
			}
		}
		else {
			return;
		}
		
		// Any continuing touch cancels a running coast from an earlier release.
		StopCoroutine("SlowFinish");
		
		//Wait a tiny bit so we don't overreact when user taps for window vs. other screen button
		if(Time.time<startTouchTime+0.1f) {
			return;	
		}
		
		if(touchPos.x<startTouchPos.x) {
			// The drag distance is negative here, so multiplying by -deltaTime makes the lerp
			// factor positive: a 100 px drag at 0.016 s with smooth 0.015 moves 0.024 of the
			// remaining way per frame.
			myTransform.localPosition = Vector3.Lerp(myTransform.localPosition,targetRight,(touchPos.x - startTouchPos.x)*-Time.deltaTime*smooth);
		}
		else if(touchPos.x>startTouchPos.x) {
			myTransform.localPosition = Vector3.Lerp(myTransform.localPosition,targetLeft,(touchPos.x - startTouchPos.x)*Time.deltaTime*smooth);
		}
	}
	
	private IEnumerator SlowFinish() {
		float startTime = Time.time;
		float direction = 1f;
		
		while(Time.time<startTime+0.5f) {
			if(touchPos.x<startTouchPos.x) {
			myTransform.localPosition = Vector3.Lerp(myTransform.localPosition,targetRight,(touchPos.x - startTouchPos.x)*-Time.deltaTime*smooth*direction);
		}
		else if(touchPos.x>startTouchPos.x) {
			myTransform.localPosition = Vector3.Lerp(myTransform.localPosition,targetLeft,(touchPos.x - startTouchPos.x)*Time.deltaTime*smooth*direction);
		}
			
			// The strength falls from 1 to 0 over the half second, so the coast slows to a stop.
			direction = Mathf.Lerp(1f,0f,(Time.time - startTime)/0.5f);
			
			yield return new WaitForEndOfFrame();
		}
	}
	
	private IEnumerator ShiftToWorldTwo() {
		yield return new WaitForEndOfFrame();
		
		float startTime = Time.time;
		while(Time.time<startTime+1f) {
			
			// The lerp factor grows from 0 to 1 over the second, ending at targetRight before
			// input is unblocked.
			myTransform.localPosition = Vector3.Lerp(myTransform.localPosition, targetRight, Time.time - startTime);
			
			yield return new WaitForEndOfFrame();
		}
		
		blockInput = false;
	}
}
