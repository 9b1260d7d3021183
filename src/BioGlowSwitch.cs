/*
 * Trigger zone that turns on bio-glow at this zone's BioIntensity for any object with a
 * BioGlowTracker while it stays inside, and clears the glow when that object leaves.
 */
using UnityEngine;
using HashTable = System.Collections.Hashtable;

using Gameplay;

public class BioGlowSwitch : MonoBehaviour {
  public float BioIntensity = 5f;

  void Start() {
  }

  void Update() {
  }
  
  void OnTriggerEnter(Collider coll) {
    var bioGlowTracker = coll.gameObject.GetComponent<BioGlowTracker>();
    if (bioGlowTracker != null) {
      bioGlowTracker.SetBioGlow(BioIntensity);
    }
  }
 
  void OnTriggerExit(Collider coll) {
    var bioGlowTracker = coll.gameObject.GetComponent<BioGlowTracker>();
    if (bioGlowTracker != null) {
      bioGlowTracker.ClearBioGlow();
    }
  }
}
