using Squid.Tutorial;
using UnityEngine;
using static GameHost.Build;

namespace GameHost
{
	/// <summary>
	/// Level contents off the squid's straight path: a tutorial trigger below the start, a creature for the
	/// gallery down and to the left of it, and the developer aids (the FPS counter and screen capture).
	/// </summary>
	public static class Extras
	{
		public const float TutorialX = 0f, TutorialY = -6f;
		public const float CreatureX = -5f, CreatureY = -6f;
		public const string Creature = "w1_Patrolling";

		public static void Place(int world, int level)
		{
			Level.Trigger<TutorialTrigger>("Tutorial Trigger", TutorialX, TutorialY, 1.5f).Lesson = new LessonSavedAsString(Lesson.W0L1_Motivation);

			GameObject creature = Obj("Grouper", null, CreatureX, CreatureY, 0f);
			Sprite("Model", creature);
			creature.Add<SphereCollider>(c =>
			{
				c.radius = 1.5f;
				c.isTrigger = true;
			});
			creature.Add<Meetable>(m => m.GalleryItem = Creature);

			Label("FPS", null).gameObject.Add<HUDFPS>();
			Obj("Screen Capture").Add<DebugScreenCapture>(d => d.DisableGui = true);
		}
	}
}
