/*
 * Defines two attribute types, each storing a single float given where the attribute is applied
 * and exposing it read-only.
 */
using System;

namespace Squid.Tiers {
    public class DepthAttribute : Attribute {
        private readonly float depth;

        public DepthAttribute( float depth ) {
            this.depth = depth;
        }

        public float Depth { get { return this.depth; } }
    }

    public class AppearanceAttribute : Attribute {
        private readonly float appearance;

        public AppearanceAttribute( float appearance ) {
            this.appearance = appearance;
        }

        public float Appearance{ get { return this.appearance; } }
    }
}
