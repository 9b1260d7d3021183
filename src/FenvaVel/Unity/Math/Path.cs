/*
 * Builds a vertical parabolic arc between two points and samples it by a parameter from 0 to 1.
 * The constructor picks a peak point and fits y = a·x² + b·x in the vertical plane through start
 * and end, with x the horizontal distance from start and y the height above it;
 * GetParametrizedLocation evaluates that curve back in world space.
 */
using UnityEngine;

namespace FenvaVel.Unity.Math
{
    public static class Path
    {
        public class Parabola
        {
            private readonly Vector3 start;
            private readonly Vector3 end;
            private readonly float a;
            private readonly float b;

            public Parabola(Vector3 start, Vector3 end, float standardHeight, float minHeight)
            {
                this.start = start;
                this.end = end;

                Debug.Log(Channel.Math, "Creating parabolic path from " + start + " to " + end);

                // The peak sits standardHeight above the lower endpoint, but at least minHeight
                // above the higher one.
                float peekHeight = Mathf.Min(start.y, end.y) + standardHeight;
                peekHeight = Mathf.Max(peekHeight, Mathf.Max(start.y, end.y) + minHeight);

                var heightRange = peekHeight - start.y;
                if (heightRange < minHeight)
                {
                    Debug.Warning(string.Format("Invalid parabola initialization: peek height does not exceed " +
                        "start height by enough: {0} vs. {1}!", peekHeight, start.y));
                }
                var endHeightRange = peekHeight - end.y;
                if (endHeightRange < minHeight)
                {
                    Debug.Warning(string.Format("Invalid parabola initialization: peek height does not exceed " +
                        "end height by enough: {0} vs. {1}!", peekHeight, end.y));
                }

                // The peak's horizontal position is proportional to the climb from start against
                // the total climb plus descent.
                float horzPeekPct = heightRange / (heightRange + endHeightRange);
                float totalHorz = Vector.HorzMagnitude(end - start);
                var relPeek = new Vector2(horzPeekPct * totalHorz, peekHeight - start.y);
                var relEnd = new Vector2(totalHorz, end.y - start.y);
                Debug.Log(Channel.Math, "Parabolic peek relative to start: " + relPeek);
                Debug.Log(Channel.Math, "Parabolic end relative to start: " + relEnd);

                // Fits the curve through relPeek and relEnd; start is the origin. Example: start
                // height 0, end height 2, standardHeight 3, minHeight 1, horizontal distance 8:
                // peak 3, relPeek (6, 3), relEnd (8, 2), a = -0.125, b = 1.25. The curve passes
                // through (6, 3), while its vertex is at x 5, height 3.125.
                a = ((relPeek.x * relEnd.y) - (relEnd.x * relPeek.y)) / (relPeek.x * relEnd.x * (relEnd.x - relPeek.x));
                b = (relPeek.y - a * relPeek.x * relPeek.x) / relPeek.x;
            }

            public Vector3 GetParametrizedLocation(float t)
            {
                Debug.Assert(t >= 0f && t <= 1f, "Invalid parameter (0 <= t <= 1): " + t);

                // t is clamped after the assertion, so out-of-range values land on the endpoints;
                // t scales horizontal distance, not arc length, so t 0.5 in the example gives x 4,
                // height 3.
                t = Mathf.Clamp01(t);
                var relEnd = new Vector3(end.x - start.x, 0, end.z - start.z);
                var relX = t * relEnd.magnitude;
                float relY = a * relX * relX + b * relX;
                return start + relX * relEnd.normalized + relY * Vector3.up;
            }
        }
    }
}
