/*
 * Camouflage zone for the player squid. Objects with SquidMove that enter it get the zone's color,
 * pearl and rim settings through their CamouflageTracker, and the glow on every renderer under
 * this spot's parent is switched off until they leave. Those renderers are gathered once, in
 * Start.
 */
using UnityEngine;
using HashTable = System.Collections.Hashtable;

using Gameplay;

public class CamouflageSpot : MonoBehaviour {
  public Color Color;

  public float PearlIntensity = 0.2f;
  public float RimIntensity = 0.9f;
  public float RimPower = 0.7f;

  Renderer[] CamoRendererList;

  void Start() {
    // Without a parent the list stays null, so both glow toggles do nothing.
    if (transform.parent != null) {
      CamoRendererList = transform.parent.gameObject.GetComponentsInChildren<Renderer>();
    }
  }

  void Update() {
  }

  void DisableGlow() {
    if (CamoRendererList != null) {
      foreach (Renderer render in CamoRendererList) {
        // Renderers whose shader lacks _GlowIntensity are skipped.
        if (render.material.HasProperty("_GlowIntensity")) {
          render.material.SetFloat("_GlowIntensity", 0);
        }
      }
    }
  }

  void EnableGlow() {
    if (CamoRendererList != null) {
      foreach (Renderer render in CamoRendererList) {
        // Every renderer that lost its glow on enter gets it back on exit.
        if (render.material.HasProperty("_GlowIntensity")) {
          render.material.SetFloat("_GlowIntensity", 1);
        }
      }
    }
  }

  void OnTriggerEnter(Collider coll) {
    // Objects without SquidMove are ignored, even if they carry a tracker.
    if (coll.gameObject.GetComponent<SquidMove>() == null) {
      return;
    }
    var camouflageTracker = coll.gameObject.GetComponent<CamouflageTracker>();
    if (camouflageTracker != null) {
      camouflageTracker.SetCamouflaged(Color, PearlIntensity, RimIntensity, RimPower);
      DisableGlow();
    }
  }

  void OnTriggerExit(Collider coll) {
    if (coll.gameObject.GetComponent<SquidMove>() == null) {
      return;
    }
    var camouflageTracker = coll.gameObject.GetComponent<CamouflageTracker>();
    if (camouflageTracker != null) {
      camouflageTracker.ClearCamouflaged();
      EnableGlow();
    }
  }
}
