/*
 * Flag values for loading phases; In, Out and Over combine bitwise.
 */
using System;

namespace Squid
{
    namespace Loading
    {
        [Flags]
        public enum Occasion { In = 0x1, Out = 0x2, Over = 0x4 }
    }
}
