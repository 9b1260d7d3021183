using System;
using UnityEngine;
using static GameHost.Build;

namespace GameHost
{
	/// <summary>
	/// The level's creatures off the squid's straight path: a prey fish near the start, a fish bigger than the
	/// newborn squid (it sits a grade deeper), a hiding fish with its hide node, a Spawner with its fish and,
	/// behind the start, an encounter that switches on while the squid is inside it. In 1-1 (w0_lvl_01) a jellyfish
	/// drifts far behind the start, above the path.
	/// </summary>
	public static class Creatures
	{
		public static readonly Vector3 JellyfishPosition = new Vector3(-36f, 4f, 0f);

		/// <summary>Animation names the fish scripts play; each gets a placeholder clip.</summary>
		static readonly string[] FishAnims = { "idle", "swim", "swimTurnL", "swimTurnR", "lookAround", "trapped", "struggle" };

		public static void Place(int world, int level)
		{
			Fish("Prey Fish", null, 3f, 4f);
			Fish("Big Fish", null, 5f, -4f, f => f.Size = 1.5f);

			Fish("Hiding Fish", null, 16f, 4f, f => f.IsHiding = true);
			Obj("Hide Node", null, 11f, 9f).Add<HideNode>(n => n.BeaconOffset = new Vector3(1f, -2f, 0f));

			GameObject school = Obj("School Spawner", null, 12f, -9f);
			school.Add<Spawner>(s =>
			{
				s.Count = 3;
				s.MaxRadius = 1.5f;
				s.Object = Host.MakeAsset(Fish("School Fish", null, 0f, 0f).gameObject).GetComponent<FishStats>();
			});

			Encounter("Encounter Behind", -14f, 0f, 6f);
			if (world == 0 && level == 1)
				Jellyfish("Jellyfish", JellyfishPosition);
		}

		/// <summary>A creature that drifts, pushed now and then in a new direction, back toward its home once 2 units off.</summary>
		static void Jellyfish(string name, Vector3 position)
		{
			GameObject jelly = Obj(name, null, position.x, position.y, position.z);
			Sprite("Model", jelly);
			jelly.Add<Rigidbody>(r => r.drag = 1f);
			jelly.Add<Floating>(f =>
			{
				f.FrequencyMin = 1f;
				f.FrequencyMax = 3f;
				f.MagnitudeMin = 0.5f;
				f.HomingDist = 2f;
			});
		}

		/// <summary>
		/// A fish as a creature prefab holds it: a rigidbody, placeholder clips "fish_*_anm", a model with the
		/// creature material and its Appearance, and FishStats (which brings Fish and AnimHelper).
		/// </summary>
		public static FishStats Fish(string name, GameObject parent, float x, float y, Action<FishStats> set = null)
		{
			GameObject fish = Obj(name, parent, x, y, 0f);
			fish.Add<Rigidbody>();
			Level.Animations(fish, "fish", FishAnims);
			GameObject model = Obj("Model", fish);
			model.Add<SkinnedMeshRenderer>(r => r.sharedMaterial = Level.Skin(name + " Skin"));
			model.Add<Appearance>();
			FishStats stats = fish.Add<FishStats>(set);
			fish.Add<FishAppearance>();
			return stats;
		}

		/// <summary>
		/// An encounter: under its root a spawner whose trigger sphere covers the area and the Encounter
		/// holding the fish. The spawner switches the Encounter on while the squid is inside. Returns the root.
		/// </summary>
		public static GameObject Encounter(string name, float x, float y, float radius)
		{
			GameObject root = Obj(name, null, x, y, 0f);
			GameObject spawner = Obj("Encounter Spawner", root);
			spawner.Add<SphereCollider>(c =>
			{
				c.radius = radius;
				c.isTrigger = true;
			});
			spawner.Add<EncounterSpawner>(s => s.EncounterRootObject = root);
			GameObject encounter = Obj("Encounter", root);
			encounter.Add<SphereCollider>(c =>
			{
				c.radius = radius - 1f;
				c.isTrigger = true;
			});
			encounter.Add<Encounter>();
			Fish("Encounter Fish", encounter, 0f, 3f);
			return root;
		}
	}
}
