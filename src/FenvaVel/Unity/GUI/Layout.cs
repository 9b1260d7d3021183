/*
 * GUILayout helpers that return the edited value: a previous/next stepper over a string list, and
 * a one-row selection grid over an enum's values.
 */
using System;
using System.Linq;
using UnityEngine;

namespace FenvaVel.Unity.GUI
{
	public static class Layout
	{

		public static int StringListSelector(int selected, string[] values, float buttonWidth, float textWidth)
		{
		
			GUILayout.BeginHorizontal();

			// The "<" button is disabled at index 0 and ">" at the last index, which keeps the
			// stepper in range; after a click, the label already shows the new value.
			using (new SetEnabled(selected > 0))
			{
				if (GUILayout.Button("<", GUILayout.MaxWidth(buttonWidth)))
				{
					selected--;
				}
			}
		
			GUILayout.Label(values[Mathf.Max(selected, 0)].ToString(), GUILayout.MaxWidth(textWidth));

			using (new SetEnabled(selected < values.Length - 1))
			{
				if (GUILayout.Button(">", GUILayout.MaxWidth(buttonWidth)))
				{
					selected++;
				}
			}
		
			GUILayout.EndHorizontal();

			return selected;
		}
	
		public static T EnumSelector<T>(T value) where T : struct 
		{
			// GetValues and GetNames return entries in the same order, so a grid index maps
			// straight back to a value.
			var values = (T[])Enum.GetValues(typeof(T));
			var names = Enum.GetNames(typeof(T));
			int selected = Array.IndexOf(values, value);
						
			selected = UnityEngine.GUILayout.SelectionGrid(selected, names, names.Length);
		

			return values[selected];
		
		}
	
	
	}
}
