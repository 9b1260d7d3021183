/*
 * On a jet, ram or vortex event, pins this trail object where it is and deactivates it once the
 * trail's time has passed, so the trail drains out in place.
 */
using UnityEngine;

public class ToggleTrails : MonoBehaviour{
	Vector3 freezePosition;
	bool frozen;
	float turnOffTime;

	void Start(){

	}

	// Update is called once per frame
	void Update () {
		if(frozen){
			transform.position = freezePosition;
			if(Time.time > turnOffTime){
				gameObject.SetActive(false);
			}
		}
	}
	public void Event(string eventName){
		if(eventName == "start_jet" || eventName == "start_ram" || eventName == "POO_start_vortex"){
			frozen = true;
			freezePosition = transform.position;
			turnOffTime = Time.time + GetComponent<TrailRenderer>().time;
		}
	}
}
