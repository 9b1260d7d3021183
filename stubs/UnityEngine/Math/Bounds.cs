// Stand-in for the Unity engine: Bounds.
namespace UnityEngine
{
	/// <summary>
	/// An axis-aligned box given by its center and its full size.
	/// </summary>
	public struct Bounds
	{
		public Vector3 center;
		public Vector3 size;

		public Bounds(Vector3 center, Vector3 size)
		{
			this.center = center;
			this.size = size;
		}

		/// <summary>Half the size.</summary>
		public Vector3 extents
		{
			get { return size * 0.5f; }
		}

		public Vector3 max
		{
			get { return center + extents; }
		}

		public override string ToString()
		{
			return "Center: " + center + ", Extents: " + extents;
		}
	}
}
