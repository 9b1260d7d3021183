using UnityEngine;

/// <summary>
/// An Association that responds to an effect while within Radius of the effect's agent (see
/// Squid.Effect.Group): EffectStart when it comes within range, EffectEnd when it leaves or the
/// effect ends.
/// </summary>
public abstract class AssociationResponder : Association
{
	public float Radius = 12;

	protected AssociationResponder()
	{
	}

	protected virtual void Reset()
	{
		Radius = 12;
	}

	public abstract void EffectStart(object payload);

	public abstract void EffectEnd(object payload);
}
