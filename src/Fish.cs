using UnityEngine;
using FenvaVel.Unity;
using System.Collections.Generic;
using System;
using System.Linq;

/// <summary>
/// Creature script for swimming fish
/// </summary>
[AddComponentMenu("Creatures/Fish")]
public class Fish : Kinetic
{
    /// <summary>
    /// Swim speed above which fish facing direction will be allowed to vary
    /// </summary>
    public float EnterActiveSpeed = 0.25f;

    /// <summary>
    /// Swim speed below which fish facing direction will be forced
    /// </summary>
    public float ExitActiveSpeed = 0.1f;

    /// <summary>
    /// Rotation speed for turning the fish model
    /// </summary>
    public float DegreesPerSecond = 360f;

    /// <summary>
    /// Minimum rotation speed creature needs; rotation speeds can not be below this limit.
    /// </summary>
    public const float MinDegreesPerSecond = 5f;

    /// <summary>
    /// Whether to play special animations when fish is turning
    /// </summary>
    public bool TurnAnims;

    /// <summary>
    /// Cross fade time for transition to idle
    /// </summary>
    public float CrossFadeIdleTime = 0.25f;

    /// <summary>
    /// Cross fade time for transition to swim
    /// </summary>
    public float CrossFadeSwimTime = 0.1f;

    /// <summary>
    /// Cross fade time for mouth open animation
    /// </summary>
    public float CrossFadeMouthOpenTime = 0.25f;

    /// <summary>
    /// Cross fade time for mouth snap animation
    /// </summary>
    public float CrossFadeMouthSnapTime = 0.1f;

    /// <summary>
    /// Cross fade time after transitioning from MouthState.Snap back to MouthState.Normal
    /// </summary>
    public float CrossFadeMouthClosedTime = 0.25f;

    /// <summary>
    /// Cross fade time for struggle animation
    /// </summary>
    public float CrossFadeStruggleTime;

    /// <summary>
    /// Fish orientation
    /// </summary>
    [SerializeField, HideInInspector]
    private Squid.Creature.Orientation orientation;

    /// <summary>
    /// Cached for animation methods
    /// </summary>
    private AnimHelper animHelper;

    /// <summary>
    /// Cached renderer references
    /// </summary>
    private IEnumerable<Renderer> renderers;

    /// <summary>
    /// Cached head joint reference
    /// </summary>
    private Transform headJoint;

    /// <summary>
    /// Fish state indicating whether normal, inked, etc
    /// </summary>
    private Squid.Creature.FishState fishState;

    /// <summary>
    /// Mouth state indicating what mouth animations to play
    /// </summary>
    private Squid.Creature.MouthState mouthState;

    /// <summary>
    /// Constants for swim speeds to prevent oscillation between idle and swim
    /// </summary>
    private const float StartSwimSpeed = 2.75f, EndSwimSpeed = 2.25f;

    /// <summary>
    /// Minimum time a turn must take for turn animations to play
    /// </summary>
    private const float MinTurnTime = 0.25f;

    /// <summary>
    /// Animation layer used for mouth animations
    /// </summary>
    private const int MouthAnimLayer = 4;

    /// <summary>
    /// Whether swimming fast
    /// </summary>
    private bool atSwimSpeed;

    /// <summary>
    /// Whether was swimming last frame
    /// </summary>
    private bool wasSwimming;

    /// <summary>
    /// Whether turning/turning type
    /// </summary>
    private Squid.Creature.TurnState turning;

    /// <summary>
    /// Whether fish is oriented
    /// </summary>
    private FenvaVel.Unity.Types.TimedNullable<bool> isOriented =
        new FenvaVel.Unity.Types.TimedNullable<bool>(0.5f);

    /// <summary>
    /// Visibility of any renderer in body
    /// </summary>
    private bool isVisible;

    /// <summary>
    /// Transform to look at (overrides velocity)
    /// </summary>
    private Transform lookAt;

    /// <summary>
    /// Forced orientation if not none
    /// </summary>
    private Squid.Creature.Orientation? forceOrientation;

    /// <summary>
    /// An event for callbacks right before the mouth snap open state ends
    /// </summary>
    public event Action OnMouthSnapClosed = () => { };

    /// <summary>
    /// Default rotation of fish model
    /// </summary>
    private static readonly Quaternion DefaultRotation =
        Quaternion.AngleAxis(-90f, Vector3.up);

    /// <summary>
    /// Look left rotation in the X-Z plane (fish model looks right by default)
    /// </summary>
    private static readonly Quaternion LookLeftRotation =
        Quaternion.LookRotation(Vector3.left) * DefaultRotation;

    /// <summary>
    /// Look right rotation in the X-Z plane
    /// </summary>
    private static readonly Quaternion LookRightRotation =
        Quaternion.LookRotation(Vector3.right) * DefaultRotation;

    /// <summary>
    /// An animation request pattern for chaining animations
    /// </summary>
    public interface IAnimRequestHandle
    {
        /// <summary>
        /// Animation being requested
        /// </summary>
        string AnimName { get; }

        /// <summary>
        /// Remove/cancel request so that it is not played
        /// </summary>
        void Cancel();
    }

    /// <summary>
    /// Methods for playing animations in chronological order
    /// </summary>
    public enum PlayTime
    {
        Immediate,  // take precedence immediately, wipe queue
        Queued      // add to queue
    }

    /// <summary>
    /// Play completions
    /// </summary>
    public enum PlayCompletion
    {
        Finished,   // ran to completion
        Cancelled,  // cancelled
        Interrupted // interrupted by immediate play
    }

    /// <summary>
    /// Handler for animation completion in PlayAnim
    /// </summary>
    /// <param name="request">Animation request handle</param>
    /// <param name="completion">Completion state</param>
    public delegate void CompletionHandler(IAnimRequestHandle request, PlayCompletion completion);

    /// <summary>
    /// List of animations requests
    /// </summary>
    private readonly List<AnimRequest> animRequests = new List<AnimRequest>();

    /// <summary>
    /// Handle for chained animations
    /// </summary>
    private class AnimRequest : IAnimRequestHandle
    {
        private readonly string animName;
        private readonly PlayTime playTime;
        private readonly FenvaVel.Unity.AnimUtil.WrapMode wrapMode;
        private readonly CompletionHandler completionCallback;
        /// <summary>
        /// Cancel only sets a flag. The request leaves the queue on the next UpdateAnimRequests
        /// pass.
        /// </summary>
        private bool started, cancelled;

        public AnimRequest(string animName, PlayTime playTime, FenvaVel.Unity.AnimUtil.WrapMode wrapMode,
            CompletionHandler completionCallback)
        {
            this.animName = animName;
            this.playTime = playTime;
            this.wrapMode = wrapMode;
            this.completionCallback = completionCallback;
            started = false;
        }

        public string AnimName { get { return animName; } }
        public void Cancel() { cancelled = true; }

        public PlayTime PlayTime { get { return playTime; } }
        public FenvaVel.Unity.AnimUtil.WrapMode WrapMode { get { return wrapMode; } }
        public CompletionHandler CompletionCallback { get { return completionCallback; } }
        public bool Started { get { return started; } set { started = value; } }
        public bool Cancelled { get { return cancelled; } }
    }

    /***** Public Methods *****/

    /// <summary>
    /// Orientation of fish
    /// </summary>
    public Squid.Creature.Orientation Orientation
    {
        get { return orientation; }
        set
        {
            if (value != orientation)
            {
                // Active is refused outside play mode because it has no constant rotation to snap
                // to. The object is still marked dirty even when the value is refused.
                if (value == Squid.Creature.Orientation.Active &&
                    !Application.isPlaying)
                    FenvaVel.Debug.Warning("Invalid initial orientation '" + value + "'!");
                else
                {
                    orientation = value;
                    // In the editor, outside play mode, the model turns at once so the scene view
                    // shows the new facing.
                    if (Application.isEditor && !Application.isPlaying)
                        SnapToOrientation();
                }
                FenvaVel.Unity.Editor.Inspector.SetDirty(this);
            }
        }
    }

    /// <summary>
    /// Fish state
    /// </summary>
    public Squid.Creature.FishState FishState
    {
        get { return fishState; }
        set
        {
            if (value != fishState)
            {
                fishState = value;
                FenvaVel.Unity.Editor.Inspector.SetDirty(this);
            }
        }
    }

    /// <summary>
    /// Mouth state
    /// </summary>
    public Squid.Creature.MouthState MouthState
    {
        get { return mouthState; }
        set
        {
            if (value != mouthState)
            {
                // While in Snap, every outside change is ignored. Snap only ends through the
                // animation callbacks below, which write the field directly because this setter
                // would refuse the change.
                if (mouthState == Squid.Creature.MouthState.Snap)
                    FenvaVel.Debug.Log(Squid.Channel.Chase, () => "Ignoring transition from MouthState Snap to " +
                        value + "; fish will end snap on its own!");
                else
                {
                    FenvaVel.Debug.Log(Squid.Channel.Creatures, FenvaVel.Debug.Level.Everything,
                        () => string.Format("'{0}' changing MouthState from {1} to {2}.", name,
                        mouthState, value));
                    mouthState = value;
                    switch (mouthState)
                    {
                        // Normal starts nothing here. UpdateAnimation fades out the mouth layer
                        // when the state is Normal and no animation requests are queued.
                        case Squid.Creature.MouthState.Normal: break;
                        case Squid.Creature.MouthState.Open:
                            animHelper.SetAnim("swimMouthOpen", FenvaVel.Unity.AnimUtil.PlayMode.Start,
                                FenvaVel.Unity.AnimUtil.WrapMode.Once, new Squid.Anim.Mixer(MouthAnimLayer, headJoint),
                                new AnimHelper.AnimParams.CrossFade(CrossFadeMouthOpenTime));
                            BroadcastMessage("Event", "OpenJaw", SendMessageOptions.DontRequireReceiver);
                            break;
                        case Squid.Creature.MouthState.Snap:
                            animHelper.SetAnim("swimMouthSnap", FenvaVel.Unity.AnimUtil.PlayMode.Start,
                                FenvaVel.Unity.AnimUtil.WrapMode.Once, new Squid.Anim.Mixer(MouthAnimLayer, headJoint),
                                new AnimHelper.AnimParams.CrossFade(CrossFadeMouthSnapTime),
                                new AnimHelper.AnimParams.Callback(
                                (componentSnap, nameSnap, completeSnap) =>
                                {
                                    if (completeSnap == AnimCallback.Complete.Finished)
                                    {
                                        animHelper.SetAnim("swimMouthSnapOut", FenvaVel.Unity.AnimUtil.PlayMode.Start,
                                            FenvaVel.Unity.AnimUtil.WrapMode.Once, new Squid.Anim.Mixer(MouthAnimLayer, headJoint),
                                            new AnimHelper.AnimParams.Callback(
                                            (componentSnapOut, nameSnapOut, completeSnapOut) =>
                                            {
                                                // Written to the field directly, because the state
                                                // is still Snap and the setter would ignore the
                                                // change.
                                                mouthState = Squid.Creature.MouthState.Normal;
                                                return true;
                                            }));
                                        // Raised after the snap-out animation has started but
                                        // before the snap-out callback sets the mouth back to
                                        // Normal, so listeners still see MouthState.Snap.
                                        OnMouthSnapClosed();
                                        BroadcastMessage("Event", "CloseJaw", SendMessageOptions.DontRequireReceiver);
                                    }
                                    else
                                        mouthState = Squid.Creature.MouthState.Normal;
                                    return true;
                                }));
                            break;
                    }
                    FenvaVel.Unity.Editor.Inspector.SetDirty(this);
                }
            }
        }
    }

    /// <summary>
    /// A transform to look at (overrides velocity looking)
    /// </summary>
    public Transform LookAt
    {
        get { return lookAt; }
        set
        {
            if (value != lookAt)
            {
                lookAt = value;
                FenvaVel.Unity.Editor.Inspector.SetDirty(this);
            }
        }
    }

    /// <summary>
    /// Whether fish is turning and which direction
    /// </summary>
    public Squid.Creature.TurnState Turning { get { return turning; } }

    /// <summary>
    /// Mouth open animation weight/progress
    /// </summary>
    public float? MouthOpenWeight { get { return animHelper.GetWeight("swimMouthOpen"); } }

    /// <summary>
    /// Mouth snap animation remaining time til it closes
    /// </summary>
    public float? MouthSnapTimeTilClosed { get { return animHelper.GetRemaining("swimMouthSnap"); } }

    /// <summary>
    /// Mouth snap is closed and Normal state is about to take over
    /// </summary>
    public bool MouthSnapClosed
    {
        get
        {
            // True during the snap-out phase: the state is still Snap, but the snap animation has
            // no time left or no longer reports any.
            return mouthState == Squid.Creature.MouthState.Snap &&
                (!MouthSnapTimeTilClosed.HasValue || MouthSnapTimeTilClosed.Value <= 0);
        }
    }

    /// <summary>
    /// Play animation as chained request
    /// </summary>
    /// <param name="animName">Animation name</param>
    /// <param name="playTime">Immediate (do now, wipe queue) or queued (do in order)</param>
    /// <param name="wrapMode">Animation wrap mode</param>
    /// <returns>Animation request (usually don't care)</returns>
    public IAnimRequestHandle PlayAnim(string animName, PlayTime playTime,
                                       FenvaVel.Unity.AnimUtil.WrapMode wrapMode)
    {
        return PlayAnim(animName, playTime, wrapMode, null);
    }

    /// <summary>
    /// Play animation as chained request
    /// </summary>
    /// <param name="animName">Animation name</param>
    /// <param name="playTime">Immediate (do now, wipe queue) or queued (do in order)</param>
    /// <param name="wrapMode">Animation wrap mode</param>
    /// <param name="completionCallback">Callback when anim completes or is interrupted</param>
    /// <returns>Animation request (usually don't care)</returns>
    public IAnimRequestHandle PlayAnim(string animName, PlayTime playTime,
        FenvaVel.Unity.AnimUtil.WrapMode wrapMode, CompletionHandler completionCallback)
    {
        // Nothing plays here; the request is only queued. It is acted on by UpdateAnimRequests,
        // which runs only while the fish is visible and animation is enabled. An Immediate request
        // therefore takes effect on that later pass, not at this call.
        AnimRequest request = new AnimRequest(animName, playTime, wrapMode, completionCallback);
        animRequests.Add(request);
        return request;
    }

    /// <summary>
    /// Move fish to location, and allow it to face forward or back depending on its velocity,
    /// if it's above the active swim limit for a bit
    /// </summary>
    /// <param name="location">Location to move to</param>
    /// <param name="acceleration">Acceleration to reach location (null for no acceleration)</param>
    /// <param name="minMoveDist">Min distance to move</param>
    public void DriftToLocation(Vector3 location, float? acceleration, float minMoveDist)
    {
        // Locks the fish into Left or Right before the move starts, so the drift begins with a
        // fixed facing.
        SetOrientationInactive();
        // The speed passed is 1% under EnterActiveSpeed (0.25 * 0.99 = 0.2475). If the fish moves
        // no faster than that, UpdateOrientation never sees it exceed EnterActiveSpeed and never
        // switches it back to Active, so a drifting fish keeps a fixed left or right facing.
        MoveToLocation(location, EnterActiveSpeed * 0.99f, acceleration, minMoveDist);
    }

    /// <summary>
    /// Stop and force fish to face a direction
    /// </summary>
    /// <param name="acceleration">Jerk exerted</param>
    /// <param name="forceOrientation">Orientation to force</param>
    public void Stop(float? acceleration, Squid.Creature.Orientation forceOrientation)
    {
        Stop(acceleration);
        // Set after Stop(acceleration). The value is read by SetOrientationInactive once the fish
        // has slowed below ExitActiveSpeed. It is cleared at the end of every UpdateOrientation
        // pass, so it only counts if that pass makes the switch.
        this.forceOrientation = forceOrientation;
    }

    /// <summary>
    /// Force orientation
    /// </summary>
    /// <param name="orientation">Orientation to force</param>
    /// <returns>Rotation orientation forces</returns>
    public Quaternion ForceOrientation(Squid.Creature.Orientation orientation)
    {
        FenvaVel.Debug.Assert(orientation != Squid.Creature.Orientation.Active,
                              "Active orientation is not a constant rotation!");
        // Active is asserted against and also guarded. In that case the rotation is left unchanged
        // and the current rotation is returned.
        if (orientation != Squid.Creature.Orientation.Active)
        {
            this.orientation = orientation;
            transform.rotation = this.orientation == Squid.Creature.Orientation.Left ?
                LookLeftRotation : LookRightRotation;
        }
        return transform.rotation;
    }
    
    /// <summary>
    /// Get orientation rotation
    /// </summary>
    /// <param name="orientation">Orientation</param>
    /// <returns>Rotation</returns>
    public Quaternion GetOrientationRotation(Squid.Creature.Orientation orientation)
    {
        FenvaVel.Debug.Assert(orientation != Squid.Creature.Orientation.Active,
                              "Active orientation is not a constant rotation!");
        // Any value other than Left gives the right-facing rotation.
        return orientation == Squid.Creature.Orientation.Left ?
            LookLeftRotation : LookRightRotation;
    }

    /***** Creature Event Methods *****/

    protected override void Reset()
    {
        base.Reset();
        EnterActiveSpeed = 0.25f;
        ExitActiveSpeed = 0.1f;
        DegreesPerSecond = 360f;
        TurnAnims = false;
        CrossFadeIdleTime = 0.25f;
        CrossFadeSwimTime = 0.1f;
        CrossFadeMouthOpenTime = 0.25f;
        CrossFadeMouthSnapTime = 0.1f;
        CrossFadeStruggleTime = 0;
        // Puts the model into the serialized facing when the component is reset.
        SnapToOrientation();
    }

    protected override void Awake()
    {
        base.Awake();
        animHelper = GetComponent<AnimHelper>();
        renderers = GetComponentsInChildren<Renderer>(true);
        // A rate of zero would make the turn-time division in ApplyOrientation divide by zero, and
        // RotateTowards would never move the model. The rate is therefore raised to at least 5
        // degrees per second.
        if (DegreesPerSecond < MinDegreesPerSecond)
        {
            FenvaVel.Debug.Warning(string.Format("Rotation speed {0} on '{1}' is too low!",
                DegreesPerSecond, name));
            DegreesPerSecond = MinDegreesPerSecond;
        }
    }

    protected override void Start()
    {
        base.Start();
        // These states always begin at Normal once Start has run, whatever was assigned before it.
        fishState = Squid.Creature.FishState.Normal;
        mouthState = Squid.Creature.MouthState.Normal;
        // Null when no child named "Head_joint" exists. In that case the mouth layer is never
        // faded out in UpdateAnimation.
        headJoint = GameObjUtil.FindChildrenInTree(gameObject, "Head_joint").FirstOrDefault();
        SnapToOrientation();
    }
    
    protected override void Update()
    {
        base.Update();

        // Start oriented
        if (!isOriented.Nullable.HasValue)
            isOriented.Nullable = false;

        // If visible, or not oriented, update orientation
        isVisible = renderers.Count(renderer => renderer.isVisible && renderer.enabled &&
                                    renderer.gameObject.active == true) > 0;
        // An off-screen fish still updates its orientation until it counts as oriented, so it does
        // not stay mid-turn while hidden.
        if (isVisible || isOriented.Nullable == false)
            UpdateOrientation();

        // If visible, update animation
        if (isVisible)
            UpdateAnimation();
    }

    /// <summary>
    /// The rotation is stepped at the physics rate, while the choice of orientation is made in
    /// Update.
    /// </summary>
    private void FixedUpdate()
    {
        // Apply orientation if visible or not yet oriented
        if (isVisible || (isOriented.Nullable.HasValue && !isOriented.Nullable.Value))
            ApplyOrientation(Time.fixedDeltaTime);
    }

    /// <summary>
    /// Set fish to inactive orientation (2-directional)
    /// </summary>
    private void SetOrientationInactive()
    {
        if (Orientation == Squid.Creature.Orientation.Active)
        {
            // A pending forced orientation beats the nearest-facing rule. It is only present until
            // the next UpdateOrientation pass clears it.
            if (forceOrientation.HasValue)
                Orientation = forceOrientation.Value;
            else
            {
                // The left rotation has a yaw of 180 and the right rotation a yaw of 0. DeltaAngle
                // gives the shortest difference, so a yaw of 100 is 80 from Left and 100 from
                // Right, which picks Left. An exact tie picks Right.
                float angleDiffLeft = Mathf.Abs(Mathf.DeltaAngle(rigidbody.rotation.eulerAngles.y,
                    LookLeftRotation.eulerAngles.y));
                float angleDiffRight = Mathf.Abs(Mathf.DeltaAngle(rigidbody.rotation.eulerAngles.y,
                    LookRightRotation.eulerAngles.y));
                Orientation = angleDiffLeft < angleDiffRight ?
                    Squid.Creature.Orientation.Left : Squid.Creature.Orientation.Right;
            }
        }
    }

    /// <summary>
    /// Update fish orientation based on velocity
    /// </summary>
    private void UpdateOrientation()
    {
        // If there's a rigidbody
        if (rigidbody != null)
        {
            // If orientation is active and the swimming is slow
            switch (Orientation)
            {
                case Squid.Creature.Orientation.Active:
                    // Don't turn while stopped!
                    if (fishState == Squid.Creature.FishState.Normal && (lookAt == null))
                    {
                        // If moving at a constant velocity make sure to look forward
                        Vector3 velocity = rigidbody.velocity;
                        // Hysteresis with the Left/Right case: Active is entered above
                        // EnterActiveSpeed (0.25) and left below ExitActiveSpeed (0.1). Between
                        // the two speeds the current mode is kept, so the facing doesn't flicker.
                        // Squared values avoid a square root.
                        float exitSpeedSqrd = ExitActiveSpeed * ExitActiveSpeed;
                        if (velocity.sqrMagnitude < exitSpeedSqrd)
                            SetOrientationInactive();
                    }
                    break;

                case Squid.Creature.Orientation.Right:
                case Squid.Creature.Orientation.Left:
                    // Leaving the fixed facing does not depend only on speed: any non-Normal fish
                    // state or a look target also forces Active.
                    if (fishState != Squid.Creature.FishState.Normal || (lookAt != null) ||
                        rigidbody.velocity.sqrMagnitude > EnterActiveSpeed * EnterActiveSpeed)
                        Orientation = Squid.Creature.Orientation.Active;
                    break;
            }
        }

        // Reset forced orientation
        forceOrientation = null;
    }

    /// <summary>
    /// Apply orientation
    /// </summary>
    /// <param name="dt">Time delta in seconds</param>
    private void ApplyOrientation(float dt)
    {
        if (rigidbody != null)
        {
            // Determine rotation based on orientation
            Quaternion lookRotation = transform.rotation;
            switch (Orientation)
            {
                case Squid.Creature.Orientation.Right: case Squid.Creature.Orientation.Left:
                    lookRotation = Orientation == Squid.Creature.Orientation.Left ?
                        LookLeftRotation : LookRightRotation;
                    break;

                case Squid.Creature.Orientation.Active:
                    // A look target overrides the velocity only while speed is below
                    // StartSwimSpeed (2.75). A faster fish faces the way it is moving.
                    Vector3 lookVelocity = (lookAt != null) && rigidbody.velocity.sqrMagnitude < StartSwimSpeed * StartSwimSpeed ?
                                           lookAt.position - transform.position : rigidbody.velocity;
                    lookRotation = LookInDirection(lookVelocity);
                    break;
            }

            // Turning type
            if (!TurnAnims || (Quaternion.Angle(transform.rotation, lookRotation) /
                DegreesPerSecond < MinTurnTime))
                turning = Squid.Creature.TurnState.None;
            else
            {
                // Reached only when the remaining turn would take at least MinTurnTime. At 360
                // degrees per second, a 180-degree turn takes 0.5 s and qualifies; a 60-degree
                // turn takes about 0.17 s and does not.
                Vector3 forwardDir = transform.rotation * Vector3.forward;
                // The side is picked by the angle between the current forward axis and the target
                // rotation's right axis: under 90 degrees gives TurnState.Left, otherwise Right.
                Vector3 targetForwardDir = lookRotation * Vector3.right;
                float targetOffsetAngle = Vector3.Angle(forwardDir, targetForwardDir);
                turning = targetOffsetAngle < 90 ? Squid.Creature.TurnState.Left :
                    Squid.Creature.TurnState.Right;
            }

            // Apply rotation
            Quaternion rotation = Quaternion.RotateTowards(transform.rotation,
                lookRotation, dt * DegreesPerSecond);
            // A visible fish in Active is never counted as oriented, so it keeps being updated.
            // Otherwise the fish counts as oriented within 1 degree, measured before this step's
            // rotation is applied.
            isOriented.Nullable = isVisible && Orientation == Squid.Creature.Orientation.Active ?
                false : Quaternion.Angle(transform.rotation, lookRotation) < 1f;
            transform.rotation = rotation;
        }
    }

    /// <summary>
    /// Look in a direction
    /// </summary>
    /// <param name="direction">Direction to look in</param>
    /// <returns>Look quaternion</returns>
    private Quaternion LookInDirection(Vector3 direction)
    {
        // A zero direction has no rotation to look along, so the current rotation is kept.
        return direction != Vector3.zero ?
            Quaternion.LookRotation(direction) * DefaultRotation : transform.rotation;
    }

    /// <summary>
    /// Update animation
    /// </summary>
    private void UpdateAnimation()
    {
        // Swim speed
        if (animHelper != null && !animHelper.DisableAnimation)
        {
            // Oscillation protection
            float swimSpeedSqrd = atSwimSpeed ? EndSwimSpeed * EndSwimSpeed :
                StartSwimSpeed * StartSwimSpeed;
            // Hysteresis: swimming starts above 2.75 and stops below 2.25. For example, a speed of
            // 2.5 keeps whichever animation is already playing.
            atSwimSpeed = rigidbody.velocity.sqrMagnitude > swimSpeedSqrd;

            // Animation requests
            if (animRequests.Count > 0)
                UpdateAnimRequests();

            // Internal animations - normal, ink, trapped
            else
            {
                // Queued animation requests take precedence. While any request is queued, none of
                // these state animations play and the mouth layer is not faded out.
                switch (fishState)
                {
                    case Squid.Creature.FishState.Normal:
                        if (Orientation == Squid.Creature.Orientation.Active)
                        {
                            // A turn animation takes precedence over swim and idle.
                            string animName = turning == Squid.Creature.TurnState.None ?
                                atSwimSpeed ? "swim" : "idle" : turning ==
                                Squid.Creature.TurnState.Left ? "swimTurnL" : "swimTurnR";
                            animHelper.SetAnim(animName, FenvaVel.Unity.AnimUtil.WrapMode.Loop,
                                new AnimHelper.AnimParams.CrossFade(CrossFadeSwimTime));
                            // StartSwim is broadcast only on the step where swim speed is first
                            // reached, not on every frame at speed.
                            if (!wasSwimming && atSwimSpeed)
                                BroadcastMessage("Event", "StartSwim",
                                    SendMessageOptions.DontRequireReceiver);
                            wasSwimming = atSwimSpeed;
                        }
                        else
                            animHelper.SetAnim("idle", FenvaVel.Unity.AnimUtil.WrapMode.Loop,
                                new AnimHelper.AnimParams.CrossFade(CrossFadeIdleTime));
                        break;

                    case Squid.Creature.FishState.Inked:
                        animHelper.SetAnim("lookAround", FenvaVel.Unity.AnimUtil.WrapMode.Loop);
                        break;

                    case Squid.Creature.FishState.Damage:
                        animHelper.SetAnim("lookAround", FenvaVel.Unity.AnimUtil.WrapMode.Loop);
                        break;

                    case Squid.Creature.FishState.Trapped:
                        animHelper.SetAnim("trapped", FenvaVel.Unity.AnimUtil.WrapMode.Loop);
                        break;

                    case Squid.Creature.FishState.Struggle:
                        animHelper.SetAnim("struggle", FenvaVel.Unity.AnimUtil.WrapMode.Loop,
                                    new AnimHelper.AnimParams.CrossFade(CrossFadeStruggleTime));
                        break;
                }

                // Mouth animations - closing is special in that it's an overwrite
                // of the head jaw animation and so forth, so a simple cross fade won't work
                if (headJoint != null && mouthState == Squid.Creature.MouthState.Normal)
                    animHelper.StopLayer(MouthAnimLayer, CrossFadeMouthClosedTime);
            }
        }
    }

    /// <summary>
    /// Update animation requests
    /// </summary>
    private void UpdateAnimRequests()
    {
        // Remove cancelled animations
        animRequests.RemoveAll((request) =>
        {
            // Cancelled requests are dropped first and reported as Cancelled, so they never start
            // and cannot count as interrupted.
            if (request.Cancelled)
            {
                if (request.CompletionCallback != null)
                    request.CompletionCallback(request, PlayCompletion.Cancelled);
                return true;
            }
            return false;
        });

        // Determine last immediate request
        AnimRequest lastImmediateRequest = animRequests.LastOrDefault(
            (request) => request.PlayTime == PlayTime.Immediate);

        // Remove previous requests which were interrupted
        if (lastImmediateRequest != null)
        {
            // Everything queued before the last Immediate request is dropped, including earlier
            // Immediate ones and one already playing, and each is reported as Interrupted. The
            // list is copied so the removals do not disturb the enumeration.
            IEnumerable<AnimRequest> interrupted = animRequests.
                TakeWhile((ar) => ar != lastImmediateRequest).ToList();
            foreach (AnimRequest request in interrupted)
            {
                if (request.CompletionCallback != null)
                    request.CompletionCallback(request, PlayCompletion.Interrupted);
                animRequests.Remove(request);
            }
        }

        // First, unstarted request runs
        AnimRequest first = animRequests.FirstOrDefault();
        // Only the head of the queue advances. Starting a request and detecting its end happen on
        // different passes, so the next request starts one pass after the previous one is removed.
        if (first != null)
        {
            if (!first.Started)
            {
                first.Started = true;
                // Started without a cross fade.
                animHelper.SetAnim(first.AnimName, first.WrapMode);
            }

            // Completed
            else if (animHelper.IsComplete(first.AnimName))
            {
                if (first.CompletionCallback != null)
                    first.CompletionCallback(first, PlayCompletion.Finished);
                animRequests.Remove(first);
            }

            // Interrupted
            else if (!animHelper.IsPlaying(first.AnimName))
            {
                // The head is neither complete nor playing, for example because something else
                // replaced it. It is reported as Interrupted.
                if (first.CompletionCallback != null)
                    first.CompletionCallback(first, PlayCompletion.Interrupted);
                animRequests.Remove(first);
            }
        }
    }

    /// <summary>
    /// Snap fish into orientation
    /// </summary>
    private void SnapToOrientation()
    {
        // Immediately lock into orientation if it's fixed
        transform.rotation = orientation == Squid.Creature.Orientation.Left ?
                LookLeftRotation : LookRightRotation;
    }
}
