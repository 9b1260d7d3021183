// Stand-in for the Unity engine: the shape tests behind Physics queries and trigger overlaps.
namespace UnityEngine
{
	internal static class EngineGeometry
	{
		private const float Epsilon = 1e-8f;

		public static Vector3 ClosestPointOnSegment(Vector3 a, Vector3 b, Vector3 p)
		{
			Vector3 ab = b - a;
			float lengthSq = ab.sqrMagnitude;
			if (lengthSq <= Epsilon)
			{
				return a;
			}
			return a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / lengthSq);
		}

		/// <summary>
		/// Squared distance between the closest points of two segments.
		/// </summary>
		public static float SegmentSegmentDistanceSq(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2)
		{
			Vector3 d1 = q1 - p1;
			Vector3 d2 = q2 - p2;
			Vector3 r = p1 - p2;
			float a = Vector3.Dot(d1, d1);
			float e = Vector3.Dot(d2, d2);
			float f = Vector3.Dot(d2, r);
			float s;
			float t;
			if (a <= Epsilon && e <= Epsilon)
			{
				s = 0;
				t = 0;
			}
			else if (a <= Epsilon)
			{
				s = 0;
				t = Mathf.Clamp01(f / e);
			}
			else
			{
				float c = Vector3.Dot(d1, r);
				if (e <= Epsilon)
				{
					t = 0;
					s = Mathf.Clamp01(-c / a);
				}
				else
				{
					float b = Vector3.Dot(d1, d2);
					float denom = a * e - b * b;
					s = denom > Epsilon ? Mathf.Clamp01((b * f - c * e) / denom) : 0;
					t = (b * s + f) / e;
					if (t < 0)
					{
						t = 0;
						s = Mathf.Clamp01(-c / a);
					}
					else if (t > 1)
					{
						t = 1;
						s = Mathf.Clamp01((b - c) / a);
					}
				}
			}
			return ((p1 + d1 * s) - (p2 + d2 * t)).sqrMagnitude;
		}

		public static void SweptBounds(EngineSweptSphere shape, out Vector3 min, out Vector3 max)
		{
			Vector3 r = new Vector3(shape.radius, shape.radius, shape.radius);
			min = new Vector3(Mathf.Min(shape.a.x, shape.b.x), Mathf.Min(shape.a.y, shape.b.y), Mathf.Min(shape.a.z, shape.b.z)) - r;
			max = new Vector3(Mathf.Max(shape.a.x, shape.b.x), Mathf.Max(shape.a.y, shape.b.y), Mathf.Max(shape.a.z, shape.b.z)) + r;
		}

		public static bool SweptOverlapsSphere(EngineSweptSphere shape, Vector3 center, float radius)
		{
			float reach = shape.radius + radius;
			return (ClosestPointOnSegment(shape.a, shape.b, center) - center).sqrMagnitude <= reach * reach;
		}

		/// <summary>
		/// First entry of a ray into a sphere swept along a segment (a sphere when the segment is a
		/// point). A ray starting inside gives no hit.
		/// </summary>
		public static bool RaycastSwept(EngineSweptSphere shape, Vector3 origin, Vector3 direction, float maxDistance, out float distance, out Vector3 normal)
		{
			distance = 0;
			normal = Vector3.zero;
			float r = shape.radius;
			if ((ClosestPointOnSegment(shape.a, shape.b, origin) - origin).sqrMagnitude <= r * r)
			{
				return false;
			}
			float best = float.PositiveInfinity;
			Vector3 bestNormal = Vector3.zero;
			float t;
			if (RaycastSphere(shape.a, r, origin, direction, out t) && t < best)
			{
				best = t;
				bestNormal = origin + direction * t - shape.a;
			}
			if (RaycastSphere(shape.b, r, origin, direction, out t) && t < best)
			{
				best = t;
				bestNormal = origin + direction * t - shape.b;
			}
			Vector3 axis = shape.b - shape.a;
			float length = axis.magnitude;
			if (length > Epsilon)
			{
				Vector3 u = axis / length;
				Vector3 m = origin - shape.a;
				Vector3 dPerp = direction - u * Vector3.Dot(direction, u);
				Vector3 mPerp = m - u * Vector3.Dot(m, u);
				float qa = Vector3.Dot(dPerp, dPerp);
				float qb = 2 * Vector3.Dot(mPerp, dPerp);
				float qc = Vector3.Dot(mPerp, mPerp) - r * r;
				float disc = qb * qb - 4 * qa * qc;
				if (qa > Epsilon && disc >= 0)
				{
					t = (-qb - Mathf.Sqrt(disc)) / (2 * qa);
					if (t >= 0 && t < best)
					{
						float along = Vector3.Dot(m + direction * t, u);
						if (along >= 0 && along <= length)
						{
							best = t;
							bestNormal = mPerp + dPerp * t;
						}
					}
				}
			}
			if (best > maxDistance)
			{
				return false;
			}
			distance = best;
			normal = bestNormal.normalized;
			return true;
		}

		private static bool RaycastSphere(Vector3 center, float radius, Vector3 origin, Vector3 direction, out float t)
		{
			t = 0;
			Vector3 m = origin - center;
			float b = Vector3.Dot(m, direction);
			float c = Vector3.Dot(m, m) - radius * radius;
			if (c > 0 && b > 0)
			{
				return false;
			}
			float disc = b * b - c;
			if (disc < 0)
			{
				return false;
			}
			t = Mathf.Max(0f, -b - Mathf.Sqrt(disc));
			return true;
		}

		/// <summary>
		/// Squared distance between a segment and a solid box: zero when the segment touches the
		/// box, otherwise found by alternating projection between the two convex shapes.
		/// </summary>
		public static float SegmentBoxDistanceSq(Vector3 a, Vector3 b, EngineOrientedBox box)
		{
			if (box.Contains(a) || box.Contains(b))
			{
				return 0;
			}
			Vector3 ab = b - a;
			float length = ab.magnitude;
			float hitDistance;
			Vector3 hitNormal;
			if (length > Epsilon && box.Raycast(a, ab / length, length, out hitDistance, out hitNormal))
			{
				return 0;
			}
			Vector3 p = ClosestPointOnSegment(a, b, box.center);
			float best = float.PositiveInfinity;
			// The result is the smallest distance found over 16 rounds of alternating
			// closest-point steps between the segment and the box, so it can sit a little above
			// the true segment-box distance, and a capsule or sphere that only just reaches a box
			// can then count as apart; Unity's own capsule-box and sphere-box overlap tests have
			// no such fixed round limit.
			for (int i = 0; i < 16; i++)
			{
				Vector3 q = box.ClosestPoint(p);
				float d = (q - p).sqrMagnitude;
				if (d < best)
				{
					best = d;
				}
				p = ClosestPointOnSegment(a, b, q);
			}
			return best;
		}

		/// <summary>
		/// Separating-axis test of two oriented boxes.
		/// </summary>
		public static bool BoxesOverlap(EngineOrientedBox x, EngineOrientedBox y)
		{
			Vector3 between = y.center - x.center;
			for (int i = 0; i < 3; i++)
			{
				if (Separates(x.Axis(i), x, y, between) || Separates(y.Axis(i), x, y, between))
				{
					return false;
				}
			}
			for (int i = 0; i < 3; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					Vector3 axis = Vector3.Cross(x.Axis(i), y.Axis(j));
					if (axis.sqrMagnitude > 1e-6f && Separates(axis, x, y, between))
					{
						return false;
					}
				}
			}
			return true;
		}

		private static bool Separates(Vector3 axis, EngineOrientedBox x, EngineOrientedBox y, Vector3 between)
		{
			float rx = 0;
			float ry = 0;
			for (int i = 0; i < 3; i++)
			{
				rx += Mathf.Abs(Vector3.Dot(x.Axis(i), axis)) * x.Half(i);
				ry += Mathf.Abs(Vector3.Dot(y.Axis(i), axis)) * y.Half(i);
			}
			return Mathf.Abs(Vector3.Dot(between, axis)) > rx + ry;
		}

		/// <summary>
		/// Whether two colliders' shapes touch (sphere and capsule as swept spheres, box as an
		/// oriented box). A bare Collider has no shape and touches nothing.
		/// </summary>
		public static bool Overlap(Collider x, Collider y)
		{
			EngineSweptSphere sx;
			EngineSweptSphere sy;
			bool xSwept = TrySwept(x, out sx);
			bool ySwept = TrySwept(y, out sy);
			BoxCollider bx = x as BoxCollider;
			BoxCollider by = y as BoxCollider;
			if (xSwept && ySwept)
			{
				float reach = sx.radius + sy.radius;
				return SegmentSegmentDistanceSq(sx.a, sx.b, sy.a, sy.b) <= reach * reach;
			}
			if (xSwept && by != null)
			{
				return SegmentBoxDistanceSq(sx.a, sx.b, by.EngineShape) <= sx.radius * sx.radius;
			}
			if (ySwept && bx != null)
			{
				return SegmentBoxDistanceSq(sy.a, sy.b, bx.EngineShape) <= sy.radius * sy.radius;
			}
			if (bx != null && by != null)
			{
				return BoxesOverlap(bx.EngineShape, by.EngineShape);
			}
			return false;
		}

		private static bool TrySwept(Collider c, out EngineSweptSphere shape)
		{
			SphereCollider sphere = c as SphereCollider;
			if (sphere != null)
			{
				shape = sphere.EngineShape;
				return true;
			}
			CapsuleCollider capsule = c as CapsuleCollider;
			if (capsule != null)
			{
				shape = capsule.EngineShape;
				return true;
			}
			shape = new EngineSweptSphere();
			return false;
		}
	}
}
