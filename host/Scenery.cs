using System.Collections.Generic;
using Squid.FacialAnimation;
using UnityEngine;
using static GameHost.Build;

namespace GameHost
{
	/// <summary>
	/// Level contents of level 1-1 (scene w0_lvl_01) that stage the level rather than feed or threaten the squid.
	/// On the path: a trigger at x = 26 that wakes a spawner waiting below it, and one at x = 54 that pulls the
	/// camera back toward the end of the level. At load: a food patch, two chests of which one is kept, a glow over
	/// the level's chest, a sign for each world, a placeholder that leaves the running game, a hint that goes after
	/// a while and, far along (x = 56), a group whose animated child is off until the camera nears it. Above the
	/// path, a row at y = +12 (x = 20 to 50) of zones the squid swims through: a scary one, a toggle of two kelp
	/// objects, a lamp lit while the squid is inside, a clam, a food that shies away and the gate that loads the next
	/// area behind the load screen. The parts above the path stay at y = +10 and higher, clear of the frenzy. In the
	/// predators' lane, left of the lurking predator (x = 39), a breakable pillar.
	/// </summary>
	public static class Scenery
	{
		public const float RowY = 12f;
		public static readonly Vector3 SpawnTriggerPosition = new Vector3(26f, 0f, 0f);
		public static readonly Vector3 CameraSwitchPosition = new Vector3(54f, 0f, 0f);
		public static readonly Vector3 EmotionPosition = new Vector3(20f, RowY, 0f);
		public static readonly Vector3 TogglePosition = new Vector3(26f, RowY, 0f);
		public static readonly Vector3 LampSwitchPosition = new Vector3(32f, RowY, 0f);
		public static readonly Vector3 ClamPosition = new Vector3(38f, RowY, 0f);
		public static readonly Vector3 ShyFoodPosition = new Vector3(44f, RowY, 0f);
		public static readonly Vector3 NextAreaPosition = new Vector3(50f, RowY, 0f);
		public static readonly Vector3 PillarPosition = new Vector3(39f, -14f, 0f);

		public static void Place(int world, int level)
		{
			if (world != 0 || level != 1)
				return;
			Spawning();
			CameraSwitch();
			Decor();
			Zones();
			NextArea();
			Breakable("Coral Pillar", PillarPosition);
		}

		/// <summary>A trigger on the path lists a spawner below it (x = 28, y = -6) that waits to be told.</summary>
		static void Spawning()
		{
			FishStats fish = Creatures.Fish("Ambush Fish", null, 0f, 0f);
			Spawner spawner = Obj("Ambush Spawner", null, 28f, -6f).Add<Spawner>(s =>
			{
				s.Auto = false;
				s.Count = 3;
				s.MaxRadius = 1.5f;
				s.Object = Host.MakeAsset(fish.gameObject).GetComponent<FishStats>();
			});
			Level.Trigger<SpawnTrigger>("Spawn Trigger", SpawnTriggerPosition.x, SpawnTriggerPosition.y, 1.5f).spawnerObjects = new[] { spawner.gameObject };
		}

		/// <summary>Before the end: the camera goes half way to the end of the level and draws back to z = -40.</summary>
		static void CameraSwitch()
		{
			global::CameraSwitch camera = Level.Trigger<global::CameraSwitch>("Camera Switch", CameraSwitchPosition.x, CameraSwitchPosition.y, 1.5f);
			camera.Lerp = 0.5f;
			camera.Dist = -40f;
			camera.FocusObject = GameObject.Find("End Of Level");
		}

		/// <summary>What is set up as the level loads, in the upper right, away from the squid's way.</summary>
		static void Decor()
		{
			GameObject food = Level.Food("Patch Food", 0f, 0f).gameObject;
			Obj("Food Patch", null, 24f, 24f).Add<FunSpawner>(f =>
			{
				f.SpawnedObject = Host.MakeAsset(food);
				f.Count = 4;
				f.Radius = 2f;
			});

			GameObject[] chests = { Obj("Spare Chest 1", null, 34f, 20f), Obj("Spare Chest 2", null, 38f, 20f) };
			foreach (GameObject chest in chests)
				Sprite("Model", chest);
			Obj("Chest Picker", null, 36f, 20f).Add<TreasureChestActivator>(a => a.chests = chests);

			Sprite("Chest Glow", null).gameObject.Add<TreasureTracker>(t =>
			{
				t.FocusObject = GameObject.Find("Treasure Chest");
				t.Dist = 1f;
				t.TreasureColor = new Color(1f, 0.85f, 0.3f, 1f);
			});

			for (int w = 0; w < MetaGame.WORLD_COUNT; w++)
			{
				int world = w;
				Sprite("World " + (w + 1) + " Sign", null, 40f + 4f * w, 24f).gameObject.Add<WorldDependentItem>(i => i.World = world);
			}

			Sprite("Placeholder Rock", null, 20f, 20f).gameObject.Add<NotFinalArt>();
			Sprite("Swim Hint", null, 16f, 16f).gameObject.Add<KillAfterTime>(k => k.m_duration = 10f);

			GameObject group = Obj("Distant Kelp", null, 56f, 6f);
			GameObject kelp = Obj("Kelp", group);
			Level.Animations(kelp, "kelp", "sway");
			Sprite("Model", kelp);
			group.Add<OffscreenDisabler>(o => o.MaxObjectRadius = 5f);
		}

		/// <summary>The row of zones above the path.</summary>
		static void Zones()
		{
			Level.Trigger<SquidEmotionTrigger>("Scary Zone", EmotionPosition.x, EmotionPosition.y, 2f).Mindset.Value = Mindset.ScaredEnvironmental;

			GameObject closed = Sprite("Kelp Closed", null, TogglePosition.x, TogglePosition.y + 4f).gameObject;
			GameObject open = Sprite("Kelp Open", null, TogglePosition.x, TogglePosition.y + 4f).gameObject;
			open.SetActive(false);
			ToggleGameObjects toggle = Level.Trigger<ToggleGameObjects>("Kelp Switch", TogglePosition.x, TogglePosition.y, 1.5f);
			toggle.objectsToActivate = new[] { open };
			toggle.objectsToDeactivate = new[] { closed };

			GameObject lamp = Obj("Lamp", null, LampSwitchPosition.x, LampSwitchPosition.y + 4f);
			lamp.Add<Light>();
			ToggleBehaviour lit = Level.Trigger<ToggleBehaviour>("Lamp Switch", LampSwitchPosition.x, LampSwitchPosition.y, 1.5f);
			lit.Target = lamp;
			lit.Persistence = Squid.Trigger.Persistence.ToggleOnOff;
			lit.Behaviours = new List<string> { "Light" };

			Clam("Clam", ClamPosition);

			FunEdible shy = Level.Food("Shy Food", ShyFoodPosition.x, ShyFoodPosition.y);
			shy.gameObject.Add<SphereCollider>(c =>
			{
				c.radius = 2f;
				c.isTrigger = true;
			});
			shy.gameObject.Add<FoodAvoidance>();
		}

		/// <summary>A clam that snaps open with a sound and a burst of bubbles when touched, at most every 3 s, and idles between.</summary>
		static void Clam(string name, Vector3 position)
		{
			GameObject clam = Obj(name, null, position.x, position.y, position.z);
			clam.Add<SphereCollider>(c =>
			{
				c.radius = 1.5f;
				c.isTrigger = true;
			});
			clam.Add<AudioSource>(a => a.playOnAwake = false);
			Animation animation = Level.Animations(clam, "clam", "idle", "open");
			Sprite("Model", clam);
			GameObject bubbles = Obj("Bubbles");
			bubbles.Add<ParticleSystem>(p =>
			{
				p.loop = false;
				p.duration = 1f;
			});
			clam.Add<Triggerscript>(t =>
			{
				t.m_animationController = animation;
				t.m_animationTriggered = "clam_open_anm";
				t.m_idleAnimation = "clam_idle_anm";
				t.m_soundClip = Clip("Clam Snap", 1f);
				t.m_triggerVFX = Host.MakeAsset(bubbles);
				t.m_triggerCooldown = 3f;
			});
		}

		/// <summary>
		/// The gate to the next area: behind the load screen (under the camera) it places a reef encounter under its
		/// parent above the gate.
		/// </summary>
		static void NextArea()
		{
			GameObject screen = Obj("Load Screen", GameObject.Find("Main Camera"), 0f, 0f, 1f);
			MeshRenderer black = screen.Add<MeshRenderer>(r => r.sharedMaterial = new Material(Shader.Find("Diffuse")) { name = "Load Screen" });
			SpriteText text = Label("Text", screen);
			screen.Add<LoadScreen>(l =>
			{
				l.loadScreenMat = black.sharedMaterial;
				l.loadScreenText = text;
			});

			GameObject reef = Creatures.Encounter("Reef Encounter", 0f, 0f, 4f);

			GameObject parent = Obj("Next Area", null, NextAreaPosition.x, NextAreaPosition.y + 8f);
			LoadNextArea gate = Level.Trigger<LoadNextArea>("Next Area Gate", NextAreaPosition.x, NextAreaPosition.y, 1.5f);
			gate.encounterParent = parent.transform;
			gate.encountersToSpawn = new[] { Host.MakeAsset(reef).transform };
		}
	
		/// <summary>
		/// A brittle pillar in the predators' lane, on the lurking predator's way toward a squid coming from the
		/// start: the predator, inked, lunges at it, and keeps its momentum on hitting it.
		/// </summary>
		static void Breakable(string name, Vector3 position)
		{
			GameObject pillar = Obj(name, null, position.x, position.y, position.z);
			pillar.Add<SphereCollider>(c => c.radius = 0.75f);
			Sprite("Model", pillar);
			pillar.Add<global::Breakable>();
		}
	}
}
