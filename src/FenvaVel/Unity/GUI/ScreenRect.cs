/*
 * ScreenRect holds a movable screen rectangle and an active flag. LayoutRect wraps a ScreenRect in
 * a GUILayout BeginArea/EndArea pair for the length of a using block and sets the flag when it
 * opens.
 */
using System;
using UnityEngine;

namespace FenvaVel.Unity.GUI
{
	public class ScreenRect
	{
		private Rect rect;
		private bool active;

		public ScreenRect(Rect rect)
		{
			this.rect = rect;
		}

		public Rect Rect
		{
			get { return rect; }
		}

		public void Move(Vector2 pos)
		{
			// Only the position changes; width and height keep their values.
			rect.x = pos.x;
			rect.y = pos.y;
		}

		public bool Active
		{
			get { return active; }
			set { active = value; }
		}
	}

	public class LayoutRect : IDisposable
	{
		private static int layoutCount = 0;
		
		public LayoutRect(ScreenRect screenRect)
		{
			Debug.Assert(layoutCount == 0, "Unexpected layout count '" + layoutCount + "': unmatched BeginArea/EndArea pair!");
			
			screenRect.Active = true;
			UnityEngine.GUILayout.BeginArea(screenRect.Rect);
		}

		public void Dispose()
		{
			UnityEngine.GUILayout.EndArea();
		}
	}
}
