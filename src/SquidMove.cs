/*
 * Drives the player squid each frame. Update reads the net current force and refreshes facial
 * emotions and the predator tint. It then settles a mode (idle, swim, hypno, damage, ignore-input
 * or death) from the movement controller, runs that mode's steering, and refreshes swim audio, the
 * nested animation blend tree and eat animations. Every mode change goes through _Enter, which
 * first undoes the old mode's side effects (music, hypno effect group, camouflage lock) and then
 * applies the new mode's. Outside callers report damage, bounces, predators, growth and level or
 * game end by setting fields and modes that the next Update acts on.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using FenvaVel.Unity;
using FenvaVel.Unity.Action;
using static FenvaVel.Unity.FacialAnimation;
using static FenvaVel.Unity.GameObjUtil;
using FenvaVel.Unity.Math;
using Squid;
using Squid.Anim;
using Squid.Audio;
using Squid.Effect;
using Squid.Tiers;
using UnityEngine;
using Channel = Squid.Channel;

public class SquidMove : MonoBehaviour, Squid.Nis.INeedsImmobilization {
    public float ACCEL = 6;
    public float TOP_GEAR_ACCEL = 0.5f;
    public float TURN_DECEL = 3;
    
    /// <summary>
    /// Tint colour for both the timed warning flash and the steady predator-proximity and chase
    /// tint in _UpdateColour.
    /// </summary>
    public Color PredatorDetectedColor = Color.red;
    
    /// <summary>
    /// Speed above which the motion blender picks "swim" even while m_gear is 0.
    /// </summary>
    public float MinSpeedForSwimAnim = 2;

    /// <summary>
    /// When the squid is idle and upright, a countdown is drawn at random between these two values,
    /// in seconds. When it reaches zero, one of the inactive idle animations plays. The countdown
    /// is drawn again each time it has been cleared.
    /// </summary>
    public float InactiveIdleTimeMin = 7;
    public float InactiveIdleTimeMax = 12;
    public float StationaryUprightTime = 0.25f;
    /// <summary>
    /// Length in seconds of the input lockout that BounceOffObject starts; Update leaves
    /// IGNOREINPUT once Time.time passes it.
    /// </summary>
    public float IgnoreInputTime = 0.5f;
    /// <summary>
    /// Used only while the squid is too small for a growth gate: swimmingIntoCurrentTime is cleared
    /// after this many seconds, so the failure event fires again about every 0.75 s while the squid
    /// keeps pushing into the gate.
    /// </summary>
    public float IntoGateResetTime = 0.75f;
    /// <summary>
    /// Lowest blend weight at which a swim cycle's loop counts for audio; AnimCycleTracker halves
    /// it once a cycle is already being tracked.
    /// </summary>
    public float SwimAnimMinWeight = 0.25f;
    public AudioClip SwimCycleClip;
    public float SwimCycleVolume = 1.0f;
    /// <summary>
    /// Pitch is drawn uniformly from [1 - variance, 1 + variance]; for example 0.35 gives 0.65 to
    /// 1.35.
    /// </summary>
    public float SwimPitchVariance = 0.35f;
    public AudioClip FranticCycleClip;
    public float FranticCycleVolume = 1.0f;
    public float FranticPitchVariance = 0.35f;
    public AudioClip DashClip;
    public float DashVolume = 1.0f;
    public float DashPitchVariance = 0.2f;

    /// <summary>
    /// Animation layers: swim nodes and the cross-fade layer lists use SwimLayer, and the eat
    /// mixers play on the two reach layers.
    /// </summary>
    [HideInInspector] public int SwimLayer = 10;
    [HideInInspector] public int ReachLeftLayer = 20;
    [HideInInspector] public int ReachRightLayer = 21;

    /// <summary>
    /// Rate per second at which FlashData moves intensity. At 4, a 0→1 ramp takes 0.25 s and a full
    /// pulse 0.5 s, so a FLASH_DURATION of 2 s gives about four pulses.
    /// </summary>
    private const float FlashSpeed = 4.0f;

    /// <summary>
    /// m_hypnoAnimWeight moves by deltaTime / 0.4 each frame in both directions, so a full fade
    /// into or out of the dance takes 0.4 s.
    /// </summary>
    private const float CrossFadeIntoHypnoTime = 0.4f;
    private const float CrossFadeOutOfHypnoTime = 0.2f;

    private const float HypnoRectWidth = 480.0f;
    private const float HypnoRectHeight = 20.0f;
    /// <summary>
    /// Proximity tint is 1 - (distance - 2) / (20 - 2). At distance 11 that is 1 - 9/18 = 0.5. At
    /// 20 or more it is zero or below, and the tint is cleared.
    /// </summary>
    private const float WHITE_DIST = 20.0f;
    private const float RED_DIST = 2.0f;
    private const float FLASH_DURATION = 2.0f;
    /// <summary>
    /// Two clicks within 0.25 s make a double click, and inks are at least 0.5 s apart.
    /// </summary>
    private const float DOUBLE_CLICK_TIME = 0.25f;
    private const float DEBOUNCE_DOUBLE_CLICK_TIME = 0.5f;
    /// <summary>
    /// Seconds the squid must keep facing forward in the Leaving state before it counts as swimming
    /// With the current.
    /// </summary>
    private const float DEBOUNCE_CURRENT_EFFECT = 0.2f;
    /// <summary>
    /// Seconds in IDLE before _GoUpright starts forcing the facing each frame; a camouflage spot
    /// cuts this to 0.25 s.
    /// </summary>
    private const float GO_UPRIGHT_TIMER = 2.0f;
    private const float GO_UPRIGHT_CAMOUFLAGED_TIMER = 0.25f;
    private const float DRAG_VELOCITY = 4.0f;
    private const float HYPNO_DRAG_VELOCITY = 12.0f;
    private const float CROSSFADE_EAT_ANIM = 0.07f;
    /// <summary>
    /// If the body turns away from the trailing tentacle angle slower than this many degrees per
    /// second, the tentacle snaps to the body and no turn animation is shown.
    /// </summary>
    private const float MinDegreeSpeedToBend = 100.0f;
    private const float TentacleDegreesPerSecond = 100.0f;
    /// <summary>
    /// Compared against squared distance, so a trap counts as close within 10 units (100 squared).
    /// </summary>
    private const float CloseToTrapSneakyDist = 10.0f;
    /// <summary>
    /// Factor passed to Vector.Scale with the offset away from the inflictor to form the knock-back
    /// velocity in MoveAwayFromObject.
    /// </summary>
    private const float DAMAGE_VELOCITY = 2.0f;
    
    public Mode SquidMode { get { return m_mode; } }
    
    public int Gear { get { return m_gear; } }
    
    /// <summary>
    /// While true, HYPNO mode lasts even after the movement controller stops hypnoing; _Enter
    /// resets it to false on leaving HYPNO.
    /// </summary>
    public bool ForceHypno {
        get {
            return m_forceHypno;
        }
        
        set {
            m_forceHypno = value;
        }
    }
    
    public bool OnScreenHypno {
        get {
            return m_onScreenHypno;
        }
        
        set {
            m_onScreenHypno = value;
        }
    }
    
    public float Speed { get { return m_moveController.Speed; } }
    
    public Vector3 Velocity { get { return m_moveController.Velocity; } }
    
    /// <summary>
    /// True only while the squid sits in a camouflage spot and is nearly still (speed below 0.1);
    /// IDLE uses it to broadcast CamouflageStart once.
    /// </summary>
    public bool IsTryingToCamouflage {
        get {
            return camouflage != null && camouflage.IsInCamouflageSpot && Speed < 0.1f;
        }
    }
    
    public bool IsInCamouflageArea {
        get {
            return camouflage != null && camouflage.IsInCamouflageSpot;
        }
    }

    private bool IsInCamouflageSpot {
        get {
            return camouflage != null && camouflage.IsInCamouflageSpot;
        }
    }

    /// <summary>
    /// Entering a spot is not enough. The "hideIdle" blend weight must also reach 0.5, so this
    /// turns true only once the motion blender has faded the hide pose at least halfway in.
    /// </summary>
    public bool IsCamouflaged {
        get {
            bool hidden = false;
            if (camouflage != null && camouflage.IsInCamouflageSpot && animHelper != null) {
                float? weight = animHelper.GetWeight("hideIdle");
                hidden = weight.HasValue && weight.Value >= 0.5f;
            }
            return hidden;
        }
    }

    public bool IsLevelComplete {
        get {
            return m_levelComplete;
        }
    }
    
    /// <summary>
    /// Also true during the hit reaction of a fatal hit, before the animation callback moves the
    /// squid into DEATH.
    /// </summary>
    public bool IsDead {
        get {
            return (m_mode == Mode.DAMAGE && m_damageToDeath) || m_mode == Mode.DEATH;
        }
    }
    
    /// <summary>
    /// IGNOREINPUT counts as damaged, so bounce, growth and end-of-level lockouts also report true
    /// here.
    /// </summary>
    public bool IsDamaged {
        get {
            return m_mode == Mode.DAMAGE || m_mode == Mode.IGNOREINPUT;
        }
    }
    
    /// <summary>
    /// m_damageInflictor is cleared on leaving DAMAGE or DEATH, so this only matches during the
    /// current hit.
    /// </summary>
    public bool IsDamagedBy(GameObject gameObj) {
        return IsDamaged && m_damageInflictor == gameObj;
    }

    /// <summary>
    /// Unity calls this when the component is reset in the editor; it reassigns the
    /// inspector-exposed fields.
    /// </summary>
    private void Reset() {
        ACCEL = 6;
        TOP_GEAR_ACCEL = 0.5f;
        TURN_DECEL = 3;
        PredatorDetectedColor = Color.red;
        MinSpeedForSwimAnim = 2;
        InactiveIdleTimeMin = 7;
        InactiveIdleTimeMax = 12;
        StationaryUprightTime = 0.25f;
        IgnoreInputTime = 0.5f;
        IntoGateResetTime = 0.75f;
        SwimAnimMinWeight = 0.25f;
        SwimPitchVariance = 0.1f;
        SwimCycleVolume = 1.0f;
        SwimCycleClip = null;
        FranticCycleVolume = 1.0f;
        FranticCycleClip = null;
        DashVolume = 1.0f;
        DashClip = null;
        SwimLayer = 10;
        ReachLeftLayer = 20;
        ReachRightLayer = 21;
    }
    
    /// <summary>
    /// The first squid to wake registers itself as FunGame.player and its child Mouth as
    /// FunGame.mouth; later instances leave both unchanged.
    /// </summary>
    private void Awake() {
        if (FunGame.player == null) {
            FunGame.player = base.gameObject;
            FunGame.mouth = base.GetComponentInChildren<Mouth>().gameObject;
        }

        // These two managers are found by scene object name and may be null. Later code treats a
        // missing FeatureManager as "all features allowed" and a missing MusicMan as "no music".
        musicMan = GameObjUtil.GetComponent<MusicMan>("Secondary Music");
        featureManager = GameObjUtil.GetComponent<FeatureManager>("Gameplay");

        m_moveController = GetComponent<DashiSquid>();
        squid = GameObjUtil.GetComponent<SquidStats>(this);
        reach = GameObjUtil.GetComponent<Reach>(this);
        camouflage = GameObjUtil.GetComponent<CamouflageTracker>(this);
        forceballResponder = GameObjUtil.GetComponent<ForceballResponder>(this);
        animHelper = GameObjUtil.GetComponent<AnimHelper>(this);
        emotionController = GameObjUtil.GetComponent<SquidEmotionController>(this);
        appearance = new GameObjUtil.TreeComponentMonitor<Appearance, SkinnedMeshRenderer>(this);
        // A separate AudioSource added at runtime with linear rolloff; _PlaySwimClip reuses it for
        // every swim and frantic cycle sound.
        audioSource = base.gameObject.AddComponent<AudioSource>();
        audioSource.rolloffMode = AudioRolloffMode.Linear;
        audioSettings = GameObjUtil.GetComponent<AudioSettings>("AudioSettings");

        // Each tracker watches one looping animation so a stroke sound can be played once per
        // loop.
        swimCycleTracker = new AnimCycleTracker("swim", this.animHelper);
        franticCycleTracker = new AnimCycleTracker("swimFrantic", this.animHelper);

        // Anim blend tree.
        idleBlender = new Blender(0.5f,
            new BlendNode("idle"),
            new BlendNode("idleInactive1"),
            new BlendNode("idleInactive2"),
            new BlendNode("idleInactive3")
        );
        
        // Tree shape: animBlender picks among hypnoDance, swimInk and the swim branch. swimBlender
        // splits swim into motion and turn. motionBlender picks swim, swimFrantic, hideIdle or the
        // idle sub-blender, and idleBlender picks the plain idle or an inactive variant.
        motionBlender = new Blender(0.2f,
            new BlendNode("swim", layer: SwimLayer),
            new BlendNode("swimFrantic"),
            new BlendNode("hideIdle"),
            new BlendNode("idle", idleBlender)
        );

        turnBlender = new Blender(
            new BlendNode("swimUp", layer: SwimLayer),
            new BlendNode("swimDown", layer: SwimLayer)
        );

        swimBlender = new Blender(
            new BlendNode("motion", motionBlender),
            new BlendNode("turn", turnBlender)
        );

        // swimInk starts at weight 0 and is raised to 1 only while the controller reports a dash.
        animBlender = new Blender(
            new BlendNode("hypnoDance"),
            new BlendNode("swimInk", weight: 0.0f),
            new BlendNode("swim", swimBlender)
        );

        m_disableColour = false;
        m_ignoreInputEnd = null;

        // Fallback position for RespawnAfterDeath when no checkpoint is given.
        m_spawnPosition = transform.position;
    }

    private void OnEnable() {
        // Aligns the trailing tentacle angle with the body, so a re-enabled squid does not start
        // with a stale bend.
        m_lastTentacleAbsoluteAngle = transform.rotation;

        if (animHelper != null) {
            animHelper.RefreshAnimBlendTree(animBlender);
        }
    }

    /// <summary>
    /// Start relies on references and blenders built in Awake, which Unity always runs first.
    /// </summary>
    private void Start() {
        GameGUI.OnStart();

        if (FunGame.map != null) {
            FunGame.map.RegisterSpawnLocation(transform.position);
        }

        if (appearance.Get() != null) {
            appearance.Get().HypnoEffect = false;
        }
        
        // m_mode already holds IDLE, the first enum value, so the _Enter call below changes
        // nothing. These assignments do the idle reset by hand instead.
        m_swimStartIssued = false;
        m_camouflageStartIssued = false;
        m_camouflageIssued = false;
        m_flashing = null;
        _Enter(Mode.IDLE);
        
        m_sweepTracker.Clear();
        m_gear = 0;
        
        // Runs the per-frame routines once, so the cycle trackers and blend tree are set before
        // the first Update.
        _UpdateSwimAudio();
        _UpdateSwimAnimations();
        
        _UpdateEatAnimations();
        
        GameGUI.Reset();
        GameGUI.SetInk(1); // Full ink
        
        GameplaySurface gameplaySurface = GameObjUtil.GetComponent<GameplaySurface>("Gameplay Surface");
        if (gameplaySurface != null) {
            // OnDestroy removes this handler again by finding the same surface by name.
            gameplaySurface.OnClick += _OnGameplayClick;
        }

        // The animation component may not exist yet, so layer syncing waits in a coroutine.
        StartCoroutine(_SyncAnimLayer(SwimLayer));
    }

    /// <summary>
    /// Yields one frame at a time until AnimComponent exists, then syncs the layer; it ends at once
    /// if there is no AnimHelper.
    /// </summary>
    private System.Collections.IEnumerator _SyncAnimLayer(int layer) {
        if (animHelper != null) {
            while (animHelper.AnimComponent == null) {
                yield return null;
            }
            animHelper.AnimComponent.SyncLayer(layer);
        }
    }
    
    private void Update() {
        if (forceballResponder != null) {
            // The net force is taken relative to the current rotation and cached for the mode
            // logic, _GoUpright and GetCurrentMagnitude.
            m_currentForce = forceballResponder.GetNetForce(transform.rotation);
        }

        // Facial emotions update even in DEATH, so their handles can still end when their
        // conditions stop.
        _UpdateFacialAnimations();

        // In DEATH only the chase-fear emotion is ended. Steering, audio, animation and
        // effect-group updates are all skipped.
        if (m_mode == Mode.DEATH) {
            if (scaredDuringChaseHandle != null) {
                scaredDuringChaseHandle.Complete();
                scaredDuringChaseHandle = null;
            }
            
            return;
        }
        
        // The controller can start hypno from any mode; a missing FeatureManager counts as
        // allowing it.
        if (m_mode != Mode.HYPNO && m_moveController.IsHypnoing) {
            if (featureManager == null || featureManager.IsAllowed(Squid.Gameplay.Feature.Hypno)) {
                _Enter(Mode.HYPNO);
            }
        }

        // Colour runs before _UpdateMode, so this frame's tint uses the mode left from the
        // previous frame.
        _UpdateColour();
        
        _UpdateMode();
        // Kept while the squid swims in a current, because _ApplyCurrentEffectsToSquid reads the
        // previous value to run its Into/Leaving debounce; cleared otherwise.
        if (m_mode != Mode.SWIM || m_currentForce.sqrMagnitude <= 0) {
            swimmingVsCurrent = SwimmingVsCurrent.None;
        }
        switch (m_mode) {
        case Mode.IDLE:
            // Each camouflage event is sent once per stay in IDLE; _Enter resets both flags on
            // entering and leaving IDLE.
            if (IsTryingToCamouflage && !m_camouflageStartIssued) {
                m_camouflageStartIssued = true;
                BroadcastMessage("Event", "CamouflageStart");
            }
            if (IsCamouflaged && !m_camouflageIssued) {
                m_camouflageIssued = true;
                BroadcastMessage("Event", "Camouflaged");
            }
            // Once the timer passes its limit, _GoUpright runs every idle frame, and StopSwim is
            // sent only if a StartSwim is still outstanding.
            m_idleTimer += Time.deltaTime;
            float timeToCheck = IsInCamouflageSpot ? GO_UPRIGHT_CAMOUFLAGED_TIMER : GO_UPRIGHT_TIMER;
            if (m_idleTimer > timeToCheck) {
                if (m_swimStartIssued) {
                    BroadcastMessage("Event", "StopSwim", SendMessageOptions.DontRequireReceiver);
                    m_swimStartIssued = false;
                }
                _GoUpright();
            }

            m_moveController.UpdateCurrentForce(m_currentForce);
            break;
        case Mode.SWIM:
            m_moveController.UpdateCurrentForce(m_currentForce);
            m_moveController.ClearForceToFacing();
            if (m_currentForce.sqrMagnitude > 0) {
                _ApplyCurrentEffectsToSquid(m_currentForce);
            }
            break;
        case Mode.HYPNO:
            // Leaves for IDLE when neither ForceHypno nor the controller keeps hypno alive, but
            // still forces an upright facing and zero velocity on this frame.
            if (!m_forceHypno && !m_moveController.IsHypnoing) {
                _Enter(Mode.IDLE);
            }
            _GoUpright();
            rigidbody.velocity = Vector3.zero;
            break;
        case Mode.DAMAGE:
            break;
        case Mode.IGNOREINPUT:
            // Only a timed lockout (from a bounce) ends here. Growth and end-of-level lockouts
            // leave m_ignoreInputEnd null and are ended elsewhere.
            if (m_ignoreInputEnd != null && Time.time >= m_ignoreInputEnd.Value) {
                _Enter(Mode.IDLE);
                // So we don't get the effect of mistiming
                // when returning to input.
                m_moveController.UnFreeze();
            }
            
            m_moveController.UpdateCurrentForce(m_currentForce);
            break;
        }
        
        // Skipped during DAMAGE so swim audio and the blend tree don't override the hit reaction.
        if (m_mode != Mode.DAMAGE) {
            _UpdateSwimAudio();
            _UpdateSwimAnimations();
            
            // Cannot eat while taking damage.
            _UpdateEatAnimations();
        }

        // Runs every active effect group, including the hypnotize group that _Enter adds for the
        // length of HYPNO.
        foreach (Group effectGroup in effectGroups) {
            effectGroup.Update();
        }
    }

    /// <summary>
    /// Looks the surface up by name again, since no reference was kept from Start.
    /// </summary>
    private void OnDestroy() {
        GameGUI.DeInit();

        GameObject gameplaySurfaceGameObject = GameObject.Find("Gameplay Surface");
        if (gameplaySurfaceGameObject != null) {
            GameplaySurface gameplaySurface = GameObjUtil.GetComponent<GameplaySurface>(gameplaySurfaceGameObject);
            if (gameplaySurface != null) {
                gameplaySurface.OnClick -= _OnGameplayClick;
            }
        }
    }

    private void _ApplyCurrentEffectsToSquid(Vector3 currentForce) {
        // The squid's forward is its local up, so 90° is subtracted from the force angle. A
        // current along +x gives atan2 = 0 and a -90° roll, which turns local up onto +x.
        Quaternion forceFacing = Quaternion.Euler(0.0f, 0.0f, Mathf.Atan2(currentForce.y, currentForce.x) * Mathf.Rad2Deg - 90.0f);
        float angleDiff = Quaternion.Angle(transform.rotation, forceFacing);
        // Within 90° of the current, the trailing tentacle angle eases 5% toward the current's
        // direction on each call.
        if (Mathf.Abs(angleDiff) < 90.0f) {
            m_lastTentacleAbsoluteAngle = Quaternion.Slerp(m_lastTentacleAbsoluteAngle, forceFacing, 0.05f);
        }
        // Facing within 60° of the current counts as forward, and beyond 120° as Into; from 60° to
        // 120° the state is left as it was.
        bool forwards = false;
        if (m_mode == Mode.IDLE) {
            forwards = true;
        } else if (Mathf.Abs(angleDiff) < 60.0f) {
            // Going forward, sometimes still turning
            forwards = true;
        } else if (Mathf.Abs(angleDiff) > 120.0f) {
            // None never moves straight to With: a forward facing changes the state only from Into
            // or Leaving. With is reached only after a spell of swimming Into the current.
            swimmingVsCurrent = SwimmingVsCurrent.Into;
        }

        // Reads the value from the previous frame, which Update keeps while the squid swims in the
        // current. Into only changes to Leaving when the squid faces forward again, and becomes
        // With only after a forward stretch of 0.2 s.
        if (swimmingVsCurrent == SwimmingVsCurrent.Into && forwards) {
            // Debounce to allow temporary small changes without issuing feedback.
            swimmingVsCurrent = SwimmingVsCurrent.Leaving;
            // Example: facing 150° from the current gives Into. A frame at 40° gives Leaving with
            // m_leaveTime set 0.2 s ahead. Forward frames after that time give With, while a frame
            // beyond 120° in between goes back to Into.
            m_leaveTime = Time.time + DEBOUNCE_CURRENT_EFFECT;
        } else if (swimmingVsCurrent == SwimmingVsCurrent.Leaving && forwards && Time.time > m_leaveTime) {
            // Debounced, definitely going forwards now.
            swimmingVsCurrent = SwimmingVsCurrent.With;
        } 
    }
    
    /// <summary>
    /// Does nothing when the mode is unchanged. Otherwise it runs the old mode's exit steps, stores
    /// the new mode, then runs its entry steps. Entry code that calls _Enter again therefore sees
    /// the new mode.
    /// </summary>
    private void _Enter(Mode mode) {
        if (mode != m_mode) {
            switch (m_mode) {
            case Mode.IDLE:
                m_idleTimer = 0;
                m_camouflageStartIssued = false;
                m_camouflageIssued = false;
                break;
            case Mode.HYPNO:
                // Leaving HYPNO undoes every entry step: force flag, music, controller hypno,
                // appearance effect, the effect group (removed and ended), and the camouflage
                // lock.
                m_forceHypno = false;
                if (musicMan != null) {
                    musicMan.StopMusic(hypnoMusicHandle);
                }
                if (m_moveController != null) {
                    m_moveController.ClearHypno();
                }
                if (appearance.Get() != null) {
                    appearance.Get().HypnoEffect = false;
                }
                if (hypnotize != null) {
                    effectGroups.Remove(hypnotize);
                    hypnotize.End();
                    hypnotize = null;
                }
                if (camouflage != null) {
                    camouflage.IsDisabled = false;
                }
                BroadcastMessage("Event", "StopHypno", SendMessageOptions.DontRequireReceiver);
                break;
            case Mode.DAMAGE:
                m_damageInflictor = null;
                // The angry emotion is skipped when a fatal hit leads straight into DEATH.
                if (mode != Mode.DEATH && emotionController != null) {
                    emotionController.Trigger(Squid.FacialAnimation.Mindset.AngryAfterDamage, 3);
                }
                m_damageToDeath = false;
                break;
            case Mode.DEATH:
                m_damageInflictor = null;
                break;
            }
            
            m_mode = mode;
            
            switch (m_mode) {
            case Mode.IDLE:
                m_idleTimer = 0;
                m_camouflageStartIssued = false;
                m_camouflageIssued = false;
                break;
            case Mode.HYPNO:
                // Clearing m_hypnoFade lets _UpdateMode broadcast its FadeHypno event once in this
                // hypno session.
                m_hypnoFade = false;
                if (appearance.Get() != null) {
                    appearance.Get().HypnoEffect = true;
                }
                // Gathers every registered HypnoResponder into one group around this squid; Update
                // advances it each frame until HYPNO ends.
                Agent agent = new Agent(transform, GetComponent<HypnoOrganizer>());
                hypnotize = new Group(Association.Get<HypnoResponder>().Cast<AssociationResponder>(), agent);
                effectGroups.Add(hypnotize);
                if (camouflage != null) {
                    camouflage.IsDisabled = true;
                }
                if (musicMan != null) {
                    hypnoMusicHandle = musicMan.PlayMusic("Hypno", loop: true, priority: 1);
                }
                BroadcastMessage("Event", "StartHypno", SendMessageOptions.DontRequireReceiver);
                break;
            case Mode.SWIM:
                // StartSwim is sent only if no StartSwim is outstanding. The flag clears only when
                // idle reaches its upright time, so brief stops between strokes don't send it
                // again.
                if (!m_swimStartIssued) {
                    BroadcastMessage("Event", "StartSwim", SendMessageOptions.DontRequireReceiver);
                    m_swimStartIssued = true;
                }
                break;
            case Mode.DAMAGE:
                if (m_damageToDeath) {
                    // If we are dying after taking a hit, reset the squid's rotation.
                    transform.rotation = Quaternion.identity;
                }
                // Cuts instantly (cross-fade 0) to the hit reaction on the base, swim and both
                // reach layers. When it finishes, the callback goes to DEATH for a fatal hit, or
                // to IDLE with input released and the controller unfrozen.
                animHelper.SetAnim("hitReaction",
                    AnimUtil.PlayMode.Start,
                    AnimUtil.WrapMode.OnceAndForget,
                    new AnimHelper.AnimParams.CrossFade(0, new[]{ 0, SwimLayer, ReachLeftLayer, ReachRightLayer }),
                    new AnimHelper.AnimParams.Callback((component, name, complete) => {
                        if (m_damageToDeath) {
                            _Enter(Mode.DEATH);
                        } else {
                            _Enter(Mode.IDLE);
                            m_moveController.SetIgnore(false);
                            m_moveController.UnFreeze();
                        }
                        return true;
                    })
                );
                
                FenvaVel.Debug.Log(Squid.Channel.Squid, "Playing 'hitReaction' anim!");
                
                // Start the movement blend fresh once the damage is over.
                motionBlender.Reset();
                break;
            case Mode.DEATH:
                // Death stops any flash, rights the squid, zeroes velocity and cuts instantly to
                // the death animation on all four layers.
                ClearFlash();
                transform.rotation = Quaternion.identity;
                rigidbody.velocity = Vector3.zero;
                animHelper.SetAnim("death",
                    AnimUtil.PlayMode.Start,
                    AnimUtil.WrapMode.OnceAndForget,
                    new AnimHelper.AnimParams.CrossFade(0, new[]{ 0, SwimLayer, ReachLeftLayer, ReachRightLayer })
                );
                break;
            }
        }
    }
    
    /// <summary>
    /// Handles only double clicks. The second click must come within 0.25 s of the previous one and
    /// lie within a tenth of the screen width of it. At 1920 pixels wide that is 192 px, or 36864
    /// squared.
    /// </summary>
    private void _OnGameplayClick(GameplaySurface.ClickData click, GameplaySurface.ClickData prevClick) {
        if(enabled) {
            if (click == null) {
                throw new ArgumentNullException("Click is Null!");
            }

            // Check for double click
            if (prevClick != null && click.Time - prevClick.Time < DOUBLE_CLICK_TIME) {
                if ((click.Pos - prevClick.Pos).sqrMagnitude < (Screen.width / 10.0f * Screen.width / 10.0f) &&
                        (featureManager == null || featureManager.IsAllowed(Squid.Gameplay.Feature.Inking))) {
                    // Inks are spaced at least 0.5 s apart; the first ink has no earlier time to
                    // compare with.
                    if(!m_lastInkTime.HasValue || click.Time - m_lastInkTime.Value > DEBOUNCE_DOUBLE_CLICK_TIME) {
                        GetComponent<Inker>().Ink();
                        m_lastInkTime = Time.time;
                    }
                }
            }
        }
    }

    private void _UpdateSwimAudio() {
        if (m_moveController != null && m_moveController.IsDashing) {
            dashMode = true;
        } else {
            dashMode = false;
        }

        // In SWIM each tracker returns a weight only on the frame its animation loops. If both
        // loop on the same frame, the heavier one plays and the other tracker resets.
        if (m_mode == Mode.SWIM) {
            float? normalCycleWeight = swimCycleTracker.GetCycleWeight(SwimAnimMinWeight);
            float? franticCycleWeight = franticCycleTracker.GetCycleWeight(SwimAnimMinWeight);
            if (normalCycleWeight != null && franticCycleWeight != null) {
                if (normalCycleWeight.Value > franticCycleWeight.Value) {
                    franticCycleWeight = null;
                    franticCycleTracker.Reset();
                } else {
                    normalCycleWeight = null;
                    swimCycleTracker.Reset();
                }
            }

            if (normalCycleWeight != null) {
                if (SwimCycleClip != null) {
                    // Volume scales with the cycle's blend weight; a weight of 0.6 at volume 1
                    // plays at 0.6 before the global SFX factor.
                    _PlaySwimClip(SwimCycleClip, SwimCycleVolume * normalCycleWeight.Value, SwimPitchVariance);
                }
            } else if (franticCycleWeight != null) {
                if (FranticCycleClip != null) {
                    _PlaySwimClip(FranticCycleClip, FranticCycleVolume * franticCycleWeight.Value, FranticPitchVariance);
                }
            }
        } else {
            // Outside SWIM both trackers reset, so a stale time from earlier does not count as a
            // loop when swimming resumes.
            swimCycleTracker.Reset();
            franticCycleTracker.Reset();
        }

        if (swimmingVsCurrent == SwimmingVsCurrent.Into) {
            // Growth gate feedback is sent once per Into spell, when the timestamp is first set.
            if (swimmingIntoCurrentTime == null) {
                swimmingIntoCurrentTime = Time.time;
                if (forceballResponder != null && forceballResponder.IsGrowthGate) {
                    string message = "GrowthGateFailure";
                    // A big-enough squid gets GrowthGateFirstSuccess if any gate parent is new to
                    // growthGateSuccesses, otherwise GrowthGateSuccess; every gate now touched is
                    // then recorded.
                    if (forceballResponder.IsBigEnough) {
                        var growthGateTransforms = new HashSet<Transform>(forceballResponder.Influences
                            .Where((i) => { return i.IsGrowthGate() == true; })
                            .Select((g) => { return g.Parent; }));
                        Transform unseenGrowthGateTransform = growthGateTransforms.FirstOrDefault((gp) => { return !growthGateSuccesses.Contains(gp); });
                        message = unseenGrowthGateTransform != null ? "GrowthGateFirstSuccess" : "GrowthGateSuccess";
                        growthGateSuccesses.UnionWith(growthGateTransforms);
                    }
                    BroadcastMessage("Event", message, SendMessageOptions.DontRequireReceiver);
                }
            }
            // Only a too-small squid has the timestamp cleared after IntoGateResetTime, which
            // repeats the failure event. A big-enough squid keeps it until it stops swimming Into.
            if (!forceballResponder.IsBigEnough && Time.time >= swimmingIntoCurrentTime + IntoGateResetTime) {
                swimmingIntoCurrentTime = null;
            }
        } else {
            swimmingIntoCurrentTime = null;
        }
    }

    /// <summary>
    /// Each call restarts the one shared AudioSource with the new clip, cutting off whatever it was
    /// playing; the global SFX volume multiplies in when AudioSettings was found.
    /// </summary>
    private void _PlaySwimClip(AudioClip clip, float volume, float pitchVariance) {
        if (clip != null && audioSource != null) {
            pitchVariance = Mathf.Clamp(pitchVariance, 0, 2);
            volume *= audioSettings != null ? audioSettings.SfxVolume : 1;

            audioSource.clip = clip;
            audioSource.volume = volume;
            audioSource.pitch = UnityEngine.Random.Range(1 - pitchVariance, 1 + pitchVariance);
            audioSource.Play();
        }
    }
        
    private void _UpdateSwimAnimations() {
        // Update squid rotations relative to the tentacle angle.
        float angleDelta = Mathf.DeltaAngle(transform.rotation.eulerAngles.z, m_lastTentacleAbsoluteAngle.eulerAngles.z);
        float angleAmount = Mathf.Abs(angleDelta);
        float angleRate = angleAmount / Time.deltaTime;
        // Example at 60 fps: a 1.5° gap is 90°/s and snaps the tentacle to the body with no turn,
        // while a 2° gap is 120°/s and bends.
        if (angleRate < MinDegreeSpeedToBend) {
            m_lastTentacleAbsoluteAngle = transform.rotation;
            angleDelta = 0;
        } else {
            if (angleAmount > 135.0f) {
                // Hard cut direction to avoid expressing opposite directions.
                m_lastTentacleAbsoluteAngle = Quaternion.Euler(0, 0, transform.rotation.eulerAngles.z);
            } 
            // Keeps the tentacle at most 90° behind the body. A delta of 100° puts it at body +
            // 90°, and it then lerps toward the body by 3 × deltaTime, about 0.05 at 60 fps.
            if (angleDelta > 90) {
                m_lastTentacleAbsoluteAngle = Quaternion.Euler(0, 0, transform.rotation.eulerAngles.z + 90);
            }
            else if (angleDelta < -90) {
                m_lastTentacleAbsoluteAngle = Quaternion.Euler(0, 0, transform.rotation.eulerAngles.z - 90);
            }
            m_lastTentacleAbsoluteAngle = Quaternion.Lerp(m_lastTentacleAbsoluteAngle, transform.rotation, 3.0f * Time.deltaTime);
        }

        bool upright = Mathf.Abs(transform.rotation.eulerAngles.z) < Constants.Epsilon;
        // The inactive idle countdown runs only while idle and upright; any other state clears it,
        // and a new random delay is drawn next time.
        if (m_mode == Mode.IDLE && upright) {
            if (!m_idleInactiveTimer.HasValue) {
                m_idleInactiveTimer = UnityEngine.Random.Range(InactiveIdleTimeMin, InactiveIdleTimeMax);
            } else {
                m_idleInactiveTimer -= Time.deltaTime;
            }
        } else {
            m_idleInactiveTimer = null;
        }

        string idleAnimName = "idle";
        // Once the countdown is done, a small state machine runs. Off picks a random inactive
        // animation other than the last one and broadcasts its name. Selected waits until it is
        // playing. Started waits until it completes, then returns to Off and clears the timer.
        if (m_idleInactiveTimer != null && m_idleInactiveTimer <= 0) {
            switch (m_idleInactive) {
                case IdleInactive.Off: {
                    // Keep trying to find an inactive idle anim we haven't just used.
                    string[] choices = sIdleInactiveAnims
                        .Where((choice) => { return choice != m_idleInactiveChoice; })
                        .ToArray();
                    if (choices.Length <= 0) {
                        // Filtering empties the list only when there is at most one animation; the
                        // whole list is then used, so that animation may repeat.
                        FenvaVel.Debug.Assert(sIdleInactiveAnims.Length <= 1, "Failed to find any available Idle Inactive anims!");
                        choices = sIdleInactiveAnims;
                    }
                    m_idleInactiveChoice = choices[UnityEngine.Random.Range(0, choices.Length)];
                    m_idleInactive = IdleInactive.Selected;
                    idleAnimName = m_idleInactiveChoice;
                    BroadcastMessage("Event", idleAnimName, SendMessageOptions.DontRequireReceiver);
                    break;
                }
                case IdleInactive.Selected: {
                    idleAnimName = m_idleInactiveChoice;
                    if (animHelper.IsPlaying(m_idleInactiveChoice)) {
                        m_idleInactive = IdleInactive.Started;
                    }
                    break;
                }
                // The inactive idle animation has started playing, wait until it finishes.
                case IdleInactive.Started: {
                    if (animHelper.IsComplete(m_idleInactiveChoice)) {
                        m_idleInactive = IdleInactive.Off;
                        m_idleInactiveTimer = null;
                    } else {
                        idleAnimName = m_idleInactiveChoice;
                    }
                    break;
                }
            }
        }
        
        // Order of precedence: swimFrantic whenever swimming Into or Leaving a current; otherwise
        // swim when in gear or faster than MinSpeedForSwimAnim; otherwise hideIdle in an upright
        // camouflage spot; otherwise idle.
        string motionAnim = "idle";
        if (IsInCamouflageSpot && upright) {
            motionAnim = "hideIdle";
        }
        if (swimmingVsCurrent == SwimmingVsCurrent.Into || swimmingVsCurrent == SwimmingVsCurrent.Leaving) {
            motionAnim = "swimFrantic";
        } else if (m_gear > 0 || Speed > MinSpeedForSwimAnim) {
            motionAnim = "swim";
        }

        idleBlender.Choose(idleAnimName);

        motionBlender.Choose(motionAnim);
        
        // Only a simple up or down option, no blend between the two based on intensity.
        turnBlender.Choose(angleDelta > 0 ? "swimUp" : "swimDown");

        // The turn share grows with the gap before the clamp above: 45° gives 0.5 and 90° or more
        // gives the full 1.
        float intensity = Mathf.Clamp01(angleAmount / 90);
        swimBlender.Choose("turn", intensity, Remainder.Share);

        // Moves 1/0.4 of the way per second toward 1 in HYPNO and toward 0 otherwise.
        m_hypnoAnimWeight = Mathf.MoveTowards(m_hypnoAnimWeight, (m_mode == Mode.HYPNO) ? 1 : 0, Time.deltaTime / CrossFadeIntoHypnoTime);

        animBlender.Choose(Remainder.Share,
            new Selection("hypnoDance", m_hypnoAnimWeight),
            new Selection("swimInk", m_moveController.IsDashing ? 1 : 0)
        );

        animHelper.SetAnimBlendTree(animBlender);
    }
    
    /// <summary>
    /// Reach raises one-shot flags. They are cleared here before playing, so each request starts
    /// its eat animation once, mixed from the eat joint on its reach layer.
    /// </summary>
    private void _UpdateEatAnimations() {
        if (reach != null && animHelper != null) {
            if (reach.PlayEatLAnim) {
                reach.PlayEatLAnim = false;
                animHelper.SetAnim("eatL",
                    AnimUtil.PlayMode.Start,
                    AnimUtil.WrapMode.OnceAndForget,
                    new Mixer(ReachLeftLayer, reach.EatJointL), 
                    new AnimHelper.AnimParams.CrossFade(CROSSFADE_EAT_ANIM)
                );
            }

            if (reach.PlayEatRAnim) {
                reach.PlayEatRAnim = false;
                animHelper.SetAnim("eatR",
                    AnimUtil.PlayMode.Start,
                    AnimUtil.WrapMode.OnceAndForget,
                    new Mixer(ReachRightLayer, reach.EatJointR),
                    new AnimHelper.AnimParams.CrossFade(CROSSFADE_EAT_ANIM)
                );
            }
        }
    }

    /// <summary>
    /// Each emotion is held by a handle while its condition lasts. Comparing the condition with
    /// whether a handle exists triggers on the rising edge and completes on the falling edge, so
    /// each condition holds at most one live handle.
    /// </summary>
    private void _UpdateFacialAnimations() {
        bool isSwimmingWithCurrent = (swimmingVsCurrent == SwimmingVsCurrent.With);
        if (isSwimmingWithCurrent != (swimmingWithCurrentHandle != null)) {
            if (swimmingWithCurrentHandle == null) {
                swimmingWithCurrentHandle = emotionController.Trigger(Squid.FacialAnimation.Mindset.ShockedSwimmingWithCurrent);
            } else {
                swimmingWithCurrentHandle.Complete();
                swimmingWithCurrentHandle = null;
            }
        }

        bool isSwimmingIntoCurrent = (swimmingVsCurrent == SwimmingVsCurrent.Into || swimmingVsCurrent == SwimmingVsCurrent.Leaving);
        if (isSwimmingIntoCurrent != (swimmingIntoCurrentHandle != null)) {
            if (swimmingIntoCurrentHandle == null) {
                swimmingIntoCurrentHandle = emotionController.Trigger(Squid.FacialAnimation.Mindset.AngrySwimmingIntoCurrent);
            } else {
                swimmingIntoCurrentHandle.Complete();
                swimmingIntoCurrentHandle = null;
            }
        }

        bool isCloseToTrap = false;
        if (FunGame.chase != null && FunGame.chase.IsPredatorChasing) {
            // The sneaky emotion is considered only during a predator chase and fires if any
            // registered trap is within 10 units.
            Trap closeTrap = Association.Get<Trap>().Where((trap) => {
                return (trap.transform.position - transform.position).sqrMagnitude < (CloseToTrapSneakyDist * CloseToTrapSneakyDist);
            }).FirstOrDefault();
            isCloseToTrap = closeTrap != null;
        }
        if (isCloseToTrap != (closeToTrapHandle != null)) {
            if (closeToTrapHandle == null) {
                closeToTrapHandle = emotionController.Trigger(Squid.FacialAnimation.Mindset.SneakyNearTrap);
            } else {
                closeToTrapHandle.Complete();
                closeToTrapHandle = null;
            }
        }
    }
    
    /// <summary>
    /// With no current the squid is forced upright (identity). Otherwise it faces along the
    /// current, using the same angle formula as _ApplyCurrentEffectsToSquid.
    /// </summary>
    private void _GoUpright() {
        Quaternion nextRotation;
        if (m_currentForce.sqrMagnitude == 0) {
            nextRotation = Quaternion.identity;
        } else {
            nextRotation = Quaternion.Euler(0.0f, 0.0f, Mathf.Atan2(m_currentForce.y, m_currentForce.x) * Mathf.Rad2Deg - 90.0f);
        }
        m_moveController.SetForcedFacing(nextRotation);
    }

    /// <summary>
    /// Keeps the nearest threatening predator: one whose pending grade is Upper or higher and whose
    /// size exceeds the squid's. The tracked predator's distance is always refreshed, and another
    /// replaces it only if nearer. For example, A is tracked at 16. B reports 9 and takes over.
    /// Then A reports 4 and takes over again.
    /// </summary>
    public void PredatorDistance(FishStats predator) {
        if (squid != null && predator != null && predator.IsPredator && predator.HasGrade) {
            if (predator.PendingGrade != null && predator.PendingGrade.Value >= Grade.Upper && predator.Size > squid.Size) {
                float newSqDist = (transform.position - predator.transform.position).sqrMagnitude;
                if (m_closestPredator == null) {
                    m_closestPredator = predator;
                    m_sqDistToClosestPredator = newSqDist;
                }
                if (predator == m_closestPredator) {
                    m_sqDistToClosestPredator = newSqDist;
                } else if (newSqDist < m_sqDistToClosestPredator) {
                    m_sqDistToClosestPredator = newSqDist;
                    m_closestPredator = predator;
                }
                return;
            }
        }
        
        // A report that no longer qualifies drops that predator only if it is the one being
        // tracked.
        if (predator == m_closestPredator) {
            m_closestPredator = null;
        }
    }

    public void PredatorDistanceIgnore(FishStats predator) {
        if (predator == m_closestPredator) {
            m_closestPredator = null;
        }
    }

    public void FlashWarning() {
        FlashWarning(FLASH_DURATION);
    }

    public void FlashWarning(float time) {
        // A flash already running is neither restarted nor lengthened.
        if (m_flashing == null) {
            m_flashing = new FlashData(time, FlashSpeed);
        }
    }

    /// <summary>
    /// Marks the flash complete; _UpdateColour applies one last step and then drops it on its next
    /// call.
    /// </summary>
    public void ClearFlash() {
        if (m_flashing != null) {
            m_flashing.Complete = true;
        }
    }

    /// <summary>
    /// Order matters. Velocity is cleared before the knock-back so the old motion doesn't add to
    /// it. The inflictor and the fatal flag are stored before _Enter, because DAMAGE entry and its
    /// callback read m_damageToDeath. When already in DAMAGE, _Enter does nothing and only the
    /// fields change.
    /// </summary>
    public void TakeDamage(GameObject inflictor, bool dead) {
        m_moveController.ClearVelocity();

        MoveAwayFromObject(inflictor);
        m_moveController.Freeze();

        m_damageInflictor = inflictor;
        m_damageToDeath = dead;
        _Enter(SquidMove.Mode.DAMAGE);
    }

    public void BounceOffObject(GameObject gameObj) {
        // If we are about to play a 'damage' anim don't
        // immediately stop it with the bounce anim.
        if (gameObj != m_damageInflictor || (m_mode != Mode.DAMAGE && m_mode != Mode.DEATH)) {
            // The squid may be moving, and it will affect the calculation of the bounce
            // so clear the velocity at the time of change of vector.
            m_moveController.ClearVelocity();
            
            MoveAwayFromObject(gameObj);
            
            // Don't relapse into IGNOREINPUT if we don't need to.
            if (m_mode != Mode.DAMAGE && m_mode != Mode.DEATH && (m_mode != Mode.IGNOREINPUT || m_ignoreInputEnd != null)) {
                m_ignoreInputEnd = Time.time + IgnoreInputTime;
                _Enter(SquidMove.Mode.IGNOREINPUT);
            }
        }
    }
    
    /// <summary>
    /// Puts the squid back into a clean IDLE state. Leaving DEATH through _Enter clears the
    /// inflictor, and the fatal flag, gear, tentacle angle, hypno weight, blend state and force
    /// sources are reset afterwards.
    /// </summary>
    public void RespawnAfterDeath(Checkpoint checkpoint) {
        // Move back to the checkpoint, or to the spawn position if there is none.
        transform.position = (checkpoint != null) ? checkpoint.transform.position : m_spawnPosition;
        transform.rotation = Quaternion.identity;

        rigidbody.velocity = Vector3.zero;
        m_moveController.UnFreeze();
        m_moveController.SetIgnore(false);
        m_moveController.Clear();
        if (camouflage != null) {
            camouflage.ClearCamouflaged();
        }
        _Enter(SquidMove.Mode.IDLE);

        m_gear = 0;
        m_lastTentacleAbsoluteAngle = transform.rotation;
        m_ignoreInputEnd = null;
        m_damageToDeath = false;

        m_hypnoAnimWeight = 0.0f;
        animBlender.Reset();

        if (forceballResponder != null) {
            forceballResponder.Clear();
        }

        // Keeps the legacy Animation component running even when the renderer is off-screen.
        animation.cullingType = AnimationCullingType.AlwaysAnimate;
    }
    
    /// <summary>
    /// Plays the hit reaction once on all four layers without a callback and without changing mode.
    /// </summary>
    public void PlayFailAnimation() {
        transform.rotation = Quaternion.identity;
        animHelper.SetAnim("hitReaction",
            AnimUtil.WrapMode.Once, 
            new AnimHelper.AnimParams.CrossFade(0, new[]{ 0, SwimLayer, ReachLeftLayer, ReachRightLayer })
        );
    }

    private void _UpdateColour() {
        // Only during camouflage should we not mess with color because
        // camouflage sets its own colors and makes sure they persist over multiple
        // frames.
        if (IsInCamouflageSpot) {
            return;
        }
        
        // After EndOfLevel or EndOfGame the tint is cleared every frame, and the chase-fear
        // emotion is left as it was.
        if (m_disableColour) {
            if (appearance.Get() != null) {
                appearance.Get().TintIntensity.Reset();
            }
            return;
        }

        bool scaredSquidHandleMakesSense = false;
        
        if (appearance.Get() != null) {
            // A running flash takes priority over the proximity or chase tint and continues from
            // whatever intensity is already applied, or 0 if none is set.
            if (m_flashing != null) {
                float intensity = appearance.Get().TintIntensity.HasValue ? appearance.Get().TintIntensity.Value : 0.0f;
                appearance.Get().TintIntensity = m_flashing.Update(Time.deltaTime, intensity);
                appearance.Get().TintColor = PredatorDetectedColor;

                if (m_flashing.Complete) {
                    m_flashing = null;
                }
            } else {
                float bestIntensity = 0.0f;
                // An active chase gives full tint and, unless the squid is dead, the scared
                // emotion. Otherwise the tint comes from the nearest tracked predator's distance.
                if (FunGame.chase != null && FunGame.chase.IsPredatorChasing) {
                    bestIntensity = 1.0f;
                    scaredSquidHandleMakesSense = m_mode != Mode.DEATH;
                } else if (m_closestPredator != null) {
                    bestIntensity = 1.0f - ((Mathf.Sqrt(m_sqDistToClosestPredator) - RED_DIST) / (WHITE_DIST - RED_DIST));
                }
                if (bestIntensity > 0.0f) {
                    appearance.Get().TintIntensity = bestIntensity;
                    appearance.Get().TintColor = PredatorDetectedColor;
                } else {
                    appearance.Get().TintIntensity.Reset();
                }
            }
        }

        if (scaredSquidHandleMakesSense != (scaredDuringChaseHandle != null)) {
            if (scaredDuringChaseHandle == null) {
                scaredDuringChaseHandle = emotionController.Trigger(Squid.FacialAnimation.Mindset.ScaredDuringChase);
            } else {
                scaredDuringChaseHandle.Complete();
                scaredDuringChaseHandle = null;
            }
        }
    }

    public float GetCurrentMagnitude() {
        return m_currentForce.magnitude;
    }
    
    /// <summary>
    /// The ConditionalAction is set up with two parts: a test that the grow animation's weight is
    /// above 0.5, and an action that broadcasts StartGrow. Input is then locked with no end time.
    /// _UpdateMode returns control on the first update in which the NIS manager reports no active
    /// NIS.
    /// </summary>
    public void PlayGrow() {
        var waitForGrow = new ConditionalAction(this,
            () => {
                float? weight = animHelper.GetWeight("grow");
                return weight != null && weight.Value > 0.5f;
            },
            () => {
                BroadcastMessage("Event", "StartGrow", SendMessageOptions.DontRequireReceiver);
            }
        );

        animHelper.SetAnim("grow",
            AnimUtil.PlayMode.Start,
            AnimUtil.WrapMode.OnceAndForget,
            new AnimHelper.AnimParams.CrossFade(0, new[]{ 0, SwimLayer, ReachLeftLayer, ReachRightLayer })
        );
        
        m_growing = true;
        m_moveController.Freeze();
        m_ignoreInputEnd = null;
        _Enter(SquidMove.Mode.IGNOREINPUT);
    }

    /// <summary>
    /// Repeat calls are harmless: once in IGNOREINPUT the mode change and DisableUser are skipped,
    /// though the flags are set again.
    /// </summary>
    public void EndOfLevel() {
        m_levelComplete = true;
        m_disableColour = true;

        m_ignoreInputEnd = null;
        if (m_mode != Mode.IGNOREINPUT) {
            _Enter(SquidMove.Mode.IGNOREINPUT);
            m_moveController.DisableUser();
        }
    }

    /// <summary>
    /// Like EndOfLevel, except the controller is given an end-of-game slowdown instead of disabling
    /// the user.
    /// </summary>
    public void EndOfGame() {
        Debug.Log("Disabling further movement input");
        m_levelComplete = true;
        m_disableColour = true;
        m_ignoreInputEnd = null;
        if (m_mode != Mode.IGNOREINPUT) {
            _Enter(SquidMove.Mode.IGNOREINPUT);
            m_moveController.EndOfGameSlowdown(this, 3.0f);
        }
    }

    public void EndOfGameIdle() {
        Debug.Log("EndOfGameIdle");
        _Enter(Mode.IDLE);
        // Starting the timer at GO_UPRIGHT_TIMER makes the next idle update go past it and force
        // the upright facing at once.
        m_idleTimer = GO_UPRIGHT_TIMER;
        
        // Stop any swim audio at the end of a level.
        BroadcastMessage("Event", "StopSwim", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Clears the controller's current and facing state, then deactivates the GameObject, which
    /// stops Update until it is activated again.
    /// </summary>
    public void ResultsMode() {
        m_moveController.EnableUser();
        m_moveController.UpdateCurrentForce(Vector3.zero);
        m_moveController.Freeze();
        m_moveController.ClearForceToFacing();
        gameObject.SetActive(false);
    }

    private void MoveAwayFromObject(GameObject gameObj) {
        FenvaVel.Debug.Assert(gameObj != null, () => { return "Trying to move away from Null object!"; });
        if (gameObj != null) {
            // Any knock-back drops the gear to 0 and replaces velocity with one pointing from the
            // object toward the squid.
            m_gear = 0;
            rigidbody.velocity = Vector.Scale(transform.position - gameObj.transform.position, DAMAGE_VELOCITY);
        }
    }

    public bool IsGrowing() {
        return m_growing;
    }

    /// <summary>
    /// Settles the mode for this frame. Growth release is checked first. DAMAGE and DEATH keep
    /// controller input ignored. IGNOREINPUT keeps it frozen unless the controller's end-of-game
    /// flag is set. HYPNO stays put. In all other cases the mode follows the controller: SWIM with
    /// gear 1, else IDLE with gear 0.
    /// </summary>
    private void _UpdateMode() {
        if (m_growing && !GameObjUtil.GetComponent<NisManager>("Nis Manager").NisActive) {
            FenvaVel.Debug.Log(Channel.Squid | Channel.Control, "Unfreeze!");
            m_moveController.UnFreeze();
            m_moveController.SetIgnore(false);
            _Enter(Mode.IDLE);
            m_growing = false;
        }

        if (m_mode == Mode.DAMAGE) {
            m_moveController.SetIgnore(true);
            return;
        } else if (m_mode == Mode.DEATH) {
            m_moveController.SetIgnore(true);
            return;
        } else if (m_mode == Mode.IGNOREINPUT && !m_moveController.endOfGameIgnoreInput) {
            m_moveController.Freeze();
            return;
        } else if (m_mode == Mode.HYPNO) {
            if (!m_hypnoFade) {
                float? hypnoTimer = m_moveController.HypnoTimer;
                // FadeHypno is sent once per session, when the hypno timer falls to the fade time
                // or when the touch is complete, whichever comes first.
                if (hypnoTimer != null && hypnoTimer.Value <= m_moveController.HYPNO_FADE_TIME) {
                    m_hypnoFade = true;
                    BroadcastMessage("Event", "FadeHypno" + m_moveController.HypnoTimer, SendMessageOptions.DontRequireReceiver);
                } else if (m_moveController.IsHypnoTouchComplete) {
                    m_hypnoFade = true;
                    BroadcastMessage("Event", "FadeHypno" + m_moveController.HYPNO_FADE_TIME, SendMessageOptions.DontRequireReceiver);
                }
            }
            return;
        }

        m_moveController.SetIgnore(false);
        if (m_moveController.IsSwim()) {
            _Enter(Mode.SWIM);
            m_gear = 1;
        } else {
            _Enter(Mode.IDLE);
            m_gear = 0;
        }
    }

    /// <summary>
    /// Ping-pongs a tint intensity between 0 and 1 at a fixed rate, folding any overshoot back into
    /// range, until its time runs out. On the final step it sets complete and returns the intensity
    /// unchanged.
    /// </summary>
    private class FlashData {
        private const float DefaultSpeed = 5;
        
        private readonly float speed;
        
        private float time;
        
        private bool decreasing;
        
        private bool complete;
        
        public FlashData(float time)
            : this(time, DefaultSpeed) {
        }

        public FlashData(float time, float speed) {
            this.speed = speed;
            this.time = time;
        }
        
        public float Time { get { return time; } }
        
        public bool Decreasing { get { return decreasing; } }
        
        public bool Complete {
            get {
                return complete;
            }
            
            set {
                complete = value;
            }
        }

        public float Update(float deltaTime, float intensity) {
            time -= deltaTime;
            if (time < 0) {
                complete = true;
            } else if (decreasing) {
                intensity -= deltaTime * speed;
                if (intensity <= 0) {
                    intensity = -intensity;
                    decreasing = false;
                }
            } else {
                intensity += deltaTime * speed;
                // Example at speed 4 with a 0.05 s step: 0.9 rises to 1.1 and folds back to 0.9,
                // now decreasing.
                if (intensity >= 1) {
                    // Reflect the overshoot back below 1.
                    intensity = 2 - intensity;
                    decreasing = true;
                }
            }
            
            return intensity;
        }
    }

    private class SweepTracker {
        private const float SWEEP_TRACK_TIME = 0.5f;
        private const float SWEEP_SPEED = 10.0f;
        
        private readonly LinkedList<SweepPoint> m_sweepPoints = new LinkedList<SweepPoint>();
        
        public SweepTracker() {
        }

        public void Add(float screenX, float screenY) {
            m_sweepPoints.AddLast(new SweepPoint(screenX, screenY));
            while (m_sweepPoints.Count > 1 && Time.time > m_sweepPoints.First.Value.Time + SWEEP_TRACK_TIME) {
                m_sweepPoints.RemoveFirst();
            }
        }

        public void Clear() {
            m_sweepPoints.Clear();
        }

        public Vector3? Sweep() {
            LinkedListNode<SweepPoint> begin = m_sweepPoints.First;
            LinkedListNode<SweepPoint> end = m_sweepPoints.Last;
            if (begin != null && end != null) {
                float time = end.Value.Time - begin.Value.Time;
                float spanToCover = SWEEP_SPEED * time;
                
                Vector3 worldBegin = Camera.main.ScreenToWorldPoint(new Vector3(
                    begin.Value.ScreenPoint.x,
                    begin.Value.ScreenPoint.y,
                    -Camera.main.transform.position.z));
                Vector3 worldEnd = Camera.main.ScreenToWorldPoint(new Vector3(
                    end.Value.ScreenPoint.x,
                    end.Value.ScreenPoint.y,
                    -Camera.main.transform.position.z));
                
                Vector3 delta = worldEnd - worldBegin;
                if (delta.sqrMagnitude > spanToCover * spanToCover) {
                    return delta;
                }
            }
            
            return null;
        }

        private struct SweepPoint {
            public readonly Vector2 ScreenPoint;
            
            public readonly float Time;
            
            public SweepPoint(float x, float y) {
                ScreenPoint = new Vector2(x, y);
                Time = UnityEngine.Time.time;
            }
        }
    }

    /// <summary>
    /// Notices when a looping animation wraps: its sampled time drops from one frame to the next.
    /// The tracker reports the animation's blend weight only on that frame.
    /// </summary>
    private class AnimCycleTracker {
        private readonly string animName;
        private readonly AnimHelper animHelper;
        
        private float? animTime;
        
        public AnimCycleTracker(string animName, AnimHelper animHelper) {
            FenvaVel.Debug.Assert(!string.IsNullOrEmpty(animName), () => { return "Invalid anim name!"; });
            FenvaVel.Debug.Assert(animHelper != null, () => { return "Null AnimHelper!"; });
            
            this.animHelper = animHelper;
            this.animName = animName;
        }
        
        public float? GetCycleWeight(float minWeight) {
            float? result = null;
            if (animHelper != null) {
                if (animTime != null) {
                    // Hysteresis: starting needs a weight above minWeight, but once a time is
                    // stored only half is needed. At 0.25, tracking starts above 0.25 and
                    // continues down to 0.125.
                    minWeight *= 0.5f;
                }

                float? weight = animHelper.GetWeight(animName);
                float? time = (weight != null && weight.Value > minWeight) ? animHelper.GetTime(animName) : null;
                // For example, 0.95 last frame and 0.05 now counts as a loop. A weight below the
                // threshold stores null, and the next sample cannot count as a loop.
                if (time != null && animTime != null && animTime.Value > time) {
                    result = weight;
                }
                animTime = time;
            }

            return result;
        }
        
        public void Reset() {
            animTime = null;
        }
    }

    /// <summary>
    /// IDLE comes first, so a new component starts in IDLE before any _Enter call.
    /// </summary>
    public enum Mode {
        IDLE, 
        SWIM, 
        HYPNO, 
        DAMAGE, 
        IGNOREINPUT, 
        DEATH
    }
    
    private enum IdleInactive {
        Off,
        Selected,
        Started
    }
    
    private enum SwimmingVsCurrent {
        None,    // Not swimming against or with a current.
        With,    // Movement with current.
        Leaving, // Turning forward again after swimming into the current.
        Into     // Opposed by current by around 180 degrees.
    }

    /// <summary>
    /// Effect groups advanced every frame by Update; HYPNO adds the hypnotize group and removes it
    /// again on exit.
    /// </summary>
    private readonly List<Group> effectGroups = new List<Group>();
    private readonly SweepTracker m_sweepTracker = new SweepTracker();

    /// <summary>
    /// Parents of growth gates already passed while big enough; a gate earns GrowthGateFirstSuccess
    /// only on its first pass, and RespawnAfterDeath does not clear the set.
    /// </summary>
    private readonly HashSet<Transform> growthGateSuccesses = new HashSet<Transform>();

    /// <summary>
    /// Names must match the inactive nodes of idleBlender, since the chosen name is passed straight
    /// to idleBlender.Choose.
    /// </summary>
    private static string[] sIdleInactiveAnims = { "idleInactive1", "idleInactive2", "idleInactive3" };
        
    private int m_gear;
    
    private FlashData m_flashing;
    
    private bool m_swimStartIssued;
    private bool m_camouflageStartIssued;
    private bool m_camouflageIssued;
    
    /// <summary>
    /// End time of a timed input lockout; null means IGNOREINPUT has no timed exit.
    /// </summary>
    private float? m_ignoreInputEnd;
    
    private float? m_lastInkTime;
    private bool m_hypnoFade;
    private bool m_growing;
    private bool m_forceHypno;
    private bool m_onScreenHypno;
    
    private Group hypnotize;
    
    private Mode m_mode;
    private float m_hypnoAnimWeight;
    private bool m_turnBraking;
    
    private MusicMan musicMan;
    private FeatureManager featureManager;
    
    private DashiSquid m_moveController;
    private SquidStats squid;
    private Reach reach;
    private CamouflageTracker camouflage;
    private ForceballResponder forceballResponder;
    private AnimHelper animHelper;
    private SquidEmotionController emotionController;
    private GameObjUtil.TreeComponentMonitor<Appearance, SkinnedMeshRenderer> appearance;
    
    private AudioSource audioSource;
    private AudioSettings audioSettings;
    private bool dashMode;
    private AnimCycleTracker swimCycleTracker;
    private AnimCycleTracker franticCycleTracker;
    
    private Blender idleBlender;
    
    private Blender motionBlender;
    private Blender turnBlender;
    private Blender swimBlender;
    private Blender animBlender;

    private SwimmingVsCurrent swimmingVsCurrent;
    private EmotionHandle swimmingWithCurrentHandle;
    private EmotionHandle swimmingIntoCurrentHandle;
    private EmotionHandle closeToTrapHandle;
    private EmotionHandle scaredDuringChaseHandle;
    
    private MusicHandle hypnoMusicHandle;
    
    private float? swimAnimTime;
    private float? swimmingIntoCurrentTime;
    
    /// <summary>
    /// Time spent in the current IDLE stay, reset on entering and leaving IDLE.
    /// </summary>
    private float m_idleTimer;

    private float? m_idleInactiveTimer;
    private string m_idleInactiveChoice;
    private IdleInactive m_idleInactive;

    private Vector3 m_spawnPosition;
    
    private Vector3 m_currentForce;
    
    // The tentacle keeps its own absolute rotation that trails the body's rotation.
    private Quaternion m_lastTentacleAbsoluteAngle;
    
    private bool m_levelComplete;
    private bool m_disableColour;
    
    private GameObject m_damageInflictor;
    private bool m_damageToDeath;

    /// <summary>
    /// Time.time after which a Leaving state that still faces forward becomes With.
    /// </summary>
    private float m_leaveTime;

    /// <summary>
    /// Kept squared to avoid a square root on each report; _UpdateColour takes the root only when
    /// it computes the tint.
    /// </summary>
    private float m_sqDistToClosestPredator;
    private FishStats m_closestPredator;
}
