/*
 * Positions the listed screen anchors as if the main camera's orthographic size were 6, then
 * restores the camera's real size, so the placements match the size-6 view. Null entries are
 * skipped.
 */
using UnityEngine;

public class ResetAnchors : MonoBehaviour {
	public EZScreenPlacement[] anchors;
	
	// Use this for initialization
	void Start () {
		float oldSize = Camera.main.orthographicSize;
		Camera.main.orthographicSize = 6f;
		
		foreach(EZScreenPlacement anchor in anchors) {
			if(anchor) {
				anchor.PositionOnScreen();	
			}
		}
		
		Camera.main.orthographicSize = oldSize;
	}
}
