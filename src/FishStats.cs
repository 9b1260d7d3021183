/*
 * Drives one fish's behaviour as a per-frame mode state machine. Timid fish idle on jobs, avoid
 * the squid and return home; hypnotizable fish follow a hypnotist; hostile fish bigger than the
 * squid lurk, observe, emerge, chase and bite, and can be inked, damaged, baited or trapped. Each
 * frame Update picks a detect target (the squid, or another predator that is chasing) and
 * refreshes the prey-detection timestamps, then runs the branch for the current Mode. Every mode
 * change goes through _Enter, which cleans up the old mode, toggles predator music, prepares the
 * new mode and raises OnModeChange. Alongside this, UpdateGrade turns DesiredGrade into queued
 * Graduation objects, and FixedUpdate advances only the head of that queue. Awake caches
 * components and joints and Start records the home state, so both must run before the first
 * Update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FenvaVel;
using FenvaVel.Unity;
using FenvaVel.Unity.Editor;
using FenvaVel.Unity.Math;
using static FenvaVel.Unity.Types;
using FenvaVel.Unity.UI.Exp;
using static Squid.Creature;
using Squid.Nis;
using Squid.Tiers;
using Squid.World;
using UnityEngine;
using Color = UnityEngine.Color;
using Debug = FenvaVel.Debug;
using Random = UnityEngine.Random;
using Squid.Audio;
using static FenvaVel.Unity.Editor.Gizmos;
using Gizmos = UnityEngine.Gizmos;

/// <summary>
/// Unity adds Fish and AnimHelper together with this component; Awake caches both, and the
/// animation and movement calls below depend on them.
/// </summary>
[RequireComponent(typeof(Fish), typeof(AnimHelper))]
[AddComponentMenu("Creatures/FishStats")]
public class FishStats : Spawnable, Squid.Creature.IStats, INeedsImmobilization
{
    /// <summary>
    /// Squid-side components come from FunGame.player in Awake, the managers from the named
    /// "Gameplay" and "Music" objects, and the rest from this GameObject; most uses below check
    /// them for null first.
    /// </summary>
    private SquidStats squid;
    private SquidMove squidMove;
    private HealthManager healthManager;
    private ChaseMan chaseMan;
    private MusicMan musicMan;
    private AnimHelper animHelper;
    private Fish fish;
    private FishAppearance fishAppearance;
    /// <summary>
    /// Fetched in Start rather than Awake; while non-null it pins a predator's DesiredGrade to
    /// Upper.
    /// </summary>
    private NisOwned nisOwned;

    public float Size = .5f; // Used to indicate the "size" of the fish for comparison to the squid. No effect on world
    public float Speed = 5f; // Speed in units/sec unless overwritten by the user without a corresponding acceleration param
    public NullableFloat Acceleration = new NullableFloat(); // Used for acceleration of the fish. (Exception: If speed is overwritten by the user, acceleration is not)
    public float AvoidRadius = 5f; // Distance at which fish are aware of player and try to avoid
    public float HomeRadius = 1f; // Distance within which a fish is considered to be home
    public float SafeRadius = 16f; // Distance beyond which a fish considers itself to be safe (Always > AvoidRadius)
    public bool IsHiding = false;
    public float HypnoSpeed = 1f; // How fast the fish swims while hypnotized (multiplier on Speed, limited to Speed)
    public float HypnoDist = 1f; // Range at which this fish can respond to hypnotism
    /// <summary>
    /// Bounds of the random stun duration that HypnoTrance.End draws with Random.Range when a
    /// trance ends.
    /// </summary>
    public float HypnoStunTimeMin = 2f;
    public float HypnoStunTimeMax = 4f;
    public const float HypnoStunTimeMinLimit = 0f;
    public const float HypnoStunTimeMaxLimit = 60f;

    /// <summary>
    /// Hostile fish locate attack and kill joints in Awake and are asserted to have TrapDamage and
    /// TrapCollider children. Being hostile alone does not make a fish hunt; see IsPredator.
    /// </summary>
    public bool IsHostile = false;
    public string EnglishName = String.Empty;
    public string LatinName = String.Empty;

    /// <summary>
    /// EmergeByDistance grades up gradually as the player approaches its home. EmergeByTrigger
    /// reacts to its radius/cone or to a hypnotic unlurk. NonLurker stays at Upper grade except
    /// while returning after a defeat or without sight of home.
    /// </summary>
    public enum LurkingStyle
    {
        EmergeByDistance,
        EmergeByTrigger,
        NonLurker
    }
    /// <summary>
    /// Selects which detection radius, cone and graduation kind UpdateHostilePreyDetection,
    /// UpdateGrade and PredatorEmergeForDetectedPrey use.
    /// </summary>
    public LurkingStyle HostileLurkingStyle = LurkingStyle.EmergeByDistance;

    /// <summary>
    /// The start radius is the prey-detection radius of an EmergeByDistance predator at its return
    /// position. MaxSpeed is passed to the AsGameObjApproaches graduation, and both radii are drawn
    /// as gizmos.
    /// </summary>
    public float HostileEmergeByDistanceStartRadius = 15f;
    public float HostileEmergeByDistanceEndRadius = 5f;
    public float HostileEmergeByDistanceMaxSpeed = 7.5f;

    public bool HostileDetectPreyUnlurk = true; // Potentially emerge when prey is within radius
    /// <summary>
    /// Shifts the detection origin in x/y, but only while IsAtReturnPos; once the predator leaves
    /// home, detection is measured from its body again. Also passed to the approach graduation.
    /// </summary>
    public Vector2 HostileDetectPreyHomeOffset = Vector2.zero;
    public float HostileDetectPreyRadius = 15f; // Potentially emerge when prey is within radius
    public float HostileDetectPreyConeDist = 0; // If more than radius, value is length of a cone to detect the prey and ignored under radius
    public float HostileDetectPreyConeAngle = 30f; // If cone dist is not 0 or less than radius, value is angular degrees of a cone to detect the prey and ignored if under radius
    public float HostileDetectPreyDelay = 1f; // Prey must be within radius this long before reacting
    /// <summary>
    /// Seconds a HypnoUnlurk must have run, with the fish inside the unlurk radius and its grade
    /// settled, before it is sent to EMERGE.
    /// </summary>
    public float HostileHypnoUnlurkDelay = 1f;
    public const float HostileDetectPreyConeDistMax = 30f;
    public const float HostileDetectPreyConeAngleMax = 120f;

    /// <summary>
    /// Always draws the detection shapes from OnDrawGizmos, WhenSelected from OnDrawGizmosSelected,
    /// and Off draws none.
    /// </summary>
    public enum DetectPreyGizmos
    {
        Always,
        WhenSelected,
        Off
    }
    public DetectPreyGizmos HostileDetectPreyGizmos = DetectPreyGizmos.Always;

    /// <summary>
    /// Rate handed to the Gradual graduations queued for a predator. It is a grading rate, not a
    /// swim speed.
    /// </summary>
    public float HostileEmergeSpeed = 4f;
    public float HostileRedetectPreyRadius = 15f; // Will not reset emergence after upset prey is lost if prey is still under radius
    public float HostileChaseWaitDelay = 1f; // Delay to allow Song chasing
    /// <summary>
    /// Return speed after a defeat (damaged, inked into something, or baited), used unless a grade
    /// change is still pending.
    /// </summary>
    public float HostileSlowReturnSpeed = 2f;

    /// <summary>
    /// Added to the attack joint's distance from the body to give the standoff distance at which a
    /// predator waits beside its prey, e.g. joint offset 1.5 + 2 = 3.5 units.
    /// </summary>
    public float HostileStartChaseOffset = 2f;
    /// <summary>
    /// After this predator damages the squid, it holds at the standoff for this many seconds before
    /// attacking again.
    /// </summary>
    public float HostilePostDamageWaitDelay = 1.25f;

    /// <summary>
    /// The boost on the squid's speed runs from ShortDistSpeedBoost at ShortDist or closer to
    /// LongDistSpeedBoost at LongDist or farther, scaled by how directly the squid is fleeing; see
    /// _PredatorSwimTowards.
    /// </summary>
    public float HostileLongDist = 6f;
    public float HostileLongDistSpeedBoost = 1.5f;
    public float HostileShortDist = 3f;
    public float HostileShortDistSpeedBoost = 1.05f;

    /// <summary>
    /// Caps how fast the predator's tracked squid speed may rise, in units per second per second.
    /// Without a value, the tracked speed jumps straight to the squid's speed.
    /// </summary>
    public NullableFloat HostileSquidAccelMax = new NullableFloat(24f);

    /// <summary>
    /// Mouth distances are measured from the target to the attack joint projected onto the line
    /// toward the target. They are enlarged by a padding ratio when the squid swims toward the
    /// predator. SnapTime is the wind-up after which an open mouth snaps whatever the distance.
    /// </summary>
    public float HostileMouthOpenDist = 4f;
    public float HostileMouthSnapDist = 2f;
    public float HostileMouthSnapTime = 2f;

    /// <summary>
    /// EatDist: when the mouth snaps shut, the attack joint must be this close to the target for
    /// the player to be caught. InstantEatDist: a kill joint this close catches at once, with no
    /// snap needed.
    /// </summary>
    public float HostileMouthEatDist = .75f;
    public float HostileInstantEatDist = 0.25f;

    /// <summary>
    /// Deceleration used while INKED when GotInked found no breakable or damaging target to lunge
    /// at.
    /// </summary>
    public NullableFloat HostileInkedDeceleration = new NullableFloat(5f);

    // Natural modes the fish can be in
    public enum Mode
    {
        IDLE, // Waiting at or cycling between nodes
        AVOID, // Swimming away from a detected squid
        RETURN, // Returning to the starting position/node
        HYPNOTIZED, // Hypnotically gliding
        STUNNED, // Stunned from being dehypnotized (similar to idle)

        // New modes for predators
        OBSERVE,
        EMERGE,
        CHASE,
        INKED,
        CHASEEND,
        TRAPPED
    }
    /// <summary>
    /// Raised at the end of each real transition in _Enter with the old and new modes. The empty
    /// default handler lets it be invoked without a null check.
    /// </summary>
    public delegate void ModeChangeDelegate(Mode from, Mode to);
    public event ModeChangeDelegate OnModeChange = (from, to) => { };

    public Mode FishMode      {
        get { return mode; }
    }
    /// <summary>
    /// True while any grade change is queued or running; _SwimTowards then uses collision-avoiding
    /// navigation even at Lower grade.
    /// </summary>
    public bool IsGraduating   {
        get { return graduations.Count > 0; }
    }
    /// <summary>
    /// Quarter speed used while moving to the standoff point during EMERGE, e.g. Speed 5 gives
    /// 1.25.
    /// </summary>
    public float EmergingSwimSpeed   {
        get { return Speed * 0.25f; }
    }
    /// <summary>
    /// Half speed used by a returning predator whose grade change has not settled yet.
    /// </summary>
    public float PredatorDemotionSwimSpeed   {
        get { return Speed * 0.5f; }
    }
    /// <summary>
    /// Reads and writes through the appearance. With no appearance, the getter reports 1 and the
    /// setter does nothing.
    /// </summary>
    public float? FogIntensity   {
        get {
            return (fishAppearance != null && fishAppearance.Appearance != null) ? fishAppearance.Appearance.FogIntensity : (NullableFloat)1f;
        }
        set {
            if (fishAppearance != null && fishAppearance.Appearance != null) {
                fishAppearance.Appearance.FogIntensity = value;
            }
        }
    }
    /// <summary>
    /// Re-evaluated on every read: a hostile fish stops acting as a predator once the squid's Size
    /// reaches its own, and with no squid it is never a predator.
    /// </summary>
    public bool IsPredator   {
        get { return IsHostile && squid != null && squid.Size < Size; }
    }

    /// <summary>
    /// Changed only through _Enter, apart from the direct reset in Start, so that cleanup, music
    /// and OnModeChange stay in step with it.
    /// </summary>
    private Mode mode = Mode.IDLE;

    // Remembered info
    private Vector3 homePos;
    private Squid.Creature.Orientation homeOrientation;
    /// <summary>
    /// Last target of a swimming idle job; ReturnPos prefers it over homePos. TeleportHome and
    /// Start clear it.
    /// </summary>
    private Vector3? idlePos = null;
    private Activity idleJob = null;
    /// <summary>
    /// Computed once in Awake from the rest pose: the joint's offset in the fish's local frame, its
    /// angle (with y negated) and its length. Steering and standoff distances rely on these.
    /// </summary>
    private Transform hostileAttackJoint = null;
    private Vector2   hostileAttackJointVector;
    private float     hostileAttackJointRads;
    private float     hostileAttackJointOffset;
    /// <summary>
    /// Joint used by the instant-kill test; falls back to the fish's own transform when no joint is
    /// found.
    /// </summary>
    private Transform hostileKillJoint = null;
    /// <summary>
    /// Child objects disabled in Awake. They are switched on while INKED (damage only when chaseMan
    /// allows it) or TRAPPED, and off again when leaving those modes.
    /// </summary>
    private GameObject trapDamage;
    private GameObject trapCollider;
    public Vector3 HomePos
    {
        get { return homePos; }
    }

    // State info
    private HideNodeUsher hideNode = null;

    /// <summary>
    /// Serialized but hidden from the inspector, and edited through IdleJobs and IdleJobCount. Each
    /// entry pairs an occasion mask with the type name of an Activity component on this GameObject.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    private List<Squid.IdleJob> idleJobs = new List<Squid.IdleJob>();
    private TimedReference<AvoidTrajectory> randomAvoidTrajectory = new TimedReference<AvoidTrajectory>(0.5f);

    // Hostile state
    private float? hostileNearPreyTime = null;
    private float? hostileFarPreyTime = null;
    /// <summary>
    /// Time until which a chasing predator holds at its standoff instead of attacking; null means
    /// attack.
    /// </summary>
    private float? hostileChaseWaitTime = null;
    /// <summary>
    /// Direction from prey to predator, fixed when positioning begins. The standoff point is the
    /// prey's position plus this direction scaled to the standoff distance.
    /// </summary>
    private Vector3? hostileChasePrepDirection = null;
    /// <summary>
    /// Set when a chase is lost through damage, inking into something or being baited. It selects
    /// the slow return speed and the longer stun, and stops redetection until RETURN is left.
    /// </summary>
    private bool hostileDefeatedInChase = false;
    /// <summary>
    /// Computed on entering RETURN: true after a defeat or when home is out of sight. It drops a
    /// NonLurker's desired grade to Lower for that return.
    /// </summary>
    private bool hostileNonLurkerReturnOnLowerGrade = false;
    /// <summary>
    /// Set by the Fish.OnMouthSnapClosed handler and cleared at the end of every Update, so only
    /// the next Update's chase logic sees a snap.
    /// </summary>
    private bool hostileMouthJustSnapped = false;
    private MusicHandle hostileMusicHandle;
    /// <summary>
    /// Heading the predator steers by. _PredatorTurnToFace turns it gradually, and chase movement
    /// accelerates along its right axis. The transform is set to it only while waiting beside prey
    /// in EMERGE.
    /// </summary>
    private Quaternion predatorInternalRotation;

    // The following should be played with to get cool effects
    // Predator constants
    private const float SWIM_AWAY_DIST = 2.5f; // Distance to swim away from the squid when avoiding
    /// <summary>
    /// Gap kept from obstacles: passed to Navigation as a buffer, and used to pull a predicted snap
    /// position back from an obstacle hit by the line to it.
    /// </summary>
    private const float SWIM_BUFFERFROMCONTACT_DIST = 0.33f;
    /// <summary>
    /// Arrival tolerance passed to the Fish movement calls.
    /// </summary>
    private const float SWIM_MIN_DIST = 0.1f;

    private const float SWIM_RETHINK_TIMER = 0.5f; // Amount of time between individual movement decisions

    /// <summary>
    /// Null until a graduation assigns it; Grade reads Lower meanwhile.
    /// </summary>
    private Squid.Tiers.Grade? grade = null;

    /// <summary>
    /// Target grade set from outside. PendingGrade falls back to Grade when unset, so PendingGrade
    /// == Grade means nothing different is pending.
    /// </summary>
    private Squid.Tiers.Grade? pendingGrade = null;
    public Squid.Tiers.Grade? PendingGrade
    {
        get { return pendingGrade ?? Grade; }
        set { if (pendingGrade != value) pendingGrade = value; }
    }
    public Squid.Tiers.Grade Grade
    {
        get { return grade ?? Squid.Tiers.Grade.Lower; }
        set
        {
            if (grade == null || value != grade) {
                grade = value;
            }
        }
    }
    public bool HasGrade
    {
        get { return grade != null; }
    }

    /// <summary>
    /// Seconds left after being baited, counted down in UpdateGrade. While set, DesiredGrade is
    /// Lower for predators and Middle for others, and grade changes are queued as Immediate.
    /// </summary>
    private float? detentionTime = null;

    /// <summary>
    /// FIFO of grade transitions. UpdateGrade enqueues one whenever the desired grade differs from
    /// the newest queued target, or from the current grade when the queue is empty. FixedUpdate
    /// advances only the head.
    /// </summary>
    private readonly Queue<Graduation> graduations = new Queue<Graduation>();

    // Hypnosis
    private StoredInfluence storedInfluence = null; // Cached version of herding influence
    /// <summary>
    /// Non-null while a hypnotist controls this fish. Update forces HYPNOTIZED while it is set; a
    /// predator under HypnoUnlurk may also stay in OBSERVE, EMERGE, CHASE or CHASEEND.
    /// </summary>
    private ModeUpdater.Hypnosis hypnosis = null;

    // Hiding
    private const float AVOID_PREDATOR_SPEED_BOOST = 1.5f; // Factor to multiply hiding fish's speed by when the squid is a predator
    private const float AVOID_PREDATOR_SENSITIVITY = 1.5f; // The multiplier on detect distance while avoiding to hide from a predator

    // Stunned stuff
    private float stunnedTimer;

    // For those fish who can do both, indicates if temporarily hypnotized
    public bool ForceHypnoTrance
    {
        get { return hypnosis != null; }
        // Acts only on a real change and only when a squid exists. true starts a trance from the
        // squid's HypnoOrganizer; false ends hypnosis only if that organizer is the current
        // hypnotist.
        set
        {
            if (value != ForceHypnoTrance && squid != null) {
                if (value) {
                    StartHypnoTrance(squid.GetComponent<HypnoOrganizer>());
                } else {
                    EndHypno(squid.GetComponent<HypnoOrganizer>());
                }
            }
        }
    }

    // Getters
    public float? StunnedTimer
    {
        // Null unless STUNNED, so callers can tell "not stunned" apart from a timer at zero.
        get { return mode == Mode.STUNNED ? stunnedTimer : (float?)null; }
    }
    public List<Squid.IdleJob> IdleJobs
    {
        get { return idleJobs; }
    }
    public int IdleJobCount
    {
        get { return idleJobs.Count; }
        // Resizes at the tail: a negative value clamps to 0, growing appends default IdleJobs, and
        // shrinking removes the last entries. For example, setting 1 on a list of 3 removes two
        // from the end.
        set
        {
            value = Mathf.Max(value, 0);
            while (value > idleJobs.Count) idleJobs.Add(new Squid.IdleJob());
            while (value < idleJobs.Count) idleJobs.RemoveAt(idleJobs.Count - 1);
        }
    }

#region Hostile
/// <summary>
/// Plays the intro animation once without changing mode.
/// </summary>
public void StartIntroAnim() {
    animHelper.SetAnim("intro", AnimUtil.WrapMode.Once);
}


#region Inked
/// <summary>
/// Seconds INKED lasts before Update moves the predator to STUNNED.
/// </summary>
const float INK_EFFECT_TIME = 1f;
public void StartInkedAnim() {
    animHelper.SetAnim("lookAround", AnimUtil.WrapMode.Once);
}
#endregion Inked
#region Chase
/// <summary>
/// Seconds spent in CHASEEND after a chase stops or the prey is lost; damage uses
/// DAMAGE_EFFECT_TIME instead.
/// </summary>
private const float CHASE_END_TIME = 1.5f;
#endregion Chase
#region Damage
private const float DAMAGE_EFFECT_TIME = 2.75f;
#endregion Damage

/// <summary>
/// During another predator's chase this returns that predator, and null if this fish is the chaser.
/// Otherwise it returns the player.
/// </summary>
public GameObject Chaser {
get { return FunGame.chase.IsPredatorChasing ? (FunGame.chase.Chaser != gameObject ? FunGame.chase.Chaser : null) : FunGame.player; }
}

#endregion Hostile

#region Publicly callable response methods
#region Hostile
/// <summary>
/// Set by BecomeTired and cleared when a chase starts or CHASEEND is left. While set,
/// _PredatorSwimTowards slows from the current speed and skips the snap-time lunge.
/// </summary>
private bool predatorTiring;
public void BecomeTired() {
    predatorTiring = true;
}
#endregion Hostile

/// <summary>
/// Does nothing while TRAPPED, because _Enter refuses to leave that mode. It clears the grade so
/// that UpdateGrade(0) queues an Immediate graduation, unless the newest queued one already targets
/// the desired grade.
/// </summary>
public void TeleportHome() {
if (_Enter(Mode.IDLE)) {
    transform.position = homePos;
    // Resets the steering heading together with the visible orientation, so chase steering does
    // not resume from the old heading.
    if (fish != null) predatorInternalRotation = fish.ForceOrientation(homeOrientation);
    if (gameObject.active && animHelper != null) animHelper.SetAnim("idle", AnimUtil.WrapMode.Loop, new AnimHelper.AnimParams.CrossFade(0));
    if (rigidbody != null) rigidbody.velocity = Vector3.zero;
    idlePos = null;

    grade = null;
    UpdateGrade(0f);

    // Lets other components on this object and its children react to the reset.
    BroadcastMessage("Event", "TeleportHome", SendMessageOptions.DontRequireReceiver);
}
}

#region Hostile

/// <summary>
/// Schedules CHASEEND to finish after CHASE_END_TIME. Entering CHASEEND also reports the abort to
/// FunGame.chase.
/// </summary>
public void StopChasing() {
m_chaseEndTime = Time.time + CHASE_END_TIME;
_Enter(Mode.CHASEEND);
}

/// <summary>
/// Acts only during or just after a chase (CHASE, CHASEEND, INKED, STUNNED). It marks the predator
/// defeated and stores the detention, which keeps DesiredGrade Lower until the detention runs out.
/// With no chase end time set, the next Update goes on to RETURN.
/// </summary>
public void Baited(float? detentionTime) {
if (mode == Mode.CHASE || mode == Mode.CHASEEND || mode == Mode.INKED || mode == Mode.STUNNED) {
    hostileDefeatedInChase = true;
    this.detentionTime = detentionTime;
    _Enter(Mode.CHASEEND);
}
}



#region Chase

#endregion Chase
#region Gear
/// <summary>
/// Skips OBSERVE and EMERGE. Entering CHASE either joins a running chase or starts one through
/// FunGame.chase.
/// </summary>
public void StartChasing() { _Enter(Mode.CHASE); }
#endregion Gear
#region Trap
/// <summary>
/// TRAPPED is final: _Enter refuses every later change away from it. The score popup appears only
/// the first time this fish is trapped, and only when a player exists.
/// </summary>
public void GotTrapped(Trap trap) {
m_trap = trap;
_Enter(Mode.TRAPPED);
BroadcastMessage("Event", "Trapped", SendMessageOptions.DontRequireReceiver);
if (FunGame.player != null) {
    FunGame.player.BroadcastMessage("Event", "PredatorTrapped", SendMessageOptions.DontRequireReceiver);
    if (!hasAlreadyGotTrapped) ScorePopupManager.instance.ShowPopup(ScorePopupManager.instance.predatorPopup, WorldInfo.DEFEAT_PREDATOR_SCORE);
    hasAlreadyGotTrapped = true;
}
}
#endregion Trap
#region Inked

/// <summary>
/// Valid only in CHASE. If a breakable or damaging collider lies ahead, the predator lunges at it
/// with a speed of at least PREDATOR_HITTARGET_MINSPEED; for example, 6 units away gives 6 / 0.75 =
/// 8, which beats the minimum 7. Otherwise INKED just decelerates.
/// </summary>
public void GotInked() {
if (mode == Mode.CHASE) {
    BroadcastMessage("Event", "Inked", SendMessageOptions.DontRequireReceiver);
    if (FunGame.player != null) FunGame.player.BroadcastMessage("Event", "PredatorInked", SendMessageOptions.DontRequireReceiver);

    Vector3? targetVelocity = _FindNearbyTarget();
    if (targetVelocity != null) {
        float minSpeed = targetVelocity.Value.magnitude / PREDATOR_MINSPEED_RATIO;
        float speed = Mathf.Max(minSpeed, PREDATOR_HITTARGET_MINSPEED);
        m_inkedVelocity = Vector.Scale(targetVelocity.Value, speed);
    }

    _Enter(Mode.INKED);
    StartCoroutine("TurnWallDetectorOffOn");
} else {
    Debug.Warning("Predator '" + name + "' GotInked but mode is '" + mode + "'!");
}
}
/// <summary>
/// Disables the child WallDetector's collider and re-enables it at the end of the frame. The
/// coroutine is started by name, so that string must match this method's name.
/// </summary>
private IEnumerator TurnWallDetectorOffOn() {
WallDetector wallDetector = GetComponentInChildren<WallDetector>();
wallDetector.collider.enabled = false;
yield return new WaitForEndOfFrame();
wallDetector.collider.enabled = true;
}
/// <summary>
/// Wall hits count only while INKED, where they end the lunge and mark the predator defeated.
/// </summary>
public void PredatorHitWall(GameObject wall) {
if (mode == Mode.INKED) InkedHitObject(wall);
}
#endregion Inked

#endregion Hostile

#region Hypno
// For those fish who can it hypnotizable
public void StartHypnoTrance(HypnoOrganizer hypnotist) {
// Ignored while any hypnosis is active. The new HypnoTrance registers with the hypnotist in its
// constructor, and Update switches the mode to HYPNOTIZED.
Debug.Assert(hypnosis == null, "Already a hypnotized ModeUpdater!");
if (hypnosis == null) hypnosis = new ModeUpdater.Hypnosis.HypnoTrance(this, hypnotist);
}
/// <summary>
/// Only for EmergeByTrigger predators. The fish swims to the hypnotist and emerges once within
/// startUnlurkRadius with its grade settled.
/// </summary>
public void StartHypnoUnlurk(HypnoOrganizer hypnotist, float swimSpeed, float startUnlurkRadius) {
Debug.Assert(hypnosis == null, "Already a hypnotized ModeUpdater!");
Debug.Assert(HostileLurkingStyle == LurkingStyle.EmergeByTrigger, "Hostile is not set to EmergeByTrigger!");
if (hypnosis == null && HostileLurkingStyle == LurkingStyle.EmergeByTrigger)
    hypnosis = new ModeUpdater.Hypnosis.HypnoUnlurk(this, hypnotist, swimSpeed, startUnlurkRadius);
}

/// <summary>
/// Only the current hypnotist can end hypnosis. End runs before hypnosis is cleared, and a
/// HypnoTrance then switches the fish to STUNNED for a random time.
/// </summary>
public void EndHypno(HypnoOrganizer hypnotist) {
if (hypnosis != null) {
    Debug.Assert(hypnosis.Hypnotist == hypnotist, () => "Ending hypnotist '" + (hypnotist != null ? hypnotist.name : "Null") + "' does not match current hypnotist '" + ((hypnosis != null && hypnosis.Hypnotist != null) ? hypnosis.Hypnotist.name : "Null") + "'!");
    if (hypnosis.Hypnotist == hypnotist) {
        hypnosis.End();
        hypnosis = null;
    }
}
}
#endregion Hypno
#endregion Publicly callable response methods

#region Spawnable methods
/// <summary>
/// At rest means idling with a grade assigned and no different pending grade.
/// </summary>
public override bool IsAtRest
{
    get { return mode == Mode.IDLE && HasGrade && PendingGrade == Grade; }
}

#region Squid.Creature.IStats implementation
public float CreatureSize
{
    get { return Size; }
}
#endregion

#endregion

#region Internal methods
/// <summary>
/// Checked in priority order: detention first, then the predator rules (NIS ownership forces Upper;
/// lurkers are Upper only in their active modes; NonLurkers are Upper unless a return set the lower
/// flag), then the rule for other fish.
/// </summary>
private Squid.Tiers.Grade DesiredGrade
{
    get
    {
        if (detentionTime != null) return IsPredator ? Squid.Tiers.Grade.Lower : Squid.Tiers.Grade.Middle;
        if (IsPredator) {
            if (nisOwned != null) return Squid.Tiers.Grade.Upper;
            if (HostileLurkingStyle != LurkingStyle.NonLurker) {
                switch (mode) {
                case Mode.STUNNED:
                case Mode.EMERGE:
                case Mode.CHASE:
                case Mode.INKED:
                case Mode.CHASEEND:
                case Mode.TRAPPED:
                    return Squid.Tiers.Grade.Upper;
                default:
                    return Squid.Tiers.Grade.Lower;
                }
            } else {
                return (mode == Mode.RETURN && hostileNonLurkerReturnOnLowerGrade) ? Squid.Tiers.Grade.Lower : Squid.Tiers.Grade.Upper;
            }
        }
        // Non-predators are Middle while bigger than the squid and Upper otherwise, which includes
        // the case with no squid.
        return (squid != null && squid.Size < Size) ? Squid.Tiers.Grade.Middle : Squid.Tiers.Grade.Upper;
    }
}

private Vector3 ReturnPos
{
    get { return idlePos ?? homePos; }
}

/// <summary>
/// The home offset applies only at the return position, so the detection centre moves back to the
/// body once the predator leaves home.
/// </summary>
private Vector3 DetectPreyOrigin
{
    get
    {
        Vector3 origin = transform.position;
        if (IsAtReturnPos) {
            origin.x += HostileDetectPreyHomeOffset.x;
            origin.y += HostileDetectPreyHomeOffset.y;
        }
        return origin;
    }
}

/// <summary>
/// Counts as home while IDLE, OBSERVE or EMERGE, and either an idle job is swimming or the fish is
/// within HomeRadius in x/y. Example: HomeRadius 1 and an offset of (0.6, 0.6) gives 0.72 &lt; 1,
/// so the fish is home.
/// </summary>
private bool IsAtReturnPos
{
    get
    {
        return (mode == Mode.IDLE || mode == Mode.EMERGE || mode == Mode.OBSERVE) &&
            ((idleJob != null && idleJob.IsSwimming) || Vector.TwoDSqrMagnitude(transform.position - ReturnPos) < HomeRadius * HomeRadius);
    }
}

/// <summary>
/// Predator music covers STUNNED, OBSERVE, EMERGE, CHASE, INKED and CHASEEND; IDLE, AVOID, RETURN,
/// HYPNOTIZED and TRAPPED lie outside. Non-predators never have it.
/// </summary>
private bool IsPredatorMusicActive(Mode mode)
{
    if (IsPredator) {
        switch (mode) {
        case Mode.STUNNED:
        case Mode.OBSERVE:
        case Mode.EMERGE:
        case Mode.CHASE:
        case Mode.INKED:
        case Mode.CHASEEND:
            return true;
        }
    }
    return false;
}

/// <summary>
/// Called by Unity when the component is reset in the editor. Puts the inspector fields listed here
/// back to their initializer values.
/// </summary>
private void Reset()
{
    Size = .5f;
    Speed = 5;
    Acceleration = new NullableFloat();
    AvoidRadius = 5;
    HomeRadius = 1;
    SafeRadius = 16;

    IsHiding = false;

    HypnoSpeed = 1f;
    HypnoDist = 1f;
    HypnoStunTimeMin = 2f;
    HypnoStunTimeMax = 4f;

    IsHostile = false;
    EnglishName = String.Empty;
    LatinName = String.Empty;
    HostileLurkingStyle = LurkingStyle.EmergeByDistance;
    HostileEmergeByDistanceStartRadius = 15f;
    HostileEmergeByDistanceEndRadius = 5f;
    HostileEmergeByDistanceMaxSpeed = 7.5f;
    HostileDetectPreyUnlurk = true;
    HostileDetectPreyHomeOffset = Vector2.zero;
    HostileDetectPreyRadius = 15;
    HostileDetectPreyConeDist = 0f;
    HostileDetectPreyConeAngle = 30;
    HostileDetectPreyDelay = 1;
    HostileHypnoUnlurkDelay = 1f;
    HostileEmergeSpeed = 4;
    HostileRedetectPreyRadius = 15;
    HostileDetectPreyGizmos = DetectPreyGizmos.Always;
    HostileChaseWaitDelay = 1;
    HostileStartChaseOffset = 2;
    HostileLongDist = 6;
    HostileLongDistSpeedBoost = 1.5f;
    HostileShortDist = 3;
    HostileShortDistSpeedBoost = 1.05f;
    HostileSquidAccelMax = 24f;
    HostileMouthOpenDist = 4f;
    HostileMouthSnapDist = 2;
    HostileMouthSnapTime = 2;
    HostileMouthEatDist = .75f;
    HostileInstantEatDist = 0.25f;
    HostileInkedDeceleration = 5f;
}

/// <summary>
/// Joint lookup needs the model hierarchy to exist at Awake. A hostile fish with a missing joint
/// falls back to its own transform, so the joint maths below never sees null.
/// </summary>
private void Awake() {
    squid = GameObjUtil.GetComponent<SquidStats>(FunGame.player);
    squidMove = GameObjUtil.GetComponent<SquidMove>(FunGame.player);
    healthManager = GameObjUtil.GetComponent<HealthManager>(FunGame.player);
    chaseMan = GameObjUtil.GetComponent<ChaseMan>("Gameplay");
    musicMan = GameObjUtil.GetComponent<MusicMan>("Music");
    animHelper = GameObjUtil.GetComponent<AnimHelper>(this);
    fish = GameObjUtil.GetComponent<Fish>(this);
    fishAppearance = GetComponent<FishAppearance>();

    if (IsHostile) {
        // Names are tried in order and the first one found wins: a jaw tip beats the jaw, which
        // beats the head.
        string[] attackJointPriorities = new string[] { "JawTip_joint", "Jaw_joint", "Head_joint" };
        hostileAttackJoint = FindJoint(attackJointPriorities);
        Debug.Assert(hostileAttackJoint != null, String.Format("Failed to find hostile attack joint from names '{0}' in hostile '{1}'!", string.Join(",", attackJointPriorities), name));
        if (hostileAttackJoint == null) hostileAttackJoint = this.transform;

        string[] killJointPriorities = new string[] { "Jaw_joint", "Head_joint" };
        hostileKillJoint = FindJoint(killJointPriorities);
        Debug.Assert(hostileKillJoint != null, String.Format("Failed to find hostile kill joint from names '{0}' in hostile '{1}'!", string.Join(",", killJointPriorities), name));
        if (hostileKillJoint == null) hostileKillJoint = this.transform;

        // Measured in the fish's local frame so it can be rotated by the current heading later.
        // The angle negates y; a joint at local (2, 0) gives angle 0 and offset 2.
        Vector3 vecFromFish = hostileAttackJoint.position - transform.position;
        hostileAttackJointVector = Quaternion.Inverse(transform.rotation) * vecFromFish;
        hostileAttackJointRads = Mathf.Atan2(-hostileAttackJointVector.y, hostileAttackJointVector.x);
        hostileAttackJointOffset = hostileAttackJointVector.magnitude;

        if (fish != null) {
            // The snap event only raises a flag; the next Update's chase code reads it to check
            // the bite.
            fish.OnMouthSnapClosed += () => {
                hostileMouthJustSnapped = true;
            };
        }
    }
    // Optional children switched off until INKED or TRAPPED. Hostile fish are asserted to have
    // both.
    Transform trapDamageTransform = transform.FindChild("TrapDamage");
    if (trapDamageTransform != null) {
        trapDamage = trapDamageTransform.gameObject;
        trapDamage.SetActive(false);
    }
    Transform trapColliderTransform = transform.FindChild("TrapCollider");
    if (trapColliderTransform != null) {
        trapCollider = trapColliderTransform.gameObject;
        trapCollider.SetActive(false);
    }
    Debug.Assert(!IsHostile || trapDamage != null, "Hostile '" + name + "' does not have a TrapDamage object!");
    Debug.Assert(!IsHostile || trapCollider != null, "Hostile '" + name + "' does not have a TrapCollider object!");
}

/// <summary>
/// Stops SquidMove from tracking this predator's distance while disabled; Update reports it again
/// through PredatorDistance.
/// </summary>
private void OnDisable() {
    if (IsHostile && squidMove != null) squidMove.PredatorDistanceIgnore(this);
}

/// <summary>
/// Runs after every Awake and fetches nisOwned here. Hostiles subscribe to the squid's death reset
/// so they teleport home when the squid dies. Home state is recorded, the mode is set to IDLE
/// directly (bypassing _Enter), and the first grade is requested immediately.
/// </summary>
private void Start()
{
    nisOwned = GetComponent<NisOwned>();
    if (IsHostile && healthManager != null) healthManager.OnDeathReset += OnSquidDeath;
    if (fishAppearance != null && fishAppearance.Appearance != null) {
        fishAppearance.Appearance.HypnoGlow.Reset();
        fishAppearance.Appearance.HideIntensity = 1f;
    }
    homePos = transform.position;
    if (fish != null) {
        homeOrientation = fish.Orientation;
        // Active is not kept as a home orientation; Right is used instead.
        if (homeOrientation == Squid.Creature.Orientation.Active) {
            Debug.Warning("Fish '" + name + "' start Orientation was Active!");
            homeOrientation = Squid.Creature.Orientation.Right;
        }
    }
    idlePos = null;
    mode = Mode.IDLE;
    predatorData = null;

    grade = null;
    UpdateGrade(0f);
}

private void OnDestroy()
{
    // Pairs with the subscription made in Start.
    if (healthManager != null) healthManager.OnDeathReset -= OnSquidDeath;
}

/// <summary>
/// The order matters: forced hypnosis first, then the grade update, then the detect target and prey
/// timestamps, then the mode branch, and last the snap flag is cleared.
/// </summary>
protected override void Update()
{
    base.Update();

    // Puts the fish back into HYPNOTIZED whenever hypnosis is active but some other mode has taken
    // over, e.g. after a stun or a return. A predator under HypnoUnlurk may keep observing,
    // emerging or chasing.
    if (hypnosis != null && ((hypnosis is ModeUpdater.Hypnosis.HypnoTrance && mode != Mode.HYPNOTIZED) || (hypnosis is ModeUpdater.Hypnosis.HypnoUnlurk && (mode != Mode.HYPNOTIZED && mode != Mode.OBSERVE && mode != Mode.EMERGE && mode != Mode.CHASE && mode != Mode.CHASEEND) && IsPredator)))
        _Enter(Mode.HYPNOTIZED);

    UpdateGrade(Time.deltaTime);

    if (IsHostile && squidMove != null) squidMove.PredatorDistance(this);

    // An undetectable squid is ignored by every fish, and inside a camouflage area hostiles lose
    // it as well.
    SquidStats detectSquid = (squid != null && squid.IsDetectable) ? squid : null;
    if (squidMove.IsInCamouflageArea && IsHostile) detectSquid = null;
    GameObject detectTarget = null;
    float detectExpansion = 1f; // Increase in detect radius, used in predator chasing mode

    // During another predator's chase, every other fish reacts to the chaser instead of the player,
    // at 1.5x detect range.
    if (FunGame.chase.IsPredatorChasing && FunGame.chase.Chaser != gameObject) {
        detectTarget = FunGame.chase.Chaser;
        detectExpansion = 1.5f;
    } else if (detectSquid != null) {
        // Predators always target the squid. Other fish notice only a bigger squid, and only once
        // both their grade and pending grade are Upper.
        if (IsPredator) {
            detectTarget = detectSquid.gameObject;
		} else if (detectSquid.Size > Size && HasGrade && PendingGrade != null && PendingGrade >= Squid.Tiers.Grade.Upper) {
            detectTarget = detectSquid.gameObject;
        }
    }

    float? sqrDistToDetectTarget = null;
    // Distances are 2D squared (x/y) and compared with squared radii; null means there is no
    // target.
    if (detectTarget != null) sqrDistToDetectTarget = Vector.TwoDSqrMagnitude(detectTarget.transform.position - transform.position);

    UpdateHostilePreyDetection(detectTarget != null ? detectTarget.transform.position : (Vector3?)null);
    // Reaction delay for detected prey. It is zero during any predator chase and for
    // EmergeByDistance lurkers.
    float delay = (FunGame.chase.IsPredatorChasing || HostileLurkingStyle == LurkingStyle.EmergeByDistance) ? 0f : HostileDetectPreyDelay;

    // Cleared every frame, so the gizmos only show positions that _PredatorSwimTowards computed
    // this frame.
    predatorSwimPos = null;
    predatorPreyPos = null;

    switch (mode)
    {
    case Mode.IDLE:
    {
        // Squared avoid radius: AvoidRadius 5 with the 1.5 expansion gives 7.5, compared against
        // 56.25.
        float dSqrDist = AvoidRadius * detectExpansion;
        dSqrDist *= dSqrDist;
        if (detectTarget != null && !IsPredator && sqrDistToDetectTarget != null && sqrDistToDetectTarget.Value < dSqrDist) { // Test the native squid (if applicable)
            if (_LineOfSightToTarget(detectTarget.transform.position) && MetaGame.EnabledFishAvoiding)
                _Enter(Mode.AVOID);
        } else if  (IsPredator && HasGrade && PredatorEmergeForDetectedPrey && hostileNearPreyTime != null) {
            _Enter(Mode.OBSERVE);
        } else {
            // If we don't have an idle job yet, find one
            if (idleJob == null) {
                idleJob = FindIdleJob();
            }

            // Update the idle job
            if (idleJob != null) {
                idleJob.UpdateActive();
            }

            if (idleJob != null && idleJob.IsSwimming) {
                idlePos = idleJob.Location;
                _SwimTowards(idlePos.Value, idleJob.Speed);
            } else if (fish != null) {
                // Hostiles stop in their home orientation; other fish stop facing however they
                // were.
                if (IsHostile) {
                    fish.Stop(Acceleration, homeOrientation);
                } else {
                    fish.Stop(Acceleration);
                }
            }
        }
    }
    break;

#region Avoid
    case Mode.AVOID:
    {
        // SafeRadius is the larger exit radius and AvoidRadius the entry one, so between them a
        // fish keeps whichever of AVOID or RETURN it is in.
        float dSqrDist = SafeRadius * detectExpansion;
        dSqrDist *= dSqrDist;
        if (sqrDistToDetectTarget == null || sqrDistToDetectTarget.Value > dSqrDist) {
            _Enter(Mode.RETURN);
        } else {
            // Hiding fish head for the hide node's location; others swim directly away from the
            // target.
            if (hideNode != null)
                _SwimTowards(hideNode.GetHideLocation(transform.position, Speed), Speed);
            else
                _SwimAwayFrom(detectTarget.transform.position, Speed);
        }
    }
    break;
#endregion Avoid
#region Return
    case Mode.RETURN:
    {
        Vector3 tPos = ReturnPos;
        float dSqrDist = AvoidRadius * detectExpansion;
        dSqrDist *= dSqrDist;
        // A returning non-predator turns back to AVOID only when its pending grade is Upper and
        // the target is close and in sight.
        if (detectTarget != null && !IsPredator && PendingGrade != null && PendingGrade == Squid.Tiers.Grade.Upper && sqrDistToDetectTarget != null && sqrDistToDetectTarget.Value < dSqrDist) {
            if (_LineOfSightToTarget(detectTarget.transform.position))
                _Enter(Mode.AVOID);
        } else if (IsPredator && HasGrade && Grade == Squid.Tiers.Grade.Upper && PredatorEmergeForDetectedPrey && hostileNearPreyTime != null && Time.time > hostileNearPreyTime.Value + delay) {
            if (_LineOfSightToTarget(detectTarget.transform.position))
                _Enter(Mode.OBSERVE);
        } else if (Vector.TwoDSqrMagnitude(transform.position - tPos) < HomeRadius * HomeRadius && pendingGrade == null) { // Test home dist
            _Enter(Mode.IDLE);
        } else {
            // Predator return speed: half speed while its grade is unsettled,
            // HostileSlowReturnSpeed after a defeat, otherwise at least 1.5x the squid's speed.
            // Example: squid at 4 units/s with Speed 5 gives max(6, 5) = 6.
            float speed = Speed;
            if (IsPredator) {
                if (PendingGrade != Grade || PendingGrade == null) speed = PredatorDemotionSwimSpeed;
                else if (hostileDefeatedInChase) speed = HostileSlowReturnSpeed;
                else speed = Mathf.Max(squid != null ? squid.rigidbody.velocity.magnitude * 1.5f : 0f, Speed);
            }
            if (hideNode != null) {
                _SwimTowards(hideNode.GetReturnLocation(transform.position, Speed), speed);
                if (hideNode.IsReturnSufficient(transform.position)) hideNode = null;
            } else {
                _SwimTowards(tPos, speed);
            }
        }
    }
    break;
#endregion Return
#region Hypno
    case Mode.HYPNOTIZED:
    {
        if (hypnosis == null) {
            _Enter(Mode.RETURN);
        } else {
            // The active hypnosis moves the fish and may change its mode.
            hypnosis.Update(Time.deltaTime);
        }
    }
    break;
#endregion Hypno
#region Stunned
    case Mode.STUNNED:
    {
        // Counts down, holding still, and returns once the timer is at or below zero.
        if (stunnedTimer > 0) stunnedTimer -= Time.deltaTime;
        else
        {
            stunnedTimer = 0;
            _Enter(Mode.RETURN);
        }
        fish.Stop(Acceleration);
    }
    break;
#endregion Stunned
#region Observe
    case Mode.OBSERVE:
    {
        // OBSERVE lasts while the prey stays within the expanded far radius. EMERGE needs near
        // prey past the delay, line of sight, and predator chasing enabled.
        if (detectTarget != null && IsPredator && HasGrade && PredatorEmergeForDetectedPrey && hostileFarPreyTime != null) {
            if (fish != null) fish.LookAt = detectTarget.transform;
            if (hostileNearPreyTime != null && Time.time > hostileNearPreyTime.Value + delay && _LineOfSightToTarget(detectTarget.transform.position) && MetaGame.EnabledPredatorChasing)
                _Enter(Mode.EMERGE);
        } else {
            _Enter(Mode.IDLE);
        }
    }
    break;
#endregion Observe
#region Emerge
    case Mode.EMERGE:
    {
        if (detectSquid != null) {
            if (fish != null) fish.LookAt = detectSquid.transform;
            // EmergeByDistance predators rise in place. Other styles first swim to a standoff
            // point beside the prey.
            if (HostileLurkingStyle == LurkingStyle.EmergeByDistance) {
                if (fish != null) fish.Stop(Acceleration);
            } else {
                // Standoff distance is the attack-joint offset plus HostileStartChaseOffset. When
                // the fish is already closer than that, its own facing direction replaces the
                // prey-to-fish vector.
                float minDist = hostileAttackJointOffset + HostileStartChaseOffset;
                if (hostileChasePrepDirection == null) {
                    Vector3 vecFromPrey = transform.position - detectSquid.transform.position;
                    hostileChasePrepDirection = vecFromPrey.sqrMagnitude < minDist * minDist ? transform.rotation * Vector3.right : vecFromPrey;
                }

                // Within 0.25 units of the standoff point, the fish snaps its heading, turns
                // toward the prey and stops.
                float tolerance = 0.25f;
                Vector3 attackPos = detectSquid.transform.position + Vector.Scale2D(hostileChasePrepDirection.Value, minDist);

                if ((attackPos - transform.position).sqrMagnitude > tolerance * tolerance) {
                    _SwimTowards(attackPos, EmergingSwimSpeed);
                } else {
                    predatorInternalRotation = transform.rotation; // Face lookat instantly
                    _PredatorTurnToFace(detectSquid.transform.position); // Lerps from last frame, can't do instantly
                    transform.rotation = predatorInternalRotation;
                    if (fish != null) fish.Stop(Acceleration);
                }
            }

            // The warning flashes only while the predator is within PREDATOR_FLASHWARNING_DEPTH of
            // the squid in z.
            if (Mathf.Abs(transform.position.z - detectSquid.transform.position.z) < PREDATOR_FLASHWARNING_DEPTH && squidMove != null) squidMove.FlashWarning();
        } else {
            if (fish != null) fish.Stop(Acceleration);
        }

        // Losing even the far detection sends the predator back. Reaching Upper grade with no
        // other grade pending starts the chase.
        if (hostileFarPreyTime == null) { // Lost prey, don't fully rise from hiding
            _Enter(Mode.RETURN);
        } else if (Grade == Squid.Tiers.Grade.Upper) {
            if (PendingGrade == null || PendingGrade.Value == Squid.Tiers.Grade.Upper)
                _Enter(Mode.CHASE);
        }
    }
    break;
#endregion Emerge
#region Chase
    case Mode.CHASE:
    {
        if (detectSquid != null) {
            SquidMove detectSquidMove = GameObjUtil.GetComponent<SquidMove>(detectSquid);
            // A dead squid, a fresh hit by this predator, or a running wait all hold the predator
            // at the standoff; otherwise it attacks. Each new hit restarts the wait.
            if (detectSquidMove == null || detectSquidMove.IsDead) {
                _PredatorSwimToChaseOffset(detectSquid);
            } else if (detectSquid.IsDamagedBy(this.gameObject)) {
                hostileChaseWaitTime = Time.time + HostilePostDamageWaitDelay;
                _PredatorSwimToChaseOffset(detectSquid);
            } else if (hostileChaseWaitTime != null) {
                _PredatorSwimToChaseOffset(detectSquid);
                if (Time.time > hostileChaseWaitTime.Value) hostileChaseWaitTime = null;
            } else {
                _PredatorSwimTowards(detectSquid.transform.position, detectSquid.rigidbody.velocity, PredatorSwimMode.Attack);
            }
        } else {
            // With no detectable squid the chase winds down over CHASE_END_TIME.
            m_chaseEndTime = Time.time + CHASE_END_TIME;
            _Enter(Mode.CHASEEND);
        }
    }
    break;
#endregion Chase
#region Inked
    case Mode.INKED:
    {
        if (fish != null) {
            // A found target is lunged at with PREDATOR_FULL_ACCELERATION; otherwise the predator
            // decelerates at HostileInkedDeceleration.
            if (m_inkedVelocity != null) {
                fish.AccelToVelocity(m_inkedVelocity.Value, PREDATOR_FULL_ACCELERATION);
            } else {
                fish.Stop(HostileInkedDeceleration);
            }
        }

        bool timedout = (m_inkedEndTime == null || Time.time > m_inkedEndTime.Value);
        if (timedout) {
            // A predator that already hit something is stunned for 0.5 s, otherwise for 1.5 s.
            stunnedTimer = hostileDefeatedInChase ? PREDATOR_POSTWALL_STUN_TIME : PREDATOR_POSTINK_STUN_TIME;
            _Enter(Mode.STUNNED);
        }
    }
    break;
#endregion Inked
#region ChaseEnd
    case Mode.CHASEEND:
    {
        // Also clears tiring and takes the camera out of feature mode when the chase ends.
        if (m_chaseEndTime == null || Time.time > m_chaseEndTime.Value) {
            _Enter(Mode.RETURN);
            predatorTiring = false;
            Camera.main.GetComponent<LookAtTarget>().ExitFeatureMode();
        } else {
            fish.Stop(Acceleration);
        }
    }
    break;
#endregion ChaseEnd
#region Trap
    case Mode.TRAPPED:
        // Each frame the predator stops, is pulled toward the trap, and turns at 360 degrees/s
        // toward whichever is closer: the trap's rotation or that rotation flipped 180 degrees
        // about y.
        if (m_trap != null) {
            rigidbody.velocity = Vector3.zero;
            // Drawn toward the trap at 3 units/s.
            transform.position = Vector3.MoveTowards(transform.position, m_trap.transform.position, Time.deltaTime * 3f);

            Quaternion rotationOne = m_trap.transform.rotation;
            Quaternion rotationTwo = Quaternion.Euler(0, 180, 0) * rotationOne;

            float angleDifferenceOne = Quaternion.Angle(transform.rotation, rotationOne);
            float angleDifferenceTwo = Quaternion.Angle(transform.rotation, rotationTwo);

            Quaternion rotationToUse = Mathf.Abs(angleDifferenceOne) < Mathf.Abs(angleDifferenceTwo) ? rotationOne : rotationTwo;

            transform.rotation = Quaternion.RotateTowards(transform.rotation, rotationToUse, Time.deltaTime * 360);

            // The camera focuses on the predator for FOCUS_ON_TRAPPING_TIME seconds. After that
            // the timer stays null and feature mode is exited every frame.
            if (m_trappedTimer != null) {
                m_trappedTimer += Time.deltaTime;

                if (m_trappedTimer >= FOCUS_ON_TRAPPING_TIME) m_trappedTimer = null;
            }
            if (m_trappedTimer != null) {
                // camera stuff
                Camera.main.GetComponent<LookAtTarget>().SetFeatureMode(.25f, Camera.main.transform.position.z, transform.position);
            } else Camera.main.GetComponent<LookAtTarget>().ExitFeatureMode();

        } else {
            Debug.Error("No trap object for trapped predator '" + name + "'!");
            _Enter(Mode.RETURN);
        }
        break;
#endregion Trap
    }

    // Cleared after the mode branch so a snap is handled by one Update only.
    hostileMouthJustSnapped = false;
}

private void LateUpdate()
{
}

protected override void FixedUpdate()
{
    base.FixedUpdate();

    // Graduations advance on the fixed step, while they are queued from Update.
    UpdateGraduations(Time.fixedDeltaTime);
}

/// <summary>
/// Counts down detention, then queues a graduation when the desired grade changes. Immediate is
/// used when there is no grade yet or during detention. EmergeByDistance predators at home grading
/// up follow the player's approach, other predators grade at HostileEmergeSpeed, and non-predators
/// wait for no danger.
/// </summary>
private void UpdateGrade(float dt)
{
    if (detentionTime != null) {
        detentionTime = detentionTime.Value - dt;
        if (detentionTime.Value <= 0f) detentionTime = null;
    }

    Squid.Tiers.Grade desired = DesiredGrade;

    Graduation lastGraduation = graduations.LastOrDefault();
    if ((lastGraduation == null && grade != desired) || (lastGraduation != null && lastGraduation.Grade != desired))
    {
        if (grade == null || detentionTime != null) {
            graduations.Enqueue(new Graduation.Immediate(this, desired, new Commencement.Now()));
        } else if (IsPredator) {
            if (HostileLurkingStyle == LurkingStyle.EmergeByDistance && IsAtReturnPos && desired == Squid.Tiers.Grade.Upper && grade != null && grade != Squid.Tiers.Grade.Upper) {
                graduations.Enqueue(new Graduation.AsGameObjApproaches(this, HostileDetectPreyHomeOffset, desired, FunGame.player, HostileEmergeByDistanceMaxSpeed, new Commencement.Now()));
            } else {
                graduations.Enqueue(new Graduation.Gradual(this, desired, HostileEmergeSpeed, new Commencement.Now()));
            }
        } else {
            graduations.Enqueue(new Graduation.Gradual(this, desired, new Commencement.WhenNoDanger()));
        }
    }

    // Aborts every Gradual graduation except the newest. UpdateGraduations drops the aborted ones
    // as they reach the head.
    IEnumerable<Graduation> gradualGraduations = graduations.Where(graduation => graduation is Graduation.Gradual);
    foreach (Graduation graduation in gradualGraduations) {
        if (graduation != gradualGraduations.Last())
            graduation.Abort();
    }
}

private void UpdateGraduations(float deltaTime)
{
    // Only the head advances, so queued changes run one after another. A finished or aborted head
    // is removed, and the next one starts on the following fixed step.
    var graduation = graduations.Count > 0 ? graduations.Peek() : null;
    if (graduation != null) {
        graduation.Update(deltaTime);
        if (graduation.IsComplete || graduation.IsAborted)
            graduations.Dequeue();
    }
}

private void UpdateHostilePreyDetection(Vector3? preyLocation)
{
    // Prey is tracked only in modes where the predator might re-engage. A defeated predator
    // ignores prey while inked, stunned or returning, and a return also needs Upper grade. In
    // every other case both timestamps are reset.
    if (preyLocation != null && IsPredator && (mode == Mode.IDLE || mode == Mode.OBSERVE || mode == Mode.EMERGE ||
        (mode == Mode.INKED && !hostileDefeatedInChase) ||
        (mode == Mode.STUNNED && !hostileDefeatedInChase) ||
        (mode == Mode.RETURN && !hostileDefeatedInChase && Grade == Squid.Tiers.Grade.Upper)
    )) {
        Vector3 diff = preyLocation.Value - DetectPreyOrigin;
        float sqrDistToPrey = Vector.TwoDSqrMagnitude(diff);

        // At home, EmergeByDistance uses its start radius and other styles
        // HostileDetectPreyRadius; away from home, HostileRedetectPreyRadius is used. The far test
        // widens the radius by 10%, e.g. 15 becomes 16.5.
        float lurkingRadius = IsAtReturnPos ? (HostileLurkingStyle == LurkingStyle.EmergeByDistance ? HostileEmergeByDistanceStartRadius : HostileDetectPreyRadius) : HostileRedetectPreyRadius;
        float lurkingExpanded = lurkingRadius * 1.1f; // 10% expanded for AsGameObjApproaches

        bool detectedNearPrey = sqrDistToPrey < lurkingRadius * lurkingRadius;
        bool detectedFarPrey = sqrDistToPrey < lurkingExpanded * lurkingExpanded;

        // The cone test runs only when a radius test failed.
        if (!detectedNearPrey || !detectedFarPrey) { // Don't run cone test if already succeeded on radius test
            // The cone applies only to styles other than EmergeByDistance, only when it is longer
            // than the detect radius, and only with a positive angle. The angle is measured in 3D
            // between the facing and the offset to the prey, and the far test widens both length
            // and angle by 10%.
            if (HostileLurkingStyle != LurkingStyle.EmergeByDistance && HostileDetectPreyConeDist > HostileDetectPreyRadius && HostileDetectPreyConeAngle > 0) {
                Vector3 predatorFacing = transform.rotation * Vector3.right;
                float angleToPrey = Mathf.Abs(Vector3.Angle(predatorFacing, diff));

                float coneRadius = HostileDetectPreyConeDist;
                float coneAngle = HostileDetectPreyConeAngle;
                float coneRadiusExpanded = coneRadius * 1.1f;
                float coneAngleExpanded = coneAngle * 1.1f;

                detectedNearPrey = detectedNearPrey || (sqrDistToPrey < coneRadius * coneRadius && angleToPrey < coneAngle);
                detectedFarPrey = detectedFarPrey || (sqrDistToPrey < coneRadiusExpanded * coneRadiusExpanded && angleToPrey < coneAngleExpanded);
            }
        }

        // Each timestamp records first detection and persists while detection holds, so Time.time
        // minus it gives how long the prey has been in range.
        if (detectedNearPrey) {
            if (hostileNearPreyTime == null)
                hostileNearPreyTime = Time.time;
        } else {
            hostileNearPreyTime = null;
        }

        if (detectedFarPrey) {
            if (hostileFarPreyTime == null)
                hostileFarPreyTime = Time.time;
        } else {
            hostileFarPreyTime = null;
        }
    } else {
        hostileNearPreyTime = null;
        hostileFarPreyTime = null;
    }
}

/// <summary>
/// Searches the whole hierarchy for each name in order and returns the first one found, or null if
/// none match.
/// </summary>
private Transform FindJoint(string[] jointPriorities)
{
    int i = 0;
    Transform jointTransform = null;
    while (jointTransform == null && i < jointPriorities.Length) {
        Transform[] foundTransforms = GameObjUtil.FindChildrenInTree(gameObject, jointPriorities[i]);
        if (foundTransforms.Length > 0) {
            // The assertion requires at most one match per name.
            Debug.Assert(foundTransforms.Length <= 1, () => String.Format("Found too many '{0}' joints in hostile '{1}'!", jointPriorities[i], name));
            jointTransform = foundTransforms[0];
        }
        ++i;
    }

    return jointTransform;
}

private Activity FindIdleJob()
{
    Activity lastIdleJob = null;

    if (HasGrade) {
        // Lower maps to the LowerGrade occasion and any other grade to UpperGrade. A job matches
        // only if its mask contains every bit of that occasion.
        Squid.Occasion occasion = Grade == Squid.Tiers.Grade.Lower ? Squid.Occasion.LowerGrade : Squid.Occasion.UpperGrade;
        IEnumerable<string> activityStrs = idleJobs.Where( job => {
            return ((job.Occasion & occasion) == occasion);
        }).Select(job => job.Activity);

        Debug.Assert(activityStrs.Count() <= 1, () => "Too many activities available: '" + string.Join(", ", activityStrs.ToArray()) + "'!");

        // If we have any, use the matching activity component
        if (activityStrs.Count() > 0) {
            // The component is fetched by type name. If it is missing the result is null, and IDLE
            // tries again next frame.
            lastIdleJob = (Activity)GetComponent(activityStrs.First());
        }
    }

    return lastIdleJob;
}

// Event received
private void OnSquidDeath(HealthManager healthManager)
{
    // Sends the hostile home when the squid's death resets; TeleportHome does nothing while
    // TRAPPED.
    TeleportHome();
}


/// <summary>
/// Returns true for a change or a same-mode call, and false only when currently TRAPPED. Steps:
/// clean up the old mode, start or stop predator music if its set changes, assign, prepare the new
/// mode, then raise OnModeChange and log.
/// </summary>
private bool _Enter(Mode mode)
{
    if (mode != this.mode) {
        if (this.mode == Mode.TRAPPED) return false;

        // Cleanup
        Mode oldMode = this.mode;
        switch (oldMode)
        {
        case Mode.RETURN:
            hideNode = null;
            hostileDefeatedInChase = false;
            break;
        case Mode.HYPNOTIZED:
            if (GetComponent<FunEdible>() != null) GetComponent<FunEdible>().enabled = true;
            if (fish != null) fish.LookAt = null;
            break;
        case Mode.STUNNED:
            if (fishAppearance != null && fishAppearance.Appearance != null) fishAppearance.Appearance.HypnoGlow.Reset();
            break;
        case Mode.OBSERVE:
            if (fish != null) fish.LookAt = null;
            if (fishAppearance != null && fishAppearance.Appearance != null) fishAppearance.Appearance.HideIntensity = 1f;
            break;
        case Mode.EMERGE:
            if (fish != null) fish.LookAt = null;
            if (fishAppearance != null && fishAppearance.Appearance != null) fishAppearance.Appearance.HideIntensity = 1f;
            // The chase prep direction survives EMERGE to CHASE, so the standoff position carries
            // over.
            if (mode != Mode.CHASE) hostileChasePrepDirection = null;
            squidMove.ClearFlash();
            Camera.main.GetComponent<LookAtTarget>().ExitFeatureMode();
            break;
        case Mode.CHASE:
            hostileChasePrepDirection = null;
            predatorWindupTime = null;
            predatorData = null;
            predatorSnapPos = null;
            predatorSquidSpeed = null;
            if (fishAppearance != null && fishAppearance.Appearance != null) fishAppearance.Appearance.HideIntensity = 1f;
            if (fish != null) {
                fish.MouthState = Squid.Creature.MouthState.Normal;
                // Keeps the look-at when going from CHASE to CHASEEND.
                if (mode != Mode.CHASEEND) fish.LookAt = null;
            }
            break;
        case Mode.INKED:
            m_inkedVelocity = null;
            if (fish != null) {
                fish.FishState = Squid.Creature.FishState.Normal;
                fish.LookAt = null;
            }
            if (trapDamage != null) {
                trapDamage.SetActive(false);
            }
            break;
        case Mode.CHASEEND:
            predatorTiring = false;
            m_chaseEndTime = null;
            if (fish != null) {
                fish.FishState = Squid.Creature.FishState.Normal;
                fish.MouthState = Squid.Creature.MouthState.Normal;
                fish.LookAt = null;
            }
            break;
        case Mode.TRAPPED:
            if (trapDamage != null) {
                trapDamage.SetActive(false);
            }
            if (trapCollider != null) {
                trapCollider.SetActive(false);
            }
            break;
        }

        // Music
        if (IsPredatorMusicActive(this.mode) != IsPredatorMusicActive(mode) && musicMan != null) {
            if (IsPredatorMusicActive(this.mode)) {
                musicMan.StopMusic(hostileMusicHandle);
            } else {
                hostileMusicHandle = musicMan.PlayMusic("Predator", false, 2); // Priority is higher than even narration
            }
        }

        // Set the mode
        this.mode = mode;

        // Prepare the new mode
        switch (mode)
        {
        case Mode.IDLE:
            idleJob = null;
            break;
        case Mode.HYPNOTIZED:
            if (fishAppearance != null && fishAppearance.Appearance != null) fishAppearance.Appearance.HypnoGlow = true;
            if (GetComponent<FunEdible>() != null && !GetComponent<FunEdible>().IsEaten) GetComponent<FunEdible>().enabled = false; // For consistency even though this Hypnotizes them to you
            break;
        case Mode.AVOID:
        {
            HideNode hideNode = null;
            // Hiding fish search for a HideNode from their position and the direction to the
            // player; with no player, the direction is null.
            if (IsHiding && (hideNode = HideNode.Find(transform.position, FunGame.player != null ? (Vector3?)(FunGame.player.transform.position - transform.position) : null)) != null) {
                this.hideNode = new HideNodeUsher(hideNode);
            } else {
                this.hideNode = null;
            }
        }
        break;
        case Mode.RETURN:
            // Decided once on entry: a defeat, or no line of sight to home, makes a NonLurker's
            // desired grade Lower for this return.
            hostileNonLurkerReturnOnLowerGrade = hostileDefeatedInChase || !_LineOfSightToTarget(homePos);
            if (fishAppearance != null && fishAppearance.Appearance != null) fishAppearance.Appearance.HideIntensity = 1f;
            break;
        case Mode.OBSERVE:
            if (fishAppearance != null && fishAppearance.Appearance != null) fishAppearance.Appearance.HideIntensity = 0f;
            BroadcastMessage("Event", "StartObserve", SendMessageOptions.DontRequireReceiver);
            break;
        case Mode.EMERGE:
            if (fishAppearance != null && fishAppearance.Appearance != null) fishAppearance.Appearance.HideIntensity = 0f;
            Camera.main.GetComponent<LookAtTarget>().SetFeatureMode(.25f, -30f, transform.position);
            BroadcastMessage("Event", "StartEmerge", SendMessageOptions.DontRequireReceiver);
            break;
        case Mode.CHASE:
            // Joining a running chase attacks without waiting. Starting a new chase waits
            // HostileChaseWaitDelay and registers this fish as the chaser.
            if (FunGame.chase.IsPredatorChasing) {
                hostileChaseWaitTime = Time.time;
            } else {
                hostileChaseWaitTime = Time.time + HostileChaseWaitDelay;
                FunGame.chase.EnterChase(gameObject);
            }
            if (fishAppearance != null && fishAppearance.Appearance != null) fishAppearance.Appearance.HideIntensity = 0f;
            predatorTiring = false;
            BroadcastMessage("Event", "StartChase", SendMessageOptions.DontRequireReceiver);
            break;
        case Mode.INKED:
            if (fishAppearance != null && fishAppearance.Appearance != null) fishAppearance.Appearance.HideIntensity = 0f;
            // The inked duration starts on entry. Trap damage switches on only if chaseMan allows
            // damage when inked.
            m_inkedEndTime = Time.time + INK_EFFECT_TIME;
            if (fish != null) fish.FishState = Squid.Creature.FishState.Inked;
            if (trapDamage != null && chaseMan != null && chaseMan.DamageWhenInked) {
                trapDamage.SetActive(true);
            }
            break;
        case Mode.CHASEEND:
            if (fishAppearance != null && fishAppearance.Appearance != null) fishAppearance.Appearance.HideIntensity = 0f;
            FunGame.chase.ChaserAborts();
            break;
        case Mode.TRAPPED:
            // Starts the camera-focus timer at 0; Update counts it up.
            m_trappedTimer = 0;
            if (fish != null) fish.FishState = Squid.Creature.FishState.Trapped;
            if (fishAppearance != null && fishAppearance.Appearance != null) fishAppearance.Appearance.HideIntensity = 0f;
            if (trapDamage != null) {
                trapDamage.SetActive(true);
            }
            if (trapCollider != null) {
                trapCollider.SetActive(true);
            }
            break;
        }

        OnModeChange(oldMode, this.mode);
        Debug.Log(Squid.Channel.Creatures, Debug.Level.Info, () => "'" + name + "' changes from '" + oldMode + "' to '" + this.mode + "'.");
    }
    return true;
}


private bool _LineOfSightToTarget(Vector3 pos)
{
    // True when nothing on Layer.Mask lies between the fish and pos.
    return !Physics.Linecast(transform.position, pos, (int)Layer.Mask);
}

private void _SwimAwayFrom(Vector3 pos, float speed)
{
    // Flattened to the fish's depth before SWIM_AWAY_DIST scales the away vector into a target
    // point.
    Vector3 diff = transform.position - pos; // Direction of awayness
    diff.z = 0; // No z change
    _SwimTowards(transform.position + Vector.Scale(diff, SWIM_AWAY_DIST), speed);
}

private void _SwimTowards(Vector3 pos, float speed)
{
    if (fish != null) {
        // Pack influence applies only to targets other than home, and only without a hide node and
        // outside HYPNOTIZED.
        bool hide = (   hideNode == null && pos != homePos && mode != Mode.HYPNOTIZED);

        // Influence the location away from other fish...
        if (hide) pos = _InfluencePosition(pos);
        // z is pinned to the fish's depth so movement stays in its plane.
        pos.z = transform.position.z;

        Vector3 connect = pos;
        // If lower - no rotations, so no need for localAvoids
        // If upper, prevent rotations from hard to move through objects (to increase realism - normal path-finding doesn't count for pathfinding around fish)
        if (Grade != Squid.Tiers.Grade.Lower || IsGraduating) {
            Vector3 wantConnect = pos - transform.position;
            connect = Navigation.FindNonCollideLocation(transform.position, wantConnect, wantConnect.magnitude, SWIM_BUFFERFROMCONTACT_DIST, randomAvoidTrajectory);
        }

        fish.MoveToLocation(connect, speed, Acceleration, SWIM_MIN_DIST);

    }
}

/// <summary>
/// Holds the predator at the standoff beside the prey. Within the standoff plus
/// PREDATOR_OFFSETDRIFT_DIST (e.g. 3.5 + 2 = 5.5) it drifts there looking at the prey with its
/// mouth normal; farther away it swims there in Prep mode. The instant-kill check still runs.
/// </summary>
private void _PredatorSwimToChaseOffset(SquidStats detectSquid)
{
    Debug.Assert(detectSquid != null, "Squid is null!");


    predatorSnapPos = null;
    if (detectSquid != null && fish != null) {
        if (hostileChasePrepDirection == null) {
            hostileChasePrepDirection = transform.position - detectSquid.transform.position;
        }

        float minDist = hostileAttackJointOffset + HostileStartChaseOffset;
        Vector3 offset = Vector.Scale2D(hostileChasePrepDirection.Value, minDist);
        Vector3 posFromToy = transform.position - detectSquid.transform.position;
        Vector3 targetPos = detectSquid.transform.position + offset;

        if (posFromToy.magnitude < offset.magnitude + PREDATOR_OFFSETDRIFT_DIST) {
            fish.LookAt = detectSquid.transform;
            fish.DriftToLocation(targetPos, null, SWIM_MIN_DIST);
            fish.MouthState = Squid.Creature.MouthState.Normal;
        } else {
            _PredatorSwimTowards(targetPos, detectSquid.rigidbody.velocity, PredatorSwimMode.Prep);
        }

        _PredatorTestInstantKill(detectSquid.transform.position);
    }
}

private enum PredatorSwimMode
{
    Prep,
    Attack
}
/// <summary>
/// One frame of chase steering: track the prey, pick an aim point, turn the heading, set the
/// warning flash, work out speed, run the mouth state machine, check bites, then accelerate along
/// the heading.
/// </summary>
private void _PredatorSwimTowards(Vector3 targetPos, Vector3 targetVelocity, PredatorSwimMode swimMode)
{
    // Update the move data
    if (predatorData != null) {
        predatorData.Update(targetPos, targetVelocity);
    } else {
        predatorData = new PredatorData(targetPos, targetVelocity);
    }

    if (fish != null) fish.LookAt = null;

    // If there is a time until the mouth chops my prey, shoot there
    float? thingsToChopShopShouldIDrift = null;
    // While snapping, the aim is where the prey will be when the mouth closes. It is computed once
    // per snap, cached in predatorSnapPos, and pulled back if the line to it hits something.
    if (fish != null && fish.MouthState == Squid.Creature.MouthState.Snap && fish.MouthSnapTimeTilClosed != null) {
        if (predatorSnapPos == null) {
            Vector3 pos = predatorData.GetPreyPredictedPos(fish.MouthSnapTimeTilClosed.Value);
            RaycastHit hitInfo;
            if (Physics.Linecast(transform.position, pos, out hitInfo, (int)Layer.Mask)) {
                pos = hitInfo.point + Vector.Scale(transform.position - hitInfo.point, SWIM_BUFFERFROMCONTACT_DIST);
            }
            predatorSnapPos = pos;
        }

        predatorPreyPos = predatorSnapPos;
        thingsToChopShopShouldIDrift = fish.MouthSnapTimeTilClosed;
    }
    // Otherwise aim at the prey's current position
    else {
        // Without a snap, a prediction time of 0 gives the prey's current position.
        float deltaTime = 0;
        predatorSnapPos = null;
        predatorPreyPos = predatorData.GetPreyPredictedPos(deltaTime);
    }

    // Law-of-sines step that places the attack joint, not the body, on the prey. Angle A comes
    // from the joint's angle and side b is the joint offset; sin B = b·sin A / distance and C = π
    // − A − B. The prey-to-fish vector is rotated by C, signed by the side the prey is on. A joint
    // straight ahead (angle 0) gives A = π and C ≈ 0, so no rotation.
    Vector3 fishMidJointToPrey = transform.position - (Vector3)predatorPreyPos;
    float attackMidJointAngle = Mathf.PI + hostileAttackJointRads;
    float attackMidJointOffset = hostileAttackJointOffset;
    float targetDist = fishMidJointToPrey.magnitude;

    float sinA = Mathf.Sin(attackMidJointAngle);
    float bSinA = attackMidJointOffset * sinA;
    float approxHypotSinB = bSinA / targetDist;
    float angleB = Mathf.Asin(approxHypotSinB);
    float angleC = Mathf.PI - angleB - attackMidJointAngle;
    float degRotateDelta = Mathf.Rad2Deg * (transform.position.x < predatorPreyPos.Value.x ? angleC : -angleC);

    Vector3 targetVector = Quaternion.AngleAxis(degRotateDelta, Vector3.forward) * fishMidJointToPrey;
    predatorSwimPos = predatorPreyPos.Value + Vector.Scale(targetVector, hostileAttackJointOffset);

    float absDegreesToTurn = _PredatorTurnToFace(predatorSwimPos.Value);

    float distToTarget = Vector.TwoDMagnitude(((Vector3)predatorSwimPos) - transform.position);
    // Warns when the aim point is within snap distance or the mouth has wound up past
    // PREDATOR_SNAP_WARNING_TIME.
    if (distToTarget < HostileMouthSnapDist || (predatorWindupTime != null && predatorWindupTime.Value > PREDATOR_SNAP_WARNING_TIME)) {
        squidMove.FlashWarning();
    } else {
        squidMove.ClearFlash();
    }

    // Reconcile current and next speed
    Vector3 attackJointPos = transform.position + transform.rotation * (Vector3)hostileAttackJointVector;
    float attackJointSqrDistToTarget = Vector.TwoDSqrMagnitude(attackJointPos - targetPos);
    Vector3 attackJointProjected = transform.position + Vector3.Project(attackJointPos - transform.position, targetPos - transform.position);
    float targetOffsetProjectedOnAttack = Vector.TwoDMagnitude(attackJointProjected - targetPos);
    // 0 degrees means the squid is moving straight away from the predator.
    float squidAngle = Vector3.Angle(squidMove.Velocity, -fishMidJointToPrey);

    // facingAngleRatio is 1 when the squid moves within 60 degrees of straight away from the
    // predator and 0 past 120 degrees. For example, at 90 degrees it is (120-90)/(120-60) = 0.5.
    float facingAngleRatio = Mathf.Clamp01(((PREDATOR_ANGLETOTARGETMOVEMENT_MAX - squidAngle)) / (PREDATOR_ANGLETOTARGETMOVEMENT_MAX - PREDATOR_ANGLETOTARGETMOVEMENT_MIN));
    // distanceRatio is 0 at HostileShortDist or closer and 1 at HostileLongDist or farther; with 3
    // and 6, a distance of 4.5 gives 0.5. Then fullSpeedRatio = 1.05 + 1·0.5·0.45 = 1.275 for a
    // squid fleeing straight away.
    float distanceRatio = Mathf.Clamp01((distToTarget - HostileShortDist) / (HostileLongDist - HostileShortDist));
    float fullSpeedRatio = HostileShortDistSpeedBoost + facingAngleRatio * distanceRatio * (HostileLongDistSpeedBoost - HostileShortDistSpeedBoost);

    float currentSpeed = fish.Velocity.magnitude;
    // The tracked squid speed drops at once but rises at most HostileSquidAccelMax per second.
    // Example: tracked 4, squid 8, cap 24, dt 0.02 gives 4.48.
    predatorSquidSpeed = HostileSquidAccelMax.HasValue && predatorSquidSpeed != null && squidMove.Speed > predatorSquidSpeed.Value ?
                Mathf.MoveTowards(predatorSquidSpeed.Value, squidMove.Speed, HostileSquidAccelMax.Value * Time.deltaTime) : squidMove.Speed;
    // Tired: slows from the current speed by PREDATOR_TIRED_DECELERATION per second, never below
    // 1. Otherwise the larger of the boosted squid speed and a floor that runs from 75% of Speed
    // up close to 100% far away; Speed 5 at distanceRatio 0.5 gives 4.375.
    float fullSpeed = predatorTiring ? Mathf.Max(currentSpeed - PREDATOR_TIRED_DECELERATION * Time.deltaTime, 1f) : Mathf.Max(predatorSquidSpeed.Value * fullSpeedRatio, Speed * (PREDATOR_MINSPEED_RATIO + (1 - PREDATOR_MINSPEED_RATIO) * distanceRatio));

    float? acceleration = Acceleration;

    if (squidMove.IsDead) {
        if (fish != null) fish.MouthState = Squid.Creature.MouthState.Normal;
    } else if (fish != null) {
        // Prep keeps the mouth normal. In Attack, a normal mouth opens or snaps once nearly facing
        // the target and close enough. An open mouth snaps when fully open and close enough or
        // wound up too long, and returns to normal if turned past 22 degrees or 10% beyond the
        // open distance. A snapping mouth returns to normal once its time to close is gone.
        if (swimMode == PredatorSwimMode.Prep) {
            fish.MouthState = MouthState.Normal;
        } else {
            const float mouthTestPaddingFactor = 3f;
            // The padding grows as the squid turns toward the predator: 1x at facingAngleRatio 1 and
            // 3x at 0. This makes the mouth open and snap earlier against an oncoming squid.
            float paddingRatio = 1 + (mouthTestPaddingFactor - 1) * (1 - facingAngleRatio);
            float paddedMouthSnapDist = HostileMouthSnapDist * paddingRatio;
            float paddedMouthOpenDist = HostileMouthOpenDist * paddingRatio;

            switch (fish.MouthState) {
            case Squid.Creature.MouthState.Normal:
                if (swimMode == PredatorSwimMode.Attack && absDegreesToTurn < PREDATOR_TURNDEGREES_FULLSPEED) {
                    if (targetOffsetProjectedOnAttack < paddedMouthSnapDist) fish.MouthState = Squid.Creature.MouthState.Snap;
                    else if (targetOffsetProjectedOnAttack < paddedMouthOpenDist) fish.MouthState = Squid.Creature.MouthState.Open;
                }
                break;
            case Squid.Creature.MouthState.Open:
                if (predatorWindupTime == null) predatorWindupTime = 0;
                predatorWindupTime += Time.deltaTime;
                if (absDegreesToTurn > 22f) {
                    fish.MouthState = MouthState.Normal;
                } else if (targetOffsetProjectedOnAttack < paddedMouthSnapDist || predatorWindupTime.Value > HostileMouthSnapTime) {
                    if (fish.MouthOpenWeight != null && fish.MouthOpenWeight >= 1f) fish.MouthState = Squid.Creature.MouthState.Snap;
                } else if (targetOffsetProjectedOnAttack > paddedMouthOpenDist * 1.1f) {
                    fish.MouthState = MouthState.Normal;
                }
                break;
            case Squid.Creature.MouthState.Snap:
                if (predatorWindupTime == null) predatorWindupTime = 0;
                predatorWindupTime += Time.deltaTime;
                if (thingsToChopShopShouldIDrift == null || thingsToChopShopShouldIDrift.Value < 0) {
                    fish.MouthState = Squid.Creature.MouthState.Normal;  // No food here
                    predatorSnapPos = null;
                }
                break;
            }
        }
    }

    // On the frame after the mouth closes, a catch needs the attack joint within
    // HostileMouthEatDist of the target; otherwise the squid is told the bite missed.
    if (swimMode == PredatorSwimMode.Attack && hostileMouthJustSnapped) {
        predatorWindupTime = null;
        Debug.Log(Squid.Channel.Creatures, () => "Snap shut at dist: " + distToTarget);
        if (attackJointSqrDistToTarget < HostileMouthEatDist * HostileMouthEatDist) {
            FunGame.chase.PlayerCaught();
        } else if (squidMove != null) {
            squidMove.gameObject.BroadcastMessage("Event", "PredatorBiteMissed");
        }
    }

    _PredatorTestInstantKill(targetPos);

    // If bits of me might chomp some food (ie. the actual mouth is enabled)
    // and predicted prey pos exists, aim toward it
    if (!predatorTiring && thingsToChopShopShouldIDrift != null && thingsToChopShopShouldIDrift.Value >= 0) {
        fullSpeed = targetOffsetProjectedOnAttack / thingsToChopShopShouldIDrift.Value;
        acceleration = PREDATOR_FULL_ACCELERATION;
        Debug.Log(Squid.Channel.Creatures, () => "Change from " + currentSpeed.ToString("0.00") + " to " + fullSpeed.ToString("0.00") + " (accel=" + acceleration + " frame=" + Time.deltaTime + " curvel=" + fish.Velocity +  ")");
    } else if (fish != null && fish.MouthSnapClosed) {
        fullSpeed = 0f; // Pause just after eating next to prey
        acceleration = null;
    }

    if (fish.MouthState == Squid.Creature.MouthState.Normal)
        predatorWindupTime = null;

    // Slow down while turning to face me
    const float minSpeed = 0f;
    // Full speed under 20 degrees off the heading, zero at 90 or more, linear between; 55 degrees
    // gives 0.5. Acceleration also moves toward full as the heading lines up.
    float slowTurnRatio = Mathf.Clamp01((PREDATOR_TURNDEGREES_SLOWSPEED - absDegreesToTurn) / (PREDATOR_TURNDEGREES_SLOWSPEED - PREDATOR_TURNDEGREES_FULLSPEED));
    float newSpeed = Mathf.Lerp(minSpeed, fullSpeed, slowTurnRatio);
    if (acceleration != null)
        acceleration = Mathf.Lerp(acceleration.Value, PREDATOR_FULL_ACCELERATION, slowTurnRatio);

    Debug.Log(Squid.Channel.Chase, Debug.Level.Verbose, () => string.Format("Spd: {0:0.0} Deg {1:0.0} FS: {2:0.0} Sq: {3:0.0} Lc: {4:0.0}", newSpeed, absDegreesToTurn, fullSpeed, squid.Speed, squid.rigidbody.velocity.magnitude));

    // Apply movement
    if (fish != null) {
        if (newSpeed > 0f) {
            if (predatorTiring) { // Don't let tired predators overshoot the target by more than their current speed
                if (newSpeed * newSpeed > fish.Velocity.sqrMagnitude) {
                    acceleration = PREDATOR_TIRED_DECELERATION;
                }
            }
            fish.LookAt = null;
            // Movement follows predatorInternalRotation's right axis, so the body travels along
            // the steering heading.
            fish.AccelToVelocity(predatorInternalRotation * Vector3.right * newSpeed, acceleration);
        } else {
            // At zero speed the predator stops in Active orientation, looking at the squid unless
            // it is snapping.
            fish.LookAt = fish.MouthState == Squid.Creature.MouthState.Snap ? null : squidMove.transform;
            fish.Stop(acceleration, Squid.Creature.Orientation.Active);
        }
    }
}

private void _PredatorTestInstantKill(Vector3 targetPos)
{
    // The kill joint is flattened to the fish's depth before it is compared with the target.
    Vector3 killJointPos = new Vector3(hostileKillJoint.position.x, hostileKillJoint.position.y, transform.position.z);
    float killJointSqrDist = (killJointPos - targetPos).sqrMagnitude;
    if (killJointSqrDist < HostileInstantEatDist * HostileInstantEatDist) {
        if (fish != null) fish.MouthState = MouthState.Snap;
        FunGame.chase.PlayerCaught();
    }
}

private bool PredatorEmergeForDetectedPrey
{
    get
    {
        // EmergeByTrigger needs prey unlurk enabled. EmergeByDistance allows it except while
        // returning below Upper. NonLurker needs a settled Upper grade.
        switch (HostileLurkingStyle)
        {
        case LurkingStyle.EmergeByTrigger:
            return HostileDetectPreyUnlurk;
        case LurkingStyle.EmergeByDistance:
            return FishMode != Mode.RETURN || Grade == Squid.Tiers.Grade.Upper;
        case LurkingStyle.NonLurker:
            return Grade == Squid.Tiers.Grade.Upper && (PendingGrade == null || PendingGrade.Value == Squid.Tiers.Grade.Upper);
        default:
            Debug.Error("Unhandled Lurking Style '" + HostileLurkingStyle + "'!");
            return false;
        }
    }
}

/// <summary>
/// Turns the heading toward pos by at most DegreesPerSecond·dt (360 without a Fish) and returns the
/// angle before turning. 90 degrees off at 180 deg/s with dt 0.1 gives fraction 0.2, i.e. 18
/// degrees.
/// </summary>
private float _PredatorTurnToFace(Vector3 pos)
{
    Quaternion lookAtRotation = _GetPredatorLookAtRotation(pos);
    float degreesToRotate = Mathf.Abs(Quaternion.Angle(predatorInternalRotation, lookAtRotation));
    if (degreesToRotate > 0f) {
        float degreesPerSecond = fish != null ? fish.DegreesPerSecond : 360f;
        float fractionTurnThisFrame = Mathf.Clamp01(degreesPerSecond * Time.deltaTime / degreesToRotate);
        predatorInternalRotation = Quaternion.Slerp(predatorInternalRotation, lookAtRotation, fractionTurnThisFrame);
    }

    return degreesToRotate; // In absolute degrees
}

/// <summary>
/// LookRotation points +z at the target; the −90 degree turn about y maps the fish's +x axis onto
/// that direction instead.
/// </summary>
private static Quaternion sLookAtAdjustRotation = Quaternion.AngleAxis(-90f, Vector3.up);

private Quaternion _GetPredatorLookAtRotation(Vector3 lookAt)
{
    Vector3 dir = lookAt - transform.position;
    // For a target closer than 0.01 units, the current heading is kept.
    return dir.sqrMagnitude > 0.0001f ? Quaternion.LookRotation(dir.normalized) * sLookAtAdjustRotation : predatorInternalRotation;
}

// Influence finding algorithm
private static System.Random rnd = new System.Random();
/// <summary>
/// Only fish in a spawn pack are influenced. The summed pull or push from the other members is
/// cached and recomputed when the cache expires. If the target and the fish both stay within 0.1
/// units of the cached positions, the old result is kept and only its timer is reset.
/// </summary>
private UnityEngine.Vector3 _InfluencePosition(UnityEngine.Vector3 pos)
{
    if (SpawnPack != null) {
        if (storedInfluence == null || storedInfluence.Expired) {
            if (storedInfluence != null && storedInfluence.IsAtRest(pos, transform.position)) {
                storedInfluence.ResetTime();
            } else {
                // Calculate new influence
                Vector3 influence = Vector3.zero;
                foreach (Spawner.SpawnPack.SpawnObj spawnObj in SpawnPack) {
                    // Empty slots and this fish itself contribute nothing.
                    if (spawnObj.Spawnable == null || spawnObj.Spawnable.gameObject == this.gameObject) continue; // Don't self-influence
                    Vector3 thisInfluence = _GetInfluence(spawnObj.Spawnable.transform.position);
                    influence += thisInfluence;
                }
                storedInfluence = new StoredInfluence(pos, pos + influence);
            }
        }

        Debug.Assert(storedInfluence != null, "Logic error: no stored influence!");

        return storedInfluence != null ? storedInfluence.InfluencePos : pos;
    }
    return pos;
}

// How much should this influencer shift the position
private const float MAX_INFLUENCE_DIST = 10f; // "Outside attract" distance
private const float MAX_INFLUENCE = 10f;
private const float REPULSIVE_DIST = 4f; // "Dont run into a fishes personal space" distance

private const float MAX_REPULSIVE = 1f;

private const float INFLUENCE_SCALE = .2f;
private const float RECALC_PERIOD = 0.2f;
/// <summary>
/// Within REPULSIVE_DIST the fish is pushed away, by up to MAX_REPULSIVE at zero distance. Farther
/// out it is pulled, growing linearly with distance, with no pull while hypnotized. At 2 units the
/// force is −0.5; at 7 units it is 10·3/6 = 5. The result is then scaled by a random 0–1 factor and
/// by 0.2.
/// </summary>
private Vector3 _GetInfluence(Vector3 influencer)
{
    Vector3 forcedir = (influencer - transform.position).normalized;
    float force = 0f;
    float backoffdist = (influencer - transform.position).magnitude;
    if (backoffdist < REPULSIVE_DIST) {
        force = -(1 - backoffdist / REPULSIVE_DIST) * MAX_REPULSIVE;
    } else if (mode != Mode.HYPNOTIZED) {
        force = MAX_INFLUENCE * ((backoffdist - REPULSIVE_DIST) / (MAX_INFLUENCE_DIST - REPULSIVE_DIST));
    } else {
        // When hypnotized, don't follow anyone else!
    }
    force *= (float)rnd.NextDouble(); // Randomize the scale
    return forcedir * force * INFLUENCE_SCALE;
}

// PREDATOR Code!
private const float PREDATOR_OFFSETDRIFT_DIST = 2f;
private const float PREDATOR_PREDICT_TIME = 0.5f;
private const float PREDATOR_TURNDEGREES_FULLSPEED = 20f; // Less than and will close mouth and speed up for attack
private const float PREDATOR_TURNDEGREES_SLOWSPEED = 90f; // More than and will slow to follow prey
private const float PREDATOR_ANGLETOTARGETMOVEMENT_MIN = 60f; // full speed !IF! !AT! !LEAST! this angle from target
private const float PREDATOR_ANGLETOTARGETMOVEMENT_MAX = 120f; // at full speed if this angle or less from target
private const float PREDATOR_SNAP_WARNING_TIME = 2f;
private const float PREDATOR_MINSPEED_RATIO = 0.75f; // Ratio of detected squid's speed to predator's min speed when close
private const float PREDATOR_FULL_ACCELERATION = 100f; // Instant acceleration when moving at full speed
private const float PREDATOR_TIRED_DECELERATION = 3f; // Deceleration when is tired
private const float PREDATOR_FLASHWARNING_DEPTH = 3f; // The z depth to flash the warning at
private const float PREDATOR_BREAKABLE_DEGREESDIFF = 30f;
private const float PREDATOR_BREAKABLE_DIST = 10f;
private const float PREDATOR_HITTARGET_MINSPEED = 7f;
private const float PREDATOR_POSTINK_STUN_TIME = 1.5f;
private const float PREDATOR_POSTWALL_STUN_TIME = 0.5f;
private const float FOCUS_ON_TRAPPING_TIME = 2f;

/// <summary>
/// Keeps the latest prey sample and predicts linearly as position plus velocity times time; at
/// (0,0) moving (2,0), 0.5 s ahead gives (1,0).
/// </summary>
private class PredatorData
{
    private Vector3 preyPrevPos;
    private Vector3 preyPos;
    private Vector3 preyVelocity;

    public PredatorData(Vector3 preyPos, Vector3 preyVelocity)
    {
        this.preyPrevPos = this.preyPos = preyPos;
        this.preyVelocity = preyVelocity;
    }

    public void Update(Vector3 preyPos, Vector3 preyVelocity)
    {
        this.preyPrevPos = this.preyPos;
        this.preyPos = preyPos;
        this.preyVelocity = preyVelocity;
    }

    public Vector3 GetPreyPredictedPos(float deltaTime)
    {
        return preyPos + preyVelocity * deltaTime;
    }

    public Vector3 PreyPrevPos { get { return preyPrevPos; } }
    public Vector3 PreyVelocity { get { return preyVelocity; } }
}
/// <summary>
/// Created on the first chase steer and cleared when CHASE is left or in Start.
/// </summary>
private PredatorData predatorData = null;
private Vector3? predatorPreyPos = null;
private Vector3? predatorSwimPos = null;
private Vector3? predatorSnapPos = null;
private float? predatorSquidSpeed = null;
private float? predatorWindupTime = null;

/// <summary>
/// Rates colliders with a Breakable or Damage component within PREDATOR_BREAKABLE_DIST. Colliders
/// within 30 degrees of facing that the ray reaches score (1 − angle/30) + (1 − hitDist/10); 15
/// degrees at 5 units scores 1. Returns the vector to the best hit point, or null when nothing
/// scores above 0.
/// </summary>
private Vector3? _FindNearbyTarget()
{
    Vector3 predatorFacing = transform.rotation * Vector3.right;

    IEnumerable<ColliderRating> ratings = Physics.OverlapSphere(transform.position, PREDATOR_BREAKABLE_DIST).Where( c => {
            return (c.GetComponent<Breakable>() != null || c.GetComponent<Damage>() != null); })
            .Select( c => {
        Vector3 vecToCollider = c.transform.position - transform.position;
        float rating = 0f;
        float angleToCollider = Mathf.Abs(Vector3.Angle(predatorFacing, vecToCollider));
        if (angleToCollider < PREDATOR_BREAKABLE_DEGREESDIFF) {
            RaycastHit hitInfo;
            if (c.Raycast(new Ray(transform.position, vecToCollider), out hitInfo, vecToCollider.magnitude)) {
                float angleScore = 1 - Mathf.Clamp01(angleToCollider / PREDATOR_BREAKABLE_DEGREESDIFF);
                float distScore = 1 - Mathf.Clamp01((hitInfo.point - transform.position).magnitude / PREDATOR_BREAKABLE_DIST);
                rating = angleScore + distScore;
                vecToCollider = hitInfo.point - transform.position;
            } else {
                Debug.Warning(() => String.Format("'{0}' failed to find collision with collider '{1}'!", name, c.name));
            }
        }
        return new ColliderRating(c, rating, vecToCollider);
    } );

    // DefaultIfEmpty yields one null entry when nothing overlaps, so Aggregate gets a seed and the
    // result is null.
    var colliderRating = ratings.DefaultIfEmpty().Aggregate((curbest, cr) => curbest == null || cr.Rating > curbest.Rating ? cr : curbest);
    return colliderRating != null && colliderRating.Rating > 0 ? (Vector3?)colliderRating.VecToCollider : null;
}

private class ColliderRating
{
    public readonly Collider Collider;
    public readonly float Rating;
    public Vector3 VecToCollider;
    public ColliderRating(Collider collider, float rating, Vector3 vecToCollider)
    {
        this.Collider = collider;
        this.Rating = rating;
        this.VecToCollider = vecToCollider;
    }

}
#endregion Internal methods
#region Hostile
/// <summary>
/// Chase timing for INKED, CHASEEND and the trap camera focus. The two flags limit the trap popup
/// and the defeat popup to once per instance.
/// </summary>
private float? m_inkedEndTime = null;
private float? m_chaseEndTime = null;
private Trap m_trap = null;
private float? m_trappedTimer = null;
private Vector3? m_inkedVelocity = null;
private bool hasAlreadyGotTrapped = false;
private bool hasAlreadyBeenDefeated = false;
#region Damage
// Constants
private const float TAKE_DAMAGE_VELOCITY = .6f;
private const float INFLICT_DAMAGE_VELOCITY = .4f;


// Internal methods
private void Damage(HealthManager.DamageInfo damageInfo)
{
    // Only a predator that is emerging, chasing or inked reacts. It ends the chase with a
    // DAMAGE_EFFECT_TIME hold, counts as defeated, faces the inflictor and is knocked away from
    // it. When INKED, the hit is handled first as hitting an object, while the mode is still
    // INKED.
    if (FishMode == Mode.EMERGE || FishMode == Mode.CHASE || FishMode == Mode.INKED) {
        m_chaseEndTime = Time.time + DAMAGE_EFFECT_TIME;

        hostileDefeatedInChase = true;
        if (FishMode == Mode.INKED) InkedHitObject(damageInfo.Inflictor);
        _Enter(Mode.CHASEEND);
        if (fish != null) {
            fish.FishState = FishState.Damage;
            fish.LookAt = damageInfo.Inflictor.transform;
        }
        Vector3 diff = transform.position - damageInfo.Inflictor.transform.position;
        rigidbody.velocity = Vector.Scale(diff, TAKE_DAMAGE_VELOCITY);

        if (!hasAlreadyBeenDefeated) ScorePopupManager.instance.ShowPopup(ScorePopupManager.instance.predatorPopup, WorldInfo.DEFEAT_PREDATOR_SCORE);
        hasAlreadyBeenDefeated = true;
    }
}

private void InflictDamage(GameObject damageGameObj)
{
    // In emerge, chase or chase-end the predator is pushed back from whatever it damaged.
    if (FishMode == Mode.EMERGE || FishMode == Mode.CHASE || FishMode == Mode.CHASEEND) {
        Vector3 diff = transform.position - damageGameObj.transform.position;
        rigidbody.velocity = Vector.Scale(diff, INFLICT_DAMAGE_VELOCITY);
    }
}
#endregion Damage

#region Chase

// Internal method
private void InkedHitObject(GameObject hitGameObj)
{
    // Ends the inked lunge: marks the defeat, stops the fish unless the object is Breakable,
    // notifies both sides and shows the defeat popup once.
    Debug.Assert(mode == Mode.INKED, "Calling InkedHitObject in mode '" + mode + "'!");
    if (mode == Mode.INKED) {
        hostileDefeatedInChase = true;
        m_inkedVelocity = null;
        if (hitGameObj.GetComponent<Breakable>() == null) rigidbody.velocity = Vector3.zero;
        hitGameObj.BroadcastMessage("Event", "PredatorHit", SendMessageOptions.DontRequireReceiver);
        BroadcastMessage("Event", "WallHit", SendMessageOptions.DontRequireReceiver);
        if (!hasAlreadyBeenDefeated) ScorePopupManager.instance.ShowPopup(ScorePopupManager.instance.predatorPopup, WorldInfo.DEFEAT_PREDATOR_SCORE);
        hasAlreadyBeenDefeated = true;
    }
}
#endregion Chase

private void OnDrawGizmos()
{
    if (HostileDetectPreyGizmos == DetectPreyGizmos.Always) OnDrawGizmosDetectPrey();
}

private void OnDrawGizmosSelected()
{
	if (predatorSwimPos != null) {
		using (new SetColor(Color.blue)) {
			Gizmos.DrawSphere(transform.position, 0.25f);
			Gizmos.DrawLine(transform.position, predatorSwimPos.Value);
			Gizmos.DrawSphere(predatorSwimPos.Value, 0.5f);
		}
    }
    if (predatorPreyPos != null) {
        using (new SetColor(Color.yellow)) {
            Gizmos.DrawSphere(predatorPreyPos.Value, 0.5f);
        }
    }
    if (mode == Mode.AVOID && hideNode != null) {
        using (new SetColor(Color.magenta)) {
            Vector3 reachPos = hideNode.GetHideLocation(transform.position, Speed);
            Gizmos.DrawLine(transform.position, reachPos);
            Gizmos.DrawSphere(reachPos, 0.25f);
        }
    }

    if (hypnosis is ModeUpdater.Hypnosis.HypnoTrance) {
        using (new SetColor(Color.magenta)) {
            var hypno = (ModeUpdater.Hypnosis.HypnoTrance)hypnosis;
            Gizmos.DrawLine(transform.position, hypno.Location);
            Gizmos.DrawSphere(hypno.Location, 0.25f);
        }
    }

    if (HostileDetectPreyGizmos == DetectPreyGizmos.WhenSelected) OnDrawGizmosDetectPrey();
}

private void OnDrawGizmosDetectPrey()
{
	// In edit mode both detection rings are drawn. In play, only the one matching whether the
	// predator is at its return position is drawn, and only while it is able to emerge.
	if (IsPredator && (!Application.isPlaying || (HasGrade && PredatorEmergeForDetectedPrey))) {
		bool drawFirstHalf = (!Application.isPlaying || IsAtReturnPos);
		bool drawSecondHalf = (!Application.isPlaying || !IsAtReturnPos);
		float? drawRadius1 = null;
		float? drawRadius2 = null;
		if (drawFirstHalf) {
			switch (HostileLurkingStyle) {
			case LurkingStyle.EmergeByDistance:
			{
				OnDrawGizmosEmergeForPrey(ref drawRadius1, ref drawRadius2);
			}
			break;
			case LurkingStyle.EmergeByTrigger:
			{
				if (HostileDetectPreyUnlurk) {
					OnDrawGizmosTriggeredByPrey(ref drawRadius1, ref drawRadius2);
				}
				HypnoUnlurk hypnoUnlurk = GetComponent<HypnoUnlurk>();
				if (hypnoUnlurk != null) {
					using (new SetColor(new Color(1f, 0.25f, 0.25f))) {
						Gizmos.DrawWireSphere(transform.position, hypnoUnlurk.Radius);
					}
				}
			}
			break;
			case LurkingStyle.NonLurker:
			{
				OnDrawGizmosTriggeredByPrey(ref drawRadius1, ref drawRadius2);
			}
			break;
			default:
				Debug.Error("Unhandled LurkingStyle '" + HostileLurkingStyle + "'!");
				break;
			}
		}
		if (drawSecondHalf) {
			OnDrawGizmosRedetectPrey(drawRadius1, drawRadius2);
		}
	}
}
private void OnDrawGizmosEmergeForPrey(ref float? drawRadius1, ref float? drawRadius2)
{
	using (new SetColor(Color.red)) {
		// Drawn at z = 0 from the detection origin's x/y.
		Vector3 pos = new Vector3(DetectPreyOrigin.x, DetectPreyOrigin.y);
		Gizmos.DrawWireSphere(pos, HostileEmergeByDistanceStartRadius);
		drawRadius1 = HostileEmergeByDistanceStartRadius;
		Gizmos.DrawWireSphere(pos, HostileEmergeByDistanceEndRadius);
		drawRadius2 = HostileEmergeByDistanceEndRadius;
	}
}
private void OnDrawGizmosTriggeredByPrey(ref float? drawRadius1, ref float? drawRadius2)
{
	using (new SetColor(Color.red)) {
		Vector3 pos = new Vector3(DetectPreyOrigin.x, DetectPreyOrigin.y);
		Gizmos.DrawWireSphere(pos, HostileDetectPreyRadius);
		drawRadius1 = HostileDetectPreyRadius;
		if (HostileDetectPreyConeDist > HostileDetectPreyRadius && HostileDetectPreyConeAngle > 0) {
			// The cone is drawn as two edges rotated ±HostileDetectPreyConeAngle about z from the
			// facing, joined across at the far end.
			Vector3 coneVecRight = transform.rotation * (Vector3.right * HostileDetectPreyConeDist);
			Vector3 coneVecLeft = Quaternion.AngleAxis(HostileDetectPreyConeAngle, Vector3.forward) * coneVecRight;
			Vector3 coneVecTop = Quaternion.AngleAxis(-HostileDetectPreyConeAngle, Vector3.forward) * coneVecRight;

			Gizmos.DrawLine(pos, pos + coneVecLeft);
			Gizmos.DrawLine(pos + coneVecLeft, pos + coneVecRight);
			Gizmos.DrawLine(pos + coneVecRight, pos + coneVecTop);
			Gizmos.DrawLine(pos + coneVecTop, pos);
		}
	}
}
private void OnDrawGizmosRedetectPrey(float? lurkingRadius1, float? lurkingRadius2)
{
	float lurkingOverlapEpsilon = 0.05f;
	using (new SetColor(new Color(1.0f, 0.5f, 0.0f))) {
		float drawRadius = HostileRedetectPreyRadius;
		// Moves the redetect ring out by 0.05 when it would lie on a ring already drawn, e.g. two
		// rings at 15 draw the redetect one at 15.05.
		if (lurkingRadius1 != null && Mathf.Abs(lurkingRadius1.Value - drawRadius) < lurkingOverlapEpsilon) drawRadius += lurkingOverlapEpsilon;
		if (lurkingRadius2 != null && Mathf.Abs(lurkingRadius2.Value - drawRadius) < lurkingOverlapEpsilon) drawRadius += lurkingOverlapEpsilon;
		Gizmos.DrawWireSphere(transform.position, drawRadius);
	}
}
/// <summary>
/// Per-mode helper driven from the owner's Update. Nested types read the private client field to
/// move the fish and change its mode.
/// </summary>
private abstract class ModeUpdater
{
    private readonly FishStats client;
    public ModeUpdater(FishStats client)
    {
        this.client = client;
    }

    public virtual void Update(float deltaTime)
    {
    }
    public virtual void End()
    {
    }

    public abstract class Hypnosis : ModeUpdater
    {
        private readonly HypnoOrganizer hypnotist;
        private bool stunned;

        public Hypnosis(FishStats client, HypnoOrganizer hypnotist) : base(client)
        {
            Debug.Assert(hypnotist != null, "HypnoTrance does not have a valid hypnotist!");
            this.hypnotist = hypnotist;
        }

        public HypnoOrganizer Hypnotist
        {
            get { return hypnotist; }
        }

        public class HypnoTrance : Hypnosis
        {
            private const float SpeedFactor = 0.05f;
            public HypnoTrance(FishStats client, HypnoOrganizer hypnotist) : base(client, hypnotist)
            {
                // Registers the fish as a responder within HypnoDist; End removes the
                // registration.
                Hypnotist.AddHypnoResponder(client, client.HypnoDist);
            }

            public Vector3 Location
            {
                get { return Hypnotist.HypnoLocation(client); }
            }

            /// <summary>
            /// Speed grows with the cube of the distance to the hypnotist's location and is capped
            /// at Speed. 4 units away gives 64·0.05 = 3.2 times HypnoSpeed; 2 units gives 0.4.
            /// </summary>
            public override void Update(float deltaTime)
            {
                Vector3 diff = Location - client.transform.position;
                float distFactor = Mathf.Pow(diff.magnitude, 3) * SpeedFactor; // The farther it is, the more you need to speed toward it - exponentially
                float maxSpeed = Mathf.Min(client.HypnoSpeed * distFactor, client.Speed);
                client._SwimTowards(Location, maxSpeed);
                if (client.fish != null) client.fish.LookAt = client.squid.transform;
            }

            /// <summary>
            /// Called from EndHypno before hypnosis is cleared. It unregisters, stuns the fish for
            /// a random time between HypnoStunTimeMin and HypnoStunTimeMax, and enters STUNNED.
            /// </summary>
            public override void End()
            {
                Hypnotist.RemoveHypnoResponder(client);
                // Take a long breather before swimming away
                client.stunnedTimer = Random.Range(client.HypnoStunTimeMin, client.HypnoStunTimeMax);
                client._Enter(Mode.STUNNED);
            }
        }

        public class HypnoUnlurk : Hypnosis
        {
            private readonly float swimSpeed;
            private readonly float startUnlurkRadius;

            private readonly float startTime;

            public HypnoUnlurk(FishStats client, HypnoOrganizer hypnotist, float swimSpeed, float startUnlurkRadius) : base(client, hypnotist)
            {
                this.swimSpeed = swimSpeed;
                this.startUnlurkRadius = startUnlurkRadius;
                this.startTime = Time.time;
            }

            /// <summary>
            /// Swims to the hypnotist until within startUnlurkRadius. There it waits with a settled
            /// grade and emerges once HostileHypnoUnlurkDelay has passed since this hypnosis began.
            /// </summary>
            public override void Update(float deltaTime)
            {
                if (Vector.TwoDSqrMagnitude(client.transform.position - Hypnotist.transform.position) < startUnlurkRadius * startUnlurkRadius && client.PendingGrade == client.Grade) {
                    client.fish.Stop(client.Acceleration);
                    if (Time.time > startTime + client.HostileHypnoUnlurkDelay) {
                        client._Enter(Mode.EMERGE);
                    }
                } else {
                    client._SwimTowards(Hypnotist.transform.position, swimSpeed);
                }
            }
        }
    }
}

// Store and cache influence when needed
private class StoredInfluence
{
    /// <summary>
    /// Caches the influenced target. Each reset sets the expiry to a random 0–0.2 s ahead, so
    /// recalculation times differ from fish to fish.
    /// </summary>
    private const float ClosePositionDist = 0.1f;
    private const float RecalcPeriod = 0.2f;
    private readonly Vector3 basedOnPos;
    private readonly Vector3 influencePos;
    private float nextCalcTime;

    public StoredInfluence(Vector3 basedOnPos, Vector3 influencePos)
    {
        this.basedOnPos = basedOnPos;
        this.influencePos = influencePos;
        ResetTime();
    }

    public bool Expired
    {
        get { return Time.time >= nextCalcTime; }
    }
    public Vector3 InfluencePos
    {
        get { return influencePos; }
    }

    /// <summary>
    /// True when both the requested target and the fish's position are within 0.1 units of the
    /// cached values.
    /// </summary>
    public bool IsAtRest(Vector3 testPos, Vector3 currentLocation)
    {
        return (testPos - basedOnPos).sqrMagnitude < ClosePositionDist * ClosePositionDist && (currentLocation - influencePos).sqrMagnitude < ClosePositionDist * ClosePositionDist;
    }

    public void ResetTime()
    {
        nextCalcTime = Time.time + RecalcPeriod * (float)rnd.NextDouble();
    }
}
#endregion Hostile
}
