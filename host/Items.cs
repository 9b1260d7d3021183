using UnityEngine;
using static GameHost.Build;

namespace GameHost
{
	/// <summary>
	/// Level contents: the items and hazards, in a row above and behind the squid's start (y = +12, x = 0 and
	/// less) and a frenzy encounter high above it (y = +17 to +28), out of the way of the straight swim along +x:
	/// a growth gate, a camouflage rock, a bio-glow zone, a treasure chest and a volcano vent that toggles. A trap
	/// lies in the predators' lane, beside the lurking predator on the side away from the checkpoint. Higher up
	/// (y = +23 to +26, x = -12 to -16) a torpedo ray rests beside a dark area.
	/// </summary>
	public static class Items
	{
		public static readonly Vector3 GatePosition = new Vector3(0f, 12f, 0f);
		public static readonly Vector3 CamouflagePosition = new Vector3(-10f, 12f, 0f);
		public static readonly Vector3 BioGlowPosition = new Vector3(-18f, 12f, 0f);
		public static readonly Vector3 ChestPosition = new Vector3(-26f, 12f, 0f);
		public static readonly Vector3 VentPosition = new Vector3(-34f, 12f, 0f);
		public static readonly Vector3 FrenzyPosition = new Vector3(6f, 24f, 0f);
		public static readonly Vector3 GoPosition = new Vector3(6f, 17f, 0f);
		public static readonly Vector3 TrapPosition = new Vector3(52f, -14f, 0f);
		public static readonly Vector3 RayPosition = new Vector3(-16f, 26f, 0f);
		public static readonly Vector3 DarkAreaPosition = new Vector3(-12.5f, 23f, 0f);

		public static void Place(int world, int level)
		{
			GrowthGate("Growth Gate", GatePosition);
			Camouflage("Camouflage Rock", CamouflagePosition);
			Level.Trigger<BioGlowSwitch>("Bio Glow Zone", BioGlowPosition.x, BioGlowPosition.y, 2.5f).BioIntensity = 5f;
			Chest("Treasure Chest", ChestPosition);
			Vent("Volcano Vent", VentPosition);
			Frenzy("Frenzy", FrenzyPosition, GoPosition);
			Trap("Trap", TrapPosition);
			TorpedoRay("Torpedo Ray", RayPosition, DarkArea("Dark Area", DarkAreaPosition));
		}

		/// <summary>
		/// A gate that opens at size 2. Turned a quarter (z = 270) it pushes down, against a squid coming up
		/// from below; its reach is half its x scale (2, a tenth more while shut).
		/// </summary>
		static void GrowthGate(string name, Vector3 position)
		{
			GameObject gate = Obj(name, null, position.x, position.y, position.z);
			gate.transform.localRotation = Quaternion.Euler(0f, 0f, 270f);
			gate.transform.localScale = new Vector3(4f, 4f, 4f);
			gate.Add<SphereCollider>(c =>
			{
				c.radius = 0.55f;
				c.isTrigger = true;
			});
			GameObject strong = Obj("Strong", gate);
			Sprite("Model", strong);
			GameObject weak = Obj("Weak", gate);
			Sprite("Model", weak);
			gate.Add<ForceGate>(g =>
			{
				g.Force = 0f;
				g.SizeToOpen = 2f;
				g.StrongObject = strong;
				g.WeakObject = weak;
			});
		}

		/// <summary>
		/// A rock whose model and ledge glow until the squid hides in the spot beside it; the spot tints the squid
		/// to the rock's colour.
		/// </summary>
		static void Camouflage(string name, Vector3 position)
		{
			GameObject rock = Obj(name, null, position.x, position.y, position.z);
			Sprite("Model", rock).sharedMaterial.SetFloat("_GlowIntensity", 1f);
			Sprite("Ledge", rock, 1.5f, -1f, 0f).sharedMaterial.SetFloat("_GlowIntensity", 1f);
			GameObject spot = Obj("Camouflage Spot", rock);
			spot.Add<SphereCollider>(c =>
			{
				c.radius = 2.5f;
				c.isTrigger = true;
			});
			spot.Add<CamouflageSpot>(s => s.Color = new Color(0.3f, 0.5f, 0.2f, 1f));
		}

		/// <summary>A chest that opens when the squid touches it: the lid swings, its glow stops, a sound plays.</summary>
		static void Chest(string name, Vector3 position)
		{
			GameObject chest = Obj(name, null, position.x, position.y, position.z);
			chest.Add<SphereCollider>(c =>
			{
				c.radius = 1f;
				c.isTrigger = true;
			});
			chest.Add<AudioSource>(a =>
			{
				a.playOnAwake = false;
				a.clip = Clip("Chest Open", 1f);
			});
			Transform bottom = Sprite("Chest Bottom", chest).transform;
			Transform top = Sprite("Chest Top", chest, 0f, 0.5f, 0f).transform;
			top.localRotation = Quaternion.Euler(295f, 0f, 0f);
			ParticleSystem glow = Obj("Glow", chest).Add<ParticleSystem>();
			// Plays from the start, as a system set to play on awake.
			glow.Play();
			ParticleSystem open = Obj("Open", chest).Add<ParticleSystem>(p =>
			{
				p.loop = false;
				p.duration = 1f;
			});
			chest.Add<TreasureChest>(t =>
			{
				t.chestTop = top;
				t.chestBot = bottom;
				t.glowParticles = glow;
				t.openParticles = open;
			});
		}

		/// <summary>A vent that erupts for 2 s, then rests for 3 s: its hot-water trigger and its smoke go together.</summary>
		static void Vent(string name, Vector3 position)
		{
			GameObject vent = Obj(name, null, position.x, position.y, position.z);
			Sprite("Model", vent);
			GameObject eruption = Obj("Eruption", vent, 0f, 1.5f, 0f);
			eruption.Add<SphereCollider>(c =>
			{
				c.radius = 1.5f;
				c.isTrigger = true;
			});
			eruption.Add<ParticleSystem>().Play();
			vent.Add<ToggleParticle>(t =>
			{
				t.onTime = 2f;
				t.offTime = 3f;
				t.toggleGameObject = eruption;
			});
		}

		/// <summary>
		/// A frenzy: an encounter that switches on while the squid is inside it. Its Encounter holds a reset
		/// timer that waits for "Go", a frenzy tracker that cancels the timer once all its food is eaten, and a
		/// spawner that places three slow little fish as that food, within a unit of the encounter's centre. The "Go" trigger lies at the encounter's
		/// lower edge, on the way up to the food.
		/// </summary>
		static void Frenzy(string name, Vector3 position, Vector3 go)
		{
			GameObject root = Obj(name, null, position.x, position.y, position.z);
			GameObject spawner = Obj("Encounter Spawner", root, 0f, -2f, 0f);
			spawner.Add<SphereCollider>(c =>
			{
				c.radius = 7f;
				c.isTrigger = true;
			});
			spawner.Add<EncounterSpawner>(s => s.EncounterRootObject = root);
			GameObject encounter = Obj("Encounter", root);
			encounter.Add<SphereCollider>(c =>
			{
				c.radius = 6f;
				c.isTrigger = true;
			});
			encounter.Add<Encounter>();
			ResetTimer timer = encounter.Add<ResetTimer>(t =>
			{
				t.WaitForGo = true;
				t.TimeBeforeReset = 5f;
			});
			FrenzyTracker tracker = encounter.Add<FrenzyTracker>(f =>
			{
				f.PercentForStar = 100f;
				f.Timer = timer;
			});
			FishStats food = Creatures.Fish("Frenzy Fish", null, 0f, 0f, f =>
			{
				f.Size = 0.3f;
				f.Speed = 0.5f;
				f.AvoidRadius = 0.5f;
			});
			food.gameObject.Add<SphereCollider>(c => c.radius = 0.3f);
			food.gameObject.Add<FunEdible>(f => f.GalleryItem = "w1_FodderSlow");
			Obj("Food Spawner", encounter).Add<Spawner>(s =>
			{
				s.Count = 3;
				s.DisableOffscreen = false;
				s.FrenzyTrackerBar = tracker;
				s.Object = Host.MakeAsset(food.gameObject).GetComponent<FishStats>();
				// Laid out by hand in the scene (a blueprint), so the food lies where it was put.
				s.Distribution = Squid.Spawning.Distribution.Blueprint;
				Vector3[] spots = { new Vector3(-0.7f, -0.6f, 0f), new Vector3(0.6f, -0.2f, 0f), new Vector3(-0.2f, 0.7f, 0f) };
				int i = 0;
				foreach (FenvaVel.Unity.Types.OffsetPlacement spot in s.Blueprint)
					spot.Position = spots[i++];
			});
			Obj("Go Trigger", root, go.x - position.x, go.y - position.y, 0f).Add<SphereCollider>(c =>
			{
				c.radius = 1.5f;
				c.isTrigger = true;
			}).gameObject.Add<GoTrigger>(g => g.Encounter = encounter);
		}

		/// <summary>
		/// A trap that flashes while a predator chases and catches a hostile of size 2 or more that swims into it.
		/// It glows through its model, the trap's parent.
		/// </summary>
		static void Trap(string name, Vector3 position)
		{
			GameObject model = Obj(name, null, position.x, position.y, position.z);
			model.Add<MeshRenderer>(r => r.sharedMaterial = Level.Skin(name + " Skin"));
			GameObject trap = Obj("Trap Trigger", model);
			trap.Add<SphereCollider>(c =>
			{
				c.radius = 2f;
				c.isTrigger = true;
			});
			trap.Add<Trap>(t =>
			{
				t.TrapSize = 2f;
				t.Duration = Squid.World.TrapEffectDuration.OnlyWhenChasing;
				t.Effect = Squid.World.TrapEffect.Flash;
			});
		}

		/// <summary>
		/// Dark water that blocks the way (a solid ball on the World layer) until a torpedo ray shocks it open;
		/// the ray then leaves by its two exit points.
		/// </summary>
		static TorpedoDarkArea DarkArea(string name, Vector3 position)
		{
			GameObject dark = Obj(name, null, position.x, position.y, position.z);
			dark.layer = LayerMask.NameToLayer("World");
			dark.Add<SphereCollider>(c => c.radius = 1f);
			dark.Add<Rigidbody>();
			ParticleSystem murk = Obj("Murk", dark).Add<ParticleSystem>();
			murk.Play();
			return dark.Add<TorpedoDarkArea>(d =>
			{
				d.darkParticles = murk;
				d.exitWaypoints = new[] { Obj("Exit 1", dark, 3f, 2f, 0f).transform, Obj("Exit 2", dark, 6f, 4f, 0f).transform };
			});
		}

		/// <summary>
		/// A torpedo ray resting beside the dark area (just out of its reach): ink within 2.5 wakes it and it
		/// follows the ink; once the dark area is in reach and in sight it shocks it open.
		/// </summary>
		static void TorpedoRay(string name, Vector3 position, TorpedoDarkArea dark)
		{
			GameObject ray = Obj(name, null, position.x, position.y, position.z);
			ray.Add<SphereCollider>(c =>
			{
				c.radius = 2.5f;
				c.isTrigger = true;
			});
			ray.Add<Rigidbody>();
			GameObject model = Obj("Model", ray);
			// The ray plays its clips by their own names: a placeholder clip of a second for each.
			Animation anim = model.Add<Animation>(a => a.playAutomatically = false);
			foreach (string clip in new[] { "resting", "restingWake", "idle", "swim", "L_Turn", "R_Turn", "electrocute" })
				anim.AddClip(new AnimationClip { name = clip, length = 1f }, clip);
			MeshRenderer skin = model.Add<MeshRenderer>(r => r.sharedMaterial = Level.Skin(name + " Skin"));
			GameObject sparks = Obj("Sparks", ray);
			sparks.Add<MeshRenderer>();
			ParticleSystem particles = sparks.Add<ParticleSystem>(p => p.duration = 1f);
			Obj("Hum", ray).Add<AudioSource>(a =>
			{
				a.playOnAwake = false;
				a.clip = Clip("Hum", 2f);
				a.loop = true;
			});
			ray.Add<TorpedoRay>(t =>
			{
				t.inkTimeout = 10f;
				t.speed = 2f;
				t.areaToUnlock = dark;
				t.myAnim = anim;
				t.myRenderer = skin;
				t.myParticles = particles;
				t.layerMask = 1 << LayerMask.NameToLayer("World");
			});
		}
	}
}
