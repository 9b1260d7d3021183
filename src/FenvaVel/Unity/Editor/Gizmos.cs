/*
 * Scoped gizmo colour: the constructor saves UnityEngine.Gizmos.color and sets a new one, and
 * Dispose restores the saved value. A false predicate keeps the current colour, so that scope
 * changes nothing.
 */
using System;
using FenvaVel.Unity;
using UnityEngine;

namespace FenvaVel.Unity.Editor
{
	public static class Gizmos
	{
		public class SetColor : IDisposable
		{
			private readonly Color prevColor;

			public SetColor(Color color)
			{
				prevColor = UnityEngine.Gizmos.color;
				UnityEngine.Gizmos.color = color;
			}

			public SetColor(Color color, bool predicate) : this(predicate ? color : Current())
			{

			}

			public void Dispose()
			{
				UnityEngine.Gizmos.color = prevColor;
			}

			public static Color Current()
			{
				return UnityEngine.Gizmos.color;
			}
		}
	}
}
