// Stand-in for the Unity engine: Random.
namespace UnityEngine
{
	/// <summary>
	/// One shared generator (xorshift128). Setting seed restarts the sequence, so a run can be repeated.
	/// </summary>
	public static class Random
	{
		const int DefaultSeed = 0;

		static int currentSeed;
		static uint s0, s1, s2, s3;

		static Random()
		{
			seed = DefaultSeed;
		}

		public static int seed
		{
			get { return currentSeed; }
			set
			{
				currentSeed = value;
				// Spread the seed over the four state words (splitmix32 steps); the state must not be all zero.
				uint z = (uint)value;
				s0 = Mix(ref z);
				s1 = Mix(ref z);
				s2 = Mix(ref z);
				s3 = Mix(ref z);
				if ((s0 | s1 | s2 | s3) == 0)
					s0 = 1;
			}
		}

		/// <summary>A float from min to max, both ends included.</summary>
		public static float Range(float min, float max)
		{
			float t = (Next() >> 8) * (1f / 16777215f);
			return min + (max - min) * t;
		}

		/// <summary>An int from min up to but not including max; min when max equals min.</summary>
		public static int Range(int min, int max)
		{
			if (min == max)
				return min;
			long span = (long)max - min;
			if (span > 0)
				return (int)(min + (long)(Next() % (ulong)span));
			return (int)(min - (long)(Next() % (ulong)(-span)));
		}

		/// <summary>Back to the sequence of the default seed, as at engine start.</summary>
		internal static void EngineReset()
		{
			seed = DefaultSeed;
		}

		static uint Next()
		{
			uint t = s0 ^ (s0 << 11);
			s0 = s1;
			s1 = s2;
			s2 = s3;
			s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
			return s3;
		}

		static uint Mix(ref uint z)
		{
			z += 0x9E3779B9u;
			uint r = z;
			r = (r ^ (r >> 16)) * 0x85EBCA6Bu;
			r = (r ^ (r >> 13)) * 0xC2B2AE35u;
			return r ^ (r >> 16);
		}
	}
}
