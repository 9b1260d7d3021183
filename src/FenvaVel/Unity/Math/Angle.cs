/*
 * Converts angles between degrees and radians, wraps them into one of two ranges, and measures the
 * heading and pitch of direction vectors. Deg methods compute in radians through Rad and convert
 * the result, and every from/to overload measures the direction to - from.
 */
using System;
using UnityEngine;

namespace FenvaVel.Unity.Math
{
    public class Angle
    {
        public class Deg
        {
            /// <summary>
            /// The absolute magnitude of error at/below which we'll consider angles to be equivalent, in degrees
            /// </summary>
            public static float Epsilon = 0.1f;
            public enum Range
            {
                ZeroTo360,
                Neg180To180
            }
            public static float ToRad(float deg)
            {
                return deg * (float)System.Math.PI / 180;
            }

            /// <summary>
            /// Infinity and NaN are rejected because % would turn them into NaN.
            /// </summary>
            public static float Normalize(float angle, Range range)
            {
                if (float.IsInfinity(angle) || float.IsNaN(angle))
                {
                    throw new ArgumentOutOfRangeException("angle", "Invalid angle: cannot normalize " + angle);
                }

                switch (range)
                {
                    case Range.ZeroTo360:
                        // C#'s % keeps the sign of the dividend, leaving a value in (-360, 360),
                        // so the loops finish the wrap: -450 gives -90, then 270.
                        angle %= 360.0f;
                        while (angle >= 360.0f) angle -= 360.0f;
                        while (angle < 0.0f) angle += 360.0f;
                        break;
                    case Range.Neg180To180:
                        // The upper bound is inclusive and the lower exclusive: 540 gives 180 and
                        // stays, while -180 becomes 180.
                        angle %= 360.0f;
                        while (angle > 180.0f) angle -= 360.0f;
                        while (angle <= -180.0f) angle += 360.0f;
                        break;
                    // An unknown range is logged, and the angle is returned unwrapped.
                    default:
                        Debug.Error("Unhandled range: " + range);
                        break;
                }
                return angle;
            }

            public static float GetXYHeading(Vector3 vector)
            {
                // Example: (0, 1, 0) gives Atan2(1, 0) = π/2, so 90 degrees, counted
                // counterclockwise from +X in the XY plane.
                return Rad.ToDeg(Rad.GetXYHeading(vector));
            }
            public static float GetXYHeading(Vector3 from, Vector3 to)
            {
                return GetXYHeading(to - from);
            }
            public static float GetXZHeading(Vector3 vector)
            {
                return Rad.ToDeg(Rad.GetXZHeading(vector));
            }
            public static float GetXZHeading(Vector3 from, Vector3 to)
            {
                return GetXZHeading(to - from);
            }
            public static float GetPitch(Vector3 vector)
            {
                return Rad.ToDeg(Rad.GetPitch(vector));
            }
            public static float GetPitch(Vector3 from, Vector3 to) 
            {
                return GetPitch(to - from);
            }
        }

        public class Rad
        {
            /// <summary>
            /// The absolute magnitude of error at/below which we'll consider angles to be equivalent, in radians
            /// </summary>
            public static float Epsilon = Deg.ToRad(Deg.Epsilon);
            public enum RangeRad
            {
                ZeroTo2PI,
                NegPIToPI
            }
            public static float ToDeg(float rad)
            {
                return rad * 180 / (float)System.Math.PI;
            }

            public static float NormalizeRad(float angle, RangeRad range)
            {
                if (float.IsInfinity(angle) || float.IsNaN(angle))
                {
                    throw new ArgumentOutOfRangeException("angle", "Invalid angle: cannot normalize " + angle);
                }

                switch (range)
                {
                    case RangeRad.ZeroTo2PI:
                        // Same wrapping as Deg.Normalize with 2π and π as bounds; NegPIToPI keeps
                        // π and maps -π to π.
                        angle %= 2 * (float)System.Math.PI;
                        while (angle >= 2 * (float)System.Math.PI) angle -= 2 * (float)System.Math.PI;
                        while (angle < 0.0f) angle += 2 * (float)System.Math.PI;
                        break;
                    case RangeRad.NegPIToPI:
                        angle %= 2 * (float)System.Math.PI;
                        while (angle > (float)System.Math.PI) angle -= 2 * (float)System.Math.PI;
                        while (angle <= -(float)System.Math.PI) angle += 2 * (float)System.Math.PI;
                        break;
                    default:
                        Debug.Error("Unhandled range: " + range);
                        break;
                }
                return angle;
            }

            public static float GetXYHeading(Vector3 vector)
            {
                // Atan2 returns values in [-π, π], with 0 along +X.
                return Mathf.Atan2(vector.y, vector.x);
            }
            public static float GetXYHeading(Vector3 from, Vector3 to)
            {
                return GetXYHeading(to - from);
            }
            public static float GetXZHeading(Vector3 vector)
            {
                // Heading in the XZ plane, counted from +X toward +Z: (0, 0, 1) gives π/2.
                return Mathf.Atan2(vector.z, vector.x);
            }
            public static float GetXZHeading(Vector3 from, Vector3 to)
            {
                return GetXZHeading(to - from);
            }
            public static float GetPitch(Vector3 vector)
            {
                var xz = new Vector2(vector.x, vector.z);
                // y is negated, so pitch is positive when the vector points down: (1, -1, 0) gives
                // 45 degrees and straight up gives -90. A zero vector gives 0.
                return Mathf.Atan2(-vector.y, xz.magnitude);
            }
            public static float GetPitch(Vector3 from, Vector3 to) {
                return GetPitch(to - from);
            }
        }
    }
}
