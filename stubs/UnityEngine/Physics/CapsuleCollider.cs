// Stand-in for the Unity engine: CapsuleCollider.
namespace UnityEngine
{
	public class CapsuleCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2f;
		/// <summary>
		/// The axis the capsule lies along: 0 = X, 1 = Y, 2 = Z.
		/// </summary>
		public int direction = 1;

		/// <summary>
		/// World-space capsule: a segment along the chosen axis with hemispherical ends. The radius
		/// scales by the larger of the two other axes, the height by the chosen axis.
		/// </summary>
		internal EngineSweptSphere EngineShape
		{
			get
			{
				Vector3 c = transform.TransformPoint(center);
				Vector3 s = transform.lossyScale;
				float sx = Mathf.Abs(s.x);
				float sy = Mathf.Abs(s.y);
				float sz = Mathf.Abs(s.z);
				Vector3 localAxis;
				float axisScale;
				float radiusScale;
				if (direction == 0)
				{
					localAxis = Vector3.right;
					axisScale = sx;
					radiusScale = Mathf.Max(sy, sz);
				}
				else if (direction == 2)
				{
					localAxis = Vector3.forward;
					axisScale = sz;
					radiusScale = Mathf.Max(sx, sy);
				}
				else
				{
					localAxis = Vector3.up;
					axisScale = sy;
					radiusScale = Mathf.Max(sx, sz);
				}
				float r = radius * radiusScale;
				float halfSegment = Mathf.Max(0f, height * axisScale * 0.5f - r);
				Vector3 axis = transform.rotation * localAxis;
				return new EngineSweptSphere(c - axis * halfSegment, c + axis * halfSegment, r);
			}
		}

		internal override bool EngineRaycast(Vector3 origin, Vector3 dir, float maxDistance, out float distance, out Vector3 normal)
		{
			return EngineGeometry.RaycastSwept(EngineShape, origin, dir, maxDistance, out distance, out normal);
		}

		internal override void EngineWorldBounds(out Vector3 min, out Vector3 max)
		{
			EngineGeometry.SweptBounds(EngineShape, out min, out max);
		}

		internal override bool EngineOverlapsSphere(Vector3 position, float r)
		{
			return EngineGeometry.SweptOverlapsSphere(EngineShape, position, r);
		}
	}
}
