// Stand-in for the Unity engine: Vector4.
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Vector4
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Vector4(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Vector4 zero
		{
			get { return new Vector4(0f, 0f, 0f, 0f); }
		}

		public override bool Equals(object other)
		{
			if (!(other is Vector4))
				return false;
			Vector4 v = (Vector4)other;
			return x.Equals(v.x) && y.Equals(v.y) && z.Equals(v.z) && w.Equals(v.w);
		}

		/// <summary>
		/// Unlike Unity's fixed formula, HashCode.Combine is seeded per process, so hashes differ
		/// between runs.
		/// </summary>
		public override int GetHashCode()
		{
			return HashCode.Combine(x, y, z, w);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
		}
	}
}
