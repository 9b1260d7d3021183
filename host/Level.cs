using System;
using System.Linq;
using Squid.Audio;
using UnityEngine;
using static GameHost.Build;

namespace GameHost
{
	/// <summary>
	/// The level scenes w{W}_lvl_{NN}: one builder for all. The squid starts at the origin and swims along
	/// +x; the creatures, food and triggers stand along that short path, the end of the level at x = 60.
	/// </summary>
	public static partial class Level
	{
		public const float EndX = 60f;

		/// <summary>Animation names the squid's scripts play; each gets a placeholder clip.</summary>
		static readonly string[] SquidAnims =
		{
			"idle", "idleInactive1", "idleInactive2", "idleInactive3", "swim", "swimFrantic", "hideIdle", "swimUp",
			"swimDown", "hypnoDance", "swimInk", "grow", "hitReaction", "death", "eatL", "eatR", "dash", "ink",
			"statsHappy", "statsSad", "fail", "intro", "outro",
			"faceNeutral", "faceHappy", "faceSad", "faceAngry", "faceScared", "faceShocked", "faceSneaky",
		};

		/// <summary>The music the scripts ask for by type, as placeholder clips.</summary>
		public static MusicData[] MusicList(params string[] types)
		{
			return types.Select(t => new MusicData(t, Clip(t, 60f))).ToArray();
		}

		/// <summary>An Animation with a placeholder clip "prefix_name_anm" of a second for each name.</summary>
		public static Animation Animations(GameObject go, string prefix, params string[] names)
		{
			Animation animation = go.Add<Animation>(a => a.playAutomatically = false);
			foreach (string n in names.Reverse())
			{
				animation.clip = new AnimationClip { name = prefix + "_" + n + "_anm", length = 1f };
				animation.AddClip(animation.clip, animation.clip.name);
			}
			return animation;
		}

		public static void BuildLevel(int world, int level)
		{
			GameObject camera = Obj("Main Camera", null, 0, 0, -30);
			camera.tag = "MainCamera";
			camera.Add<Camera>();
			camera.Add<AudioListener>();
			camera.Add<LoadMusicHandler>();
			camera.Add<LookAtTarget>();

			NisManager nisManager = Obj("Nis Manager").Add<NisManager>();
			GameObject guts = Obj(".Guts");
			guts.Add<UserSettings>();
			guts.Add<CausticValues>();
			// The seabed below the level, where the caustics of the light play.
			MeshRenderer seabed = Sprite("Seabed", null, 0f, -30f, 10f);
			seabed.sharedMaterial.SetVector("_CausticVec", Vector4.zero);
			seabed.sharedMaterial.SetVector("_CausticVec2", Vector4.zero);
			seabed.gameObject.Add<CausticEffect>();
			Obj("RenderValues").Add<RenderValues>();
			bool musicAfterNis = world == NisMusicWorld && level == NisMusicLevel;
			GameObject music = Obj("Music");
			music.Add<AudioSource>(a => a.playOnAwake = false);
			music.Add<MusicMan>(m =>
			{
				m.Music = MusicList("Main", "Predator", "StatsSuccess", "StatsFailure", "introToOutro", "outroThrash");
				m.StartMusic = musicAfterNis ? "" : "Main";
			});
			if (musicAfterNis)
				music.Add<PlayMusicAfterNIS>(p =>
				{
					p.musicScript = music.GetComponent<MusicMan>();
					p.nisManager = nisManager;
					p.timeToWait = 2f;
				});
			GameObject secondary = Obj("Secondary Music");
			secondary.Add<AudioSource>(a => a.playOnAwake = false);
			secondary.Add<MusicMan>(m => m.Music = MusicList("Hypno"));

			GameObject gameplay = Obj("Gameplay");
			gameplay.Add<TurnOnGameUI>();
			gameplay.Add<FeatureManager>();
			gameplay.Add<TutorialStorage>();
			gameplay.Add<TutorialManager>();
			gameplay.Add<ChaseMan>();
			gameplay.Add<EncounterManager>();
			gameplay.Add<GameStats>();
			Obj("AudioSettings").Add<AudioSettings>();
			Squid();

			Obj("WorldInfo").Add<WorldInfo>(w =>
			{
				w.WorldNumber = world;
				w.LevelNumber = level;
				w.LevelNameID = "LevelName_" + world + "-" + level;
				w.FishFractionForSize2 = 0.3f;
				w.FishFractionForSize3 = 0.6f;
				w.FishFractionForStar1 = 0.3f;
				w.FishFractionForStar2 = 0.6f;
				w.FishFractionForStar3 = 0.9f;
				w.TargetFishCombo = 5;
				w.ScoreForStarTwo = 1000;
				w.ScoreForStarThree = 5000;
				w.forceUnlockDash = w.forceUnlockInk = w.forceUnlockHypno = false;
			});
			ScorePopups();

			GameObject surface = Obj("Gameplay Surface", camera, 0, 0, 1);
			surface.layer = 2;
			surface.Add<BoxCollider>(b =>
			{
				b.isTrigger = true;
				b.size = new Vector3(200f, 200f, 0.01f);
			});
			surface.Add<UIButton>();
			surface.Add<GameplaySurface>();
			Obj("stat_screen_locator", null, 0, 0, -10).Add<StatCameraMove>();

			for (int i = 0; i < 10; i++)
				Food("Food " + (i + 1), 4f + 2f * i, 0f);
			Trigger<Checkpoint>("Checkpoint", 30f, 0f, 2f);
			Trigger<EndOfLevel>("End Of Level", EndX, 0f, 3f);
			if (world == LastWorld && level == LastLevel)
				Outro();
			Place(world, level);
		}

		/// <summary>The scene of level 1-2, whose main music starts after its first cut-scene.</summary>
		public const int NisMusicWorld = 1, NisMusicLevel = 1;

		/// <summary>The scene of the last level, 3-7, whose end plays the outro.</summary>
		public const int LastWorld = 3, LastLevel = 7;

		/// <summary>Where the squid, on its way to the last level's end, sets off the outro's music and its thrash.</summary>
		public const float OutroMusicX = 42f, OutroThrashX = 54f;

		/// <summary>
		/// The last level's ending, beyond the end of the level: its characters (the shark hidden until it plays),
		/// eight cameras, ink bursts, the hero's scale and colour tweens, the fade to black, its music and the level
		/// light it turns off while it plays.
		/// </summary>
		static void Outro()
		{
			Light light = Obj("Level Light").Add<Light>();
			Trigger<TriggerOutroMusic>("Outro Music Trigger", OutroMusicX, 0f, 2f);
			Trigger<TriggerOutroThrash>("Outro Thrash Trigger", OutroThrashX, 0f, 2f);
			GameObject outro = Obj("Outro", null, 200f, 0f, 0f);
			GameObject objects = Obj("Outro Objects", outro);
			var cameras = new Camera[8];
			for (int i = 0; i < cameras.Length; i++)
				cameras[i] = Obj("Outro Camera " + (i + 1), objects, 0f, 0f, -20f).Add<Camera>(c => c.enabled = false);
			GameObject hero = Obj("Hero", outro);
			MeshRenderer heroModel = Sprite("Model", hero);
			heroModel.sharedMaterial.color = Color.white;
			GameObject shark = Obj("Shark", objects);
			shark.SetActive(false);
			GameObject fade = Sprite("Fade To Black", outro, 0f, 0f, -19f).gameObject;
			outro.Add<OutroMovie>(o =>
			{
				o.outroObjects = objects;
				o.cam1 = cameras[0];
				o.cam2 = cameras[1];
				o.cam3 = cameras[2];
				o.cam4 = cameras[3];
				o.cam5 = cameras[4];
				o.cam6 = cameras[5];
				o.cam7 = cameras[6];
				o.cam8 = cameras[7];
				o.animAlphie = Animations(hero, "hero", "outro");
				o.animAngler = Animations(Obj("Angler", objects), "angler", "outro");
				o.animGoblin = Animations(Obj("Goblin", objects), "goblin", "outro");
				o.animMilfie = Animations(Obj("Milfie", objects), "milfie", "outro");
				o.animShark = Animations(shark, "shark", "outro");
				o.alphieScaleTransform = hero.transform;
				o.inkParticles = new[] { Obj("Ink Burst 1", objects).Add<ParticleSystem>() };
				o.inkParticles2 = new[] { Obj("Ink Burst 2", objects).Add<ParticleSystem>() };
				o.alphieTweenScale = hero.Add<TweenScale>(t => t.enabled = false);
				o.alphieTweenColor = heroModel.gameObject.Add<TweenColor>(t => t.enabled = false);
				o.outroMusicSource = outro.Add<AudioSource>(a =>
				{
					a.clip = Clip("Outro", 30f);
					a.playOnAwake = false;
				});
				o.lightsTurnOffForOutro = new[] { light };
				o.fadeToBlackTween = fade.Add<TweenColor>(t =>
				{
					t.from = Color.clear;
					t.to = Color.black;
					t.enabled = false;
				});
			});
		}

		static void Squid()
		{
			GameObject squid = Obj("Squid");
			squid.tag = "Player";
			squid.layer = LayerMask.NameToLayer("Squid");
			squid.Add<SphereCollider>(c => c.radius = 0.5f);
			squid.Add<Rigidbody>();
			Animations(squid, "squid", SquidAnims);
			squid.Add<SkinnedMeshRenderer>(r => r.sharedMaterial = Skin("Squid Skin"));
			GameObject mouth = Obj("Mouth", squid, 0.5f, 0f, 0f);
			mouth.Add<Mouth>();
			squid.Add<Reach>(r =>
			{
				r.EatJointL = Obj("Eat Joint L", squid, 0.5f, 0.3f, 0f).transform;
				r.EatJointR = Obj("Eat Joint R", squid, 0.5f, -0.3f, 0f).transform;
			});
			squid.Add<AnimHelper>();
			GameObject face = Obj("Face", squid);
			squid.Add<global::FacialAnimation>(f => f.FacialTransform = face.transform);
			squid.Add<SquidEmotionController>();
			squid.Add<Appearance>();
			squid.Add<CamouflageTracker>();
			squid.Add<BioGlowTracker>();
			squid.Add<HealthManager>();
			squid.Add<SquidStats>();
			squid.Add<SquidEat>(e =>
			{
				e.killerTentacleL = squid.GetComponent<Reach>().EatJointL;
				e.killerTentacleR = squid.GetComponent<Reach>().EatJointR;
			});
			squid.Add<DashiSquid>();
			squid.Add<ForceballResponder>();
			squid.Add<HypnoOrganizer>();
			GameObject ink = Obj("Ink");
			ink.layer = squid.layer;
			ink.Add<SphereCollider>(c =>
			{
				c.radius = 1f;
				c.isTrigger = true;
			});
			ink.Add<Rigidbody>();
			ink.Add<Ink>();
			squid.Add<Inker>(i => i.inkType = Host.MakeAsset(ink));
			squid.Add<SquidMove>();
			SquidExtras(squid);
		}

		/// <summary>
		/// The squid's glows, trails and markers: the newborn glow gone at the first growth, the growth lesson
		/// (its trigger collider switched off, the lesson comes by the event), bubbles that always point up, a
		/// glow sized by the camera's distance, a trail off while swimming, a timed trail and the hypno ring, shown
		/// at its material's alpha while the squid hypnotises.
		/// </summary>
		static void SquidExtras(GameObject squid)
		{
			squid.Add<ResetGlow>(r => r.resetColor = Color.white);
			Sprite("Newborn Glow", squid).gameObject.Add<KillOnEvent>(k => k.KillEvent = "StartGrow");
			GameObject lesson = Obj("Growth Lesson", squid);
			lesson.SetActive(false);
			lesson.Add<SphereCollider>(c =>
			{
				c.isTrigger = true;
				c.enabled = false;
			});
			lesson.Add<TutorialEvent>(t =>
			{
				t.EventName = "StartGrow";
				t.Lesson = new global::Squid.Tutorial.LessonSavedAsString(global::Squid.Tutorial.Lesson.W0L1_Growth);
			});
			lesson.SetActive(true);
			Sprite("Bubbles", squid, 0f, 1f, 0f).gameObject.Add<AlwaysFaceDirection>(a => a.Direction = AlwaysFaceDirection.Dir.Up);
			Sprite("Glow", squid).gameObject.Add<GlowResizer>();
			GameObject swimTrail = Obj("Swim Trail", squid, -0.5f, 0f, 0f);
			swimTrail.Add<TrailRenderer>(t => t.time = 0.5f);
			swimTrail.Add<TrailRendererDisabler>(d => d.Disablers.Add(new TrailRendererDisabler.Disabler
			{
				Type = TrailRendererDisabler.DisableType.Toggle,
				Start = "StartSwim",
				End = "StopSwim",
			}));
			GameObject timedTrail = Obj("Timed Trail", squid, -0.5f, 0f, 0f);
			timedTrail.Add<TrailRenderer>(t => t.time = 1f);
			timedTrail.Add<TrailSequencer>(t =>
			{
				t.StartFrame = 15;
				t.DurationFrames = 60;
			});
			MeshRenderer ring = Sprite("Hypno Ring", squid);
			ring.sharedMaterial.color = new Color(0.6f, 0.3f, 1f, 0.8f);
			ring.gameObject.Add<HypnoArtController>();
		}

		/// <summary>A creature's material with the shader values the game's appearance scripts write.</summary>
		public static Material Skin(string name)
		{
			var m = new Material(Shader.Find("Squid/Creature")) { name = name };
			foreach (string p in new[] { "_PearlIntensity", "_RimIntensity", "_RimPower", "_FogIntensity", "_HideIntensity", "_GlowIntensity", "_BioIntensity" })
				m.SetFloat(p, 0f);
			m.SetColor("_Color", Color.white);
			m.SetColor("_EyeColor", Color.white);
			m.SetColor("_FogColor", Color.white);
			m.SetVector("_HypnoVec", Vector4.zero);
			m.SetVector("_ThrobVec", Vector4.zero);
			return m;
		}

		static void ScorePopups()
		{
			GameObject popups = Obj("Score Popups");
			popups.Add<AudioSource>(a => a.playOnAwake = false);
			popups.Add<SFXVolumeUpdater>();
			popups.Add<ScorePopupManager>(m =>
			{
				m.comboPopup = Popup(popups, "Combo Popup");
				m.predatorPopup = Popup(popups, "Predator Popup");
				m.treasureChestPopup = Popup(popups, "Treasure Chest Popup");
				m.treasureFishPopup = Popup(popups, "Treasure Fish Popup");
				m.comboSound = Clip("Combo", 1f);
				m.treasureFishSound = Clip("Treasure Fish", 1f);
			});
		}

		static ScorePopup Popup(GameObject parent, string name)
		{
			GameObject popup = Obj(name, parent);
			return popup.Add<ScorePopup>(p =>
			{
				p.icon = Obj("Icon", popup).Add<UIButton>();
				p.text = Label("Text", popup);
			});
		}

		public static FunEdible Food(string name, float x, float y)
		{
			GameObject food = Obj(name, null, x, y, 0);
			food.Add<SphereCollider>(c => c.radius = 0.3f);
			Sprite("Model", food);
			return food.Add<FunEdible>(f => f.GalleryItem = "FishEggClutch");
		}

		public static T Trigger<T>(string name, float x, float y, float radius) where T : Component
		{
			GameObject go = Obj(name, null, x, y, 0);
			go.Add<SphereCollider>(c =>
			{
				c.radius = radius;
				c.isTrigger = true;
			});
			return go.Add<T>();
		}

		/// <summary>The creatures and items of the level beyond the squid's own path (Creatures.cs, Items.cs).</summary>
		static partial void Place(int world, int level);
	}
}
