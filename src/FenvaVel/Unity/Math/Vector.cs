using UnityEngine;

namespace FenvaVel.Unity.Math
{
	/// <summary>
	/// Vector helpers. The game plays in the XY plane: "2D" means x and y, "horizontal" means x and z
	/// (y is height).
	/// </summary>
	public static class Vector
	{
		/// <summary>
		/// The direction given the length: e.g. Scale((3, 4, 0), 10) is (6, 8, 0). A direction too
		/// short to have one gives zero.
		/// </summary>
		public static Vector3 Scale(Vector3 direction, float length)
		{
			float magnitude = direction.magnitude;
			if (magnitude <= Constants.Epsilon)
			{
				return Vector3.zero;
			}
			return direction * (length / magnitude);
		}

		/// <summary>
		/// As Scale, in the XY plane only: z is dropped before the direction is taken.
		/// </summary>
		public static Vector3 Scale2D(Vector3 direction, float length)
		{
			return Scale(new Vector3(direction.x, direction.y, 0f), length);
		}

		public static float TwoDMagnitude(Vector3 vector)
		{
			return Mathf.Sqrt(TwoDSqrMagnitude(vector));
		}

		public static float TwoDSqrMagnitude(Vector3 vector)
		{
			return vector.x * vector.x + vector.y * vector.y;
		}

		public static float HorzMagnitude(Vector3 vector)
		{
			return Mathf.Sqrt(vector.x * vector.x + vector.z * vector.z);
		}

		/// <summary>
		/// The point at radius and angle (degrees, counter-clockwise from +x) in the XY plane.
		/// </summary>
		public static Vector2 FromPolar(float radius, float degrees)
		{
			float radians = degrees * Mathf.Deg2Rad;
			return new Vector2(radius * Mathf.Cos(radians), radius * Mathf.Sin(radians));
		}
	}
}
