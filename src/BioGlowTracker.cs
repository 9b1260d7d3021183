/*
 * Keeps a bio-glow flag for its object and pushes the glow intensity onto an Appearance component,
 * which it reaches through a monitor that is built in Awake.
 */
using UnityEngine;

using Gameplay;

using FenvaVel.InfoUtil;
using FenvaVel.Unity;
using HT = FenvaVel.Unity.Types;


using FenvaVel.Common;
using FenvaVel.Unity.Bridges;

public class BioGlowTracker : MonoBehaviour {
  public bool m_isBioGlow;

  GameObjUtil.TreeComponentMonitor<Appearance, SkinnedMeshRenderer> appearance;

  public void ClearBioGlow() {
    m_isBioGlow = false;
    // Appearance may be missing, and the flag is still updated then, so IsBioGlow answers even
    // without one.
    if (appearance.Get() != null) {
      appearance.Get().BioIntensity = 0f;
    }
  }
  
  public void SetBioGlow(float BioIntensity) {
    m_isBioGlow = true;
    if (appearance.Get() != null) {
      appearance.Get().BioIntensity = BioIntensity;
    }
  }

  public bool IsBioGlow() {
    return m_isBioGlow;
  }
  
  void Awake() {
    appearance = new GameObjUtil.TreeComponentMonitor<Appearance, SkinnedMeshRenderer>(this);
  }
}
