/*
 * Keeps this object at the focus object's x and y with a fixed z of Dist, and applies
 * TreasureColor to its material's _TintColor every frame.
 */
using UnityEngine;

public class TreasureTracker : MonoBehaviour
{
	public GameObject FocusObject;
	public float Dist = 5.0f;
	public Color TreasureColor = Color.white;

	// Use this for initialization
	void Start()
	{
		transform.position = new Vector3(FocusObject.transform.position.x,
										 FocusObject.transform.position.y,
									 	 Dist);
	}

	// Update is called once per frame
	void Update ()
	{	
		transform.renderer.material.SetColor("_TintColor", TreasureColor);

		transform.position = new Vector3(FocusObject.transform.position.x,
										 FocusObject.transform.position.y,
									 	 Dist);
	}
}
