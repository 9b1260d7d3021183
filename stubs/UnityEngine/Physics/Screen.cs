// Stand-in for the Unity engine: Screen (a fixed-size screen the host may resize).
namespace UnityEngine
{
	public static class Screen
	{
		private const int DefaultWidth = 1024;
		private const int DefaultHeight = 768;

		private static int s_width = DefaultWidth;
		private static int s_height = DefaultHeight;

		public static int width
		{
			get { return s_width; }
		}

		public static int height
		{
			get { return s_height; }
		}

		/// <summary>
		/// Host entry: sets the screen size in pixels.
		/// </summary>
		public static void EngineSetSize(int width, int height)
		{
			s_width = width;
			s_height = height;
		}

		internal static void EngineReset()
		{
			s_width = DefaultWidth;
			s_height = DefaultHeight;
		}
	}
}
