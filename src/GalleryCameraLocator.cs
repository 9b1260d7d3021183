using UnityEngine;

/// <summary>
/// Only holds a camera transform reference.
/// </summary>
public class GalleryCameraLocator : MonoBehaviour {
	public Transform Camera;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	}
}
