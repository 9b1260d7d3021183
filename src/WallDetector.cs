/*
 * Reports any trigger contact to the parent's FishStats as the predator hitting a wall.
 */
using UnityEngine;

public class WallDetector : MonoBehaviour {
	
	void Start () {
	
	}
	
	void Update () {
	
	}
	
	void OnTriggerEnter (Collider coll) {
		gameObject.transform.parent.gameObject.GetComponent<FishStats>().PredatorHitWall(coll.gameObject);
	}
}
