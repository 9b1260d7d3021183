/*
 * Gives each registered hypno responder a spot around this object so that the headings from it to
 * those spots stay apart and the way out is not blocked. A responder keeps its own XY heading
 * unless that heading lies within MinHeadingDiff of a spot already given out, or a raycast along
 * it hits the world layer. In either case FindHypnoHeading searches alternately to both sides,
 * stepping past conflicts and halving the step on each of up to four passes. The spot stays in a
 * dictionary until RemoveHypnoResponder, and HypnoLocation reads it back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenvaVel;
using FenvaVel.Unity;
using FenvaVel.Unity.Math;
using UnityEngine;
using Debug = FenvaVel.Debug;

public class HypnoOrganizer : MonoBehaviour {

    /// <summary>
    /// Smallest gap in degrees kept between spot headings; also the first search step.
    /// </summary>
    public float MinHeadingDiff = 15;
    /// <summary>
    /// Widest turn in degrees from a responder's own heading that the search may try.
    /// </summary>
    public float MaxHeadingAdjustment = 90;

    /// <summary>
    /// Number of search passes; each halves the step, so with MinHeadingDiff 15 the steps are 15,
    /// 7.5, 3.75 and 1.875 degrees.
    /// </summary>
    private const int MaxSearchDepth = 4;

    /// <summary>
    /// Every stored spot's heading counts as used when the next one is placed, so registration
    /// order shapes the result.
    /// </summary>
    private readonly Dictionary<MonoBehaviour, Vector3> locations = new Dictionary<MonoBehaviour, Vector3>();

    public void AddHypnoResponder(MonoBehaviour responder, float hypnoDist) {
        Debug.Assert(!locations.ContainsKey(responder), delegate() {
            return "Responder '" + responder.name + "' is already registered to HypnoOrganizer '" + name + "'!";
        });
        // Dropping an existing entry first keeps a responder's old spot out of the used headings
        // while its new spot is searched.
        locations.Remove(responder);
        locations[responder] = FindHypnoLocation(responder, hypnoDist);
    }

    public void RemoveHypnoResponder(MonoBehaviour responder) {
        FenvaVel.Debug.Assert(locations.ContainsKey(responder), delegate() {
            return "Responder '" + responder.name + "' is not registered to HypnoOrganizer '" + name + "'!";
        });
        locations.Remove(responder);
    }
	
    /// <summary>
    /// An unregistered responder logs an error and gets its own current position; a null one gets
    /// Vector3.zero.
    /// </summary>
    public Vector3 HypnoLocation(MonoBehaviour responder) {
        Debug.Assert(responder != null, "Attempting to find Hypno location for null responder!");
        Vector3 location = Vector3.zero;
        if(responder != null) {
            location = responder.transform.position;
            Vector3 registeredLocation;
            if(!locations.TryGetValue(responder, out registeredLocation)) {
                Debug.Error(delegate() {
                    return "Behaviour '" + responder.name + "' is not registered to HypnoOrganizer '" + name + "'!";
                });
            }
            else {
                location = registeredLocation;
            }
        }
        return location;
    }

    private void Reset() {
        MinHeadingDiff = 15;
        MaxHeadingAdjustment = 90;
    }

    /// <summary>
    /// Blue marks the organizer, yellow each spot and the line to it, and orange the line from a
    /// spot to its responder while that responder still exists.
    /// </summary>
    private void OnDrawGizmos() {
        if(locations.Count > 0) {
            using(new FenvaVel.Unity.Editor.Gizmos.SetColor(Color.blue)) {
                Gizmos.DrawSphere(transform.position, 0.25f);
            }
            using(new FenvaVel.Unity.Editor.Gizmos.SetColor(Color.yellow)) {
                foreach(KeyValuePair<MonoBehaviour, Vector3> location in locations) {
                    Gizmos.DrawLine(transform.position, location.Value);
                    Gizmos.DrawSphere(location.Value, 0.125f);
                    if(location.Key != null) {
                        using(new FenvaVel.Unity.Editor.Gizmos.SetColor(new Color(1, 0.5f, 0))) {
                            Gizmos.DrawLine(location.Value, location.Key.transform.position);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// The spot sits on the chosen heading at hypnoDist, or nearer if the responder is already
    /// closer: hypnoDist 6 with a responder 4 away gives a spot 4 out, at the organizer's z.
    /// </summary>
    private Vector3 FindHypnoLocation(MonoBehaviour responder, float hypnoDist) {
        float heading = FindHypnoHeading(responder, hypnoDist);
        Vector3 locDiff = responder.transform.position - transform.position;
        float dist = Mathf.Min(hypnoDist, locDiff.magnitude);
        return transform.position + (Vector3)Vector.FromPolar(dist, heading);
    }

    /// <summary>
    /// A conflicting heading with its signed DeltaAngle offset; the sign tells which side the
    /// conflict lies on.
    /// </summary>
    private class HeadingTest {
        public readonly float Heading;
        public readonly float HeadingDiff;

        public HeadingTest(float heading, float headingDiff) {
            Heading = heading;
            HeadingDiff = headingDiff;
        }
    }

    /// <summary>
    /// Walks one way from a conflict in fixed steps, within maxHeadingAdjustment of the responder's
    /// heading.
    /// </summary>
    private class AdjustHeading {
        private readonly float maxHeadingAdjustment;
        private readonly float minHeadingDiff;
        private readonly float currentHeading;
        private float testHeading;
        private readonly bool adjustPositive;

        public AdjustHeading(float maxHeadingAdjustment, float minHeadingDiff, float currentHeading, bool adjustPositive, HeadingTest basedOnTest) {
            this.maxHeadingAdjustment = maxHeadingAdjustment;
            this.minHeadingDiff = minHeadingDiff;
            this.currentHeading = currentHeading;
            this.adjustPositive = adjustPositive;
            MovePastTest(basedOnTest);
        }

        public float Heading { get { return testHeading; } }

        /// <summary>
        /// Turns false once the walker has gone further than the allowed adjustment, ending its
        /// side of the search.
        /// </summary>
        public bool IsTestable { get { return Mathf.Abs(Mathf.DeltaAngle(testHeading, currentHeading)) <= maxHeadingAdjustment; } }

        /// <summary>
        /// Among used headings closer than one step, picks the one furthest ahead in the walk's
        /// direction (smallest diff going positive, largest going negative), so one move clears
        /// them all; null if none.
        /// </summary>
        public HeadingTest FindLastUsedHeadingWithinRange(float[] usedHeadings) {
            HeadingTest test = null;
            for(int headingIndex = 0; headingIndex < usedHeadings.Length; ++headingIndex) {
                float diff = Mathf.DeltaAngle(usedHeadings[headingIndex], testHeading);
                // The epsilon lets a heading exactly one step away count as clear.
                if(Mathf.Abs(diff) < minHeadingDiff - Angle.Deg.Epsilon) {
                    if(test == null || (adjustPositive && diff < test.HeadingDiff) || (!adjustPositive && diff > test.HeadingDiff)) {
                        test = new HeadingTest(usedHeadings[headingIndex], diff);
                    }
                }
            }
            return test;
        }

        public void MovePastTest(HeadingTest test) {
            Debug.Assert(test != null, "Attempting to move past null test!");
            // Jumps one step beyond the conflict: a conflict at 20 with step 15 going positive
            // gives 35.
            testHeading = (test != null ? test.Heading : testHeading) + (adjustPositive ? minHeadingDiff : -minHeadingDiff);
        }
    }

    private float FindHypnoHeading(MonoBehaviour responder, float hypnoDist) {
        float currentHeading = Angle.Deg.GetXYHeading(transform.position, responder.transform.position);
        float[] usedHeadings = locations.Values.Select(location => Angle.Deg.GetXYHeading(transform.position, location)).ToArray();
        float? heading = null;
    
        // A conflict is the nearest used heading strictly within MinHeadingDiff; failing that, a
        // blocked raycast makes a conflict at the current heading itself with a positive diff.
        HeadingTest headingTest = FindUsedHeadingWithinDegrees(usedHeadings, currentHeading, MinHeadingDiff);
        if(headingTest == null && !IsValidHeading(currentHeading, hypnoDist)) {
            headingTest = new HeadingTest(currentHeading, MinHeadingDiff);
        }
        if(headingTest == null) {
            heading = currentHeading;
        }
        else {
            // Each pass restarts both walkers from the first conflict with a finer step, so gaps
            // too narrow for a wider step can still be found.
            int depth = 0;
            while(!heading.HasValue && depth < MaxSearchDepth) {
                float testDegStep = MinHeadingDiff / Mathf.Pow(2, depth++);
                AdjustHeading adjustPositive = new AdjustHeading(MaxHeadingAdjustment, testDegStep, currentHeading, true, headingTest);
                AdjustHeading adjustNegative = new AdjustHeading(MaxHeadingAdjustment, testDegStep, currentHeading, false, headingTest);
                // The search starts on the side the current heading already lies on: current 10
                // and used 0 give diff 10, so the positive walker tries 15 first.
                bool adjustByDiffSign = headingTest.HeadingDiff > 0;
                // Walkers take turns; one out of range is skipped but still gives up its turn, and
                // the pass ends when neither is in range.
                while(!heading.HasValue && (adjustPositive.IsTestable || adjustNegative.IsTestable)) {
                    AdjustHeading adjust = adjustByDiffSign ? adjustPositive : adjustNegative;
                    if(adjust.IsTestable) {
                        HeadingTest test = adjust.FindLastUsedHeadingWithinRange(usedHeadings);
                        // A clear neighbourhood with a blocked raycast counts as a conflict at the
                        // test heading, so the walker moves one step on.
                        if(test == null && !IsValidHeading(adjust.Heading, hypnoDist)) {
                            test = new HeadingTest(adjust.Heading, testDegStep);
                        }
                        if(test == null) {
                            heading = adjust.Heading;
                        }
                        else {
                            adjust.MovePastTest(test);
                        }
                    }
                    adjustByDiffSign = !adjustByDiffSign;
                }
            }
        }
        // If every pass fails, the assertion reports it and the responder's own heading is used.
        Debug.Assert(heading.HasValue, "Failed to find valid heading based on current '" + currentHeading + "' and used '" + string.Join(",", Array.ConvertAll(usedHeadings, h => h.ToString())) + "'!");
        Debug.Log(Squid.Channel.Hypno, delegate() {
            return string.Format("Found heading {0} from current heading {1}.", heading ?? currentHeading, currentHeading);
        });
        Debug.Assert(Mathf.Abs(Mathf.DeltaAngle(heading ?? currentHeading, currentHeading)) <= MaxHeadingAdjustment, delegate() {
            return string.Format("Found heading {0} too far from current heading {1} (max={2})!", heading ?? currentHeading, currentHeading, MaxHeadingAdjustment);
        });
        return heading ?? currentHeading;
    }

    /// <summary>
    /// Valid when a ray from the organizer along the heading, hypnoDist long, hits nothing on the
    /// world layer mask.
    /// </summary>
    private bool IsValidHeading(float heading, float hypnoDist) {
        Vector2 dir = Vector.FromPolar(hypnoDist, heading);
        return !Physics.Raycast(transform.position, dir, hypnoDist, (int)Squid.World.Layer.Mask);
    }

    private static HeadingTest FindUsedHeadingWithinDegrees(float[] usedHeadings, float heading, float deltaDegrees) {
        HeadingTest usedHeading = FindClosestUsedHeading(usedHeadings, heading);
        return usedHeading != null && Mathf.Abs(usedHeading.HeadingDiff) < deltaDegrees ? usedHeading : null;
    }

    /// <summary>
    /// Keeps the smallest absolute DeltaAngle, with the earlier heading winning ties; null for an
    /// empty array.
    /// </summary>
    private static HeadingTest FindClosestUsedHeading(float[] usedHeadings, float heading) {
        HeadingTest selectedTest = null;
        for(int headingIndex = 0; headingIndex < usedHeadings.Length; ++headingIndex) {
            float deg = usedHeadings[headingIndex];
            float dist = Mathf.DeltaAngle(deg, heading);
            if(selectedTest == null || Mathf.Abs(dist) < Mathf.Abs(selectedTest.HeadingDiff)) {
                selectedTest = new HeadingTest(deg, dist);
            }
        }
        return selectedTest;
    }
}
