/*
 * Guides a hider from a HideNode's beacon to its core in sections. Section 0 is the beacon, 1 is
 * halfway, 2 is the core, and 3 is a random point within CoreRadius of the core. At random 0.1–0.2
 * s intervals, GetHideLocation tries to move one section inward and GetReturnLocation tries to
 * move one section outward. A step is taken only if the hider can see the new point or, for
 * section 3, is already inside the core radius. Both calls return a location that moves toward the
 * current section point, so one usher holds one hider's progress and should not be shared.
 */
using System;
using FenvaVel.Unity.Math;
using UnityEngine;

namespace Squid.World
{
    
    public class HideNodeUsher
    {
        // constants

        private const float         RecalcTimeMin = 0.1f;
        private const float         RecalcTimeMax = 0.2f;
        /// <summary>
        /// With 2, sections 0 to 2 lie on the beacon-to-core line and section 3 is the point inside
        /// the core.
        /// </summary>
        private const int           BeaconToCoreSectionNum = 2;

        // readonly
        private readonly HideNode   hideNode;
        /// <summary>
        /// Half the beacon-to-core distance, so one section's length; measured once, so later node
        /// moves do not change it.
        /// </summary>
        private readonly float      sectionLength;
        /// <summary>
        /// A random radius up to CoreRadius and a random angle from 0 to 360 are passed to
        /// Vector.FromPolar, which places this usher's own spot near the core.
        /// </summary>
        private readonly Vector3    hideNodeOffset;

        // variables
        private float               recalcTime;
        /// <summary>
        /// Starts at 0, the beacon.
        /// </summary>
        private int                 beaconToCoreSection;
        /// <summary>
        /// Null until the first move, which then snaps straight to the section point.
        /// </summary>
        private Vector3?            hideLocation;

        // ctors

        public HideNodeUsher(HideNode hideNode)
        {
            this.hideNode       = hideNode;
            this.sectionLength  = (this.hideNode.BeaconLocation-this.hideNode.CoreLocation).magnitude/2.0f;
            this.hideNodeOffset = Vector.FromPolar(UnityEngine.Random.Range(0.0f, this.hideNode.CoreRadius), UnityEngine.Random.Range(0.0f, 360.0f)); 
            // A random first delay keeps several ushers from recalculating on the same frame.
            this.recalcTime     = Time.time + UnityEngine.Random.Range(RecalcTimeMin, RecalcTimeMax);
        }

        public Vector3 GetHideLocation(Vector3 hiderPos, float hiderMaxSpeed)
        {
            // only hiding when away from core
            if (Time.time > recalcTime && beaconToCoreSection <= BeaconToCoreSectionNum) 
            {
                // The next recalculation is scheduled only when one happens, so at section 3
                // hiding stops recalculating.
                recalcTime = Time.time + UnityEngine.Random.Range(HideNodeUsher.RecalcTimeMin, HideNodeUsher.RecalcTimeMax);
                RecalcHideSection(hiderPos);
            }

            // Moves every call, even on frames without a recalculation.
            return MoveTowardsSectionLocation(hiderMaxSpeed);
        }

        public Vector3 GetReturnLocation(Vector3 hiderPos, float hiderMaxSpeed)
        {
            // only returning when away from beacon
            if (Time.time > recalcTime && beaconToCoreSection > 0)
            {
                recalcTime = Time.time + UnityEngine.Random.Range(HideNodeUsher.RecalcTimeMin, HideNodeUsher.RecalcTimeMax);
                RecalcReturnSection(hiderPos);
            }

            return MoveTowardsSectionLocation(hiderMaxSpeed);
        }

        public bool IsReturnSufficient(Vector3 hiderPos)
        {
            // True within BeaconRadius (1.0) of the beacon, compared in squared form.
            return (hiderPos-hideNode.BeaconLocation).sqrMagnitude < HideNode.BeaconRadius*HideNode.BeaconRadius;
        }

        // computes a section location (from beacon to core)
        private Vector3 GetSectionLocation(int beaconToCoreSection)
        {
            if (beaconToCoreSection > BeaconToCoreSectionNum)
            {
                 // Section 3 is past the line and uses this usher's fixed random spot near the
                 // core.
                 return hideNode.CoreLocation + hideNodeOffset;
            }

            // Section 1 gives t = 0.5, the midpoint; section 2 gives t = 1, the core.
            float t = Mathf.Clamp01(beaconToCoreSection / (float)BeaconToCoreSectionNum);
            return hideNode.BeaconLocation + (t * (hideNode.CoreLocation - hideNode.BeaconLocation));
        }

        // updates hide location to move towards current section location with some speed
        private Vector3 MoveTowardsSectionLocation(float hiderMaxSpeed)
        {
            Vector3 sectionLocation = GetSectionLocation(beaconToCoreSection);
            // Moves at most deltaTime × sectionLength × speed per call; with the beacon 4 from the
            // core (sectionLength 2), speed 3 and deltaTime 0.02, that is 0.12.
            hideLocation = hideLocation.HasValue
                ? Vector3.MoveTowards(hideLocation.Value, sectionLocation, Time.deltaTime*sectionLength*hiderMaxSpeed)
                : sectionLocation;
            return hideLocation.Value;
        }

        // moving towards core
        private void RecalcHideSection(Vector3 hiderPos)
        {
            // The clamp keeps the target within sections 0 to 3.
            int targetSection = Mathf.Clamp(beaconToCoreSection + 1, 0, BeaconToCoreSectionNum + 1);
            TryToSetSection(hiderPos, targetSection);
        }

        // moving towards beacon
        private void RecalcReturnSection(Vector3 hiderPos)
        {
            int targetSection = Mathf.Clamp(beaconToCoreSection - 1, 0, BeaconToCoreSectionNum + 1);
            TryToSetSection(hiderPos, targetSection);
        }

        private void TryToSetSection(Vector3 hiderPos, int section)
        {
            // Nothing to do when the clamp left the section unchanged.
            if (section == beaconToCoreSection) return;

            if (section > BeaconToCoreSectionNum)
            {
                // Section 3 is entered only once the hider is inside CoreRadius of the core, not
                // by line of sight.
                if ((hiderPos - hideNode.CoreLocation).sqrMagnitude < hideNode.CoreRadius*hideNode.CoreRadius)
                {
                    beaconToCoreSection = section;
                }
            }
            else
            {
                Vector3 sectionLocation = GetSectionLocation(section);
                // The hider must see the new section point, or it stays in its current section and
                // tries again at the next recalculation.
                if (IsLocationVisible(hiderPos, sectionLocation))
                {
                    beaconToCoreSection = section;
                }
            }
        }

        private bool IsLocationVisible(Vector3 from, Vector3 location)
        {
            // Uses the same layer mask as HideNode's beacon check.
            return !Physics.Linecast(from, location, (int)Squid.World.Layer.Mask);
        }
    }
}
