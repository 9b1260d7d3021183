// Stand-in for the Unity engine: RaycastHit.
namespace UnityEngine
{
	public struct RaycastHit
	{
		private Vector3 m_point;
		private Vector3 m_normal;
		private float m_distance;
		private Collider m_collider;

		internal RaycastHit(Vector3 point, Vector3 normal, float distance, Collider collider)
		{
			m_point = point;
			m_normal = normal;
			m_distance = distance;
			m_collider = collider;
		}

		public Vector3 point
		{
			get { return m_point; }
			set { m_point = value; }
		}

		public Vector3 normal
		{
			get { return m_normal; }
			set { m_normal = value; }
		}

		public float distance
		{
			get { return m_distance; }
			set { m_distance = value; }
		}

		public Collider collider
		{
			get { return m_collider; }
		}

		public Transform transform
		{
			// Gives the collider's transform; Unity prefers the attached Rigidbody's transform
			// when there is one.
			get { return m_collider != null ? m_collider.transform : null; }
		}

		public Rigidbody rigidbody
		{
			get { return m_collider != null ? m_collider.attachedRigidbody : null; }
		}
	}
}
