/*
 * Exposes a layer mask selecting only the layer named World.
 */
using UnityEngine;

namespace Squid.World
{
    public static class Layer
    {
        public static LayerMask Mask = (LayerMask)(1 << LayerMask.NameToLayer("World"));
    }
}
