/*
 * Drives level 1-1 through host commands and checks how the creatures behave: the squid's
 * animation clips, fish that flee, hide or stay put, the jellyfish's pushes, the school spawner,
 * the encounter area and the big fish's depth. Each test builds a fresh game through GameTest's
 * StartLevel, then steers the squid with touch and lift commands run by Run. Time advances only
 * through Seconds, Host.Step or Within, so every check reads state as it stands after those
 * frames. Within polls a condition between frames; Fish finds a creature's FishStats by object
 * name.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class CreatureTests : GameTest
{
	/// <summary>
	/// Touches near the right and left edges at mid-height of the default 1024 by 768 screen, so
	/// the squid swims that way.
	/// </summary>
	const string Right = "touch 1000 384", Left = "touch 24 384";

	/// <summary>Steps frames until the condition holds or the seconds run out; tells whether it held.</summary>
	static bool Within(float seconds, Func<bool> condition)
	{
		// The condition is checked before each frame and once more after the loop, so a condition
		// met on the last frame still counts; with 1 second and a 0.02 s frame that is about 50
		// steps.
		for (float t = 0f; t < seconds; t += Host.FrameTime)
		{
			if (condition())
				return true;
			Host.Step();
		}
		return condition();
	}

	static FishStats Fish(string name)
	{
		return Host.Find(name).GetComponent<FishStats>();
	}

	[Fact]
	public void SquidPlaysTheClipsItsBlendTreeChooses()
	{
		StartLevel(1, 1);
		string still = Run("show Squid");
		Assert.Contains("squid_idle_anm (layer 0", still);
		Assert.DoesNotContain("squid_swim_anm", still);

		Run(Right);
		Seconds(1f);
		string moving = Run("show Squid");
		// While the finger is held, the swim clip replaces idle; lift then lets it settle back to
		// idle.
		Assert.Contains("squid_swim_anm (layer 10", moving);
		Assert.DoesNotContain("squid_idle_anm (", moving);

		Run("lift");
		Seconds(1.5f);
		string stopped = Run("show Squid");
		Assert.Contains("squid_idle_anm (layer 0", stopped);
		Assert.DoesNotContain("squid_swim_anm", stopped);
		// Upright and still for 7 to 12 s, the idle branch picks one of the inactive idles.
		Assert.True(Within(16f, () => Run("show Squid").Contains("squid_idleInactive")));
	}

	[Fact]
	public void PreyFishSwimsAwayFromTheBiggerSquidWhileAJellyfishDriftsNearItsHome()
	{
		StartLevel(1, 1);
		GameObject squid = GameObject.FindWithTag("Player");
		FishStats prey = Fish("Prey Fish"), big = Fish("Big Fish");
		Vector3 home = prey.transform.position;
		// The jellyfish is pushed anew every 1 to 3 s, and keeps within reach of its home.
		Floating jelly = Host.Find("Jellyfish").GetComponent<Floating>();
		int pushes = 0;
		float farthest = 0f;
		for (float t = 0f; t < 8f; t += Host.FrameTime)
		{
			// A rise of NextForceTimer across one step marks a new push.
			float timer = jelly.NextForceTimer;
			Host.Step();
			if (jelly.NextForceTimer > timer)
			{
				pushes++;
				// The new timer must lie in the push frequency range, with the lower bound one
				// frame looser.
				Assert.InRange(jelly.NextForceTimer, jelly.FrequencyMin - Host.FrameTime, jelly.FrequencyMax);
			}
			// Distance is measured from the jellyfish's home position, not from where it started.
			farthest = Mathf.Max(farthest, (jelly.transform.position - GameHost.Creatures.JellyfishPosition).magnitude);
		}
		Assert.True(pushes >= 2);
		Assert.InRange(farthest, 0.1f, 2f * jelly.HomingDist);
		// Without homing, far from home, pushes take it farther away as well.
		jelly.Homing = false;
		jelly.transform.position = GameHost.Creatures.JellyfishPosition + new Vector3(10f, 0f, 0f);
		int outward = 0;
		for (float t = 0f; t < 16f; t += Host.FrameTime)
		{
			float timer = jelly.NextForceTimer;
			Vector3 velocity = jelly.rigidbody.velocity;
			Host.Step();
			// Counts pushes whose velocity change points away from home by a dot product above
			// 0.2.
			if (jelly.NextForceTimer > timer && Vector3.Dot(jelly.rigidbody.velocity - velocity, jelly.transform.position - GameHost.Creatures.JellyfishPosition) > 0.2f)
				outward++;
		}
		Assert.True(outward > 0);
		// The prey has not moved yet, since the squid has not been steered.
		Assert.Equal(home, prey.transform.position);
		// A fish come to rest turned a little short of facing right settles facing right.
		Fish still = prey.GetComponent<Fish>();
		still.Orientation = Squid.Creature.Orientation.Active;
		// A yaw of 355 degrees is 5 degrees short of facing right; one step must settle the
		// orientation.
		still.transform.rotation = Quaternion.Euler(0f, 355f, 0f);
		Host.Step();
		Assert.Equal(Squid.Creature.Orientation.Right, still.Orientation);

		Run(Right);
		Seconds(1f);
		Assert.Equal(FishStats.Mode.AVOID, prey.FishMode);
		Vector3 away = home - squid.transform.position;
		// away is not normalized, so the threshold of 1 scales with the squid's starting distance
		// from the prey.
		Assert.True(Vector3.Dot(prey.transform.position - home, away) > 1f);
		// The fish bigger than the squid is not afraid of it, though it is as near (deeper, in z).
		Vector3 toBig = big.transform.position - squid.transform.position;
		Assert.True(new Vector2(toBig.x, toBig.y).magnitude < big.AvoidRadius);
		Assert.Equal(FishStats.Mode.IDLE, big.FishMode);
		// An exactly equal x shows the big fish did not swim sideways at all.
		Assert.Equal(big.HomePos.x, big.transform.position.x);
	}

	[Fact]
	public void SpawnerPlacesItsFishAndParksThemOffscreen()
	{
		StartLevel(1, 1);
		Transform spawner = Host.Find("School Spawner").transform;
		FishStats[] school = spawner.GetComponentsInChildren<FishStats>();
		Assert.Equal(3, school.Length);
		Assert.All(school, f =>
		{
			Assert.Equal("School Fish", f.name);
			Assert.Equal(3, f.SpawnPack.ObjCount);
			Assert.True(Mathf.Abs(f.transform.position.x - spawner.position.x) <= 1.5f);
			Assert.True(Mathf.Abs(f.transform.position.y - spawner.position.y) <= 1.5f);
		});
		// With the inner square as wide as the outer one, thirty more fish are placed at once, on its outline.
		Spawner spawns = spawner.GetComponent<Spawner>();
		// With equal radii the placement band shrinks to the outer square's outline.
		spawns.MinRadius = spawns.MaxRadius;
		spawns.Count = 30;
		var clock = System.Diagnostics.Stopwatch.StartNew();
		spawns.Spawn();
		// The thirty placements must finish within five seconds of wall time.
		Assert.True(clock.Elapsed.TotalSeconds < 5);
		Assert.Equal(33, spawner.GetComponentsInChildren<FishStats>().Length);
		// The first three children are taken as the original school; every later fish lies at
		// distance 1.5 from the spawner in the larger of x and y, to three decimals.
		Assert.All(spawner.GetComponentsInChildren<FishStats>().Skip(3), f => Assert.Equal(1.5f,
			Mathf.Max(Mathf.Abs(f.transform.position.x - spawner.position.x), Mathf.Abs(f.transform.position.y - spawner.position.y)), 3));

		Run(Right);
		// Swimming right leaves the school behind until each fish is deactivated.
		Assert.True(Within(14f, () => school.All(f => !f.gameObject.activeSelf)));
		Assert.True(spawner.GetComponent<Spawner>().IsOffscreen);
	}

	[Fact]
	public void EncounterIsOnOnlyWhileTheSquidIsInIt()
	{
		StartLevel(1, 1);
		EncounterSpawner spawner = Host.Find("Encounter Behind/Encounter Spawner").GetComponent<EncounterSpawner>();
		GameObject fish = Host.Find("Encounter Fish");
		Assert.Equal(EncounterSpawner.SpawnerMode.Inactive, spawner.Mode);
		Assert.False(fish.activeInHierarchy);

		Run(Left);
		// Each touch must toggle the spawner within four seconds, and the fish's activity follows
		// its mode.
		Assert.True(Within(4f, () => spawner.Mode == EncounterSpawner.SpawnerMode.Active));
		Assert.True(fish.activeInHierarchy);

		Run(Right);
		Assert.True(Within(4f, () => spawner.Mode == EncounterSpawner.SpawnerMode.Inactive));
		Assert.False(fish.activeInHierarchy);

		Run(Left);
		Assert.True(Within(4f, () => spawner.Mode == EncounterSpawner.SpawnerMode.Active));
		Assert.True(fish.activeInHierarchy);
	}

	[Fact]
	public void HidingFishHidesInItsNodeAndComesHomeWhenTheSquidIsGone()
	{
		StartLevel(1, 1);
		FishStats fish = Fish("Hiding Fish");
		Vector3 core = Host.Find("Hide Node").transform.position;
		Vector3 home = fish.transform.position;

		Run(Right);
		// Both conditions must hold on the same frame: avoiding and within 1.5 units of the hide
		// node.
		Assert.True(Within(10f, () => fish.FishMode == FishStats.Mode.AVOID && (fish.transform.position - core).magnitude < 1.5f));
		Assert.True(Within(8f, () => fish.FishMode == FishStats.Mode.IDLE));
		Assert.True((fish.transform.position - home).magnitude < fish.HomeRadius);
		// The fish comes home only once the squid is beyond its safe radius from home.
		Assert.True((GameObject.FindWithTag("Player").transform.position - home).magnitude > fish.SafeRadius);
	}

	[Fact]
	public void FishBiggerThanTheSquidSwimsDeeperUntilTheSquidOutgrowsIt()
	{
		StartLevel(1, 1);
		FishStats big = Fish("Big Fish"), prey = Fish("Prey Fish");
		Assert.Equal(Squid.Tiers.Grade.Middle, big.Grade);
		Assert.Equal(4f, big.transform.position.z);
		Assert.Equal(0f, prey.transform.position.z);

		// Eating on the way right the squid outgrows it; it rises only once the squid is out of sight.
		Run(Right);
		SquidStats squid = GameObject.FindWithTag("Player").GetComponent<SquidStats>();
		Assert.True(Within(6f, () => squid.Size > big.Size));
		// The big fish keeps its depth of 4 while the squid is larger but still near.
		Assert.Equal(4f, big.transform.position.z);
		Assert.True(Within(12f, () => big.Grade == Squid.Tiers.Grade.Upper));
		Assert.Equal(0f, big.transform.position.z);
		Assert.True((squid.transform.position - big.transform.position).magnitude > 30f);
	}
}
