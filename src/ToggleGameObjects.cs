/*
 * When any collider enters, activates one list of objects and deactivates another; Start forces
 * the attached collider to be a trigger.
 */
using UnityEngine;

public class ToggleGameObjects : MonoBehaviour
{
	public GameObject[] objectsToActivate;
	public GameObject[] objectsToDeactivate;

	void Start()
	{
		Collider c = GetComponent<Collider>();
		if (c)
		{
			c.isTrigger = true;
		}
		else
		{
			Debug.LogError("No Collider attached to ToggleGameObjects!");
		}
	}

	void OnTriggerEnter()
	{
		foreach(GameObject go in objectsToActivate)
			go.SetActive(true);
		
		foreach(GameObject go in objectsToDeactivate)
			go.SetActive(false);
	}
}
