/*
 * Counts as active while any renderer under it, gathered once in Awake, is enabled, on an active
 * object and visible to a camera.
 */
using System.Linq;
using UnityEngine;

[AddComponentMenu("Encounter/Encounter Actor")]
public class EncounterActor : MonoBehaviour {
    private Renderer[] renderers;

    public virtual bool IsActive {
        get {
            return renderers.Count(r => r.isVisible && r.enabled && r.gameObject.active) > 0;
        }
    }

    protected virtual void Awake() {
        renderers = GetComponentsInChildren<Renderer>();
    }
}
