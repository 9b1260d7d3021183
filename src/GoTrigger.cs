/*
 * When an object tagged Player enters, broadcasts Go through the Encounter hierarchy, then
 * destroys its own object so it fires once.
 */
using UnityEngine;
using Debug = FenvaVel.Debug;
using Squid;

public class GoTrigger : MonoBehaviour
{
	public GameObject Encounter;

	void Start()
	{
		
	}
	
	void OnTriggerEnter( Collider coll )
	{
		if( coll.gameObject.tag == "Player" )
		{
			if( Encounter != null )
			{
				Debug.Log( Channel.Puzzle, "Go -> " + Encounter.name );
				Encounter.BroadcastMessage( "Go", SendMessageOptions.DontRequireReceiver );
			}
			Destroy( this.gameObject );
		}
	}
}
