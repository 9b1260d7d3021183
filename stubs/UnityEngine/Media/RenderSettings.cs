// Stand-in for the Unity engine: RenderSettings (the scene's fog and ambient light, kept for the game to read).
namespace UnityEngine
{
	public enum FogMode
	{
		Linear = 1,
		Exponential = 2,
		ExponentialSquared = 3
	}

	public static class RenderSettings
	{
		public static bool fog { get; set; }
		public static FogMode fogMode { get; set; }
		public static Color fogColor { get; set; }
		public static float fogDensity { get; set; }
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; }
		public static Color ambientLight { get; set; }

		static RenderSettings()
		{
			EngineReset();
		}

		/// <summary>Back to a new scene's settings.</summary>
		internal static void EngineReset()
		{
			fog = false;
			fogMode = FogMode.ExponentialSquared;
			fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
			fogDensity = 0.01f;
			fogStartDistance = 0f;
			fogEndDistance = 300f;
			ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
		}
	}
}
