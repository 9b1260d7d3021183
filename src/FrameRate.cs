/*
 * Component whose only method, Start, is empty, so it does nothing.
 */
using UnityEngine;

public class FrameRate : MonoBehaviour {

	void Start () {
	}
}
