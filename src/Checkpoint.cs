using UnityEngine;

public class Checkpoint : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		//set the collider to the trigger
		GetComponent<Collider>().isTrigger = true;
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	/// <summary>
	/// Fires for any collider entering, not only the player.
	/// </summary>
	void OnTriggerEnter ( Collider coll )
	{
		FunGame.encounterManager.CheckpointReached(this);
	}
}
