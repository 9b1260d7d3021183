// Stand-in for the Unity engine: Quaternion.
using System;
using System.Globalization;

namespace UnityEngine
{
	/// <summary>
	/// A rotation, in the engine's left-handed convention: a positive angle about an axis turns clockwise when
	/// looking along the axis, so a turn of 90 degrees about up takes forward (+z) to right (+x).
	/// </summary>
	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity
		{
			get { return new Quaternion(0f, 0f, 0f, 1f); }
		}

		/// <summary>
		/// Degrees about x, y and z, each in [0, 360); setting it replaces the rotation with Euler(value).
		/// </summary>
		public Vector3 eulerAngles
		{
			get
			{
				float norm = MathF.Sqrt(x * x + y * y + z * z + w * w);
				if (norm < 1e-12f)
					return Vector3.zero;
				float qx = x / norm, qy = y / norm, qz = z / norm, qw = w / norm;
				// Rows of the rotation matrix needed to read back Y * X * Z.
				float m12 = 2f * (qy * qz - qx * qw);
				float ex, ey, ez;
				if (m12 < -0.999999f || m12 > 0.999999f)
				{
					// Looking straight up or down: the y and z turns share an axis, give it all to y.
					ex = m12 < 0f ? 90f : -90f;
					float m00 = 1f - 2f * (qy * qy + qz * qz);
					float m01 = 2f * (qx * qy - qz * qw);
					ey = MathF.Atan2(m12 < 0f ? m01 : -m01, m00) * Mathf.Rad2Deg;
					ez = 0f;
				}
				else
				{
					ex = MathF.Asin(-m12) * Mathf.Rad2Deg;
					ey = MathF.Atan2(2f * (qx * qz + qy * qw), 1f - 2f * (qx * qx + qy * qy)) * Mathf.Rad2Deg;
					ez = MathF.Atan2(2f * (qx * qy + qz * qw), 1f - 2f * (qx * qx + qz * qz)) * Mathf.Rad2Deg;
				}
				return new Vector3(WrapDegrees(ex), WrapDegrees(ey), WrapDegrees(ez));
			}
			set { this = Euler(value); }
		}

		/// <summary>Turns z degrees about z, then x degrees about x, then y degrees about y.</summary>
		public static Quaternion Euler(float x, float y, float z)
		{
			return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
		}

		public static Quaternion Euler(Vector3 euler)
		{
			return Euler(euler.x, euler.y, euler.z);
		}

		/// <summary>A turn of angle degrees about axis (identity when the axis is zero).</summary>
		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			float mag = axis.magnitude;
			if (mag < 1e-12f)
				return identity;
			float half = angle * Mathf.Deg2Rad * 0.5f;
			float s = MathF.Sin(half) / mag;
			return new Quaternion(axis.x * s, axis.y * s, axis.z * s, MathF.Cos(half));
		}

		public static Quaternion LookRotation(Vector3 forward)
		{
			return LookRotation(forward, Vector3.up);
		}

		/// <summary>
		/// The rotation that takes +z to forward and keeps +y as close to upwards as it can; identity for a zero
		/// forward.
		/// </summary>
		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
		{
			if (forward.sqrMagnitude < 1e-12f)
				return identity;
			Vector3 f = forward.normalized;
			Vector3 r = Vector3.Cross(upwards, f);
			if (r.sqrMagnitude < 1e-12f)
			{
				// Up along forward: turn +z onto forward by the shortest arc.
				Vector3 axis = Vector3.Cross(Vector3.forward, f);
				if (axis.sqrMagnitude < 1e-12f)
					return f.z > 0f ? identity : AngleAxis(180f, Vector3.up);
				return AngleAxis(Vector3.Angle(Vector3.forward, f), axis);
			}
			r = r.normalized;
			Vector3 u = Vector3.Cross(f, r);
			return FromBasis(r, u, f);
		}

		/// <summary>The shortest turn that takes the direction fromDirection to toDirection.</summary>
		public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
		{
			float angle = Vector3.Angle(fromDirection, toDirection);
			if (angle < 1e-4f)
				return identity;
			Vector3 axis = Vector3.Cross(fromDirection, toDirection);
			if (axis.sqrMagnitude < 1e-12f)
			{
				// Opposite directions: half a turn about any axis at right angles to them.
				axis = Vector3.Cross(fromDirection, MathF.Abs(fromDirection.normalized.x) < 0.9f ? Vector3.right : Vector3.up);
			}
			return AngleAxis(angle, axis);
		}

		/// <summary>Spherical interpolation along the shorter arc; t is clamped to [0, 1].</summary>
		public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
		{
			return SlerpUnclamped(a, b, Mathf.Clamp01(t));
		}

		/// <summary>Component interpolation along the shorter arc, normalized; t is clamped to [0, 1].</summary>
		public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
		{
			t = Mathf.Clamp01(t);
			if (Dot(a, b) < 0f)
				b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
			Quaternion q = new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t);
			return Normalize(q);
		}

		/// <summary>Turns from toward to by at most maxDegreesDelta degrees.</summary>
		public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
		{
			float angle = Angle(from, to);
			if (angle == 0f)
				return to;
			return SlerpUnclamped(from, to, MathF.Min(1f, maxDegreesDelta / angle));
		}

		/// <summary>The angle in degrees of the turn between two rotations, 0 to 180; a zero quaternion (a field
		/// never set) counts as identity, as in Slerp.</summary>
		public static float Angle(Quaternion a, Quaternion b)
		{
			float dot = MathF.Min(MathF.Abs(Dot(Normalize(a), Normalize(b))), 1f);
			return dot > 1f - 1e-6f ? 0f : MathF.Acos(dot) * 2f * Mathf.Rad2Deg;
		}

		public static Quaternion Inverse(Quaternion rotation)
		{
			return new Quaternion(-rotation.x, -rotation.y, -rotation.z, rotation.w);
		}

		/// <summary>The rotation rhs followed by lhs.</summary>
		public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
		{
			return new Quaternion(
				lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
				lhs.w * rhs.y - lhs.x * rhs.z + lhs.y * rhs.w + lhs.z * rhs.x,
				lhs.w * rhs.z + lhs.x * rhs.y - lhs.y * rhs.x + lhs.z * rhs.w,
				lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
		}

		/// <summary>The point turned by the rotation.</summary>
		public static Vector3 operator *(Quaternion rotation, Vector3 point)
		{
			float x2 = rotation.x * 2f, y2 = rotation.y * 2f, z2 = rotation.z * 2f;
			float xx = rotation.x * x2, yy = rotation.y * y2, zz = rotation.z * z2;
			float xy = rotation.x * y2, xz = rotation.x * z2, yz = rotation.y * z2;
			float wx = rotation.w * x2, wy = rotation.w * y2, wz = rotation.w * z2;
			return new Vector3(
				(1f - (yy + zz)) * point.x + (xy - wz) * point.y + (xz + wy) * point.z,
				(xy + wz) * point.x + (1f - (xx + zz)) * point.y + (yz - wx) * point.z,
				(xz - wy) * point.x + (yz + wx) * point.y + (1f - (xx + yy)) * point.z);
		}

		public override bool Equals(object other)
		{
			if (!(other is Quaternion))
				return false;
			Quaternion q = (Quaternion)other;
			return x.Equals(q.x) && y.Equals(q.y) && z.Equals(q.z) && w.Equals(q.w);
		}

		public override int GetHashCode()
		{
			return HashCode.Combine(x, y, z, w);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
		}

		static float Dot(Quaternion a, Quaternion b)
		{
			return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
		}

		static Quaternion Normalize(Quaternion q)
		{
			float norm = MathF.Sqrt(Dot(q, q));
			if (norm < 1e-12f)
				return identity;
			return new Quaternion(q.x / norm, q.y / norm, q.z / norm, q.w / norm);
		}

		static float WrapDegrees(float degrees)
		{
			// Adding 0 turns -0 into 0.
			degrees = degrees % 360f + 0f;
			if (degrees < 0f)
				degrees += 360f;
			// -0.00001 % 360 + 360 rounds to 360 in float.
			return degrees >= 360f ? 0f : degrees;
		}

		static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t)
		{
			a = Normalize(a);
			b = Normalize(b);
			float cos = Dot(a, b);
			if (cos < 0f)
			{
				b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
				cos = -cos;
			}
			float wa, wb;
			if (cos > 0.9995f)
			{
				wa = 1f - t;
				wb = t;
			}
			else
			{
				float angle = MathF.Acos(MathF.Min(cos, 1f));
				float sin = MathF.Sin(angle);
				wa = MathF.Sin((1f - t) * angle) / sin;
				wb = MathF.Sin(t * angle) / sin;
			}
			return Normalize(new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb));
		}

		// The rotation whose matrix has the columns right, up and forward (each of length 1, at right angles).
		static Quaternion FromBasis(Vector3 right, Vector3 up, Vector3 forward)
		{
			float m00 = right.x, m10 = right.y, m20 = right.z;
			float m01 = up.x, m11 = up.y, m21 = up.z;
			float m02 = forward.x, m12 = forward.y, m22 = forward.z;
			float trace = m00 + m11 + m22;
			Quaternion q;
			if (trace > 0f)
			{
				float s = MathF.Sqrt(trace + 1f) * 2f;
				q = new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s);
			}
			else if (m00 > m11 && m00 > m22)
			{
				float s = MathF.Sqrt(1f + m00 - m11 - m22) * 2f;
				q = new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
			}
			else if (m11 > m22)
			{
				float s = MathF.Sqrt(1f + m11 - m00 - m22) * 2f;
				q = new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s);
			}
			else
			{
				float s = MathF.Sqrt(1f + m22 - m00 - m11) * 2f;
				q = new Quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s);
			}
			return Normalize(q);
		}
	}
}
