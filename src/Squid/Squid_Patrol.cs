using System;
using UnityEngine;

namespace Squid
{
    namespace Patrol
    {
        /// <summary> Whether the patrolier is currently sticking to its patrol route, following squid, or following its own trail. </summary>
        public enum Mode
        {
            /// <summary>
            /// CrumbTrail falls back to RetraceTrail when it gives up, and RetraceTrail leads back
            /// to where Active mode was left.
            /// </summary>
            Active, 			// Loop around a predefined route as usual
            CrumbTrail,			// Follow a path by homing in on breadcrumbs ahead of it, if it knows where they are.  If it gives up on its path, it will switch to RetraceTrail.
            RetraceTrail,		// Return by following a breadcrumb trail back to where it left Active mode.
        }

        /// <summary>
        /// How the route parameter runs from 0 to 1.
        /// </summary>
        public enum Style
        {
            BackAndForth,	// From 0 to 1, then back from 1 to 0, repeat.  Good for circular or broken paths.
            Cycle,			// From 0 to 1, reset back to 0, repeat.  Good for closed curves
            Random				// Randomly selecting a center position to move towards - followed by jiggle
        }
    }
}
