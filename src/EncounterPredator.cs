using UnityEngine;
using GameObjUtil = FenvaVel.Unity.GameObjUtil;
using Debug = FenvaVel.Debug;

//System.Diagnostic.Debug means you need to specifically use FenvaVel.Debug!

[AddComponentMenu( "Encounter/Encounter Predator" )]
[RequireComponent( typeof( FishStats ) )]
public class EncounterPredator : EncounterActor
{
	private FishStats fishStats = null;

	/// <summary>
	/// True when the base says active, or when a predator is not at rest.
	/// </summary>
	public override bool IsActive
	{
		get
		{
			//'Active' means it is both alive and moving (if it can move)
			return base.IsActive || ( fishStats != null && fishStats.IsPredator && !fishStats.IsAtRest );
		}
	}
	

	protected override void Awake()
	{
		base.Awake();
		
		fishStats = GameObjUtil.GetComponent<FishStats>( this );
		if ( fishStats != null )
		{
			// Non-hostile fish lose this component during Awake, so no encounter ever sees them as
			// predators.
			if ( !fishStats.IsHostile ) //He's not a 'enemy' show he shouldn't be an 'EncounterPredator'
			{
				Debug.Error( delegate { return "EncounterPredator is attached to non-predator '" + name + "'; removing!"; } );
				Destroy(this);
			}
		}
		//else let EncounterActor do the logging for us
	}
}
