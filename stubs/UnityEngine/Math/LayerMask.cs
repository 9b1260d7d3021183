// Stand-in for the Unity engine: LayerMask.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// A bit mask of layers (bit n is layer n), converting to and from int.
	/// </summary>
	public struct LayerMask
	{
		// The engine's built-in layers, then the game's own from 8 up.
		static readonly Dictionary<int, string> layerNames = new Dictionary<int, string>
		{
			{ 0, "Default" },
			{ 1, "TransparentFX" },
			{ 2, "Ignore Raycast" },
			{ 4, "Water" },
			{ 5, "UI" },
			{ 8, "World" },
			{ 9, "Squid" },
		};

		int mask;

		public static implicit operator int(LayerMask mask)
		{
			return mask.mask;
		}

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask mask = new LayerMask();
			mask.mask = intVal;
			return mask;
		}

		/// <summary>The layer with this name, or -1 when there is none.</summary>
		public static int NameToLayer(string layerName)
		{
			foreach (KeyValuePair<int, string> layer in layerNames)
			{
				if (layer.Value == layerName)
					return layer.Key;
			}
			return -1;
		}
	}
}
