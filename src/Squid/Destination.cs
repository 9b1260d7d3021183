/*
 * Holds a target position and derives a per-second velocity whenever that position is reassigned.
 */
using UnityEngine;

namespace Squid
{
	public class Destination
	{
		Vector3 location;
		Vector3? velocity;
		
		public Destination(Vector3 location)
		{
			this.location = location;
		}
		
		public Vector3 Location
		{
			get { return location; }
			set	{
				// Moving from (0,0,0) to (1,0,0) with deltaTime 0.02 gives (50,0,0). Velocity
				// stays null until the first assignment.
				velocity = (value - location) / Time.deltaTime;
				location = value;
			}
		}
		
		public Vector3? Velocity
		{
			get { return velocity; }
		}
	}
}
