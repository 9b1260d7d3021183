namespace FenvaVel.Unity.Math
{
    public class Constants
    {
        /// <summary>
        /// The absolute magnitude of error at/below which we'll consider floating point numbers (single
        /// precision) to be equivalent
        /// </summary>
        public static float Epsilon = 0.00001f;
    }
}
