/*
 * Disposable scopes that change global GUI state and restore the saved value on Dispose.
 * TrimEnabled can only narrow GUI.enabled, SetEnabled overrides it outright, and SetColor swaps
 * one of the three GUI colours. Nest them in using blocks so they unwind in reverse order.
 */
using System;
using UnityEngine;

namespace FenvaVel.Unity.GUI
{
	public class TrimEnabled : IDisposable
	{
		private readonly bool prevEnabled;

		public TrimEnabled(bool enabled)
		{
			prevEnabled = UnityEngine.GUI.enabled;
			// The new value is ANDed with the outer state, so passing true inside a disabled scope
			// still leaves controls disabled.
			UnityEngine.GUI.enabled = prevEnabled && enabled;
		}
		
		public void Dispose()
		{
			UnityEngine.GUI.enabled = prevEnabled;
		}
	}

	public class SetEnabled : IDisposable
	{
		private readonly bool prevEnabled;

		public SetEnabled(bool enabled)
		{
			prevEnabled = UnityEngine.GUI.enabled;
			// Unlike TrimEnabled, this can re-enable controls inside a disabled outer scope.
			UnityEngine.GUI.enabled = enabled;
		}

		public void Dispose()
		{
			UnityEngine.GUI.enabled = prevEnabled;
		}
	}

	public class SetColor : IDisposable
	{
		public enum Type
		{
			All,
			Content,
			Background
		}

		private readonly Type type;
		private readonly Color prevColor;

		public SetColor(Type type, Color color)
		{
			this.type = type;
			switch (type)
			{
				case Type.All :
					prevColor = UnityEngine.GUI.color;
					UnityEngine.GUI.color = color;
					break;
				case Type.Content :
					prevColor = UnityEngine.GUI.contentColor;
					UnityEngine.GUI.contentColor = color;
					break;
				case Type.Background :
					prevColor = UnityEngine.GUI.backgroundColor;
					UnityEngine.GUI.backgroundColor = color;
					break;
			}

		}
		
		/// <summary>
		/// A false predicate reapplies the current colour, so the scope changes nothing but can
		/// still sit in the same using block.
		/// </summary>
		public SetColor(Type type, Color color, bool predicate) : this(type, predicate ? color : Current(type))
		{

		}

		public void Dispose()
		{
			switch (type)
			{
				case Type.All :
					UnityEngine.GUI.color = prevColor;
					break;
				case Type.Content :
					UnityEngine.GUI.contentColor = prevColor;
					break;
				case Type.Background :
					UnityEngine.GUI.backgroundColor = prevColor;
					break;
			}
		}

		public static Color Current(Type type)
		{
			// Color.clear is returned only for a value outside the enum.
			var current = Color.clear;
			switch (type)
			{
				case Type.All :
					current = UnityEngine.GUI.color;
					break;
				case Type.Content :
					current = UnityEngine.GUI.contentColor;
					break;
				case Type.Background :
					current = UnityEngine.GUI.backgroundColor;
					break;
			}
			return current;
		}
	}
}
