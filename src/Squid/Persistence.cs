using Squid;

namespace Squid
{
    namespace Trigger
    {
        /// <summary>
        /// These two differ in which move turns the trigger off: entering the set or leaving it.
        /// </summary>
        public enum Persistence { 
			EnableOnce,      // Trigger should disable itself once a triggering moves into its sensing set
			ToggleOnOff,     // Trigger should disable itself once the triggering moves out of its sensing set
		};
    }
}
