using System;

namespace FenvaVel.Unity
{
    /// <summary>Debug output channels for the engine helpers.</summary>
    [Flags]
    internal enum Channel
    {
        /// <summary>
        /// This enum is int-backed, so it holds only bits 0 to 31, unlike the long-backed Squid
        /// channels.
        /// </summary>
        AssetLoad   = 1 << 0,
        AssetAgent  = 1 << 1,
        Animation   = 1 << 2,
        Math        = 1 << 3,
        State       = 1 << 4,
        Settings    = 1 << 5,
    }
}
