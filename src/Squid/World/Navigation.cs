using System;
using System.Collections.Generic;
using System.Linq;
using FenvaVel.Unity.Math;
using static FenvaVel.Unity.Types;
using Squid.Extensions;
using UnityEngine;

namespace Squid.World
{
    public static class Navigation
    {
        /// <summary>
        /// Parameters:
        ///  current - The current position of the asset path finding
        ///  dir - the direction the asset wishes to move
        ///  distance - how long a range the asset requires
        ///  bufferFromContactDist (0-1) - how far away from the point of contact the asset wishes to stop
        /// 
        /// Returns: a Vector3 representing the farthest non-obstructed point among the directions searched.
        /// If the desired direction is obstructed, another nonobstructed path will be found and returned.
        /// This path will be kept until the stored trajectory is cleared.
        /// </summary>
        public static Vector3 FindNonCollideLocation(Vector3 current, Vector3 dir, float distance, float bufferFromContactDist, TimedReference<AvoidTrajectory> currentAvoidDir)
        {
            //locked current avoid direction get data and return.
            if (currentAvoidDir.Reference != null)
            {
                // A locked trajectory skips the tolerance check, so its safe location is returned
                // even when a wall cuts it short. Only clearing the reference brings back the
                // wider search.
                var bestAvoidData = GetAvoidData(current, dir, currentAvoidDir.Reference, distance, bufferFromContactDist);
                return bestAvoidData.SafeLocation;
            }

            //This is the important part!
            //We start with a straight search, if an opening is found, good.  If the straight locations doesn't succeed, our degree tolerance
            // (how close an openeing must be to, for narrow spaces) is decreased and we search further.  This also allows us to get a little
            // farther per call in wider areas, probably at the cost of accuracy.
            var pathsToGoalDictionary = new Dictionary<AvoidDirection, AvoidData>();
            // Enum.GetValues gives widths in ascending order of their values, so the enum's
            // numbering decides which width is tried first. Each pass also adds every narrower
            // direction.
            foreach (SearchWidth width in Enum.GetValues(typeof(SearchWidth)))
            {
                //all avoid directions at or below our width restrictions
                foreach (AvoidDirection avoidDir in ((AvoidDirection[])Enum.GetValues(typeof(AvoidDirection)))
                                                        .Where(avoidDir => avoidDir.Width() <= width))
                {
                    //Add all possibilities for us to find a valid path
                    if (!pathsToGoalDictionary.ContainsKey(avoidDir))
                    {
                        // A direction cast in an earlier pass stays in the dictionary and is not
                        // cast again. It is re-checked against each new, looser tolerance.
                        pathsToGoalDictionary[avoidDir] = GetAvoidData(current, dir, avoidDir.Degrees(), distance,
                                                                       bufferFromContactDist);
                    }
                }
                //ensure we only allow safe results that are greater than our tolerance
                var filtered = pathsToGoalDictionary.Where(kvp => kvp.Value.WithinTolerance(width.Tolerance()) == true);
                //if there exists a safe result - get the farthest safe result
                if (filtered.Count() > 0)
                {
                    //Here we get the farthest reaching non collide direction.  The idea is that we'll head in that direction
                    //from this point on.  So there's a late binding from the desired direction
                    var closestFound = filtered.Aggregate((x, curmax) =>
                            x.Value.GetDistSq(current) > curmax.Value.GetDistSq(current) ? x : curmax);
                    //our estimation of best direction to take in the future are it's assumptions and guesses
                    currentAvoidDir.Reference = closestFound.Key.IsAbsolute()
                                                    ? (AvoidTrajectory)new AvoidTrajectory.Absolute(closestFound.Value.SafeLocation - current)
                                                    : new AvoidTrajectory.Relative(closestFound.Key);

                    // On equal distances the later entry wins. The trajectory is stored before
                    // this return, so the next call skips the search until the reference is
                    // cleared.
                    return closestFound.Value.SafeLocation;
                }
            }
            //Worst case scenario - things are blocked in every direction.  Go nowhere.
            return current;
        }
        
        private static AvoidData GetAvoidData(Vector3 current, Vector3 baseDirection, float offsetDegrees, float distance, float bufferFromContactDist)
        {
            // Rotation is about the Z axis, so the search turns within the XY plane. At zero
            // degrees the direction is used as given.
            Vector3 angleRay = offsetDegrees == 0 ? baseDirection : Quaternion.AngleAxis(offsetDegrees, Vector3.forward) * baseDirection;
            // Dropping depth keeps the ray in the XY plane.
            angleRay.z = 0; //safety code
            var location = current + Vector.Scale(angleRay, distance);

            RaycastHit hit;
            var locDelta = location - current;
            if (Physics.Raycast(current, locDelta, out hit, locDelta.magnitude, Layer.Mask))
            {
                // Step back from the hit toward current by bufferFromContactDist of the gap. For
                // example, a hit 10 units away with a buffer of 0.2 stops 8 units away.
                var safeLocation = hit.point + Vector.Scale(current - hit.point, bufferFromContactDist);
                // Progress is the share of the requested distance reached. For example, 8 / 10 =
                // 0.8, which is later compared with a width's tolerance.
                return new AvoidData(location, safeLocation, (safeLocation - current).magnitude / distance);
            }
            // With no hit the full location is used and progress is 1, so it passes any tolerance
            // up to 1.
            return new AvoidData(location);
        }


        /// <summary>
        /// Same cast as above, but the ray comes from the stored trajectory applied to the current
        /// desired direction instead of an angle offset.
        /// </summary>
        private static AvoidData GetAvoidData(Vector3 current, Vector3 baseDirection, AvoidTrajectory trajectory, float distance, float bufferFromContactDist)
        {
            var location = current + Vector.Scale(trajectory.Get(baseDirection), distance);

            RaycastHit hit;
            var locDelta = location - current;
            if (Physics.Raycast(current, locDelta, out hit, locDelta.magnitude, Layer.Mask))
            {
                var safeLocation = hit.point + Vector.Scale(current - hit.point, bufferFromContactDist);
                return new AvoidData(location, safeLocation, (safeLocation - current).magnitude / distance);
            }
            return new AvoidData(location);
        }

        private struct AvoidData
        {
            private readonly float progress;
            public Vector3 Location { get; private set; }
            public Vector3 SafeLocation { get; private set; }
            /// <summary>
            /// True only when a hit pulled the stop point back from the requested location.
            /// </summary>
            public bool CollisionAdjustment { get { return Location != SafeLocation; } }

            public AvoidData(Vector3 location) : this(location, location, 1f) 
            { }
            public AvoidData(Vector3 location, Vector3 safeLocation, float progress)
                : this()
            {
                Location = location;
                SafeLocation = safeLocation;
                this.progress = progress;
            }

            public bool WithinTolerance(float tolerance)
            {
                // Inclusive, so a path reaching exactly the tolerance is kept.
                return progress >= tolerance;
            }

            public float GetDistSq(Vector3 origin)
            {
                // Squared length is enough for ordering distances.
                return (SafeLocation - origin).sqrMagnitude;
            }
        }
    }
}
