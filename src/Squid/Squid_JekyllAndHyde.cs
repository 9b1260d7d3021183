using UnityEngine;
using System.Linq;
using FenvaVel.Unity;
using FenvaVel;

namespace Squid
{
    namespace JekyllAndHyde
    {
        /// <summary>
        /// Squid state: either Jekyll or Hyde.
        /// </summary>
        public enum Mode
        {
            /// <summary>
            /// The two states the squid flips between.
            /// </summary>
            Jekyll,
            Hyde
        }

        /// <summary>
        /// Outcome of a transition, independent of its cause.
        /// e.g. A successful sequence of stitched-together transiitions that covers an entire animation
        /// might be reported with "Eos" cause and "Complete" outcome.
        /// This avoids the need for additional phases to see e.g. was it successfully completed,
        /// vs. was it aborted due to time-based expiration, animation-initiated interruption, etc.
        /// i.e. Cause is aggregated into Outcome.
        /// </summary>
        public enum TransitionOutcome
        {
            /// <summary>
            /// None can last after an event fires, so a later trigger can still turn a Complete
            /// into Aborted.
            /// </summary>
            None,       // Nothing fired yet or still in progress. Note that some events may do a None while waiting for the event to be completed eventually -- this happens so that other triggers may change the eventual conclusion from 'Complete' to 'Aborted', for example.
            Complete,   // Successfully transitioned to and completed run of new state.
            Aborted,    // For some reason, run of new state was not completed.
        }

        /// <summary>
        /// Triggers can choose to remain open, waiting for some event so that another trigger can change 'Complete' to 'Aborted', but this isn't very useful in practice.
        /// Better would be to guarantee the count-based triggers (Time, Anim) have the *last* word by adding *another* phase to Jekyll-and-Hyde that doesn't complete until they are closed -- and maintaining active states so that the Mod idles.
        /// 
        /// Alternatively, someday there may be Event types that allow timers to reset (e.g. after each member death, etc.)
        /// </summary>
        public enum Trigger
        {
            /// <summary>
            /// Timer and Anim are count-based and are handled inside Jekyll-and-Hyde itself; Event
            /// needs logic for each event type.
            /// </summary>
            Timer,      // Ellapsed some time.  Some state has been occupied for a specified amount of elapsed time.  Handled by time-keeping logic in Jekyll-and-Hyde.
            Anim,       // Finished animating.  Ran one full duration of an animation.  Handled in Jekyll-and-Hyde.
            Event,      // An event in Squidverse has changed state, e.g. 'cointoss occurred', 'squid has arrived at destination', 'squid has touched jellyfish', etc.  Each event type handled by event-specific logic.
        }
    }
}
