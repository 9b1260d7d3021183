using UnityEngine;

namespace Squid
{
    namespace Attacking
    {
        /// <summary>
        /// Marks when the hit lands: once at the apex, or across the whole strike.
        /// </summary>
        public enum DamageDuration { AtAttackApex , DuringAttackIn }
		
		public enum CowerStyle { Loop, OnceThenIdle }

		/// <summary>
		/// Modes run in cycle order; Demobilize returns to Observe, not to None.
		/// </summary>
		public enum Mode {
			None,
			Mobilize,		// Move into strike position if applicable.  Advance to observing.  
			Observe,		// Wait until attack is judged to be needed.  Advance to prepare.
			PreAttack,		// Play attack pre-action before committing to it.  Advance to attack.
			Attack,			// Perform main portion of attack.  Instantiate particles and other junk.  Begin resetting.  Advance to cower.
			Cower,			// Hang about a bit, shaking, extending distance from prey.  Advance to demobilize.
			Demobilize,		// Move back into patrol position if applicable.  Advance to observe.
		}
    }
}
