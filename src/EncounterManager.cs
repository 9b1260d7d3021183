/*
 * Tracks the spawners that have finished initializing, records fog, camera and player glow at the
 * latest checkpoint, and puts that state back when the player dies or a reset is requested.
 * Spawners report in through EncounterSpawned and out through EncounterDespawned, and checkpoints
 * call CheckpointReached to take the record. DeathReset is hooked to the player's HealthManager in
 * Start and is also reached through ResetEncounter; it restores the record, tells each active
 * spawner to reset, respawns the player and moves the camera. The manager also chooses which
 * FrenzyTracker is current: the persistent one, or the one for the encounter in progress.
 */
using UnityEngine;
using System.Collections.Generic;
using Types = FenvaVel.Unity.Types;
using GameObjUtil = FenvaVel.Unity.GameObjUtil;
using Debug = FenvaVel.Debug;
using Squid;

[AddComponentMenu( "Encounter/Encounter Manager" )]
public class EncounterManager : MonoBehaviour
{
	private const int STAR_COUNT = 5; //# of fish you need to eat in one encounter to get 'the star'

	////////TRANSLATED CODE
	LookAtTarget m_cameraLookAtTarget;
	/// <summary>
	/// Spawners that have called EncounterSpawned and not yet EncounterDespawned; DeathReset
	/// forwards the reset to each of them.
	/// </summary>
	List<EncounterSpawner> m_activeEncounters;
	
	/// <summary>
	/// Stays null until the first CheckpointReached, so a death before any checkpoint hands null to
	/// RespawnAfterDeath.
	/// </summary>
	Checkpoint m_lastCheckpoint;
	
	/// <summary>
	/// Start seeds these from the scene, so a reset before any checkpoint restores the starting fog
	/// and camera.
	/// </summary>
	Color m_lastCheckpointFogColor;
	float m_lastCheckpointFogEndDistance;
	float m_lastCheckpointFogStartDistance;
	float m_lastCheckpointCameraDist;
	/// <summary>
	/// Stays null until a checkpoint is reached, and DeathReset writes it back to BioIntensity as
	/// it is.
	/// </summary>
	float? m_lastCheckpointGlow;
	LookAtTarget.CameraCheckpointInfo m_lastCheckpointCamera;
	
	/// <summary>
	/// The first tracker ever registered; it becomes current again whenever an encounter despawns.
	/// </summary>
	FrenzyTracker m_persistentFrenzyTracker;
	/// <summary>
	/// The most recently registered tracker after the first; it is dropped when an encounter
	/// despawns.
	/// </summary>
	FrenzyTracker m_currentEncounterFrenzyTracker;

	/// <summary>
	/// Start order decides the roles: the first FrenzyTracker to register is persistent, and each
	/// later one takes the encounter slot and becomes current, replacing the previous occupant.
	/// </summary>
	public void RegisterFrenzyTracker( FrenzyTracker tracker )
	{
		Debug.Assert( tracker != null, delegate { return "Registering Null FrenzyTracker!"; } );
		
		if ( tracker != null )
		{
			if ( m_persistentFrenzyTracker == null )
			{
				//First time registration is always persistent
				m_persistentFrenzyTracker = tracker;
				m_persistentFrenzyTracker.SetCurrent( true );
			}
			else
			{
				//After first time registration is always within encounter
				m_currentEncounterFrenzyTracker = tracker;
				m_persistentFrenzyTracker.SetCurrent( false );
				m_currentEncounterFrenzyTracker.SetCurrent( true );
			}
		}
	}
	
	void Awake()
	{
		// Looked up once; if the main camera has no LookAtTarget, every camera save and restore
		// step is skipped.
		m_cameraLookAtTarget = GameObjUtil.GetComponent<LookAtTarget>( Camera.main );
		
		m_persistentFrenzyTracker = null;
		m_currentEncounterFrenzyTracker = null;
		
		// Published in Awake so FrenzyTracker.Start and the spawners' initialization coroutines
		// can reach it.
		FunGame.encounterManager = this;
	}
	
	void Start()
	{
		// Spawners call EncounterSpawned only after their initialization coroutine has waited two
		// frames, so this list exists by then.
		m_activeEncounters = new List<EncounterSpawner>();
		
		m_lastCheckpoint = null;
		
		m_lastCheckpointFogColor = RenderSettings.fogColor;
		m_lastCheckpointFogEndDistance = RenderSettings.fogEndDistance;
		m_lastCheckpointFogStartDistance = RenderSettings.fogStartDistance;
		m_lastCheckpointCameraDist = Camera.main.transform.position.z;
		if ( m_cameraLookAtTarget != null )
		{
			m_lastCheckpointCamera = m_cameraLookAtTarget.GetCheckpointInfo();
		}
		
		// Created and loaded from PlayerPrefs only once, then shared through FunGame.
		if( FunGame.progressStorage == null )
		{
			FunGame.progressStorage = new ProgressStorage();
			FunGame.progressStorage.InitFromStorage();
		}

		HealthManager hm = GameObjUtil.GetComponent<HealthManager>( FunGame.player );
		if ( hm != null ) 
		{
			hm.OnDeathReset += DeathReset;
		}
	}
	
	////////EXISTING CODE
	
	public void EncounterSpawned( EncounterSpawner encounterObject )
	{
		// A repeated report is ignored, so each spawner appears in the list at most once.
		if( m_activeEncounters.Contains( encounterObject ) )
			return; //Do we really care?
		m_activeEncounters.Add( encounterObject );
	}
	
	public void EncounterDespawned( EncounterSpawner encounterObject )
	{
		// Unknown spawners are ignored; a known one is removed and the persistent tracker is made
		// current again.
		if( m_activeEncounters.Contains( encounterObject ) )
		{
			m_activeEncounters.Remove( encounterObject );
			
			//After the encounter is done revert to the persistent tracker
			m_currentEncounterFrenzyTracker = null;
			if ( m_persistentFrenzyTracker != null )
			{
				m_persistentFrenzyTracker.SetCurrent( true );
				m_persistentFrenzyTracker.UpdateGUI( );
			}
		}
		else
		{
			//Do we really care?
		}
			
	}
	public void CheckpointReached( Checkpoint checkpoint )
	{
		// Reaching the same checkpoint again keeps the earlier record; only a different checkpoint
		// replaces it.
		if( checkpoint != m_lastCheckpoint )
		{
			m_lastCheckpoint = checkpoint;
	
			m_lastCheckpointFogColor = RenderSettings.fogColor;
			m_lastCheckpointFogEndDistance = RenderSettings.fogEndDistance;
			m_lastCheckpointFogStartDistance = RenderSettings.fogStartDistance;
			m_lastCheckpointCameraDist = Camera.main.transform.position.z;
			m_lastCheckpointGlow = FunGame.player.GetComponentInChildren<Appearance>().BioIntensity;
			if ( m_cameraLookAtTarget != null )
			{
				m_lastCheckpointCamera = m_cameraLookAtTarget.GetCheckpointInfo();
			}
			
		}
			
	}
	
	public void ResetEncounter()
	{
		// DeathReset ignores its HealthManager argument, so passing null lets ResetTimer trigger
		// the same restore as a death.
		DeathReset(null);
	}

	void DeathReset(HealthManager hm)
	{
		//Lot of assumptions here, but without 
		RenderSettings.fogColor = m_lastCheckpointFogColor;
		RenderSettings.fogEndDistance = m_lastCheckpointFogEndDistance;
		RenderSettings.fogStartDistance = m_lastCheckpointFogStartDistance;

		//This should deactivate all active encounters
		foreach ( EncounterSpawner es in m_activeEncounters )
		{
			// Each spawner only starts a short FixedUpdate countdown; while it runs, a trigger
			// exit needs zero travel, so respawning outside an encounter deactivates it on the
			// next Update.
			es.DeathReset();
		}
		
		FunGame.player.GetComponent<SquidMove>().RespawnAfterDeath(m_lastCheckpoint); 
		FunGame.player.GetComponentInChildren<Appearance>().BioIntensity = m_lastCheckpointGlow;
		if ( m_cameraLookAtTarget != null )
		{
			// Done after the respawn so the camera is reset around the player's new position.
			m_cameraLookAtTarget.Reset( FunGame.player.transform.position, m_lastCheckpointCamera );
			m_cameraLookAtTarget.SetSquidDist( m_lastCheckpointCameraDist );
		}
		PersistentManager<AriesGame>.Instance.showShipin();//重生成功显示飞船
	}
}
