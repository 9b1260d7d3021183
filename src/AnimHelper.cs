/*
 * Drives the legacy Animation components under this game object by short animation names,
 * resolving each name to a clip through the active AnimObject's mappings. Awake gathers the
 * Animation components into serialized AnimObject entries and builds each entry's name-to-clip
 * map. VerifyActiveAnimObject picks the active entry on demand, and only once the component has
 * started in play mode. SetAnim and SetAnimBlendTree change clip states directly. LateUpdate then
 * applies two deferred effects each frame: the cross-fade layer caps recorded by SetAnim and the
 * layer stops tracked by StopLayer. The query methods read the same states and return null or
 * false when a name cannot be resolved.
 */
using System.Collections.Generic;
using System.Linq;
using FenvaVel.Unity;
using FenvaVel.Unity.Editor;
using UnityEngine;
using Squid.Anim;

[ExecuteInEditMode]
[AddComponentMenu("Creatures/AnimHelper")]
public class AnimHelper : MonoBehaviour
{
    /// <summary>
    /// Serialized so that per-entry settings such as RandomStartAnim persist. Awake prunes entries
    /// whose Animation is gone and appends new ones, leaving existing entries in place.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    private List<AnimObject> animObjects = new List<AnimObject>();
    
    /// <summary>
    /// Used by SetAnim when no Speed parameter is passed; DefaultCrossFadeTime plays the same role
    /// for a missing CrossFade parameter.
    /// </summary>
    public float DefaultSpeed = 1.0f;
    public float DefaultCrossFadeTime = 0.2f;

    /// <summary>
    /// Stays false until Start, SetAnim, SetAnimBlendTree or StopLayer runs. Until then
    /// FindActiveAnimObject selects nothing, so every query returns null or false.
    /// </summary>
    private bool isStarted = false;
    private bool disableAnimation = false;

    private AnimObject activeAnimObject = null;

    /// <summary>
    /// In LateUpdate, each entry caps the other enabled states on its layers below its primary
    /// animation. An entry is dropped when a new animation or blend tree plays on one of its
    /// layers, or replaced by a newer fade of the same animation.
    /// </summary>
    private readonly List<FadeOutLayers> fadeOutLayersList = new List<FadeOutLayers>();
    /// <summary>
    /// Keyed by layer. A tracker lasts only while StopLayer keeps being called for its layer every
    /// frame.
    /// </summary>
    private readonly Dictionary<int, StopLayerTracker> stopLayers = new Dictionary<int, StopLayerTracker>();

    public Animation AnimComponent
    {
        get
        {
            return activeAnimObject != null ? activeAnimObject.AnimComponent : null;
        }
    }

    public IEnumerable<AnimObject> AnimObjects
    {
        get
        {
            return animObjects;
        }
    }

    public AnimObject ActiveAnimObject
    {
        get
        {
            return activeAnimObject;
        }
    }

    /// <summary>
    /// Reading this also re-selects the active entry, so it can turn true once an enabled Animation
    /// appears; before the component has started it is always false.
    /// </summary>
    public bool Ready
    {
        get
        {
            VerifyActiveAnimObject();
            return activeAnimObject != null;
        }
    }

    /// <summary>
    /// Turning this on before Start only stores the flag, and Start calls Disable later. Turning it
    /// off never re-enables what Disable switched off.
    /// </summary>
    public bool DisableAnimation
    {
        get
        {
            return disableAnimation;
        }
        set
        {
            disableAnimation = value;
            if (isStarted && disableAnimation) Disable();
        }
    }

    /// <summary>
    /// Plays with PlayMode.Continue and no mixer.
    /// </summary>
    public void SetAnim(string name, AnimUtil.WrapMode wrapMode, params AnimParams[] animParams)
    {
        SetAnim(name, AnimUtil.PlayMode.Continue, wrapMode, animParams);
    }

    public void SetAnim(string name, 
                        AnimUtil.PlayMode playMode, 
                        AnimUtil.WrapMode wrapMode, 
                        params AnimParams[] animParams)
    {
        SetAnim(name, playMode, wrapMode, null, animParams);
    }

    public void SetAnim(string name, 
                        AnimUtil.PlayMode playMode, 
                        AnimUtil.WrapMode wrapMode, 
                        Mixer mixer, 
                        params AnimParams[] animParams)
    {
        isStarted = true;
        VerifyActiveAnimObject();

        // Without a mixer the animation counts as layer 0. Any pending fade that covers this layer
        // is dropped, so it cannot keep capping the animation now starting there.
        int layer = mixer != null ? mixer.Layer : 0;
        fadeOutLayersList.RemoveAll(fol => (fol.Layers.Contains(layer)));

        animParams = animParams ?? new AnimParams[0];
        // SingleOrDefault throws when more than one parameter of the same kind is passed, so each
        // of Callback, CrossFade and Speed may appear at most once.
        var callbackParam = animParams.SingleOrDefault(ap => ap is AnimParams.Callback) as AnimParams.Callback;
        var callback = callbackParam != null ? callbackParam.Method : null;
        
        // Stays true unless AnimUtil.Play takes over the callback. In that case the callback is
        // invoked at the end with Complete.Invalid, so a caller waiting on it still hears back
        // when there is no active entry, the name is unmapped, or it maps to an empty clip name.
        bool handlingCallback = true;

        if (activeAnimObject != null && activeAnimObject.AnimComponent != null)
        {
            string animClipName;
            if (activeAnimObject.AnimMappings.TryGetValue(name, out animClipName))
            {
                if (!string.IsNullOrEmpty(animClipName))
                {
                    if (mixer != null)
                    {
                        // The mixer moves the clip's state onto its layer and adds its transform
                        // as a mixing transform, limiting the clip to that part of the hierarchy.
                        // Without a transform the state is left unchanged.
                        AnimationState animState = activeAnimObject.AnimComponent[animClipName];
                        if (animState != null && mixer.Transform != null)
                        {
                            animState.layer = mixer.Layer;
                            animState.AddMixingTransform(mixer.Transform);
                        }
                    }
                    
                    var crossFadeParam = animParams.SingleOrDefault(ap => ap is AnimParams.CrossFade) as AnimParams.CrossFade;
                    float crossFadeTime = crossFadeParam != null ? crossFadeParam.Time : DefaultCrossFadeTime;

                    var speedParam = animParams.SingleOrDefault(ap => ap is AnimParams.Speed) as AnimParams.Speed;
                    float speed = speedParam != null ? speedParam.Value : DefaultSpeed;

                    AnimUtil.Play(activeAnimObject.AnimComponent, animClipName, playMode, wrapMode, crossFadeTime, speed, callback);
                    handlingCallback = false;

                    // A fade is recorded only when the CrossFade parameter lists at least one
                    // layer. A CrossFade built from a time alone sets the fade duration and
                    // records nothing.
                    if (crossFadeParam != null && crossFadeParam.Layers.Count > 0)
                    {
                        // A new fade for this animation replaces its last one.
                        fadeOutLayersList.RemoveAll(fol => (fol.PrimaryAnim == name));
                        fadeOutLayersList.Add(new FadeOutLayers(name, crossFadeParam.Layers));
                    }
                }
            }
            else
            {
                // An unknown name is cached as an empty mapping, so later calls take the
                // mapped-but-empty path and play nothing.
                activeAnimObject.AnimMappings[name] = string.Empty;
            }
        }
        if (handlingCallback && callback != null)
        {
            callback(activeAnimObject != null ? activeAnimObject.AnimComponent : null, 
                     name, 
                     AnimCallback.Complete.Invalid);
        }
    }

    public void SetAnimBlendTree(Blender blender)
    {
        SetAnimBlendTree(blender, 0);
    }

    public void SetAnimBlendTree(Blender blender, int layer)
    {
        isStarted = true;
        VerifyActiveAnimObject();

        if (activeAnimObject == null) return;

        // A blend tree on this layer ends any fade still capping it, just as SetAnim does.
        fadeOutLayersList.RemoveAll(fol => (fol.Layers.Contains(layer)));

        if (activeAnimObject != null && activeAnimObject.AnimComponent != null)
        {
            float totalWeight = 0f;
            var animStatesPlayed = new List<AnimationState>();
            // Starts with the layer argument and gains every layer an influence names explicitly.
            // Only enabled states on these layers are rebalanced below.
            var allLayersPlayed = new HashSet<int>(new [] { layer });

            foreach (Influence influence in blender)
            {
                string animClipName;
                
                if (activeAnimObject.AnimMappings.TryGetValue(influence.Name, out animClipName))
                {
                    AnimationState animState = activeAnimObject.AnimComponent[animClipName];

                    if (animState != null)
                    {
                        animState.blendMode = AnimationBlendMode.Blend;
                        // An influence without its own layer uses the layer argument.
                        animState.layer = influence.Layer ?? layer;
                        animState.weight = influence.Weight;

                        // States at or below zero weight are disabled and rewound, so they start
                        // from the beginning when their weight rises again.
                        if (animState.weight > 0f)
                        {
                            animState.enabled = true;
                        }
                        else
                        {
                            animState.enabled = false;
                            animState.time = 0f;
                        }

                        totalWeight += animState.weight;

                        // Zero-weight states are listed too, which keeps them out of the
                        // rebalancing below.
                        animStatesPlayed.Add(animState);
                    }
                }

                // The layer is recorded even when the influence has no mapping or clip state.
                if (influence.Layer != null)
                {
                    allLayersPlayed.Add(influence.Layer.Value);
                }
            }

            var animStatesNotPlayed = new List<AnimationState>();
            foreach (AnimationState animState in activeAnimObject.AnimComponent)
            {
                if (animState.enabled && 
                    !animStatesPlayed.Contains(animState) &&
                    allLayersPlayed.Contains(animState.layer))
                {
                    animStatesNotPlayed.Add(animState);
                }
            }
            
            // Other enabled states on the played layers share whatever weight the blend leaves.
            // With influences summing to 0.7 and two others at 0.5 and 0.25, the scale is 0.3 /
            // 0.75 = 0.4, giving 0.2 and 0.1 and a total of 1.0.
            if (animStatesNotPlayed.Count > 0)
            {
                float weightAvailable = 1f - totalWeight;
                float weightCurrentlyBeingPlayed = 0f;
                foreach (AnimationState animState in animStatesNotPlayed)
                {
                    weightCurrentlyBeingPlayed += animState.weight;
                }

                if (weightAvailable > 0f && weightCurrentlyBeingPlayed > 0f)
                {
                    float scaleWeight = weightAvailable / weightCurrentlyBeingPlayed;
                    animStatesNotPlayed.ForEach(delegate(AnimationState animState)
                    {
                        animState.weight *= scaleWeight;
                    });
                }
                else
                {
                    // When the blend already uses a weight of 1 or more, or the other states carry
                    // no weight, those states are silenced and rewound.
                    animStatesNotPlayed.ForEach(delegate(AnimationState animState)
                    {
                        animState.weight = 0f;
                        animState.time = 0f;
                        animState.enabled = false;
                    });
                }
            }
        }
    }

    /// <summary>
    /// Hands the blender a lookup that reports each name's current state weight, or 0 when the name
    /// is unmapped or has no state. Unknown names are not cached here, and this does not mark the
    /// component as started.
    /// </summary>
    public void RefreshAnimBlendTree(Blender blender)
    {
        VerifyActiveAnimObject();
        
        if (activeAnimObject != null && activeAnimObject.AnimComponent != null)
        {
            blender.Refresh(delegate(string animName)
            {
                float weight = 0f;
                
                string animClipName;
                if (activeAnimObject.AnimMappings.TryGetValue(animName, out animClipName))
                {
                    AnimationState animState = activeAnimObject.AnimComponent[animClipName];
                    if (animState != null)
                    {
                        weight = animState.weight;
                    }
                }

                return weight;
            });
        }
    }

    public void StopLayer(int layer)
    {
        StopLayer(layer, 0f);
    }

    /// <summary>
    /// AnimUtil.StopLayer returns a time or null. A time creates a tracker on the first call and
    /// marks the existing one as still stopping on later calls; null drops any tracker. LateUpdate
    /// expires a tracker that was not refreshed since the last LateUpdate.
    /// </summary>
    public void StopLayer(int layer, float stopTime)
    {
        isStarted = true;
        VerifyActiveAnimObject();
        
        if (activeAnimObject != null && activeAnimObject.AnimComponent != null)
        {
            float? timeToStop = AnimUtil.StopLayer(activeAnimObject.AnimComponent, layer, stopTime);
            if (timeToStop != null)
            {
                if (stopLayers.ContainsKey(layer))
                {
                    stopLayers[layer].StillStopping();
                }
                else
                {
                    stopLayers[layer] = new StopLayerTracker(timeToStop.Value);
                }
            }
            else if (stopLayers.ContainsKey(layer))
            {
                stopLayers.Remove(layer);
            }
        }
    }

    public bool IsPlaying(string name)
    {
        return IsPlaying(name, true);
    }
    
    /// <summary>
    /// Returns false when there is no active entry or the name is unmapped or maps to an empty clip
    /// name.
    /// </summary>
    public bool IsPlaying(string name, bool warnOnInvalidAnim)
    {
        VerifyActiveAnimObject();

        bool isPlaying = false;
        if (activeAnimObject != null && activeAnimObject.AnimComponent != null)
        {
            string animClipName;
            if (activeAnimObject.AnimMappings.TryGetValue(name, out animClipName))
            {
                if (!string.IsNullOrEmpty(animClipName))
                {
                    isPlaying = activeAnimObject.AnimComponent.IsPlaying(animClipName);
                }
            }
            else
            {
                activeAnimObject.AnimMappings[name] = string.Empty;
            }
        }
        return isPlaying;
    }

    public bool IsComplete(string name)
    {
        return IsComplete(name, true);
    }

    /// <summary>
    /// A state counts as complete once its time reaches its length or once it is disabled. A name
    /// that cannot be resolved gives false, not true.
    /// </summary>
    public bool IsComplete(string name, bool warnOnInvalidAnim)
    {
        VerifyActiveAnimObject();

        bool complete = false;
        if (activeAnimObject != null && activeAnimObject.AnimComponent != null)
        {
            string animClipName;
            if (activeAnimObject.AnimMappings.TryGetValue(name, out animClipName))
            {
                if (!string.IsNullOrEmpty(animClipName))
                {
                    AnimationState animState = activeAnimObject.AnimComponent[animClipName];
                    if (animState != null)
                    {
                        complete = animState.time >= animState.length || !animState.enabled;
                    }
                }
            }
            else
            {
                activeAnimObject.AnimMappings[name] = string.Empty;
            }
        }
        return complete;
    }

    public float? GetTime(string name)
    {
        return GetTime(name, true);
    }

    /// <summary>
    /// Looping states report the position within the current cycle, and other wrap modes clamp at
    /// the clip end. For a length of 2 and a state time of 3.5, Loop gives 1.5 while any other mode
    /// gives 2.
    /// </summary>
    public float? GetTime(string name, bool warnOnInvalidAnim)
    {
        VerifyActiveAnimObject();

        float? time = null;
        if (activeAnimObject != null && activeAnimObject.AnimComponent != null)
        {
            string animClipName;
            if (activeAnimObject.AnimMappings.TryGetValue(name, out animClipName))
            {
                if (!string.IsNullOrEmpty(animClipName))
                {
                    AnimationState animState = activeAnimObject.AnimComponent[animClipName];
                    if (animState != null)
                    {
                        time = (animState.wrapMode == WrapMode.Loop) ? (animState.time % animState.length) : (Mathf.Min(animState.time, animState.length));
                    }
                }
            }
            else
            {
                activeAnimObject.AnimMappings[name] = string.Empty;
            }
        }
        return time;
    }

    public float? GetLength(string name)
    {
        return GetLength(name, true);
    }

    public float? GetLength(string name, bool warnOnInvalidAnim)
    {
        VerifyActiveAnimObject();

        float? length = null;
        if (activeAnimObject != null && activeAnimObject.AnimComponent != null)
        {
            string animClipName;
            if (activeAnimObject.AnimMappings.TryGetValue(name, out animClipName))
            {
                if (!string.IsNullOrEmpty(animClipName))
                {
                    AnimationState animState = activeAnimObject.AnimComponent[animClipName];
                    if (animState != null)
                    {
                        length = animState.length;
                    }
                }
            }
            else
            {
                activeAnimObject.AnimMappings[name] = string.Empty;
            }
        }
        return length;
    }

    public float? GetRemaining(string name)
    {
        return GetRemaining(name, true);
    }

    /// <summary>
    /// Null for a disabled state, so a stopped clip gives null rather than 0. The time used here is
    /// neither wrapped nor clamped.
    /// </summary>
    public float? GetRemaining(string name, bool warnOnInvalidAnim)
    {
        VerifyActiveAnimObject();

        float? remaining = null;
        if (activeAnimObject != null && activeAnimObject.AnimComponent != null)
        {
            string animClipName;
            if (activeAnimObject.AnimMappings.TryGetValue(name, out animClipName))
            {
                if (!string.IsNullOrEmpty(animClipName))
                {
                    AnimationState animState = activeAnimObject.AnimComponent[animClipName];
                    if (animState != null && animState.enabled)
                    {
                        remaining = animState.length - animState.time;
                    }
                }
            }
            else
            {
                activeAnimObject.AnimMappings[name] = string.Empty;
            }
        }
        return remaining;
    }

    public float? GetWeight(string name)
    {
        return GetWeight(name, true);
    }

    /// <summary>
    /// Reads the state's current weight, as set by a blend tree, a fade cap or AnimUtil.
    /// </summary>
    public float? GetWeight(string name, bool warnOnInvalidAnim)
    {
        VerifyActiveAnimObject();

        float? weight = null;
        if (activeAnimObject != null && activeAnimObject.AnimComponent != null)
        {
            string animClipName;
            if (activeAnimObject.AnimMappings.TryGetValue(name, out animClipName))
            {
                if (!string.IsNullOrEmpty(animClipName))
                {
                    AnimationState animState = activeAnimObject.AnimComponent[animClipName];
                    if (animState != null)
                    {
                        weight = animState.weight;
                    }
                }
            }
            else
            {
                activeAnimObject.AnimMappings[name] = string.Empty;
            }
        }
        return weight;
    }

    /// <summary>
    /// Sets the state's time as given, with no clamping. Names that cannot be resolved are ignored.
    /// </summary>
    public void SetAnimTime(string name, float time)
    {
        VerifyActiveAnimObject();

        if (activeAnimObject != null && activeAnimObject.AnimComponent != null)
        {
            string animClipName;
            if (activeAnimObject.AnimMappings.TryGetValue(name, out animClipName))
            {
                if (!string.IsNullOrEmpty(animClipName))
                {
                    AnimationState animState = activeAnimObject.AnimComponent[animClipName];
                    if (animState != null)
                    {
                        animState.time = time;
                    }
                }
            }
            else
            {
                activeAnimObject.AnimMappings[name] = string.Empty;
            }
        }
    }

    /// <summary>
    /// Refreshes the entry list first, then builds each entry's name mappings. The mappings are not
    /// serialized and exist only after this runs.
    /// </summary>
    void Awake()
    {
        UpdateAnimObjects();
        foreach (AnimObject animObject in animObjects)
        {
            animObject.Awake();
        }
    }

    /// <summary>
    /// Randomizes the start time of every entry, including entries that never become active, then
    /// applies a DisableAnimation flag set before starting.
    /// </summary>
    void Start()
    {
        isStarted = true;
        ApplyRandomStartAnim();
        if (disableAnimation) Disable();
    }
    
    void OnEnable()
    {
        VerifyActiveAnimObject();
    }

    void Update()
    {
        Inspector.SetDirty(this);
    }

    void LateUpdate()
    {
        // Runs after this frame's calls to SetAnim and StopLayer, so their recorded fades and
        // stops act on the states those calls left.
        if (activeAnimObject != null && activeAnimObject.AnimComponent != null)
        {
            // Each other enabled state on a listed layer is capped at 1 minus the primary's
            // weight. A primary at 0.7 leaves at most 0.3, and once the primary reaches 1 the
            // others fall to 0 and are disabled. Caps only ever lower weights.
            foreach (FadeOutLayers fadeOutLayers in fadeOutLayersList)
            {
                string animClipName;
                if (activeAnimObject.AnimMappings.TryGetValue(fadeOutLayers.PrimaryAnim, out animClipName))
                {
                    AnimationState primaryAnimState = AnimComponent[animClipName];
                    if (primaryAnimState != null)
                    {
                        foreach (AnimationState animState in AnimComponent)
                        {
                            if (animState.enabled && animState != primaryAnimState && fadeOutLayers.Layers.Contains(animState.layer))
                            {
                                animState.weight = Mathf.Min(animState.weight, 1f - primaryAnimState.weight);
                                animState.enabled = animState.weight > 0f;
                            }
                        }
                    }
                }
                else
                {
                    // The primary name has no mapping, so caching it as empty affects later
                    // lookups only; the fade entry itself stays in the list.
                    activeAnimObject.AnimMappings[fadeOutLayers.PrimaryAnim] = string.Empty;
                }
            }
            
            // A tracker expires when StopLayer was not called again since the last LateUpdate. A
            // completed tracker asks AnimUtil.StopLayer again without a stop time, and is removed
            // only when that returns null or no remaining time.
            if (stopLayers.Count > 0)
            {
                var removeStopLayers = new List<int>();

                foreach (KeyValuePair<int, StopLayerTracker> stopLayer in stopLayers)
                {
                    switch (stopLayer.Value.LateUpdate())
                    {
                        case StopLayerTracker.Status.Expired:
                            removeStopLayers.Add(stopLayer.Key);
                            break;
                        case StopLayerTracker.Status.Complete:
                            float? timeToFinish = AnimUtil.StopLayer(activeAnimObject.AnimComponent, stopLayer.Key);
                            if (timeToFinish == null || timeToFinish.Value <= 0f)
                            {
                                removeStopLayers.Add(stopLayer.Key);
                            }
                            break;
                    }
                }

                // Removal waits until here because the dictionary cannot be changed while it is
                // being enumerated.
                removeStopLayers.ForEach(delegate(int layer) { stopLayers.Remove(layer); });
            }
        }
    }

    /// <summary>
    /// Switches off the active Animation and this component, which stops Update and LateUpdate. The
    /// other entries' Animation components are left as they are.
    /// </summary>
    void Disable()
    {
        VerifyActiveAnimObject();
        if (AnimComponent != null)
        {
            AnimComponent.enabled = false;
        }
        enabled = false;
    }

    /// <summary>
    /// Drops entries whose Animation is no longer found in the tree, then appends entries for newly
    /// found ones, so surviving entries keep their list positions and settings.
    /// </summary>
    void UpdateAnimObjects()
    {
        var animComponents = GameObjUtil.FindComponentsInTree<Animation>(this);
        RemoveStaleAnimObjects(animComponents);
        AddUnhandledAnimObjects(animComponents);
    }

    /// <summary>
    /// An Animation that an entry already references is skipped, so repeated calls add no
    /// duplicates.
    /// </summary>
    void AddUnhandledAnimObjects(IEnumerable<Animation> animComponents)
    {
        foreach (Animation anim in animComponents.Where(delegate(Animation anim)
            {
                return animObjects.Find(delegate(AnimObject animObject)
                {
                    return (animObject.AnimComponent == anim);
                }) == null;
            }))
        {
            animObjects.Add(new AnimObject(anim));
        }
    }

    void RemoveStaleAnimObjects(IEnumerable<Animation> animComponents)
    {
        animObjects.RemoveAll(delegate(AnimObject animObject)
        {
            return (!animComponents.Contains(animObject.AnimComponent));
        });
    }

    /// <summary>
    /// Reselects when the current entry is missing or its Animation is destroyed or disabled. A
    /// still-valid entry is kept even if an earlier entry in the list has become usable.
    /// </summary>
    void VerifyActiveAnimObject()
    {
        if (activeAnimObject == null || activeAnimObject.AnimComponent == null || !activeAnimObject.AnimComponent.enabled)
        {
            activeAnimObject = null;
            FindActiveAnimObject();
        }
    }

    void FindActiveAnimObject()
    {
        // Outside play mode, or before the component has started, the active entry stays null.
        // Otherwise the first entry in list order whose Animation is enabled and whose game object
        // is active is chosen.
        if (isStarted && Application.isPlaying)
        {
            var matchingAnimObjects = animObjects.Where(
              delegate(AnimObject animObject)
              {
                  return animObject.AnimComponent != null && animObject.AnimComponent.enabled && animObject.AnimComponent.gameObject.active;
              });
            
            activeAnimObject = matchingAnimObjects.FirstOrDefault();
        }
    }

    void ApplyRandomStartAnim()
    {
        foreach (AnimObject animObject in animObjects)
        {
            animObject.ApplyRandomStartAnim();
        }
    }

    /// <summary>
    /// Copies the given layers, so later changes to the CrossFade parameter's list do not affect
    /// the recorded fade.
    /// </summary>
    private class FadeOutLayers
    {
        public readonly string PrimaryAnim;
        public readonly List<int> Layers;

        public FadeOutLayers(string primaryAnim, IEnumerable<int> layers)
        {
            this.PrimaryAnim = primaryAnim ?? string.Empty;
            this.Layers = layers.ToList();
        }
    }

    /// <summary>
    /// First covers the frame in which the tracker is created, Still marks a frame in which
    /// StopLayer was called again, and Clear means no call since the last LateUpdate. Time
    /// accumulates only on Still frames: with a stop time of 0.5 and frames of 0.2, Complete comes
    /// on the third refreshed frame after creation (0.6 &gt; 0.5).
    /// </summary>
    private class StopLayerTracker
    {
        private enum Stopping
        {
            First,
            Still,
            Clear
        }

        public enum Status
        {
            Expired,
            InProgress,
            Complete
        }

        private float stopTime;
        private Stopping stillStopping;
        private float time;
        private Status status;

        public StopLayerTracker(float time)
        {
            this.stopTime = time;
            this.stillStopping = Stopping.First;
        }

        /// <summary>
        /// A repeat call before the tracker's first LateUpdate leaves it at First, so the creating
        /// frame never adds time.
        /// </summary>
        public void StillStopping()
        {
            if (this.stillStopping != Stopping.First)
            {
                this.stillStopping = Stopping.Still;
            }
        }

        /// <summary>
        /// Clear falls through to Expired. Resetting to Clear afterwards means the next frame must
        /// be refreshed again.
        /// </summary>
        public Status LateUpdate()
        {
            this.status = Status.Expired;

            switch (this.stillStopping)
            {
                case Stopping.First:
                    this.status = Status.InProgress;
                    break;
                case Stopping.Still:
                    this.time += Time.deltaTime;
                    this.status = (this.time > this.stopTime) ? Status.Complete : Status.InProgress;
                    break;
            }

            this.stillStopping = Stopping.Clear;
            return this.status;
        }

        public override string ToString()
        {
            return string.Format("Tracking {0:0.00} ({1:0.00})", this.stopTime, this.time);
        }
    }

    /// <summary>
    /// Wraps one Animation component together with its short-name map and an optional clip whose
    /// start time is randomized.
    /// </summary>
    [System.Serializable]
    public class AnimObject
    {
        [SerializeField]
        private Animation animComponent;

        [SerializeField]
        private string randomStartAnim;

        private List<string> animNames;
        private readonly Dictionary<string, string> animMappings = new Dictionary<string, string>();

        public AnimObject()
        {}
        
        public AnimObject(Animation animComponent)
        {
            this.animComponent = animComponent;
        }

        public Animation AnimComponent
        {
            get
            {
                return animComponent;
            }
        }

        /// <summary>
        /// This is a clip state name used directly, not a short name from AnimMappings.
        /// </summary>
        public string RandomStartAnim
        {
            get
            {
                return randomStartAnim;
            }

            set
            {
                randomStartAnim = value;
            }
        }

        /// <summary>
        /// Built from the clip states on first read and never rebuilt afterwards; the setter copies
        /// the given names.
        /// </summary>
        public IEnumerable<string> AnimNames
        {
            get
            {
                if (animNames == null)
                {
                    FindAnimNames();
                }
                return animNames;
            }
            set
            {
                animNames = new List<string>(value);
            }
        }

        public Dictionary<string, string> AnimMappings
        {
            get
            {
                return animMappings;
            }
        }

        public void Awake()
        {
            FindAnimMappings();
        }

        void FindAnimNames()
        {
            animNames = new List<string>();
            if (animComponent != null)
            {
                foreach (AnimationState animState in animComponent)
                {
                    animNames.Add(animState.name);
                }
            }
        }

        /// <summary>
        /// The prefix is the default clip's name up to and including its first underscore, and
        /// every state named prefix + short + "_anm" maps short to its full name. With a default
        /// clip "wolf_idle_anm", the state "wolf_run_anm" maps "run". The length check rejects
        /// "wolf_anm", where prefix and suffix would overlap. Without a default clip, or without an
        /// underscore in its name, no mappings are made.
        /// </summary>
        void FindAnimMappings()
        {
            string prefix = string.Empty;
            string postfix = string.Empty;

            if (animComponent != null && animComponent.clip != null)
            {
                int prefixIndex = animComponent.clip.name.IndexOf('_');
                if (prefixIndex >= 0)
                {
                    prefix = animComponent.clip.name.Substring(0, prefixIndex + 1);
                }
                postfix = "_anm";

                if (prefix.Length > 0 && postfix.Length > 0)
                {
                    foreach (AnimationState animState in animComponent)
                    {
                        if (animState.name.StartsWith(prefix) && animState.name.EndsWith(postfix) && animState.name.Length >= prefix.Length + postfix.Length)
                        {
                            string mapping = animState.name.Substring(prefix.Length, animState.name.Length - prefix.Length - postfix.Length);
                            // A later state with the same short name overwrites an earlier one.
                            animMappings[mapping] = animState.name;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the named state's time to a random point between 0 and its length. An empty name or
        /// a missing state leaves everything unchanged.
        /// </summary>
        public void ApplyRandomStartAnim()
        {
            if (animComponent != null && !string.IsNullOrEmpty(randomStartAnim))
            {
                AnimationState animState = animComponent[randomStartAnim];
                if (animState != null)
                {
                    animState.time = Random.Range(0f, animState.length);
                }
            }
        }
    }

    /// <summary>
    /// Optional arguments for SetAnim. Each kind is found by its type and may be passed at most
    /// once.
    /// </summary>
    public abstract class AnimParams
    {
        protected AnimParams()
        {}

        /// <summary>
        /// Time replaces DefaultCrossFadeTime. The layers, when any are given, are the ones whose
        /// other states LateUpdate caps below this animation's weight.
        /// </summary>
        public class CrossFade : AnimParams
        {
            public readonly float Time;
            public readonly List<int> Layers = new List<int>();
            
            public CrossFade(float time)
            {
                this.Time = time;
            }
            
            public CrossFade(float time, int layer)
            {
                this.Time = time;
                this.Layers.Add(layer);
            }

            public CrossFade(float time, IEnumerable<int> layers)
            {
                this.Time = time;
                this.Layers.AddRange(layers);
            }
        }

        public class Speed : AnimParams
        {
            public readonly float Value;

            public Speed(float value)
            {
                this.Value = value;
            }
        }

        /// <summary>
        /// Handed to AnimUtil.Play, or invoked at once with Complete.Invalid when the animation
        /// cannot be played.
        /// </summary>
        public class Callback : AnimParams
        {
            public AnimCallback.CompleteHandler Method;

            public Callback(AnimCallback.CompleteHandler method)
            {
                this.Method = method;
            }
        }
    }
}
