using UnityEngine;
using Squid;

namespace Squid {
    namespace World {
        /// <summary>Which alternative to choose if a TrapPointTool is blocked.</summary>
        public enum AvoidDirection {
			/// <summary>
			/// Straight is the only relative, zero-degree choice, using the default search width.
			/// </summary>
			[SearchWidth(SearchWidth.Default)] [Degrees( 0.0f)] [IsAbsolute(false)] Straight,		///< Small wiggles.
			/// <summary>
			/// Sidesteps turn 60 degrees relative to the heading and search narrowly.
			/// </summary>
			[SearchWidth(SearchWidth.Narrow)]  [Degrees( 60)]   [IsAbsolute(false)] Clockwise,		///< Sidestep clockwise.
			[SearchWidth(SearchWidth.Narrow)]  [Degrees(-60)]   [IsAbsolute(false)] CtrClockwise,	///< Sidestep counter-clockwise.
			/// <summary>
			/// Escapes turn 120 degrees in absolute terms and search widely.
			/// </summary>
			[SearchWidth(SearchWidth.Wide)]    [Degrees(120)]   [IsAbsolute(true )] EscapeClockwise,	///< Retract clockwise.
			[SearchWidth(SearchWidth.Wide)]    [Degrees(-120)]  [IsAbsolute(true )] EscapeCtrClockwise,	///< Retract counter-clockwise.
		}  // enum

        /// <summary>Different wiggle strategies suited to different obstacle densities.  Close quarters can't use wide jigles.</summary>
        public enum SearchWidth {
			/// <summary>
			/// Tolerance shrinks as the search widens: 1.0 for Default, 0 for Wide.
			/// </summary>
			[Tolerance(1.0f)]  Default = 0,
			[Tolerance(0.5f)]  Narrow,
			[Tolerance(0.0f)]  Wide,
		}  // enum
		
        /// <summary> Sound/visual tracking data for traps.  Related group of properties for a logical piece of a switch+trap combination, plus supporting system functions and objects.</summary>
        public enum TrapEffect { 
			/// <summary>
			/// AlwaysOn is zero, so it is the default value.
			/// </summary>
			AlwaysOn = 0,
			Flash,
		}  // enum
		
		/// <summary>
		/// Whether a trap effect shows always or only during a chase.
		/// </summary>
		public enum TrapEffectDuration { 
			Always,
			OnlyWhenChasing,
		}  // enum
    } // namespace World
}  // namespace Squid
