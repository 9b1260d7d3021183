/*
 * Extension methods that return a float for a Grade, read from an attribute on it through a static
 * AttributeValueCache keyed by Grade.
 */
using FenvaVel.Types;
using Squid.Tiers;

namespace Squid.Extensions
{
    public static class TieringExtensions
    {
        #region Depth

        /// <summary>
        /// The lambda tells the cache which member of DepthAttribute to return for a Grade.
        /// </summary>
        private static readonly AttributeValueCache<Grade, DepthAttribute, float> sGradeDepthCache =
            new AttributeValueCache<Grade, DepthAttribute, float>(depthAttrib => depthAttrib.Depth);

        public static float Depth(this Grade grade)
        {
            return sGradeDepthCache[grade];
        }

        #endregion

        #region Appearance

        private static readonly AttributeValueCache<Grade, AppearanceAttribute, float> sGradeAppearanceCache =
            new AttributeValueCache<Grade, AppearanceAttribute, float>(appearanceAttrib => appearanceAttrib.Appearance);

        public static float Appearance(this Grade grade)
        {
            return sGradeAppearanceCache[grade];
        }

        #endregion
    }
}
