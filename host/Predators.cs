using System;
using System.Collections.Generic;
using UnityEngine;
using static GameHost.Build;

namespace GameHost
{
	/// <summary>
	/// Level contents: the hostile creatures, in a lane below the squid's straight path (y = -10 and lower),
	/// out of their reach while the squid keeps to y = 0. An attacker sits in the lane at x = 12; a lurking
	/// predator waits deep below it beyond the checkpoint, at x = 45. In 1-1 (w0_lvl_01) another lurks below
	/// where hypno is learned, and only hypno brings it out.
	/// </summary>
	public static class Predators
	{
		public static readonly Vector3 AttackerPosition = new Vector3(12f, -10f, 0f);
		public static readonly Vector3 PredatorPosition = new Vector3(45f, -14f, 0f);
		public static readonly Vector3 HypnoLurkerPosition = new Vector3(-12f, -22f, 0f);

		public static void Place(int world, int level)
		{
			Attacker("Attacker", AttackerPosition);
			Predator("Predator", PredatorPosition);
			if (world == 0 && level == 1)
				Predator("Hypno Lurker", HypnoLurkerPosition, lurker =>
				{
					FishStats stats = lurker.GetComponent<FishStats>();
					stats.HostileLurkingStyle = FishStats.LurkingStyle.EmergeByTrigger;
					stats.HostileDetectPreyUnlurk = false;
					lurker.Add<HypnoUnlurk>(h => h.Radius = 16f);
				});
		}

		/// <summary>
		/// A creature fixed in place that observes a smaller squid within 6, winds up within 4 and strikes
		/// at the point "Strike" (Attacking).
		/// </summary>
		static void Attacker(string name, Vector3 position)
		{
			GameObject attacker = Obj(name, null, position.x, position.y, position.z);
			// Built inactive, as a scene holds its fields before the first Awake.
			attacker.SetActive(false);
			Level.Animations(attacker, "attacker", "idle", "idleCombat", "attackTell", "attackIn", "attackOut", "cower");
			attacker.Add<AnimHelper>();
			Sprite("Model", attacker);
			GameObject strike = Obj("Strike", attacker, 0f, 1f, 0f);
			attacker.Add<Attacking>(a =>
			{
				var damage = new Squid.Attacking.DamageData { Distance = 3.5f };
				damage.SetTransform(strike.transform, attacker.transform);
				var attack = new Squid.Attacking.AttackData();
				attack.Damages.Add(damage);
				a.Attacks = new List<Squid.Attacking.AttackData> { attack };
			});
			attacker.SetActive(true);
		}

		/// <summary>
		/// A lurking predator (FishStats, hostile, bigger than the squid can grow): it rests deep (Lower grade)
		/// until the squid comes within 8, rises as it nears (the camera leans toward it, the predator music
		/// and the squid's warning start) and chases from 3 (ChaseMan), biting with its jaw joints. lurk changes
		/// how it lurks before it wakes.
		/// </summary>
		static void Predator(string name, Vector3 position, Action<GameObject> lurk = null)
		{
			GameObject predator = Obj(name, null, position.x, position.y, position.z);
			predator.SetActive(false);
			predator.Add<SphereCollider>(c => c.radius = 1f);
			predator.Add<Rigidbody>();
			Level.Animations(predator, "predator", "idle", "swim", "swimTurnL", "swimTurnR", "swimMouthOpen", "swimMouthSnap",
				"swimMouthSnapOut", "lookAround", "intro", "trapped", "struggle");
			predator.Add<AnimHelper>();
			Sprite("Model", predator);
			GameObject head = Obj("Head_joint", predator, 1f, 0f, 0f);
			GameObject jaw = Obj("Jaw_joint", head, 0.5f, 0f, 0f);
			Obj("JawTip_joint", jaw, 0.5f, 0f, 0f);
			GameObject wall = Obj("Wall Detector", predator, 1.5f, 0f, 0f);
			wall.layer = LayerMask.NameToLayer("Ignore Raycast");
			wall.Add<SphereCollider>(c =>
			{
				c.radius = 0.5f;
				c.isTrigger = true;
			});
			wall.Add<WallDetector>();
			GameObject trapDamage = Obj("TrapDamage", predator);
			trapDamage.Add<SphereCollider>(c =>
			{
				c.radius = 1.5f;
				c.isTrigger = true;
			});
			trapDamage.Add<Damage>();
			Obj("TrapCollider", predator).Add<SphereCollider>(c => c.radius = 1.5f);
			predator.Add<Fish>();
			predator.Add<FishStats>(f =>
			{
				f.IsHostile = true;
				f.Size = 4f;
				f.Speed = 6f;
				f.EnglishName = "Predator";
				f.HostileLurkingStyle = FishStats.LurkingStyle.EmergeByDistance;
				f.HostileEmergeByDistanceStartRadius = 8f;
				f.HostileEmergeByDistanceEndRadius = 3f;
				f.HostileRedetectPreyRadius = 8f;
			});
			predator.Add<EncounterPredator>();
			lurk?.Invoke(predator);
			predator.SetActive(true);
		}
	}
}
