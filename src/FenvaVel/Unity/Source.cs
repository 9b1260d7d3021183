namespace FenvaVel.Unity
{
    namespace Movie
    {
        /// <summary>Where a movie is loaded from.</summary>
        public enum Source { Asset, Www }
    }
}
