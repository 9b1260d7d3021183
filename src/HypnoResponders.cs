/*
 * Passes hypnosis effects to FishStats: the hypnotist given to EffectStart or EffectEnd must be a
 * HypnoOrganizer, and the responder hands it to the FishStats on the same object, fetched once in
 * Awake. Starting a trance also needs MetaGame.EnabledHypnosis, while the unlurk form passes its
 * swim speed and start radius.
 */
using FenvaVel.Unity;
using UnityEngine;
using Debug = FenvaVel.Debug;

/// <summary>
/// FishStats is required on the object so Awake finds it; neither subclass adds an Awake of its
/// own.
/// </summary>
[RequireComponent(typeof(FishStats))]
public abstract class HypnoResponder : AssociationResponder {
    protected FishStats fishStats;

    protected HypnoResponder() { }

    private void Awake() {
        fishStats = GameObjUtil.GetComponent<FishStats>(this);
    }

}

[AddComponentMenu("Creatures/HypnoTrance")]
public class HypnoTrance : HypnoResponder {

    public HypnoTrance() { }

    public override void EffectStart(object hypnotist) {
        HypnoOrganizer organizer = hypnotist as HypnoOrganizer;
        Debug.Assert(organizer != null, "EffectStart parameter is not a HypnoOrganizer!");
        if(fishStats != null && organizer != null && MetaGame.EnabledHypnosis ) {
            fishStats.StartHypnoTrance(organizer);
        }
    }

    /// <summary>
    /// Ending does not check EnabledHypnosis, so a trance is ended even with that flag off.
    /// </summary>
    public override void EffectEnd(object hypnotist) {
        HypnoOrganizer organizer = hypnotist as HypnoOrganizer;
        Debug.Assert(organizer != null, "EffectEnd parameter is not a HypnoOrganizer!");
        if(fishStats != null && organizer != null) {
            fishStats.EndHypno(organizer);
        }
    }

}

[AddComponentMenu("Creatures/HypnoUnlurk")]
public class HypnoUnlurk : HypnoResponder {

    public float SwimSpeed = 4;
    public float StartUnlurkRadius = 8;

    public HypnoUnlurk() { }

    /// <summary>
    /// An editor reset also sets the inherited Radius to 24.
    /// </summary>
    protected override void Reset() {
        base.Reset();
        Radius = 24;
        SwimSpeed = 4;
        StartUnlurkRadius = 8;
    }

    public override void EffectStart(object hypnotist) {
        HypnoOrganizer organizer = hypnotist as HypnoOrganizer;
        Debug.Assert(organizer != null, "EffectStart parameter is not a HypnoOrganizer!");
        if(fishStats != null && organizer != null) {
            fishStats.StartHypnoUnlurk(organizer, SwimSpeed, StartUnlurkRadius);
        }
    }

    public override void EffectEnd(object hypnotist) {
        HypnoOrganizer organizer = hypnotist as HypnoOrganizer;
        Debug.Assert(organizer != null, "EffectEnd parameter is not a HypnoOrganizer!");
        if(fishStats != null && organizer != null) {
            fishStats.EndHypno(organizer);
        }
    }

}
