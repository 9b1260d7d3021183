using UnityEngine;

public class CameraSwitch : MonoBehaviour
{
	public float Lerp;
	public float Dist;
	public GameObject FocusObject;
	
	// Use this for initialization
	void Start ()
	{
		//set the collider to the trigger
		Collider col = gameObject.GetComponent<Collider>();
		if(col)
		{
			col.isTrigger = true;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	/// <summary>
	/// Any collider entering switches the camera; without FocusObject it focuses on the world
	/// origin.
	/// </summary>
	void OnTriggerEnter ( Collider coll )
	{
		if(FocusObject != null)
		    Camera.main.GetComponent<LookAtTarget>().SetLevelCamera(Lerp, Dist, FocusObject.transform.position);
		else
			Camera.main.GetComponent<LookAtTarget>().SetLevelCamera(Lerp, Dist, Vector3.zero);
		
		Camera.main.GetComponent<LookAtTarget>().SetSquidDist(Dist);
	}
}
