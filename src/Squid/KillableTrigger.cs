using UnityEngine;
using System;

namespace Squid
{
    /// <summary>
    /// Event that may cause a predator to react (e.g. charge), standing in for some conditional logic.
    /// </summary>
    [Flags]
    public enum KillableTrigger
    {
        /// <summary>
        /// A single bit, so more triggers can be OR-ed in later.
        /// </summary>
        RammedBySquid       = 1 << 0,
    }
}
