/*
 * Turns an encounter's contents on and off as the player passes through this object's trigger
 * collider. Start makes the collider a trigger and starts a coroutine that waits two frames, finds
 * the single Encounter under EncounterRootObject, registers with the manager and chooses Active or
 * Inactive. Trigger enter and exit record a SpawnerTransition, and Update changes Mode once the
 * player has moved far enough from where the crossing happened. Going Inactive snapshots the
 * encounter tree and deactivates it, keeping actors that are still active as expats; going Active
 * restores the snapshot. Each mode change raises OnEncounterEnable or OnEncounterDisable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Debug = FenvaVel.Debug;
using GameObjUtil = FenvaVel.Unity.GameObjUtil;
using Inspector = FenvaVel.Unity.Editor.Inspector;
using Squid;


[AddComponentMenu( "Encounter/Encounter Spawner" )]
public class EncounterSpawner : MonoBehaviour
{
	public enum SpawnerMode { Initializing, Active, Inactive }
	private SpawnerMode __mode;

	/// <summary>
	/// Records where the player stood when crossing the trigger. With travelDist 1, a player 0.8
	/// away gives sqrMagnitude 0.64 &lt; 1, so the crossing is not complete; at 1.2 away, 1.44
	/// &gt;= 1, so it is. With 0 it completes at once.
	/// </summary>
	private class SpawnerTransition
	{
		private readonly GameObject player;
		private readonly Vector3 location;
		private readonly float travelDist;
		
		public SpawnerTransition( GameObject player ) : this( player, 0f ) {}
		public SpawnerTransition( GameObject player, float travelDist )
		{
			Debug.Assert( player != null, delegate { return "PlayerExit has Null player!"; } );
			
			this.player = player;
			if ( this.player != null )
			{
				// With a null player the location stays at the zero vector and Complete is never
				// true.
				this.location = this.player.transform.position;
			}
			this.travelDist = travelDist;
		}
		public Vector3 Location
		{
			get
			{
				return location;
			}
		}
		public bool Complete
		{
			get
			{
				return player != null 
					&& ( player.transform.position - location ).sqrMagnitude >= ( travelDist * travelDist );
			}
		}
	}
	
	const int UpdatesBeforeInit = 2;
	const int FixedUpdatesForReset = 2;
	const float ExitTravelDist = 1f;

	public GameObject EncounterRootObject;
	
	Encounter encounter;
	/// <summary>
	/// Actors still active when the encounter went Inactive; Update watches them until each stops
	/// being active.
	/// </summary>
	readonly List<EncounterActor> expats = new List<EncounterActor>();

	SpawnerTransition playerEnter;
	SpawnerTransition playerExit;

	/// <summary>
	/// Non-null only during the short window after DeathReset; OnTriggerExit reads it to choose the
	/// exit distance.
	/// </summary>
	int? deathResetFixedFrames;
	
	/// <summary>
	/// Exists only while Inactive: it is created on deactivation and cleared after Restore.
	/// </summary>
	GameObjUtil.TreeSnapshot snapshot;

#region public interface

	public SpawnerMode Mode
	{
		get
		{
			return __mode;
		}
		// Before switching, the transition tied to the old mode is dropped: leaving Active clears
		// playerEnter and leaving Inactive clears playerExit. Setting the current value does
		// nothing.
		private set
		{
			if ( value != __mode )
			{
				switch ( __mode )
				{
				case SpawnerMode.Active:
					{
						playerEnter = null;
					}
					break;
				case SpawnerMode.Inactive:
					{
						playerExit = null;
					}
					break;
				}
				
				SpawnerMode old = __mode;
				__mode = value;
				
				Debug.Log( Channel.Encounters, this + " -> Change from " + old + " to " + __mode );

				switch ( __mode )
				{
				case SpawnerMode.Active:
					{
						// Restore happens only when coming back from Inactive; the first change,
						// from Initializing to Active, has nothing to restore.
						if ( old == SpawnerMode.Inactive )
						{
							//Re-load the encounter
							if ( snapshot != null )
							{
								snapshot.Restore();
								
								snapshot = null;
								expats.Clear();
							}
							else
							{
								Debug.Error( "No snapshot exists for encounter '" + this + "'!" );
								Debug.Assert( encounter != null, "No encounter exists for encounter '" + this + "'!"  );
								if ( encounter != null )
								{
									//Encounter could report itself on initialization, but this whole addition here is a hack anyway
									encounter.gameObject.SetActive( true );
								}
							}
						}
						OnEncounterEnable( this );
					}
					break;
				case SpawnerMode.Inactive:
					{
						expats.Clear();

						//If computed encounter is null then for some reason our Start() function never occurred somehow...
						if ( encounter != null )
						{
							// Only actors active at this moment are set aside and passed to the
							// snapshot along with the encounter tree.
							expats.AddRange( encounter.GetComponentsInChildren<EncounterActor>().Where( actor => actor.IsActive == true ) );
							snapshot = GameObjUtil.TreeSnapshot.Create( encounter.gameObject, expats.ConvertAll( actor => actor.transform ) );
							
							//Deactivate the Encounter on disable
							if ( snapshot != null )
							{
								snapshot.Deactivate();
							}
							else
							{
								Debug.Error( "Unable to take snapshot for encounter '" + this + "'!"  );
								
								//Not Quite sure why this fails but it does at least turn off the encounter
								encounter.gameObject.SetActive( false );
							}
							// Raised only when an encounter was found, whereas the Active branch
							// always raises OnEncounterEnable.
							OnEncounterDisable( this );
						}
					}
					break;
				// Reached only when the new mode is Initializing.
				default:
					Debug.Error( "Unhandled mode '" + __mode + "'!"  );
					break;
				}

				Debug.Log( Channel.Encounters, string.Format( "{0}: {1} -> {2}", this, old, __mode ) );
				
				Inspector.SetDirty( this );
			}
		}
	}

	public bool PlayerEnter
	{
		get { return playerEnter != null; }
	}
	public bool PlayerExit
	{
		get { return playerExit != null; }
	}
	
	public void DeathReset()
	{
		// From 2, FixedUpdate counts 1, 0, then -1 and clears it, so the window spans three
		// FixedUpdate steps.
		deathResetFixedFrames = FixedUpdatesForReset;
	}
#endregion

	public override string ToString()
	{
		return string.Format( "Spawner({0})", transform.parent != null ? transform.parent.name : "Null" );
	}
	
#region Messages

	/// <summary>
	/// Starting with empty delegates lets the Mode setter raise these events without a null check.
	/// </summary>
	public event Action<EncounterSpawner> OnEncounterDisable = delegate {}; //Parameter is this EncounterSpawner
	public event Action<EncounterSpawner> OnEncounterEnable = delegate {}; //Parameter is this EncounterSpawner

	void Start()
	{
		encounter = null;
		
		Collider collider = gameObject.GetComponent<Collider>();
		if( collider )
		{
			collider.isTrigger = true;
		}

		//Unfortunately, we must wait for other spawners to initialize before activating them.
		StartCoroutine( _InitializeEncounter( UpdatesBeforeInit ) );
	}
	
	void FixedUpdate()
	{
		if ( deathResetFixedFrames != null )
		{
			//Decrement FixedUpdate waiter
			--deathResetFixedFrames;

			//Check if we've waited long enough
			if ( deathResetFixedFrames.Value < 0 )
			{
				deathResetFixedFrames = null;
			}
		}
	}

	void Update()
	{
		switch( this.Mode )
		{
		case SpawnerMode.Initializing:
			//Wait for FixedUpdate() to free us from initializing
			break;
			
		case SpawnerMode.Active:
			{
				if ( playerExit != null && playerExit.Complete )
				{
					Mode = SpawnerMode.Inactive;
				}
			}
			break;
		
		case SpawnerMode.Inactive:
			{
				if ( playerEnter != null && playerEnter.Complete )
				{
					Mode = SpawnerMode.Active;
				}
				else
				{
					//What did we leave unprocessed from when we deactivated here?
					
					//performance leak: when much happens in a tick & encounters contain many fish, ToList() can significantly reduce performance
					List<EncounterActor> activated = this.expats.Where( actor => !actor.IsActive ).ToList(); //found each actor in snapshot who is now !active
					// Each expat that has stopped being active is tracked in the snapshot and
					// hidden. It leaves the list even if tracking fails, so it is handled only
					// once.
					foreach ( EncounterActor actor in activated )
					{
						bool succeeded = snapshot != null ? snapshot.Track( actor ) : false;
						Debug.Assert( snapshot != null, delegate { return "No snapshot to track ready actor '" + actor.name + "'!"; } );
						Debug.Assert( snapshot == null || succeeded, delegate { return "Failed to track '" + actor.name + "' in snapshot!"; } );

						if ( succeeded )
						{
							actor.gameObject.SetActive( false );
						}
						
						expats.Remove( actor ); //Don't worry about it any more
					}
				}
			}
			break;
			
		default:
			Debug.Error( "Unhandled mode '" + this.Mode + "'!" );
			break;
		}
	}
	
	void OnTriggerEnter( Collider coll )
	{
		GameObject collidingObject = coll.gameObject;
	
		if ( collidingObject == FunGame.player )
		{
			// Entering replaces any pending exit, so leaving and quickly coming back cancels the
			// deactivation.
			playerEnter = new SpawnerTransition( coll.gameObject );
			playerExit = null;
			
			Inspector.SetDirty( this );
		}
	}
	void OnTriggerExit( Collider coll )
	{
		GameObject collidingObject = coll.gameObject;

		if ( collidingObject == FunGame.player )
		{
			// During the death reset window the exit completes with no travel; otherwise the
			// player must move ExitTravelDist past the crossing point.
			playerExit = new SpawnerTransition( coll.gameObject, deathResetFixedFrames != null ? 0f : ExitTravelDist );
			playerEnter = null;
			
			Inspector.SetDirty( this );
		}
	}
	
	IEnumerator _InitializeEncounter( int waitFrames )
	{
		// With waitFrames 2 the loop yields twice (1, then 0) and ends at -1.
		while ( --waitFrames >= 0 )
		{
			yield return null;
		}

		// May be null; the Inactive branch then skips the snapshot and the disable event.
		encounter = GameObjUtil.GetUniqueComponentInChildren<Encounter>( EncounterRootObject );
		
		FunGame.encounterManager.EncounterSpawned( this );
		
		// A player who entered the trigger during the wait makes the spawner start Active.
		if ( playerEnter != null )
		{
			Mode = SpawnerMode.Active;
		}
		else
		{
			Mode = SpawnerMode.Inactive;
		}
	}
#endregion

}
