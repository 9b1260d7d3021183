// Stand-in for the Unity engine: the immediate-mode GUI (nothing is drawn, no control is ever clicked).
namespace UnityEngine
{
	/// <summary>
	/// Keeps the GUI's colours and enabled flag and draws nothing. Button gives false every time,
	/// unlike Unity, which gives true on the frame it is clicked.
	/// </summary>
	public static class GUI
	{
		public static bool enabled { get; set; } = true;
		public static Color color { get; set; } = Color.white;
		public static Color contentColor { get; set; } = Color.white;
		public static Color backgroundColor { get; set; } = Color.white;

		public static bool Button(Rect position, string text)
		{
			return false;
		}

		public static void Box(Rect position, string text)
		{
		}

		internal static void EngineReset()
		{
			enabled = true;
			color = contentColor = backgroundColor = Color.white;
		}
	}

	public sealed class GUILayoutOption
	{
		internal GUILayoutOption()
		{
		}
	}

	public static class GUILayout
	{
		public static void BeginArea(Rect screenRect)
		{
		}

		public static void EndArea()
		{
		}

		public static void BeginHorizontal(params GUILayoutOption[] options)
		{
		}

		public static void EndHorizontal()
		{
		}

		public static bool Button(string text, params GUILayoutOption[] options)
		{
			return false;
		}

		public static void Label(string text, params GUILayoutOption[] options)
		{
		}

		/// <summary>Gives back the selection unchanged: nothing is clicked.</summary>
		public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options)
		{
			return selected;
		}

		public static GUILayoutOption MaxWidth(float maxWidth)
		{
			return new GUILayoutOption();
		}
	}

	public class GUIStyle
	{
		public Vector2 contentOffset { get; set; }
	}
}
