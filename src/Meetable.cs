/*
 * Handles the player touching a gallery or treasure trigger. The first Player entry runs Meet,
 * which can fire treasure events and a score popup, show a GUI notice for an item not yet found
 * and record the item in the gallery tracker kept on FunGame. The m_met flag, cleared in Awake and
 * Reset, makes every later entry do nothing.
 */
using FenvaVel;
using Squid;
using UnityEngine;
using Debug = FenvaVel.Debug;

[AddComponentMenu("Trigger/Meetable"), RequireComponent(typeof(Collider))]
public class Meetable : MonoBehaviour
{
	public GameObject Target;
	public string GalleryItem;
	public bool IsTreasure;
	
	private bool m_met;

	void Reset()
	{
		Target = null;
		m_met = false;
	}

	void Awake()
	{
		if (Target != null)
		{
			// Ensure collider is set up correctly
			Debug.Assert(collider != null, () => "No collider found for ToggleBehaviour '" + name + "'!");
			Debug.Assert(collider == null || collider.isTrigger, "Collider for ToggleBehaviour '" + name + "' is not a trigger!");
		}

		// Reset when we respawn
		m_met = false;
	}
	
	void Start()
	{
	}
	
	void OnTriggerEnter(Collider collider)
	{
		if (collider.tag == "Player")
		{
			Meet();
			// m_met is set only after Meet returns, so Meet's own check sees false on the first
			// entry and true on every later one.
			m_met = true;
		}
	}

	private void Meet()
	{
		if (m_met)
			return;
		if (Target != null && IsTreasure) {
			Target.BroadcastMessage("Event", "CaughtTreasureFish");
			ScorePopupManager.instance.ShowPopup(ScorePopupManager.instance.treasureFishPopup, WorldInfo.TREASURE_FISH_SCORE);
		}

		// The tracker is created here when missing, so it exists before HasFoundItem and
		// InteractWithItem run below.
		if(FunGame.gallery == null)
			FunGame.gallery = new GalleryTracker();

		GameObject worldObject = GameObject.Find("/Gameplay");
		Debug.Assert(worldObject != null, () => "Failed to find object 'Gameplay'!");
		
		if(IsTreasure)
			FunGame.player.GetComponent<SquidStats>().FoundTreasure();
		
		// The GUI notice and Gameplay broadcast happen only for an item the tracker has not yet
		// found, while the treasure count above and InteractWithItem below run on this object's
		// first meeting either way.
		if(!FunGame.gallery.HasFoundItem(GalleryItem))
		{
			if(IsTreasure)
			{
				GameGUI.Treasure(GalleryItem);
				
				if(worldObject != null)
					worldObject.BroadcastMessage("Event", "TreasureItem", SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				GameGUI.Gallery(GalleryItem);
				
				if(worldObject != null)
					worldObject.BroadcastMessage("Event", "GalleryItem", SendMessageOptions.DontRequireReceiver); 
			}
		}

		// Tell the gallery about it.
		FunGame.gallery.InteractWithItem(GalleryItem, IsTreasure);
	}
}
