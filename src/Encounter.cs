/*
 * Tracks whether the player is inside this object's trigger volume: entering sets the flag,
 * exiting clears it, and Start makes any attached collider a trigger.
 */
using UnityEngine;

[AddComponentMenu("Encounter/Encounter")]
public class Encounter : MonoBehaviour
{
	bool m_playerInsideEncounter;
	
	public bool IsPlayerInEncounter
	{
	    get { return m_playerInsideEncounter; }
	}

	// Use this for initialization
	void Start ()
	{
		m_playerInsideEncounter = false;

		//set the collider to the trigger
		Collider col = gameObject.GetComponent<Collider>();
        if(col)
        {
			col.isTrigger = true;
		}
	}
	
	void OnTriggerEnter ( Collider coll )
	{
		// Only the player object counts; other colliders leave the flag alone.
		if ( coll.gameObject == FunGame.player) 
		{
			m_playerInsideEncounter = true;
		}
	}
	
	void OnTriggerExit ( Collider coll )
	{
		if ( coll.gameObject == FunGame.player) 
		{
			m_playerInsideEncounter = false;
		}
	}
}
