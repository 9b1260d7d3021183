/*
 * Drives the squid's facial animation from gameplay. Callers trigger a Mindset and get back a
 * handle to release, named events apply timed or paired emotions, and body animations switch
 * matching facial overrides on and off. Awake builds the override list from animation names, and
 * Update polls each override every frame against the AnimHelper weights. Start sets the facial
 * system's default clip from DefaultMindset.
 */
using System.Collections.Generic;
using FenvaVel;
using FenvaVel.Unity;
using static FenvaVel.Unity.FacialAnimation;
using static FenvaVel.Unity.Types;
using Squid.FacialAnimation;
using Squid.Extensions;
using UnityEngine;

[RequireComponent(typeof(FacialAnimation))]
[AddComponentMenu("Emotion/Squid Emotion Controller")]
public class SquidEmotionController : MonoBehaviour {
    /// <summary>
    /// Set in the inspector and mapped to a clip name through its Emotion once, in Start.
    /// </summary>
    public MindsetSavedAsString DefaultMindset = new MindsetSavedAsString(Mindset.Neutral);

    private AnimHelper animHelper;
    private FacialAnimation facialAnimation;
    private readonly List<FacialAnimationOverride> facialAnimationOverrides = new List<FacialAnimationOverride>();
    /// <summary>
    /// Handle from StartNis, kept so EndNis can release that emotion.
    /// </summary>
    private EmotionHandle nisHandle;

    public EmotionHandle Trigger(Mindset mindset) {
        return Trigger(mindset, null);
    }

    /// <summary>
    /// Returns null without a FacialAnimation, and Release then does nothing, so callers need no
    /// extra check; time is passed through unchanged.
    /// </summary>
    public EmotionHandle Trigger(Mindset mindset, float? time) {
        EmotionHandle handle = null;
        if(facialAnimation != null) {
            handle = facialAnimation.Apply(new FacialEmotion(mindset), time);
        }
        return handle;
    }

    public void Release(EmotionHandle handle) {
        if(facialAnimation != null) {
            facialAnimation.Release(handle);
        }
    }

    /// <summary>
    /// Ties one body animation to one mindset; several overrides may share a mindset, each holding
    /// its own handle.
    /// </summary>
    private class FacialAnimationOverride {
        private readonly Mindset mindset;
        private readonly string duringAnimName;
        private readonly AnimHelper animHelper;
        private readonly SquidEmotionController emotionController;
        private EmotionHandle handle;

        public FacialAnimationOverride(Mindset mindset, string duringAnimName, AnimHelper animHelper, SquidEmotionController emotionController) {
            this.mindset = mindset;
            this.duringAnimName = duringAnimName;
            this.animHelper = animHelper;
            this.emotionController = emotionController;
        }

        public void Update() {
            const float animationThreshold = 0.5f;
            if(animHelper != null && emotionController != null) {
                // A weight at or over 0.5 means the animation wants the facial emotion: 0.6
                // triggers it and 0.4 releases it.
                bool wantsToAnimateFacial = animHelper.GetWeight(duringAnimName, false) >= animationThreshold;
                bool isAnimatingFacial = handle != null;
                // Acts only when wanting and holding disagree, so the emotion is triggered once as
                // the weight rises and released once as it falls, not every frame.
                if(wantsToAnimateFacial != isAnimatingFacial) {
                    if(wantsToAnimateFacial) {
                        handle = emotionController.Trigger(mindset);
                    } else {
                        emotionController.Release(handle);
                        handle = null;
                    }
                }
            }
        }
    }

    private void Reset() {
        DefaultMindset.Value = Mindset.Neutral;
    }

    private void Awake() {
        // Components are fetched before the overrides are built because each override captures
        // animHelper when it is made; a null animHelper makes that override do nothing.
        animHelper = GameObjUtil.GetComponent<AnimHelper>(this);
        facialAnimation = GameObjUtil.GetComponent<FacialAnimation>(this);
        // Each animation name below turns its OffDuring mindset on while that animation is
        // weighted in.
        facialAnimationOverrides.Add(new FacialAnimationOverride(Mindset.OffDuringHypnotizing, "hypnoDance", animHelper, this));
        facialAnimationOverrides.Add(new FacialAnimationOverride(Mindset.OffDuringInactiveIdle, "idleInactive1", animHelper, this));
        facialAnimationOverrides.Add(new FacialAnimationOverride(Mindset.OffDuringInactiveIdle, "idleInactive2", animHelper, this));
        facialAnimationOverrides.Add(new FacialAnimationOverride(Mindset.OffDuringInactiveIdle, "idleInactive3", animHelper, this));
        facialAnimationOverrides.Add(new FacialAnimationOverride(Mindset.OffDuringCamouflage, "hideIdle", animHelper, this));
        facialAnimationOverrides.Add(new FacialAnimationOverride(Mindset.OffDuringDamage, "hitReaction", animHelper, this));
        facialAnimationOverrides.Add(new FacialAnimationOverride(Mindset.OffDuringDeath, "death", animHelper, this));
        facialAnimationOverrides.Add(new FacialAnimationOverride(Mindset.OffDuringStatsScreen, "statsSad", animHelper, this));
        facialAnimationOverrides.Add(new FacialAnimationOverride(Mindset.OffDuringStatsScreen, "statsHappy", animHelper, this));
        facialAnimationOverrides.Add(new FacialAnimationOverride(Mindset.OffDuringNis, "grow", animHelper, this));
        facialAnimationOverrides.Add(new FacialAnimationOverride(Mindset.OffDuringNis, "introNIS", animHelper, this));
    }

    private void Start() {
        if(facialAnimation != null) {
            // A null DefaultMindset leaves the facial system's own default untouched.
            if(DefaultMindset.Value != null) {
                facialAnimation.DefaultEmotionAnimName = DefaultMindset.Value.Value.Emotion().AnimName();
            }
        }
    }

    private void Update() {
        foreach(FacialAnimationOverride facialAnimationOverride in facialAnimationOverrides) {
            facialAnimationOverride.Update();
        }
    }

    /// <summary>
    /// Maps event name strings to emotions; unknown names, or a missing FacialAnimation, do
    /// nothing.
    /// </summary>
    private void Event(string eventName) {
        if(facialAnimation != null) {
            switch(eventName) {
            case "Star1":
            case "Star2":
            case "Star3":
            case "Combo":
                // Timed emotions last 3 and their handles are dropped, so only that time ends
                // them.
                facialAnimation.Apply(new FacialEmotion(Mindset.HappyAchievement), 3);
                break;
            case "Treasure":
                facialAnimation.Apply(new FacialEmotion(Mindset.HappyFoundTreasure), 3);
                break;
            case "PredatorBiteMissed":
                facialAnimation.Apply(new FacialEmotion(Mindset.ShockedPredatorBite), 3);
                break;
            case "PredatorBaitingComplete":
                facialAnimation.Apply(new FacialEmotion(Mindset.SneakyAfterBaitingPredators), 3);
                break;
            case "StartNis":
                // No time limit here; the emotion stays until EndNis releases nisHandle.
                nisHandle = facialAnimation.Apply(new FacialEmotion(Mindset.NeutralDuringNis));
                break;
            case "EndNis":
                facialAnimation.Release(nisHandle);
                break;
            }
        }
    }

}
