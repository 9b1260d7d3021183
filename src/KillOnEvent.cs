using UnityEngine;

using FenvaVel.Unity.Editor;

/// <summary>
/// Kills game object when event is fired.
/// </summary>
public class KillOnEvent : MonoBehaviour
{
	// Event to trigger this..
	public string KillEvent;
	
	// Default..
	void Start()
	{
	}
	
	// Default..
	void Update()
	{
	}
	
	// Handles event..
	void Event(string eventName)
	{
		// Terminate?
		if (eventName == this.KillEvent)
		{
			// The object is only deactivated; a later matching event on an inactive object has no
			// effect.
			this.gameObject.SetActive(false);
		}
	}
}
