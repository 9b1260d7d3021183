/*
 * Controls a creature that rests until an object with an Ink component enters its trigger, then
 * wakes, swims toward the ink, and returns to its start after inkTimeout seconds. If the trigger
 * instead meets a TorpedoDarkArea that a raycast can see, it swims in, clears the darkness, queues
 * a score popup, fades out along the area's exit waypoints and deactivates. The behaviour is a set
 * of coroutines that share mySwimState, blockInkFollow and the collider's enabled flag; InkTimeout
 * and EaseIntoRotation are started by name so they can be stopped by name.
 */
using UnityEngine;
using System.Collections;

public class TorpedoRay : MonoBehaviour {
	public float inkTimeout;
	
	public float speed;
	public TorpedoDarkArea areaToUnlock;
	public Animation myAnim;
	public Renderer myRenderer;
	public ParticleSystem myParticles;
	
	public LayerMask layerMask;
	
	Transform myTransform;
	Transform myRotatableTransform;
	Material myMat;
	
	Vector3 startPosition;
	Quaternion startRotation;
	
	AudioSource myAudio;
    public GameObject resetWaypoint;
	
	/// <summary>
	/// True while following ink, so further ink entering the trigger neither redirects the ray nor
	/// restarts the timeout.
	/// </summary>
	bool blockInkFollow;
	
	enum SwimState { Idle, Left, Right, Resting}
	SwimState mySwimState;
	
	void Start () {
		myAudio = GetComponentInChildren<AudioSource>();
		myTransform = transform;
		
		startPosition = myTransform.position;
		myMat = myRenderer.material;
		mySwimState = SwimState.Resting;
		myAnim.CrossFade("resting");
		
		myRotatableTransform = myAnim.transform;
		startRotation = myRotatableTransform.rotation;
		
		blockInkFollow = false;
		
		if(myParticles != null) {
			myParticles.Play(true);
		}
		// Matches the creature's sound to the current effects volume every 0.2 seconds.
		InvokeRepeating("SlowUpdate", 0f, 0.2f);
	}
	
	void SlowUpdate () {
		myAudio.volume = AudioSettings.instance.SfxVolume;
	}
	
	void OnTriggerEnter(Collider other) {
		if(other.GetComponent<Ink>() != null && !blockInkFollow) {
			// Stopping before starting makes the timeout count again from zero.
			StopCoroutine("InkTimeout");
			
			StartCoroutine("InkTimeout");
			blockInkFollow = true;
			
			if(mySwimState == SwimState.Resting) StartCoroutine(WakeUp(other.transform.position));
			else StartCoroutine(GoToWaypoint(other.transform.position));
		}
		if(other.GetComponent<TorpedoDarkArea>() != null && CanSeeDarkArea(other.transform.position)) {
			// The timeout and any earlier ink-follow move are stopped, and the trigger disabled, so
			// nothing turns it back on or starts other routines during the one-way clear sequence.
			StopAllCoroutines();
			collider.enabled = false;
			StartCoroutine(DoInkedBehaviour(other.transform.position));
		}
	}
	
	IEnumerator WakeUp(Vector3 waypoint) {
		myAnim.CrossFade("restingWake");
		// Waiting 0.2 seconds less than the wake clip lets the swim start while the clip finishes.
		yield return new WaitForSeconds(myAnim["restingWake"].length - 0.2f);
		
		mySwimState = SwimState.Idle;
		StartCoroutine(GoToWaypoint(waypoint));
	}
	
	IEnumerator DoInkedBehaviour(Vector3 waypoint) {
		// exitWayPoint true makes GoToWaypoint stop at 0.9 of the path and skip its flattening and
		// idle steps.
		yield return StartCoroutine(GoToWaypoint(waypoint, false, true)); //swim into the eye of the torpedo ray
		
		myAnim.CrossFade("electrocute");
		if(areaToUnlock != null) {
			areaToUnlock.DisableDarkness();
		}
		
		if(myParticles) {
			myParticles.loop = false; 
			myParticles.startSize = 3f;
			myParticles.Play();
		
			yield return new WaitForSeconds(myParticles.duration);		
		}

		myAudio.Stop();
		myAnim.CrossFade("swim");
		
		//score!
		ScorePopupManager.instance.ShowPopup(ScorePopupManager.instance.treasureFishPopup, WorldInfo.DEFEAT_PREDATOR_SCORE);

		
		// FadeOut returns at once, so the fade runs while the ray swims through each exit waypoint
		// in turn.
		StartCoroutine(FadeOut());
		for(int i = 0; i < areaToUnlock.exitWaypoints.Length; i++) {
			yield return StartCoroutine(GoToWaypoint(areaToUnlock.exitWaypoints[i].position, false, true));
		}
		
		gameObject.SetActive(false);
	}
	
	IEnumerator GoToWaypoint(Vector3 waypoint, bool reset = true, bool exitWayPoint = false) {
		StopCoroutine("EaseIntoRotation");
		float startTime = Time.time;
		
		// Travel time is distance divided by speed: 10 units at speed 2 takes 5 seconds.
		float timeToReachWaypoint = Vector3.Distance(waypoint, myTransform.position) * (1f/speed);
		// The move loop ends when that time is up, but the Slerp factor divides by time over this
		// fraction, so it stops at 0.66 for ink follows, 0.9 for exit waypoints and 1.0 for other
		// non-reset moves.
		float percentageDistanceToTravel = 0.66f; //percentage of distance to travel before flattening out
		if(exitWayPoint == true) percentageDistanceToTravel = 0.9f;
		else if(reset == false) percentageDistanceToTravel = 1.0f;
		
		
		
		
		
		Vector3 startPos = myTransform.position;
		
		Vector3 forwardA = myRotatableTransform.forward;
		Vector3 forwardB = waypoint - myRotatableTransform.position;
		float angle = Vector3.Angle(forwardA, forwardB);
		Debug.Log("ray forward : " + forwardA + ", ink forward: " + forwardB + ", Angle to waypoint: " + angle);
		
		//if spinning in a circle, we need to apply a force to get the true angle
		Quaternion rotation = Quaternion.LookRotation(waypoint - myRotatableTransform.position);
		// For ink follows the target rotation gets an extra roll of +25 degrees when heading left
		// and -35 degrees when heading right.
		if(reset) {
			if(waypoint.x < myRotatableTransform.position.x) rotation.eulerAngles = new Vector3(rotation.eulerAngles.x, rotation.eulerAngles.y, rotation.eulerAngles.z + 25f);
			else rotation.eulerAngles = new Vector3(rotation.eulerAngles.x, rotation.eulerAngles.y, rotation.eulerAngles.z - 35f);
		}
		float rotateSpeed = Time.deltaTime;
		
		float lastYRot = myRotatableTransform.rotation.eulerAngles.y;
		bool turnAnimStarted = false;
		
		while(Time.time < startTime + timeToReachWaypoint) {
			
			myRotatableTransform.rotation = Quaternion.Slerp(myRotatableTransform.rotation, rotation, rotateSpeed);
			// The Slerp factor starts at one frame's deltaTime and grows each frame, so the turn
			// speeds up the longer the move lasts.
			rotateSpeed += (Time.deltaTime) * 0.1f;
			
			myTransform.position = Vector3.Slerp(startPos, waypoint, (Time.time - startTime)/ (timeToReachWaypoint*(1f/percentageDistanceToTravel)));
			
			//turn
			if(turnAnimStarted == false) {
				
				// Runs only on the first frame: if the first rotation step lowered the yaw, the
				// turn flag passed is true.
				if(myRotatableTransform.rotation.eulerAngles.y < lastYRot) StartCoroutine(TurnAndSwim(waypoint.x > startPos.x, angle, true));
				else StartCoroutine(TurnAndSwim(waypoint.x > startPos.x, angle, false));
				
				turnAnimStarted = true;
			}
			
			yield return new WaitForEndOfFrame();
		}
		
		if(reset) {
		
			//smooth back to flat
			Quaternion flatRotation = Quaternion.LookRotation(Vector3.right, Vector3.up);
			if(waypoint.x < myRotatableTransform.position.x) {
				flatRotation = Quaternion.LookRotation(Vector3.left, Vector3.up);
				
				if(reset)flatRotation.eulerAngles = new Vector3(flatRotation.eulerAngles.x, flatRotation.eulerAngles.y, flatRotation.eulerAngles.z + 30f);
			}
			else {
                if(reset) {
					flatRotation.eulerAngles = new Vector3(flatRotation.eulerAngles.x, flatRotation.eulerAngles.y, flatRotation.eulerAngles.z - 40f);
				}
			}
			
			startTime = Time.time;
			float timeToFlatten = 1.5f;
			myAnim.CrossFade("idle");
			
			while(Time.time < startTime + timeToFlatten) {
				// Dividing by 30 keeps each frame's step at most 0.05 of the remaining rotation,
				// so the ray eases toward flat over the 1.5 seconds.
				myRotatableTransform.rotation = Quaternion.Slerp(myRotatableTransform.rotation, flatRotation, (Time.time - startTime)/ (timeToFlatten*20f));
				yield return new WaitForEndOfFrame();
			}
		}
		
		if(reset) {
			//idle
			mySwimState = SwimState.Idle;
			myAnim.CrossFade("idle");
			
			//for some reason the invisible barrier around the dark area is not raising when the torpedo ray exits?
			if(areaToUnlock != null && areaToUnlock.rigidbody != null) {
				areaToUnlock.rigidbody.WakeUp();
			}
			
			yield return new WaitForSeconds(1.5f);
			blockInkFollow = false;
			// Turning the trigger off for a frame and back on, after blockInkFollow is cleared,
			// lets ink already inside the trigger be detected again.
			collider.enabled = false;
			yield return new WaitForEndOfFrame();
			collider.enabled = true;
		}
	}
	
	IEnumerator FadeOut() {
		// Starts Fade separately and ends at once, so a caller yielding on this does not wait for
		// the fade.
		StartCoroutine(Fade(false));
		yield break;
	}
	
	IEnumerator FadeIn() {
		StartCoroutine(Fade(true));
		yield break;
	}
	
	IEnumerator Fade(bool fadeIn) {
		myMat.SetColor("_FogColor", RenderSettings.fogColor);
		float startTime = Time.time;
		float timeToFade = 3f;
		float fadeVal = 0.0f;
		
		// Fading out raises _FogIntensity from 0 to 1 over three seconds, blending the material
		// into the scene's fog colour; fading in runs from 1 to 0.
		float startVal = fadeIn ? 1f : 0f;
		float targetVal = fadeIn ? 0f : 1f;
		
		while(Time.time < startTime + timeToFade) {
			fadeVal = Mathf.Lerp(startVal, targetVal, (Time.time - startTime)/ timeToFade);
			myMat.SetFloat("_FogIntensity", fadeVal);
			
			yield return new WaitForEndOfFrame();
		}
	}
	
	IEnumerator TurnAndSwim(bool goingRight, float angle, bool turnRightAnim) {
		Debug.Log("turning right: " + turnRightAnim);
		// Only turns sharper than 90 degrees play a turn clip, and the wait uses the R_Turn length
		// minus 0.7 seconds for either clip.
		if(Mathf.Abs(angle) > 90f) {
			if(turnRightAnim) myAnim.CrossFade("L_Turn");
			else myAnim.CrossFade("R_Turn");

			yield return new WaitForSeconds(myAnim["R_Turn"].length - 0.7f);
		}
		
		myAnim.CrossFade("swim", 0.5f);
		
		if(goingRight) {
			if(mySwimState == SwimState.Idle || mySwimState == SwimState.Left) mySwimState = SwimState.Right;
		}
		else if(!goingRight) {
            if(mySwimState == SwimState.Idle || mySwimState == SwimState.Right) mySwimState = SwimState.Left;
        }
		
		yield return null;
	}
	
	IEnumerator InkTimeout() {
		yield return new WaitForSeconds(inkTimeout);
		StartCoroutine(GoBackToStart());
	}
	
	IEnumerator GoBackToStart() {
		myAudio.Stop();
		if(myParticles) myParticles.renderer.enabled = false;
		
		// The trigger stays off for the whole return, so ink is ignored until the ray is back at
		// rest.
		collider.enabled = false;
		
		StartCoroutine(FadeOut());
		// Moves 6 units along z first, then to resetWaypoint or a point 6 units from the start on
		// z while fading out, and fades back in on the last leg to the start position.
		yield return StartCoroutine(GoToWaypoint(myTransform.position + new Vector3(0, 0, 6f), false));
        if (resetWaypoint != null)
        {
            yield return StartCoroutine(GoToWaypoint(resetWaypoint.transform.position, false));
        }
        else
        {
            yield return StartCoroutine(GoToWaypoint(startPosition + new Vector3(0, 0, 6f), false));
        }

		StartCoroutine(FadeIn());
		yield return StartCoroutine(GoToWaypoint(startPosition, false));
		
		mySwimState = SwimState.Resting;
		myAnim.CrossFade("resting");
		// Started by name so GoToWaypoint can stop it; the collider is still off here, so
		// EaseIntoRotation targets startRotation rather than the player-facing rotation.
		yield return StartCoroutine("EaseIntoRotation");
		collider.enabled = true;
		
		if(myParticles) myParticles.renderer.enabled = true;
		myAudio.Play();
	}
	
	IEnumerator EaseIntoRotation() {
		float startTime = Time.time;
		Quaternion targetRotation = startRotation;
		
		//facing player
		if(collider.enabled == true) {
			targetRotation = Quaternion.Euler(0, 180f, 0);
		}
		
		while(Time.time < startTime + 1.0f) {
			// Dividing by 20 keeps each step at most 0.05 of the remaining angle during the one
			// second.
			myRotatableTransform.rotation = Quaternion.Slerp(myRotatableTransform.rotation, targetRotation, (Time.time - startTime)/ 20f);
			yield return new WaitForEndOfFrame();
		}
	}
	
	bool CanSeeDarkArea(Vector3 darkAreaLocation) {
		RaycastHit hit;
        // The area counts as visible only if the first collider this 100-unit ray hits on
        // layerMask has a TorpedoDarkArea; otherwise the blocking object's name is logged.
        if (Physics.Raycast(transform.position, darkAreaLocation - transform.position, out hit, 100.0f, layerMask))
        {
			if(hit.collider.GetComponent<TorpedoDarkArea>() != null) return true;
			else Debug.Log(hit.collider.gameObject.name);
        }
		return false;
	}
}
