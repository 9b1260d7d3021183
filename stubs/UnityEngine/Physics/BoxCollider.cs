// Stand-in for the Unity engine: BoxCollider.
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		/// <summary>
		/// World-space oriented box: the centre through the transform, axes by its rotation, half
		/// extents by its scale.
		/// </summary>
		internal EngineOrientedBox EngineShape
		{
			get
			{
				Vector3 s = transform.lossyScale;
				Quaternion q = transform.rotation;
				EngineOrientedBox box = new EngineOrientedBox();
				box.center = transform.TransformPoint(center);
				box.axisX = q * Vector3.right;
				box.axisY = q * Vector3.up;
				box.axisZ = q * Vector3.forward;
				box.half = new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)) * 0.5f;
				return box;
			}
		}

		internal override bool EngineRaycast(Vector3 origin, Vector3 direction, float maxDistance, out float distance, out Vector3 normal)
		{
			return EngineShape.Raycast(origin, direction, maxDistance, out distance, out normal);
		}

		internal override void EngineWorldBounds(out Vector3 min, out Vector3 max)
		{
			EngineShape.WorldBounds(out min, out max);
		}

		internal override bool EngineOverlapsSphere(Vector3 position, float r)
		{
			return (EngineShape.ClosestPoint(position) - position).sqrMagnitude <= r * r;
		}
	}
}
