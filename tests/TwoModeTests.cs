/*
 * Checks creatures that flip between two modes: a barnacle that shuts near the squid, a roughie,
 * and a puffer. It also covers hypnosis and growing to size 2. Each test steers by touching the
 * screen point over a world point every frame inside Until. Until gives up after a time limit, so
 * a false result means the state never came. A switch counts as settled when Mode holds the new
 * value and ModeEntry is null, and only then are the child objects checked.
 */
using System.Globalization;
using Squid.JekyllAndHyde;
using UnityEngine;
using Xunit;

public class TwoModeTests : GameTest
{
	/// <summary>Puts the finger on the screen point over a world point.</summary>
	static void TouchAt(Vector3 world)
	{
		Vector3 screen = Camera.main.WorldToScreenPoint(world);
		// Invariant culture keeps the decimal point a '.' in the unrounded screen coordinates.
		Run(string.Format(CultureInfo.InvariantCulture, "touch {0} {1}", screen.x, screen.y));
	}

	/// <summary>Steps frames until the condition holds, at most that many seconds; false if it never did.</summary>
	static bool Until(System.Func<bool> condition, float seconds, System.Action eachFrame = null)
	{
		// The loop allows at most seconds / FrameTime frames. It tests the condition before each
		// step and once more after the last one.
		for (int i = 0; i < seconds / Host.FrameTime; i++)
		{
			if (condition())
				return true;
			eachFrame?.Invoke();
			Host.Step(1);
		}
		return condition();
	}

	[Fact]
	public void BarnacleShutsAndStaysShutWhileTheSquidIsCloseAndOpensAfterItLeaves()
	{
		StartLevel(1, 1);
		GameObject squid = GameObject.FindWithTag("Player");
		GameObject barnacle = Host.Find("Barnacle");
		JekyllAndHyde modes = barnacle.GetComponent<JekyllAndHyde>();
		System.Func<float> distance = () => Vector3.Distance(squid.transform.position, barnacle.transform.position);
		Assert.Equal(Mode.Jekyll, modes.Mode);
		Assert.True(Host.Find("Barnacle/Open").activeSelf);
		Assert.False(Host.Find("Barnacle/Shut").activeSelf);

		// The finger held on the barnacle brings the squid to a stop just short of it.
		Assert.True(Until(() => distance() < 3.8f, 8f, () => TouchAt(barnacle.transform.position)));
		// Requiring ModeEntry to be null waits for the switch to finish before the Open and Shut
		// children are checked.
		Assert.True(Until(() => modes.Mode == Mode.Hyde && modes.ModeEntry == null, 8f, () => TouchAt(barnacle.transform.position)));
		Assert.False(Host.Find("Barnacle/Open").activeSelf);
		Assert.True(Host.Find("Barnacle/Shut").activeSelf);

		// While the squid stays close the barnacle stays shut.
		Assert.False(Until(() => modes.Mode != Mode.Hyde, 5f, () => TouchAt(barnacle.transform.position)));
		Assert.True(distance() < 4f);

		// Away from it, the barnacle opens again two seconds later.
		Assert.True(Until(() => distance() > 4f, 4f, () => TouchAt(barnacle.transform.position + new Vector3(0f, 12f, 0f))));
		Run("lift");
		float away = Time.time;
		Assert.True(Until(() => modes.Mode == Mode.Jekyll, 4f));
		Assert.InRange(Time.time - away, 1.5f, 3f);
		Assert.True(Until(() => modes.ModeEntry == null, 1f));
		Assert.True(Host.Find("Barnacle/Open").activeSelf);
		Assert.False(Host.Find("Barnacle/Shut").activeSelf);
	}

	[Fact]
	public void HoldingOnTheSquidEntrancesANearbyFishUntilTheFingerLifts()
	{
		StartLevel(1, 1);
		// The flag lets a finger held on the squid hypnotise the nearby fish.
		PlayerPrefs.SetInt(DashiSquid.CAN_HYPNO_KEY, 1);
		GameObject squid = GameObject.FindWithTag("Player");
		FishStats fish = Host.Find("Hypno Fish").GetComponent<FishStats>();
		float startDistance = Vector3.Distance(fish.transform.position, squid.transform.position);

		TouchAt(squid.transform.position);
		Seconds(2f);
		Assert.Equal(FishStats.Mode.HYPNOTIZED, fish.FishMode);
		Assert.True(Vector3.Distance(fish.transform.position, squid.transform.position) < startDistance - 1f);

		Run("lift");
		// Lifting the finger leaves the fish STUNNED, and it is still stunned a second later.
		Assert.True(Until(() => fish.FishMode == FishStats.Mode.STUNNED, 2f));
		Seconds(1f);
		Assert.Equal(FishStats.Mode.STUNNED, fish.FishMode);
	}

	[Fact]
	public void GrowingToSize2HoldsTheGameStillForTheGrowSequence()
	{
		StartLevel(1, 1);
		GameObject squid = GameObject.FindWithTag("Player");
		SquidStats stats = squid.GetComponent<SquidStats>();
		SquidEat eat = squid.GetComponent<SquidEat>();
		NisManager nis = Host.Find("Nis Manager").GetComponent<NisManager>();
		WorldInfo world = Host.Find("WorldInfo").GetComponent<WorldInfo>();
		Transform glow = Host.Find("Squid/Glow").transform;
		Assert.True(Host.Find("Squid/Newborn Glow").activeSelf);
		// A scale of 30 / 7 (about 4.29) fits the relation checked below (scale = -camera z / 7)
		// for a camera at z = -30.
		Assert.Equal(30f / 7f, glow.localScale.x, 2);

		Run("touch 1000 384");
		Assert.True(Until(() => nis.NisActive, 14f));
		Assert.Equal(2f, stats.Size);
		Assert.True(eat.FoodLevel >= world.FishFractionForSize2 * world.TotalFood);
		// The squid grows when FoodLevel first reaches the size-2 threshold, so it sits at the
		// threshold but less than one unit above it.
		Assert.True(eat.FoodLevel - 1f < world.FishFractionForSize2 * world.TotalFood);
		Assert.False(squid.GetComponent<SquidMove>().enabled);
		float grown = Time.time;
		Vector3 held = squid.transform.position;

		// The camera comes closer for the grow sequence and the glow shrinks with it; the newborn glow goes and
		// the growth lesson starts.
		Seconds(1f);
		Assert.Equal(-Camera.main.transform.position.z / 7f, glow.localScale.x, 1);
		Assert.True(glow.localScale.x < 4f);
		Assert.False(Host.Find("Squid/Newborn Glow").activeSelf);
		TutorialManager tutorials = Host.Find("Gameplay").GetComponent<TutorialManager>();
		Assert.Equal(Squid.Tutorial.Lesson.W0L1_Growth, tutorials.Lesson);
		Assert.Equal(TutorialManager.LessonMode.Running, tutorials.Mode);

		Assert.True(Until(() => !nis.NisActive, 2f));
		// The sequence lasts about two seconds. The squid is held in place, then swims on because
		// the finger was never lifted.
		Assert.InRange(Time.time - grown, 1.9f, 2.2f);
		Assert.True(Vector3.Distance(held, squid.transform.position) < 0.1f);
		Seconds(1f);
		Assert.True(squid.transform.position.x > held.x + 1f);
	}

	[Fact]
	public void RoughieThrobsOnlyInHydeAndAChasedPufferPuffsUpThenCalmsDown()
	{
		StartLevel(1, 1);
		JekyllAndHyde roughie = Host.Find("Roughie").GetComponent<JekyllAndHyde>();
		Material skin = Host.Find("Roughie/Model").GetComponent<Renderer>().sharedMaterial;
		// No input drives the roughie; it changes mode by itself, and 1.5 s is allowed for the
		// throb's w component to settle.
		Assert.True(Until(() => roughie.Mode == Mode.Hyde, 6f));
		Seconds(1.5f);
		Assert.True(skin.GetVector("_ThrobVec").w > 0f);
		Assert.True(Until(() => roughie.Mode == Mode.Jekyll, 4f));
		Seconds(1.5f);
		Assert.Equal(0f, skin.GetVector("_ThrobVec").w);

		GameObject puffer = Host.Find("Puffer Fish");
		JekyllAndHyde puffs = puffer.GetComponent<JekyllAndHyde>();
		GameObject squid = GameObject.FindWithTag("Player");
		Assert.True(Until(() => puffs.Mode == Mode.Hyde, 12f, () => TouchAt(squid.transform.position + (puffer.transform.position - squid.transform.position).normalized * 8f)));
		Run("lift");
		float puffed = Time.time;
		Assert.True(Until(() => puffs.ModeEntry == null, 1f));
		Assert.True(Host.Find("Puffer Fish/Puffed").activeSelf);
		Assert.False(Host.Find("Puffer Fish/Normal").activeSelf);
		Assert.True(Until(() => puffs.Mode == Mode.Jekyll, 4f));
		// Once lifted, the puffer stays puffed for three to 3.7 seconds before calming.
		Assert.InRange(Time.time - puffed, 3f, 3.7f);
	}
}
