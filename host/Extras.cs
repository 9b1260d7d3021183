using Squid.Tutorial;
using UnityEngine;
using static GameHost.Build;

namespace GameHost
{
	/// <summary>
	/// Level contents off the squid's straight path: a tutorial trigger below the start, a creature for the
	/// gallery down and to the left of it, a treasure fish beyond the encounter behind the start, and the
	/// developer aids (the FPS counter and screen capture). The lessons that teach the skills stand below and
	/// left of the start in the levels their names give: inking and hypno in 1-1 (w0_lvl_01), dashing in 1-5
	/// (w1_lvl_04).
	/// </summary>
	public static class Extras
	{
		public const float TutorialX = 0f, TutorialY = -6f;
		public const float CreatureX = -5f, CreatureY = -6f;
		public const string Creature = "w1_Patrolling";
		public const string Treasure = "lanternfish";
		public static readonly Vector3 TreasurePosition = new Vector3(-26f, -8f, 0f);
		public static readonly Vector3 InkLessonPosition = new Vector3(-10f, -8f, 0f);
		public static readonly Vector3 HypnoLessonPosition = new Vector3(-6f, -14f, 0f);

		public static void Place(int world, int level)
		{
			Level.Trigger<TutorialTrigger>("Tutorial Trigger", TutorialX, TutorialY, 1.5f).Lesson = new LessonSavedAsString(Lesson.W0L1_Motivation);

			Meet("Grouper", new Vector3(CreatureX, CreatureY, 0f), Creature);
			TreasureFish(TreasurePosition);

			if (world == 0 && level == 1)
			{
				SkillLesson(Lesson.W0L1_Inking, TutorialTrigger.Skill.Inking, InkLessonPosition);
				SkillLesson(Lesson.W0L1_Hypno, TutorialTrigger.Skill.Hypno, HypnoLessonPosition);
			}
			if (world == 1 && level == 4)
				SkillLesson(Lesson.W1L4_Dashing, TutorialTrigger.Skill.Dash, InkLessonPosition);

			Label("FPS", null).gameObject.Add<HUDFPS>();
			Obj("Screen Capture").Add<DebugScreenCapture>(d => d.DisableGui = true);
		}

		/// <summary>A tutorial trigger that teaches its skill and queues its lesson.</summary>
		static void SkillLesson(Lesson lesson, TutorialTrigger.Skill skill, Vector3 position)
		{
			TutorialTrigger trigger = Level.Trigger<TutorialTrigger>(lesson + " Trigger", position.x, position.y, 1.5f);
			trigger.Lesson = new LessonSavedAsString(lesson);
			trigger.skillToUnlock = skill;
		}

		/// <summary>A creature the squid meets within 1.5 of it, recorded in the gallery as item.</summary>
		static Meetable Meet(string name, Vector3 position, string item)
		{
			GameObject creature = Obj(name, null, position.x, position.y, position.z);
			Sprite("Model", creature);
			creature.Add<SphereCollider>(c =>
			{
				c.radius = 1.5f;
				c.isTrigger = true;
			});
			return creature.Add<Meetable>(m => m.GalleryItem = item);
		}

		/// <summary>
		/// A treasure for the gallery: met, it counts toward the treasures, scores and, told it was caught, is gone.
		/// </summary>
		static void TreasureFish(Vector3 position)
		{
			Meetable fish = Meet("Lanternfish", position, Treasure);
			fish.IsTreasure = true;
			fish.Target = fish.gameObject;
			fish.gameObject.Add<KillOnEvent>(k => k.KillEvent = "CaughtTreasureFish");
		}
	}
}
