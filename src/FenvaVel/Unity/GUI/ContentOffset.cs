/*
 * Shifts a GUIStyle's content offset for the length of a scope and restores the saved offset on
 * Dispose; e.g. an offset of (2,3) shifted by (5,0) becomes (7,3).
 */
using System;
using UnityEngine;

namespace FenvaVel.Unity.GUI
{
	public class ContentOffset : IDisposable
	{
		private readonly GUIStyle style;
		private Vector2 contentOffset;

		public ContentOffset(GUIStyle style, Vector2 offset) : this(style, offset.x, offset.y)
		{

		}

		public ContentOffset(GUIStyle style, float x, float y)
		{
			this.style = style;
			contentOffset = this.style.contentOffset;
			this.style.contentOffset = new Vector2(contentOffset.x + x, contentOffset.y + y);
		}

		public void Dispose()
		{
			style.contentOffset = contentOffset;
		}
	}
}
