// Stand-in for the Unity engine: SphereCollider.
namespace UnityEngine
{
	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;

		/// <summary>
		/// World-space sphere: the centre through the transform, the radius by the largest scale axis.
		/// </summary>
		internal EngineSweptSphere EngineShape
		{
			get
			{
				Vector3 c = transform.TransformPoint(center);
				Vector3 s = transform.lossyScale;
				float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
				return new EngineSweptSphere(c, c, r);
			}
		}

		internal override bool EngineRaycast(Vector3 origin, Vector3 direction, float maxDistance, out float distance, out Vector3 normal)
		{
			return EngineGeometry.RaycastSwept(EngineShape, origin, direction, maxDistance, out distance, out normal);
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
