// Stand-in for the Unity engine: Rigidbody (moved by Physics.EngineStep; no contacts, no gravity).
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public Vector3 velocity = Vector3.zero;
		public float mass = 1f;
		public float drag = 0f;
		public bool isKinematic;

		// Velocity change waiting for the next physics step, from AddForce.
		private Vector3 m_pendingAcceleration = Vector3.zero;
		private Vector3 m_pendingVelocityChange = Vector3.zero;

		public Quaternion rotation
		{
			get { return transform.rotation; }
			set { transform.rotation = value; }
		}

		public void AddForce(Vector3 force)
		{
			AddForce(force, ForceMode.Force);
		}

		public void AddForce(Vector3 force, ForceMode mode)
		{
			float invMass = mass > 0f ? 1f / mass : 0f;
			switch (mode)
			{
				case ForceMode.Force:
					m_pendingAcceleration += force * invMass;
					break;
				case ForceMode.Acceleration:
					m_pendingAcceleration += force;
					break;
				case ForceMode.Impulse:
					m_pendingVelocityChange += force * invMass;
					break;
				case ForceMode.VelocityChange:
					m_pendingVelocityChange += force;
					break;
			}
		}

		/// <summary>
		/// Bodies never sleep here, so there is nothing to wake.
		/// </summary>
		public void WakeUp()
		{
		}

		/// <summary>
		/// One physics step: forces from AddForce change the velocity, drag slows it, and the
		/// velocity moves the transform. A kinematic body only drops its forces.
		/// </summary>
		internal void EngineStep(float dt)
		{
			if (!isKinematic)
			{
				velocity += m_pendingAcceleration * dt + m_pendingVelocityChange;
				if (drag > 0f)
				{
					velocity *= 1f / (1f + drag * dt);
				}
				if (velocity != Vector3.zero)
				{
					transform.position += velocity * dt;
				}
			}
			m_pendingAcceleration = Vector3.zero;
			m_pendingVelocityChange = Vector3.zero;
		}
	}
}
