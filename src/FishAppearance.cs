/*
 * Each frame, while GlowWhenMoving is on and an Appearance is found, sets its SwimGlow to true
 * when the sibling Fish is in Active orientation and to null otherwise.
 */
using UnityEngine;

[RequireComponent(typeof(Fish)), AddComponentMenu("Creatures/FishAppearance")]
public class FishAppearance : MonoBehaviour
{
    public bool GlowWhenMoving = true;
    private Fish fish;
    private FenvaVel.Unity.GameObjUtil.TreeComponentMonitor<Appearance,
        SkinnedMeshRenderer> appearance;

    public Appearance Appearance { get { return appearance.Get(); } }

    void Reset()
    {
        GlowWhenMoving = true;
    }
    
    void Awake()
    {
        fish = FenvaVel.Unity.GameObjUtil.GetComponent<Fish>(this);
        appearance = new FenvaVel.Unity.GameObjUtil.TreeComponentMonitor<Appearance,
            SkinnedMeshRenderer>(this);
    }

    void Update()
    {
        // Other orientations pass null, not false, to SwimGlow.
        if (GlowWhenMoving && appearance.Get() != null)
            appearance.Get().SwimGlow = (FenvaVel.Unity.Types.NullableBool)(
                fish.Orientation == Squid.Creature.Orientation.Active ? (bool?)true : null);
    }
}
