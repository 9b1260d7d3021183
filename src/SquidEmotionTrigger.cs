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
    /// Empty by default, in which case entering does nothing.
    /// </summary>
    public MindsetSavedAsString Mindset = new MindsetSavedAsString();
    public NullableFloat Time = new NullableFloat(5);

    private EmotionHandle handle;

    private void Reset() {
        Mindset.Value = Squid.FacialAnimation.Mindset.Neutral;
        Time = 5;
    }

    private void Awake() {
        bool isTrigger = true;
        Debug.Assert(collider != null, "No collider for TutorialTrigger '" + name + "'!");
        Debug.Assert(collider == null || collider.isTrigger == isTrigger, "Collider for TutorialTrigger '" + name + "' is not a trigger!");
    }

    private void OnTriggerEnter(Collider collider) {
        SquidEmotionController controller = collider.GetComponent<SquidEmotionController>();
        if(controller != null) {
            if(Mindset.Value != null) {
                // Only one handle is stored, so a second controller entering overwrites the first
                // one's handle.
                handle = controller.Trigger(Mindset.Value.Value, Time);
            }
        }
    }

    private void OnTriggerExit(Collider collider) {
        SquidEmotionController controller = collider.GetComponent<SquidEmotionController>();
        if(controller != null) {
            Debug.Assert(handle != null, "SquidEmotionController is exiting trigger with no emotion handle!");
            if(handle != null) {
                controller.Release(handle);
                handle = null;
            }
        }
    }
}
