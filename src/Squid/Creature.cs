/*
 * Shared creature definitions: a size scale with its selectable values, an interface that exposes
 * a creature's size, and enums for eating, mouth, fish, turn and orientation states.
 */
using UnityEngine;
using System;
using System.Linq;

namespace Squid
{
	public static class Creature
	{
		public const float				MaxSize							= 9.5f;
		/// <summary>
		/// Range(0, 9 + 1) gives 0 to 9, each plus 0.5: ten options from 0.5 to 9.5, ending at
		/// MaxSize.
		/// </summary>
		public static float[]			SizeOptions						= Enumerable.Range(0, Mathf.FloorToInt(MaxSize)+1).Select(val => val + 0.5f).ToArray();

		public enum EatingType
		{
			Normal,
			Mini,
		}
		
		public interface IStats
		{
			float CreatureSize { 
				get;
			}
		}
		
		public enum MouthState
		{
			Normal,
			Open,
			Snap,
		}
		
		public enum FishState
		{
			Normal,
			Inked,
			Damage,
			Struggle,
			Trapped,
		}
		
		public enum TurnState
		{
			None,
			Left,
			Right,
		}
		
		public enum Orientation
		{
			Right,
			Left,
			Active,		// use the current actuator transform
		}
	}
}
