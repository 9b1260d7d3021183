using UnityEngine;

/// <summary>
/// An idle job a creature does while nothing else claims it, chosen by name from its IdleJobs.
/// </summary>
public abstract class Activity : MonoBehaviour
{
	/// <summary>
	/// Called once a frame while the creature idles.
	/// </summary>
	public abstract void UpdateActive();

	/// <summary>
	/// Whether the creature should swim to Location at Speed; otherwise it holds still.
	/// </summary>
	public abstract bool IsSwimming { get; }

	public abstract Vector3 Location { get; }

	public abstract float Speed { get; }
}
