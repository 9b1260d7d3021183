/*
 * Enables named Behaviour components on a target object while the player is inside this trigger.
 * Start disables them all and entry enables them. Exit disables them again only when Persistence
 * is ToggleOnOff, and with any other setting they stay on after the first entry.
 */
using FenvaVel;
using Squid;
using System.Collections.Generic;
using UnityEngine;
using Debug = FenvaVel.Debug;
using Trigger = Squid.Trigger;

[AddComponentMenu("Trigger/ToggleBehaviour"), RequireComponent(typeof(Collider))]
public class ToggleBehaviour : MonoBehaviour
{
	public GameObject Target;
	public Trigger.Persistence Persistence;
	public List<string> Behaviours = new List<string>();
	
	void Reset()
	{
		Target = null;
		Behaviours.Clear();
	}
	
	void Awake()
	{
		if (Target != null)
		{
			// Ensure collider is set up correctly
			Debug.Assert(collider != null, () => "No collider found for ToggleBehaviour '" + name + "'!");
			Debug.Assert(collider == null || collider.isTrigger, "Collider for ToggleBehaviour '" + name + "' is not a trigger!");
		}
	}

	void Start()
	{
		ToggleBehaviours( false );
	}

	void OnTriggerEnter(Collider collider)
	{
		if (collider.tag == "Player")
		{
			ToggleBehaviours( true );
		}
	}
	
	void OnTriggerExit(Collider collider)
	{
		if (collider.tag == "Player")
		{
			if (Persistence == Trigger.Persistence.ToggleOnOff)
				ToggleBehaviours( false );
		}
	}

	// Toggle enabled on a Behaviour with the given name
	private void ToggleBehaviours(bool enabled)
	{
		if (Target != null)
		{
			foreach (string behaviourName in Behaviours)
			{
				// GetComponent by name finds one component of that type, and the loop below then
				// sets every component of the same type on Target, so duplicates all change
				// together.
				Behaviour behaviour = Target.GetComponent( behaviourName ) as Behaviour;
				Debug.Assert(behaviour != null,
				             () => "Failed to find Behaviour with name '" + behaviourName + "'!");
				if (behaviour != null)
				{
					foreach ( Component comp in Target.GetComponents( behaviour.GetType() ) )
					    ((Behaviour)comp).enabled = enabled;
				}
			}
		}
	}
}
