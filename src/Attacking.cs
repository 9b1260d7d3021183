/*
 * Drives a creature's reaction to the player as a state machine over Squid.Attacking.Mode. Each
 * frame, SearchForTarget first acquires or drops the player target using paired enter and exit
 * ranges, and UpdateMode then advances the timer and per-frame checks for the current mode. Every
 * transition goes through the Mode setter, which plays that mode's animation and broadcasts an
 * "Event" message. The setter may move on again at once, or later from an animation callback.
 * Attacks take turns through the Attacks list, and each plays an in-animation and then an
 * out-animation. Damage is tested either every frame of the in-animation or once at its end,
 * depending on the attack's DamageDuration.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Linq;

using FenvaVel.Unity;
using static FenvaVel.Unity.Editor.Gizmos;

using Debug = FenvaVel.Debug;



[AddComponentMenu("Creatures/Attacking")]
[RequireComponent(typeof(AnimHelper))]
public class Attacking : MonoBehaviour, Squid.Creature.IStats, Squid.Nis.INeedsImmobilization
{
	/// <summary>
	/// Compared against the player's Size: a strictly smaller player is attacked, while an equal or
	/// larger one makes this creature cower.
	/// </summary>
	public float Size											= 2.5f;
	/// <summary>
	/// Each enter/exit pair gives hysteresis. With the defaults the player is noticed inside 6
	/// units but dropped only beyond 6.25, so a player hovering at the edge does not make the mode
	/// flicker.
	/// </summary>
	public float EnterObserveRange								= 6;
	public float ExitObserveRange								= 6.25f;
	/// <summary>
	/// PreAttack starts from Observe inside 4 units and falls back to Observe only beyond 4.5. For
	/// example, a player at 4.2 keeps an ongoing PreAttack going but cannot start one.
	/// </summary>
	public float EnterAttackRange								= 4.0f;
	public float ExitAttackRange								= 4.5f;
	/// <summary>
	/// When false, Mobilize and Demobilize skip their animations and finish within the same setter
	/// call.
	/// </summary>
	public bool Mobilizes										= false;
	/// <summary>
	/// Seconds spent in PreAttack, accumulated from Time.deltaTime in UpdateMode, before the attack
	/// starts.
	/// </summary>
	public float PreAttackTime									= 1.5f;

	public Squid.Attacking.CowerStyle Cower						= Squid.Attacking.CowerStyle.Loop;
	
	public int Damage											= 1;
	public GameObject DamageVfx									= null;
	public bool ApplyDamage										= true;

	/// <summary>
	/// Used in turn by ChooseNextAttack.
	/// </summary>
	public List<Squid.Attacking.AttackData> Attacks				= new List<Squid.Attacking.AttackData>();
	
	/// <summary>
	/// Hidden settings read only by Awake, which builds a single attack from them when Attacks is
	/// empty.
	/// </summary>
	[HideInInspector]
	public float DamageDistance									= 3.5f;
	[HideInInspector]
	public Squid.Attacking.DamageDuration DamageDuration		= Squid.Attacking.DamageDuration.AtAttackApex;
	[HideInInspector]
	public Transform damageTransform							= null;

	/// <summary>
	/// Progress within one attack: AttackIn while the in-animation plays, AttackOut after it
	/// finishes, and Success once damage lands. Per-frame damage tests run only while AttackIn, so
	/// Success stops repeat hits.
	/// </summary>
	private enum AttackMode
	{
		AttackIn,
		AttackOut,
		Success,
	}

	private AnimHelper animHelper								= null;
	private Squid.Attacking.Mode mode							= Squid.Attacking.Mode.None;
	
	private SquidStats target									= null;
	private float preAttackTimer								= 0;
	
	private AttackMode attackMode								= AttackMode.AttackIn;
	/// <summary>
	/// Kept after an attack ends so ChooseNextAttack can step to the next entry.
	/// </summary>
	private Squid.Attacking.AttackData attack					= null;
	
	public const float ObserveRangeMinLimit						=  0;
	public const float ObserveRangeMaxLimit						= 15;
	public const float AttackRangeMinLimit						=  0;
	public const float AttackRangeMaxLimit						= 15;
	public const float PreAttackTimeMinLimit					=  0;
	public const float PreAttackTimeMaxLimit					= 15;

	private const float IdleCrossFadeTime						= 0.5f;
	private const float IdleCombatCrossFadeTime					= 0.5f;

	public Squid.Attacking.Mode Mode
	{
		get { return mode; }
		private set {
			// Only a real change runs the switch. Several branches assign Mode again, directly or
			// through Mobilized/Demobilized, which re-enters this setter and runs the new branch
			// before the outer call finishes. Animation callbacks make the same assignment later,
			// when their clip ends.
			if(value != mode)
			{
				Debug.Log(Squid.Channel.Creatures | Squid.Channel.Attacking, "Attacking '" + name + "' changing from '" + mode + "' to '" + value + "'.");
				mode = value;
				switch(mode)
				{
					case Squid.Attacking.Mode.None: {
						// no target
						
						target = null;
						// Clearing attack makes the next attack cycle start again at the first
						// entry.
						attack = null;
						
						// flip animation
						if(animHelper != null)
						{
							animHelper.SetAnim("idle", AnimUtil.WrapMode.Loop, new AnimHelper.AnimParams [] {
								new AnimHelper.AnimParams.CrossFade(IdleCrossFadeTime),
							});
						}
					} break;
					case Squid.Attacking.Mode.Mobilize: {
						// flip animation
						if(Mobilizes && animHelper != null)
						{
							// Mobilized runs from the clip callback and picks Observe, Cower or
							// Demobilize.
							animHelper.SetAnim("idleCombatInto", AnimUtil.WrapMode.OnceAndForget, new AnimHelper.AnimParams [] {
								new AnimHelper.AnimParams.Callback(delegate(Animation component, string name, AnimCallback.Complete complete) {
									Mobilized();
									return true;
								}),
							});

							BroadcastMessage("Event", "AttackerMobilizes", SendMessageOptions.DontRequireReceiver);
						}
						else
						{
							// With no mobilize animation the next mode is chosen right away,
							// inside this same setter call.
							Mobilized();
						}
					} break;
					case Squid.Attacking.Mode.Observe: {
						Debug.Assert(target != null, "Who are we observing?");

						// Observe requires an AnimHelper; without one the creature backs out
						// through Demobilize.
						if(animHelper != null)
						{
							// flip animation
							animHelper.SetAnim("idleCombat", AnimUtil.WrapMode.Loop, new AnimHelper.AnimParams [] {
								new AnimHelper.AnimParams.CrossFade(IdleCombatCrossFadeTime),
							});

							BroadcastMessage("Event", "AttackerObserves", SendMessageOptions.DontRequireReceiver);
						}
						else
						{
							Mode = Squid.Attacking.Mode.Demobilize;
						}
					} break;
					case Squid.Attacking.Mode.PreAttack: {
						Debug.Assert(target != null, "Who are we attacking?");

						// preattack timer starts now
						preAttackTimer = 0;

						// flip animation
						if(animHelper != null)
						{							
							// attackTell has no callback, so the switch to Attack comes from the
							// timer in UpdateMode, not from this clip ending.
							animHelper.SetAnim("attackTell", AnimUtil.WrapMode.Once, new AnimHelper.AnimParams [] {
							});
						}

						BroadcastMessage("Event", "AttackerPrepsAttack", SendMessageOptions.DontRequireReceiver);
					} break;
					case Squid.Attacking.Mode.Attack: {
						Debug.Assert(target != null, "Who are we attacking?");
						// The attack phases advance only through animation callbacks, so without
						// an AnimHelper, or with no attack to choose, the creature demobilizes.
						if(animHelper != null)
						{
							// which attack are we using?
							attackMode									= AttackMode.AttackIn;
							attack										= ChooseNextAttack();

							// look at target
							LookAt(target.transform.position);

							// flip animation
							if(attack != null)
							{
								// flip animation
								animHelper.SetAnim(attack.InAnim, AnimUtil.WrapMode.Once, new AnimHelper.AnimParams [] {
									new AnimHelper.AnimParams.Callback(AttackInComplete),
								});

								BroadcastMessage("Event", "AttackerAttacks", SendMessageOptions.DontRequireReceiver);
							}
							else
							{
								Debug.Warning("No attack found for '" + name + "'!");
								Mode = Squid.Attacking.Mode.Demobilize;
							}
						}
						else
						{
							Mode = Squid.Attacking.Mode.Demobilize;
						}
					} break;
					case Squid.Attacking.Mode.Cower: {
						Debug.Assert(target != null, "Who are we cowering from?");
						if(animHelper != null)
						{
							LookAt(target.transform.position);

							// Loop holds the cower pose while in Cower. OnceThenIdle plays it once
							// and switches to looping idle only if the clip finished rather than
							// being interrupted; the mode stays Cower either way.
							switch(Cower)
							{
								case Squid.Attacking.CowerStyle.Loop: {
									animHelper.SetAnim("cower", AnimUtil.WrapMode.Loop, new AnimHelper.AnimParams [] {
									});

									BroadcastMessage("Event", "AttackerCowers", SendMessageOptions.DontRequireReceiver);
								} break;
								case Squid.Attacking.CowerStyle.OnceThenIdle: {
									animHelper.SetAnim("cower", AnimUtil.WrapMode.Once, new AnimHelper.AnimParams [] {
										new AnimHelper.AnimParams.Callback(delegate(Animation component, string name, AnimCallback.Complete complete) {
											if(complete == AnimCallback.Complete.Finished)
											{
												animHelper.SetAnim("idle", AnimUtil.WrapMode.Loop, new AnimHelper.AnimParams [] {});
											}
											return true;
										}),
									});

									BroadcastMessage("Event", "AttackerCowers", SendMessageOptions.DontRequireReceiver);
								} break;
								default: {
									Debug.Warning("Unhandled cower style '" + Cower + "'!");
									Mode = Squid.Attacking.Mode.Demobilize;
								} break;
							}
						}
						else
						{
							Mode = Squid.Attacking.Mode.Demobilize;
						}
					} break;
					case Squid.Attacking.Mode.Demobilize: {
						// flip animation
						if(Mobilizes && animHelper != null)
						{
							animHelper.SetAnim("idleCombatOut", AnimUtil.WrapMode.OnceAndForget, new AnimHelper.AnimParams [] {
								new AnimHelper.AnimParams.Callback(delegate(Animation component, string name, AnimCallback.Complete complete) {
									Demobilized();
									return true;
								}),
							});

							BroadcastMessage("Event", "AttackerDemobilizes", SendMessageOptions.DontRequireReceiver);
						}
						else
						{
							Demobilized();
						}
					} break;
				}
				FenvaVel.Unity.Editor.Inspector.SetDirty(this);
			}			
		}
	}
	
	/// <summary>
	/// Reset to 0 each time PreAttack is entered.
	/// </summary>
	public float PreAttackTimer
	{
		get { return preAttackTimer; }
	}

	// IStats implementation

	public float CreatureSize
	{
		get { return Size; }
	}
	
	// MonoBehaviour implementation

	void Reset()
	{
		// Restores the field-initializer defaults and leaves Attacks with one default entry, so
		// Awake's fallback is not taken.
		Size										= 2.5f;
		Mobilizes									= false;
		EnterObserveRange							= 6;
		ExitObserveRange							= 6.25f;
		EnterAttackRange							= 4.0f;
		ExitAttackRange								= 4.5f;
		PreAttackTime								= 1.5f;
		Cower										= Squid.Attacking.CowerStyle.Loop;
		Damage										= 1;
		DamageVfx									= null;
		ApplyDamage									= true;
		Attacks.Clear();
		Attacks.Add(new Squid.Attacking.AttackData());
		DamageDistance								= 3.5f;
		DamageDuration								= Squid.Attacking.DamageDuration.AtAttackApex;
		damageTransform								= null;
	}

	void Awake()
	{
		animHelper									= GameObjUtil.GetComponent<AnimHelper>(this);

		// Builds one attack from the hidden DamageDuration, DamageDistance and damageTransform
		// fields, so that Attacks is never empty afterwards.
		if(Attacks.Count <= 0)
		{
			Debug.Warning("No attack specified for '" + name + "': using obsolete data!");
			var attack								= new Squid.Attacking.AttackData();
			attack.DamageDuration					= DamageDuration;
			var damage								= new Squid.Attacking.DamageData();
			damage.Distance							= DamageDistance;
			damage.SetTransform(damageTransform, transform);
			attack.Damages.Add(damage);
			Attacks.Add(attack);
		}
		
		// grab data from pelican anims directly
		var legacy									= GetComponent<Animation>();
		if(legacy != null)
		{
			foreach(AnimationState state in legacy)
			{
				// Any Animation clip whose name starts with this prefix raises the helper's
				// default playback speed to 1.7.
				if(state.clip.name.StartsWith("pelicanEel"))
				{
					// exponential speeds are evil, so we'll make a compromise and bump these up a bit ..
					animHelper.DefaultSpeed = 1.7f;
				}
			}
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		// SearchForTarget may change the mode or clear the target first, and UpdateMode reacts in
		// the same frame. For example, a target dropped in Observe leads to Demobilize at once.
		SearchForTarget();
		UpdateMode();
	}
	
	void SearchForTarget()
	{
		// Leaving Observe requires MetaGame.EnabledAttackers and uses the same size rule as
		// Mobilized: a smaller player gets PreAttack, otherwise the creature cowers.
		if(mode == Squid.Attacking.Mode.Observe)
		{
			var player = PlayerWithinRange(EnterAttackRange);
			if(player != null && MetaGame.EnabledAttackers)
			{
				target = player;

				Mode = player.Size < CreatureSize ? Squid.Attacking.Mode.PreAttack : Squid.Attacking.Mode.Cower;
			}
		}
		else if(mode == Squid.Attacking.Mode.PreAttack && target != null)
		{
			// Squared distances avoid a square root. The default threshold is 4.5 × 4.5 = 20.25.
			if((target.transform.position - transform.position).sqrMagnitude > ExitAttackRange*ExitAttackRange)
			{
				Mode = Squid.Attacking.Mode.Observe;
			}
		}

		// not an 'else': try to acquire a target if we just started observing and we're still limbo
		if(mode == Squid.Attacking.Mode.None)
		{
			var player = PlayerWithinRange(EnterObserveRange);
			if(player != null)
			{
				target = player;
				Mode = Squid.Attacking.Mode.Mobilize;
			}
		}
		else if(mode != Squid.Attacking.Mode.Demobilize && target != null)
		{
			// drop target?
			if((target.transform.position - transform.position).sqrMagnitude > ExitObserveRange*ExitObserveRange)
			{
				// In any engaged mode other than Demobilize, the target is dropped here without a
				// mode change. UpdateMode then demobilizes from Observe or Cower and returns to
				// None from PreAttack. In Attack, AttackOutComplete picks Demobilize instead.
				target = null;
			}
		}
	}
	
	void UpdateMode()
	{
		switch(mode)
		{
			case Squid.Attacking.Mode.None: {
				// no target, so look up
				LookAt(transform.position + Vector3.up);
			} break;
			case Squid.Attacking.Mode.Mobilize: {
                // wait for animation to get us into position
			} break;
			case Squid.Attacking.Mode.Observe: {
                if(target != null)
                {
                    LookAt(target.transform.position);
                }
                else
                {
                    Mode = Squid.Attacking.Mode.Demobilize;
                }
			} break;
			case Squid.Attacking.Mode.PreAttack: {
                if(target != null)
                {
                    LookAt(target.transform.position);
                    
					// The attack starts on the first frame the accumulated time reaches
					// PreAttackTime. At 60 fps (about 0.0167 s per frame) with 1.5 s, that is
					// roughly 90 frames after entering PreAttack.
					if(preAttackTimer >= PreAttackTime)
					{
						Mode = Squid.Attacking.Mode.Attack;
					}
					else
					{
						preAttackTimer += Time.deltaTime;
						FenvaVel.Unity.Editor.Inspector.SetDirty(this);
					}
                }
                else
                {
                    // Losing the target here goes straight to None and skips the demobilize
                    // animation.
                    Mode = Squid.Attacking.Mode.None;
                }
			} break;
			case Squid.Attacking.Mode.Attack: {
				if(target != null)
				{
					LookAt(target.transform.position);
				}
				
				Debug.Assert(attack != null, "No current attack specified!");

				// DuringAttackIn attacks test every frame until a hit sets Success.
				if(attackMode == AttackMode.AttackIn)
				{
					if(attack != null && attack.DamageDuration == Squid.Attacking.DamageDuration.DuringAttackIn)
					{
						TestAttackSuccess();
					}
				}
			} break;
			case Squid.Attacking.Mode.Cower: {
				if(target != null)
				{
					LookAt(target.transform.position);
				}
				else
				{
					Mode = Squid.Attacking.Mode.Demobilize;
				}
			} break;
			case Squid.Attacking.Mode.Demobilize: {
                // wait for animation to get us back to observation position
			} break;
			default: {
				Debug.Warning("Unhandled Squid.Attacking.Mode '" + mode + "'!");
			} break;
		}
	}
	
	// stuff we can do in code before Mobilize/Demobilize animations complete ...
	void Mobilized()
	{
		// No target leads to Demobilize; a strictly smaller target leads to Observe, otherwise
		// Cower.
		Mode = target != null ? target.Size < CreatureSize ? Squid.Attacking.Mode.Observe : Squid.Attacking.Mode.Cower : Squid.Attacking.Mode.Demobilize;
	}

	// stuff we can do in code before Mobilize/Demobilize animations complete ...
	void Demobilized()
	{
		Mode = Squid.Attacking.Mode.None;
	}

	void LookAt(Vector3 target)
	{
	}
	
	/// <summary>
	/// IndexOf returns -1 for a null or absent attack, so the first choice is index 0. With 3
	/// attacks and the current one at index 2, the next is (2+1) % 3 = 0.
	/// </summary>
	Squid.Attacking.AttackData ChooseNextAttack()
	{
		if(Attacks.Count > 0)
		{
			var curr								= Attacks.IndexOf(attack);
			var next								= (curr + 1) % Attacks.Count;
			return Attacks[next];
		}
		return null;
	}
	
	/// <summary>
	/// Only a clip that finished tests apex damage and advances to AttackOut. The out-animation
	/// starts whether or not the in-animation was interrupted.
	/// </summary>
	bool AttackInComplete(Animation component, string name, AnimCallback.Complete complete)
	{
		if(complete == AnimCallback.Complete.Finished)
		{
			Debug.Assert(attack != null, "No current attack specified!");
			if(attack != null && attack.DamageDuration == Squid.Attacking.DamageDuration.AtAttackApex)
			{
				TestAttackSuccess();
			}

			BroadcastMessage("Event", "AtAttackApex", SendMessageOptions.DontRequireReceiver);
			
			// A hit during this call leaves attackMode at Success instead.
			if(attackMode == AttackMode.AttackIn) {
				attackMode = AttackMode.AttackOut;
			}
		}

		// use attack-specific outro animation?
		if(animHelper != null && attack != null)
		{
			Debug.Log(Squid.Channel.Attacking, Debug.Level.Everything, () => "AttackIn (" + name + ") completed; starting AttackOut (" + attack.OutAnim + ").");
			animHelper.SetAnim(attack.OutAnim, AnimUtil.WrapMode.Once, new AnimHelper.AnimParams [] {
				new AnimHelper.AnimParams.Callback(AttackOutComplete),
			});
		}
		else
		{
			Mode = Squid.Attacking.Mode.Demobilize;
		}
		
		return true;
	}
	
	/// <summary>
	/// Does nothing if the mode already changed during the outro. Otherwise it loops back to
	/// PreAttack for the next attack, or demobilizes if the target was dropped.
	/// </summary>
	bool AttackOutComplete(Animation component, string name, AnimCallback.Complete complete)
	{
		if(Mode == Squid.Attacking.Mode.Attack)
		{
			Mode = target != null ? Squid.Attacking.Mode.PreAttack : Squid.Attacking.Mode.Demobilize;
		}
		return true;
	}
	
	/// <summary>
	/// Each damage volume is checked on its own, so a target strictly inside two volumes takes two
	/// hits from one call.
	/// </summary>
	void TestAttackSuccess()
	{
		Debug.Assert(attack != null, "No current attack specified!");
		if(attack != null)
		{
			foreach(var damage in attack.Damages)
			{
				if(target != null)
				{
					if((target.transform.position - damage.Transform.position).sqrMagnitude < damage.Distance*damage.Distance)
					{
						AttackSuccess(target, damage.Transform);
					}
				}
			}
		}
	}
	
	void AttackSuccess(SquidStats target, Transform damageTransform)
	{
		Debug.Assert(damageTransform != null, "AttackSuccess has null damage transform!");
		// Nothing happens unless ApplyDamage is set. The VFX is parented to the target so it
		// follows it, and "Damage" goes to the target with damageTransform's GameObject as the
		// source.
		if(ApplyDamage && damageTransform != null)
		{
			attackMode = AttackMode.Success;
			
			// spawn vfx
			if(DamageVfx != null)
			{
				var damageFab					= Instantiate(DamageVfx, target.transform.position, target.transform.rotation) as GameObject;
				damageFab.CleanName();
				if(damageFab != null)
				{
					// parent it to the creature
					damageFab.transform.parent	= target.transform;
				}
			}
			
			// tell the other party we are attacking (they may use it to, say, flinch in reaction)
			var info											= new HealthManager.DamageInfo(damageTransform.gameObject, Damage, false);
			target.BroadcastMessage("Damage", info, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	// MonoBehaviour impl
	
	void OnDrawGizmos()
	{
		// Red wire spheres mark every attack's damage volumes.
		using(new SetColor(Color.red))
		{
			foreach(var attack in Attacks)
			{
				foreach(var damage in attack.Damages)
				{
					if(damage.Transform != null)
					{
						Gizmos.DrawWireSphere(damage.Transform.position, damage.Distance);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Returns the player's SquidStats only when the player exists, is detectable and lies strictly
	/// within range; otherwise it returns null.
	/// </summary>
	SquidStats PlayerWithinRange(float range)
	{
		SquidStats player = null;
		
		if(FunGame.player != null)
		{
			var stats									= FunGame.player.GetComponent<SquidStats>();
			if(stats != null && stats.IsDetectable)
			{
				if((FunGame.player.transform.position - transform.position).sqrMagnitude < range*range)
				{
					player								= stats;
				}
			}
		}
		
		return player;
	}

	void OnDrawGizmosSelected()
	{
		// Yellow marks the attack-enter range and green the observe-enter range; the exit ranges
		// are not drawn.
		using(new SetColor(Color.yellow))
		{
			Gizmos.DrawWireSphere(transform.position, EnterAttackRange);
		}
		
		using(new SetColor(Color.green))
		{
			Gizmos.DrawWireSphere(transform.position, EnterObserveRange);
		}
	}
}
