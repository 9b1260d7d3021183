// Stand-in for the Unity engine: Collider, the base of the sphere, box and capsule colliders.
namespace UnityEngine
{
	public class Collider : Component
	{
		private bool m_enabled = true;

		public bool isTrigger;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				// Enabled again, the collider enters the physics scene anew: its triggers fire
				// OnTriggerEnter once more, even when it was off within one frame.
				if (value && !m_enabled)
				{
					Physics.EngineForget(this);
				}
				m_enabled = value;
			}
		}

		/// <summary>
		/// The Rigidbody on this object or the nearest parent that has one.
		/// </summary>
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody body = t.GetComponent<Rigidbody>();
					if (body != null)
					{
						return body;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Casts the ray against this collider alone (no layer or trigger filter).
		/// </summary>
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			float hitDistance;
			Vector3 normal;
			if (!EngineRaycast(ray.origin, ray.direction, distance, out hitDistance, out normal))
			{
				return false;
			}
			hitInfo = new RaycastHit(ray.GetPoint(hitDistance), normal, hitDistance, this);
			return true;
		}

		/// <summary>
		/// True when the collider takes part in physics: enabled and on an active object.
		/// </summary>
		internal bool EngineIsLive
		{
			get { return this != null && m_enabled && gameObject != null && gameObject.activeInHierarchy; }
		}

		/// <summary>
		/// Distance along the normalised direction to the first surface point within maxDistance.
		/// A ray that starts inside the shape does not hit it. A bare Collider has no shape.
		/// </summary>
		internal virtual bool EngineRaycast(Vector3 origin, Vector3 direction, float maxDistance, out float distance, out Vector3 normal)
		{
			distance = 0;
			normal = Vector3.zero;
			return false;
		}

		/// <summary>
		/// World-space axis-aligned box around the shape.
		/// </summary>
		internal virtual void EngineWorldBounds(out Vector3 min, out Vector3 max)
		{
			min = max = transform.position;
		}

		/// <summary>
		/// True when a world-space sphere touches the shape.
		/// </summary>
		internal virtual bool EngineOverlapsSphere(Vector3 center, float radius)
		{
			return false;
		}
	}

	/// <summary>
	/// A world-space sphere swept along a segment: the shape of sphere and capsule colliders.
	/// </summary>
	internal struct EngineSweptSphere
	{
		public Vector3 a;
		public Vector3 b;
		public float radius;

		public EngineSweptSphere(Vector3 a, Vector3 b, float radius)
		{
			this.a = a;
			this.b = b;
			this.radius = radius;
		}
	}

	/// <summary>
	/// A world-space oriented box: the shape of box colliders.
	/// </summary>
	internal struct EngineOrientedBox
	{
		public Vector3 center;
		public Vector3 axisX;
		public Vector3 axisY;
		public Vector3 axisZ;
		public Vector3 half;

		public Vector3 Axis(int i)
		{
			return i == 0 ? axisX : (i == 1 ? axisY : axisZ);
		}

		public float Half(int i)
		{
			return i == 0 ? half.x : (i == 1 ? half.y : half.z);
		}

		public Vector3 ToLocal(Vector3 p)
		{
			Vector3 d = p - center;
			return new Vector3(Vector3.Dot(d, axisX), Vector3.Dot(d, axisY), Vector3.Dot(d, axisZ));
		}

		public Vector3 ToWorld(Vector3 local)
		{
			return center + axisX * local.x + axisY * local.y + axisZ * local.z;
		}

		public Vector3 ClosestPoint(Vector3 p)
		{
			Vector3 local = ToLocal(p);
			local.x = Mathf.Clamp(local.x, -half.x, half.x);
			local.y = Mathf.Clamp(local.y, -half.y, half.y);
			local.z = Mathf.Clamp(local.z, -half.z, half.z);
			return ToWorld(local);
		}

		public bool Contains(Vector3 p)
		{
			Vector3 local = ToLocal(p);
			return Mathf.Abs(local.x) <= half.x && Mathf.Abs(local.y) <= half.y && Mathf.Abs(local.z) <= half.z;
		}

		public void WorldBounds(out Vector3 min, out Vector3 max)
		{
			Vector3 ex = Abs(axisX * half.x) + Abs(axisY * half.y) + Abs(axisZ * half.z);
			min = center - ex;
			max = center + ex;
		}

		private static Vector3 Abs(Vector3 v)
		{
			return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z));
		}

		/// <summary>
		/// Slab test of the ray against the box in its own frame. Gives the entering distance and
		/// the face normal; a ray starting inside gives no hit.
		/// </summary>
		public bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, out float distance, out Vector3 normal)
		{
			distance = 0;
			normal = Vector3.zero;
			Vector3 o = ToLocal(origin);
			Vector3 d = new Vector3(Vector3.Dot(direction, axisX), Vector3.Dot(direction, axisY), Vector3.Dot(direction, axisZ));
			float tEnter = float.NegativeInfinity;
			float tExit = float.PositiveInfinity;
			int enterAxis = -1;
			float enterSign = 0;
			for (int i = 0; i < 3; i++)
			{
				float oi = i == 0 ? o.x : (i == 1 ? o.y : o.z);
				float di = i == 0 ? d.x : (i == 1 ? d.y : d.z);
				float h = Half(i);
				if (Mathf.Abs(di) < 1e-8f)
				{
					if (oi < -h || oi > h)
					{
						return false;
					}
					continue;
				}
				float t1 = (-h - oi) / di;
				float t2 = (h - oi) / di;
				float sign = -1;
				if (t1 > t2)
				{
					float tmp = t1;
					t1 = t2;
					t2 = tmp;
					sign = 1;
				}
				if (t1 > tEnter)
				{
					tEnter = t1;
					enterAxis = i;
					enterSign = sign;
				}
				if (t2 < tExit)
				{
					tExit = t2;
				}
				if (tEnter > tExit)
				{
					return false;
				}
			}
			if (enterAxis < 0 || tEnter < 0 || tEnter > maxDistance)
			{
				return false;
			}
			distance = tEnter;
			normal = Axis(enterAxis) * enterSign;
			return true;
		}
	}
}
