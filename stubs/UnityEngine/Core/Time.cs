// Stand-in for the Unity engine: Time (game time advanced by the host's frames, scaled by timeScale).
namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float fixedDeltaTime { get; set; } = 1f / 30f;
		public static float timeScale { get; set; } = 1f;
		public static float realtimeSinceStartup { get; private set; }
		public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
		public static int frameCount { get; private set; }
		static float levelLoadTime;

		/// <summary>Time is that of the frame's start: the first frame runs at 0, each later one a frame on.</summary>
		internal static void BeginFrame(float dt)
		{
			time += frameCount > 0 ? deltaTime : 0f;
			realtimeSinceStartup += frameCount > 0 ? unscaledDeltaTime : 0f;
			frameCount++;
			unscaledDeltaTime = dt;
			deltaTime = dt * timeScale;
			fixedDeltaTime = deltaTime;
		}

		internal static void LevelLoaded() { levelLoadTime = time; }

		internal static void Reset()
		{
			time = deltaTime = unscaledDeltaTime = realtimeSinceStartup = levelLoadTime = 0f;
			frameCount = 0;
			timeScale = 1f;
			fixedDeltaTime = 1f / 30f;
		}
	}
}
