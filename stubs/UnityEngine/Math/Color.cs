// Stand-in for the Unity engine: Color.
using System;
using System.Globalization;

namespace UnityEngine
{
	/// <summary>
	/// RGBA with components from 0 to 1.
	/// </summary>
	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		/// <summary>Opaque: alpha 1.</summary>
		public Color(float r, float g, float b)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = 1f;
		}

		public static Color red
		{
			get { return new Color(1f, 0f, 0f, 1f); }
		}

		public static Color green
		{
			get { return new Color(0f, 1f, 0f, 1f); }
		}

		public static Color blue
		{
			get { return new Color(0f, 0f, 1f, 1f); }
		}

		public static Color white
		{
			get { return new Color(1f, 1f, 1f, 1f); }
		}

		public static Color black
		{
			get { return new Color(0f, 0f, 0f, 1f); }
		}

		/// <summary>Documented as RGBA (1, 0.92, 0.016, 1).</summary>
		public static Color yellow
		{
			get { return new Color(1f, 0.92156863f, 0.015686275f, 1f); }
		}

		public static Color cyan
		{
			get { return new Color(0f, 1f, 1f, 1f); }
		}

		public static Color magenta
		{
			get { return new Color(1f, 0f, 1f, 1f); }
		}

		public static Color grey
		{
			get { return new Color(0.5f, 0.5f, 0.5f, 1f); }
		}

		/// <summary>Completely transparent black.</summary>
		public static Color clear
		{
			get { return new Color(0f, 0f, 0f, 0f); }
		}

		/// <summary>Component-wise interpolation from a to b; t is clamped to [0, 1].</summary>
		public static Color Lerp(Color a, Color b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}

		/// <summary>
		/// Unlike Unity, this stub defines no == or != operator for Color, so comparing colors with
		/// them does not compile here; Equals compares exactly, as Unity's does.
		/// </summary>
		public override bool Equals(object other)
		{
			if (!(other is Color))
				return false;
			Color c = (Color)other;
			return r.Equals(c.r) && g.Equals(c.g) && b.Equals(c.b) && a.Equals(c.a);
		}

		public override int GetHashCode()
		{
			return HashCode.Combine(r, g, b, a);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
		}
	}
}
