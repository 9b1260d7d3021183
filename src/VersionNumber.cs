/*
 * A component whose only hook, Start, has an empty body.
 */
using UnityEngine;

public class VersionNumber : MonoBehaviour {
	void Start () {
	}
	
}
