namespace Squid
{
    namespace Tiers
    {
        /// <summary>
        /// Creature appearance and ability regulation for different grades (level of growth).
        /// </summary>
        public enum Grade
        {
			/// <summary>
			/// Lower grades get larger appearance and depth values: 1.0 and 8 for Lower, down to 0
			/// for Upper.
			/// </summary>
			[Appearance(1.0f)] [Depth( 8.0f)] Lower,
			[Appearance(0.5f)] [Depth( 4.0f)] Middle,
			[Appearance(0.0f)] [Depth( 0.0f)] Upper
        }
    }
}
