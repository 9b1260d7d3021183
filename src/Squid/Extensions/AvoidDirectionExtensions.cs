/*
 * Maps enum members to numbers and flags declared on them through attributes. A SearchWidth yields
 * a tolerance, and an AvoidDirection yields its search width, an angle in degrees and an absolute
 * flag. Each extension method indexes a static AttributeValueCache that was given a selector
 * pulling one property from the matching attribute type.
 */
using System;
using FenvaVel.Types;
using Squid.World;

namespace Squid.Extensions
{
    public static class AvoidDirectionExtensions
    {
        /// <summary>
        /// These selector delegates must stay declared above the caches, because static field
        /// initializers run in textual order and a cache built first would receive null.
        /// </summary>
        private static Func<ToleranceAttribute, float> ToleranceAttrib = toleranceAttr => toleranceAttr.Tolerance;
        private static Func<SearchWidthAttribute, SearchWidth> SearchWidthAttrib =
            searchWidthAttr => searchWidthAttr.Width;
        private static Func<DegreesAttribute, float> DegreesAttrib = degreesAttr => degreesAttr.Degrees;
        private static Func<IsAbsoluteAttribute, bool> IsAbsoluteAttrib =
            isAbsoluteAttr => isAbsoluteAttr.IsAbsolute;

        private static AttributeValueCache<SearchWidth, ToleranceAttribute, float> sSearchWidthToleranceCache = 
            new AttributeValueCache<SearchWidth, ToleranceAttribute, float>(ToleranceAttrib);
        private static AttributeValueCache<AvoidDirection, SearchWidthAttribute, SearchWidth> sAvoidDirSearchWidthCache =
            new AttributeValueCache<AvoidDirection, SearchWidthAttribute, SearchWidth>(SearchWidthAttrib);
        private static AttributeValueCache<AvoidDirection, DegreesAttribute, float> sAvoidDirDegreesCache =
            new AttributeValueCache<AvoidDirection, DegreesAttribute, float>(DegreesAttrib);
        private static AttributeValueCache<AvoidDirection, IsAbsoluteAttribute, bool> sAvoidDirIsAbsoluteCache =
            new AttributeValueCache<AvoidDirection, IsAbsoluteAttribute, bool>(IsAbsoluteAttrib);

        public static float Tolerance(this SearchWidth width)
        {
            return sSearchWidthToleranceCache[width];
        }

        /// <summary>
        /// Returns the SearchWidth value taken from the direction's attribute, so it can be
        /// compared with other SearchWidth values.
        /// </summary>
        public static SearchWidth Width(this AvoidDirection dir)
        {
            return sAvoidDirSearchWidthCache[dir];
        }

        public static float Degrees(this AvoidDirection dir)
        {
            return sAvoidDirDegreesCache[dir];
        }

        public static bool IsAbsolute(this AvoidDirection dir)
        {
            return sAvoidDirIsAbsoluteCache[dir];
        }
    }
}
