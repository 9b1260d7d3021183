/*
 * Bit flags for debug output channels, stored in a long so that bits above 31 can be used.
 */
using System;

namespace Squid
{
    /// <summary>Debug output channels for the game's subsystems.</summary>
    [Flags]
    public enum Channel : long
    {
        Audio       = 1L << 0,
        Camera      = 1L << 1,
        Gui         = 1L << 2,

        /// <summary>
        /// Gameplay channels start at bit 16, which leaves bits 3 to 15 unused.
        /// </summary>
        Squid       = 1L << 16,
        Creatures   = 1L << 17,
        Attacking   = 1L << 18,
        Eating      = 1L << 19,
        Frenzy      = 1L << 20,
        Chase       = 1L << 21,
        Puzzle      = 1L << 22,
        Stars       = 1L << 23,
        Spawning    = 1L << 24,
        Encounters  = 1L << 25,
        Control     = 1L << 26,
        Hypno       = 1L << 27,
        ForceBalls  = 1L << 28,

        /// <summary>
        /// These channels sit at bits 48 and up, beyond the range of a 32-bit int.
        /// </summary>
        FrontEnd    = 1L << 48,
        Nis         = 1L << 49,
        Collisions  = 1L << 50,
        MetaGame    = 1L << 51,
    }
}
