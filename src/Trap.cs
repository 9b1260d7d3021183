/*
 * A trap that glows on its parent's material and holds one hostile predator. Update picks a state
 * from Duration, the chase state and whether something is held, then sets _GlowIntensity to 1 or
 * 0, either steady or flashing. OnTriggerEnter takes a creature only if it is hostile, at least
 * TrapSize, not returning, and no other creature is held. Two seconds after a catch, or on
 * disable, FunGame.chase is told the chaser was trapped.
 */
using FenvaVel;
using System;
using Squid;
using Squid.World;
using UnityEngine;
using Debug = FenvaVel.Debug;

public class Trap : Association
{
	private enum State
	{
		On,
		Flashing,
		Off,
	}

	public const float FlashPeriodMin = 0.05f;
	public const float FlashPeriodMax = 5.0f;
	private const float TRAP_CATCH_TIME = 2f; // Number of seconds it takes to catch


	public float TrapSize;
	public float OffPeriod = 0.4f;
	public float OnPeriod = 0.1f;
	public TrapEffectDuration Duration;
	public TrapEffect Effect;
	public bool AlsoWhenTrapped = false;
	
	private Material m_material;
	private FishStats m_trappedCreature;
	private float? m_startTrappingTime = null;
	
	private float m_flashTime;
	private bool m_flashOn;

	
	void Reset()
	{
		TrapSize = 0f;
		Duration = TrapEffectDuration.Always;
		Effect = TrapEffect.AlwaysOn;
		OffPeriod = 0.4f;
		OnPeriod = 0.1f;
		AlsoWhenTrapped = false;
	}

	void Awake()
	{
		if (transform.parent != null && transform.parent.renderer != null)
		{
			m_material = transform.parent.renderer.material;
		}
		
		Debug.Assert(m_material != null, "Failed to find material for Trap '" +  name + "' at " + transform.position);
	}
	
	void Update()
	{
		bool duringFlood = false;
		
		// Once a creature is held, the glow goes off unless AlsoWhenTrapped is set.
		if (m_trappedCreature == null || AlsoWhenTrapped)
		{
			switch (Duration)
			{
			case TrapEffectDuration.Always:
				duringFlood = true;
				break;

			case TrapEffectDuration.OnlyWhenChasing:
				duringFlood = FunGame.chase.IsPredatorChasing;
				break;

			default:
				Debug.Warning( () => "Unhandled duration '"+Duration+"'!" );
				break;
			}
		}
		

		State state = (duringFlood) ? ((Effect == TrapEffect.AlwaysOn) ? State.On : State.Flashing) : State.Off;

		float alpha = 0f;
		switch (state)
		{
		case State.On:
		{
			alpha = 1f;
			m_flashOn = false;
			break;
		}
		case State.Flashing:
		{
			// Example: OnPeriod 0.1 and OffPeriod 0.4 give a 0.5 second cycle that is lit for a
			// fifth of it; each switch loads the period of the phase just entered.
			m_flashTime -= Time.deltaTime;
			if (m_flashTime < 0f)
			{
				if (m_flashOn)
				{
					m_flashOn = false;
					m_flashTime = OffPeriod;
				}
				else
				{
					m_flashOn = true;
					m_flashTime = OnPeriod;
				}
			}
			
			alpha = m_flashOn ? 1f : 0f;
			
			break;
		}
		case State.Off:
		{
			alpha = 0f;
			m_flashOn = false;
			
			break;
		}
		}
		
		if (m_material != null)
			m_material.SetFloat("_GlowIntensity", alpha);

		// When m_startTrappingTime is null the sum is null and the comparison is false, and
		// clearing it first makes ChaserTrapped fire once per catch.
		if ( m_startTrappingTime != null && Time.time >= m_startTrappingTime + TRAP_CATCH_TIME )
		{
			m_startTrappingTime = null;
			FunGame.chase.ChaserTrapped();
		}
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		// Disabling the trap during a catch reports the catch at once.
		if ( m_startTrappingTime != null )
			FunGame.chase.ChaserTrapped();
		m_startTrappingTime = null;
	}
	
	void OnTriggerEnter( Collider coll )
	{
		Debug.Log(Channel.Chase, "Object '" + coll.name + "' entered trap.");
		// FishStats is looked up on the parent of the collider's transform, not on the collider's
		// own object.
		FishStats creature = coll.transform.parent != null ? coll.transform.parent.gameObject.GetComponent<FishStats>() : null;
		if (creature == null || !creature.IsHostile)
		{
			Debug.Log(Channel.Chase, "Not a hostile!" );
			return;
		}

		if ( creature.Size < TrapSize )
		{
			Debug.Log(Channel.Chase, "Too small to be trapped!");
			return;
		}

		if (creature.FishMode == FishStats.Mode.RETURN)
		{
			Debug.Log(Channel.Chase, "Returning predators shouldn't be trapped!");
			return;
		}

		if( m_trappedCreature != null )
		{
			Debug.Log(Channel.Chase, "Cannot trap a second predator!");
			return;
		}

		m_trappedCreature = creature;
		m_startTrappingTime = Time.time;
		creature.GotTrapped(this);
	}
}
