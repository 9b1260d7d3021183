/*
 * Applies a chosen mindset for Time to each SquidEmotionController whose collider enters this
 * trigger volume, and releases it when that collider leaves. Handles are kept per controller in a
 * dictionary so each exit releases the right one.
 */
using System.Collections.Generic;
using FenvaVel;
using FenvaVel.Unity;
using static FenvaVel.Unity.FacialAnimation;
using static FenvaVel.Unity.Types;
using Squid.FacialAnimation;
using UnityEngine;
using Debug = FenvaVel.Debug;

[RequireComponent(typeof(Collider))]
[AddComponentMenu("Emotion/Squid Emotion Trigger")]
public class SquidEmotionTrigger : MonoBehaviour {
    /// <summary>
    /// With no mindset set, entering applies nothing and a later exit only trips the assertion.
    /// </summary>
    public MindsetSavedAsString Mindset = new MindsetSavedAsString();
    public NullableFloat Time = new NullableFloat(5);

    private readonly Dictionary<SquidEmotionController, EmotionHandle> handles = new Dictionary<SquidEmotionController, EmotionHandle>();

    private void Reset() {
        Mindset.Value = Squid.FacialAnimation.Mindset.Neutral;
        Time = 5;
    }

    /// <summary>
    /// These are assertions only; a missing or non-trigger collider is reported, but the component
    /// still runs.
    /// </summary>
    private void Awake() {
        Debug.Assert(collider != null, "No collider for TutorialTrigger '" + name + "'!");
        Debug.Assert(collider == null || collider.isTrigger, "Collider for TutorialTrigger '" + name + "' is not a trigger!");
    }

    private void OnTriggerEnter(Collider collider) {
        SquidEmotionController controller = collider.GetComponent<SquidEmotionController>();
        if(controller != null) {
            if(Mindset.Value != null) {
                // Each controller inside keeps its own handle.
                handles[controller] = controller.Trigger(Mindset.Value.Value, Time);
            }
        }
    }

    private void OnTriggerExit(Collider collider) {
        SquidEmotionController controller = collider.GetComponent<SquidEmotionController>();
        if(controller != null) {
            EmotionHandle handle;
            // TryGetValue leaves handle null for a controller that never got one, so such exits
            // skip the release.
            handles.TryGetValue(controller, out handle);
            Debug.Assert(handle != null, "SquidEmotionController is exiting trigger with no emotion handle!");
            if(handle != null) {
                controller.Release(handle);
                handles.Remove(controller);
            }
        }
    }
}
