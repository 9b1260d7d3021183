// Stand-in for the Unity engine: Mathf.
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = MathF.PI;
		public const float Deg2Rad = MathF.PI / 180f;
		public const float Rad2Deg = 180f / MathF.PI;
		public const float Infinity = float.PositiveInfinity;

		public static float Abs(float f)
		{
			return MathF.Abs(f);
		}

		public static float Sqrt(float f)
		{
			return MathF.Sqrt(f);
		}

		public static float Pow(float f, float p)
		{
			return MathF.Pow(f, p);
		}

		public static float Sin(float f)
		{
			return MathF.Sin(f);
		}

		public static float Cos(float f)
		{
			return MathF.Cos(f);
		}

		public static float Asin(float f)
		{
			return MathF.Asin(f);
		}

		public static float Atan2(float y, float x)
		{
			return MathF.Atan2(y, x);
		}

		public static int FloorToInt(float f)
		{
			return (int)MathF.Floor(f);
		}

		public static float Min(float a, float b)
		{
			return a < b ? a : b;
		}

		public static float Max(float a, float b)
		{
			return a > b ? a : b;
		}

		public static int Max(int a, int b)
		{
			return a > b ? a : b;
		}

		public static float Clamp(float value, float min, float max)
		{
			if (value < min)
				return min;
			if (value > max)
				return max;
			return value;
		}

		public static int Clamp(int value, int min, int max)
		{
			if (value < min)
				return min;
			if (value > max)
				return max;
			return value;
		}

		public static float Clamp01(float value)
		{
			return Clamp(value, 0f, 1f);
		}

		/// <summary>Interpolates from a to b; t is clamped to [0, 1].</summary>
		public static float Lerp(float a, float b, float t)
		{
			return a + (b - a) * Clamp01(t);
		}

		/// <summary>Moves current toward target by at most maxDelta; a negative maxDelta moves away.</summary>
		public static float MoveTowards(float current, float target, float maxDelta)
		{
			if (MathF.Abs(target - current) <= maxDelta)
				return target;
			return current + MathF.Sign(target - current) * maxDelta;
		}

		/// <summary>Shortest signed difference from current to target in degrees, in (-180, 180].</summary>
		public static float DeltaAngle(float current, float target)
		{
			float delta = Repeat(target - current, 360f);
			if (delta > 180f)
				delta -= 360f;
			return delta;
		}

		/// <summary>t bounced back and forth between 0 and length.</summary>
		public static float PingPong(float t, float length)
		{
			t = Repeat(t, length * 2f);
			return length - MathF.Abs(t - length);
		}

		// t wrapped into [0, length).
		static float Repeat(float t, float length)
		{
			return Clamp(t - MathF.Floor(t / length) * length, 0f, length);
		}
	}
}
