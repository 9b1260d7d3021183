using UnityEngine;

/// <summary>
/// Base for creatures that move through their rigidbody's velocity. Each call acts on the
/// velocity at once: a null acceleration sets it, otherwise it moves toward the wanted velocity by
/// acceleration × deltaTime. Callers ask again every frame for as long as they want the motion.
/// </summary>
public class Kinetic : MonoBehaviour
{
	/// <summary>
	/// Current velocity of the body
	/// </summary>
	public Vector3 Velocity
	{
		get { return rigidbody.velocity; }
	}

	/// <summary>
	/// Head for a location at no more than a speed, and stop once within a distance of it
	/// </summary>
	/// <param name="location">Location to move to</param>
	/// <param name="speed">Highest speed, in units/sec</param>
	/// <param name="accel">Acceleration toward the wanted velocity (null to set it at once)</param>
	/// <param name="minMoveDist">Distance within which the body stops instead</param>
	public void MoveToLocation(Vector3 location, float speed, float? accel, float minMoveDist)
	{
		Vector3 offset = location - transform.position;
		float distance = offset.magnitude;
		if (distance <= minMoveDist)
		{
			Stop(accel);
			return;
		}

		// No faster than covers the distance in one frame, so the body does not overshoot.
		if (Time.deltaTime > 0f)
			speed = Mathf.Min(speed, distance / Time.deltaTime);
		AccelToVelocity(offset * (speed / distance), accel);
	}

	/// <summary>
	/// Come to rest
	/// </summary>
	/// <param name="accel">Deceleration (null to stop at once)</param>
	public void Stop(float? accel)
	{
		AccelToVelocity(Vector3.zero, accel);
	}

	/// <summary>
	/// Change velocity toward a wanted velocity
	/// </summary>
	/// <param name="velocity">Wanted velocity</param>
	/// <param name="accel">Acceleration (null to set the velocity at once)</param>
	public void AccelToVelocity(Vector3 velocity, float? accel)
	{
		rigidbody.velocity = accel.HasValue ?
			Vector3.MoveTowards(rigidbody.velocity, velocity, accel.Value * Time.deltaTime) : velocity;
	}

	/// <summary>
	/// Add a sudden change of velocity
	/// </summary>
	/// <param name="impulse">Velocity change, in m/s</param>
	public void AddImpulse(Vector3 impulse)
	{
		rigidbody.velocity += impulse;
	}

	protected virtual void Reset()
	{
	}

	protected virtual void Awake()
	{
	}

	protected virtual void Start()
	{
	}

	protected virtual void Update()
	{
	}
}
