/*
 * Four attributes each carry a single value: a tolerance, a search width, an angle in degrees and
 * an absolute flag. AvoidTrajectory turns a base direction into an avoidance direction. Absolute
 * ignores its input and returns a fixed vector. Relative rotates the input by an angle taken from
 * an AvoidDirection.
 */
using System;
using UnityEngine;

using FenvaVel;
using FenvaVel.Math;
using FenvaVel.Unity;
using FenvaVel.Unity.Extensions;

using Squid.Extensions;


namespace Squid.World
{
	public class ToleranceAttribute : Attribute
	{
		private readonly float tolerance;
		public float Tolerance { get { return tolerance; } }
		public ToleranceAttribute(float tolerance) { this.tolerance = tolerance; }
	}
	
	public class SearchWidthAttribute : Attribute
	{
		private readonly SearchWidth width;
		public SearchWidth Width { get { return width; } }
		public SearchWidthAttribute(SearchWidth width) { this.width = width; }
	}
	
	public class DegreesAttribute : Attribute
	{
		private readonly float degrees;
		public float Degrees { get { return degrees; } }
		public DegreesAttribute(float degrees) { this.degrees = degrees; }
	}
	
	public class IsAbsoluteAttribute : Attribute
	{
		private readonly bool isAbsolute;
		public bool IsAbsolute { get { return isAbsolute; } }
		public IsAbsoluteAttribute(bool isAbsolute) { this.isAbsolute = isAbsolute; }
	}
	

	public abstract class AvoidTrajectory
	{
		public abstract Vector3 Get(Vector3 baseDirection);

		protected AvoidTrajectory() { }

		
		public class Absolute : AvoidTrajectory
		{
			private readonly Vector3 direction;

			/// <summary>
			/// Normalized once here, so Get returns a unit vector; a near-zero input stays zero.
			/// </summary>
			public Absolute(Vector3 direction) { this.direction = direction.normalized; }

			public override Vector3 Get(Vector3 baseDirection) { return direction; }
			
			public override string ToString() { return "AvoidTrajectory.Absolute(" + direction + ")"; }
		}
		
		
		public class Relative : AvoidTrajectory
		{
			private readonly float offsetDegrees;
	
			/// <summary>
			/// The angle is read once, at construction.
			/// </summary>
			public Relative(AvoidDirection avoidDir) { offsetDegrees = avoidDir.Degrees(); }
			
			public override Vector3 Get(Vector3 baseDirection)
			{
				// Rotation is about Vector3.forward (z), turning the direction within the x-y
				// plane; e.g. 90 degrees turns (1,0,0) into (0,1,0). The input's length is kept,
				// not normalized, and a zero offset skips the quaternion entirely.
				return (offsetDegrees == 0.0f) ? baseDirection : Quaternion.AngleAxis(offsetDegrees, Vector3.forward) * baseDirection;
			}
			
			public override string ToString() { return "AvoidTrajectory.Relative(" + offsetDegrees + ")"; }
		}
	}
}
