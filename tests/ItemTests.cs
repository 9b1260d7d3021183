/*
 * Each test boots level 1-1 through StartLevel, drives the squid with SwimTo's simulated finger
 * and lets time pass with Seconds, then reads the game's components, shader values on the squid's
 * material, the score and which scene objects are active. Target positions come from the host's
 * Items and Predators constants, so moving those placements changes what these tests reach. Squid
 * and Skin look the player up afresh on each use, so they keep working after a level reload but
 * need an object tagged Player to exist.
 */
using System.Globalization;
using GameHost;
using UnityEngine;
using Xunit;

/// <summary>
/// Look and mood, hazards and items, frenzy and reset: the squid is steered to the items the
/// host places above and behind its start (host/Items.cs).
/// </summary>
public class ItemTests : GameTest
{
	static GameObject Squid { get { return GameObject.FindWithTag("Player"); } }

	/// <summary>
	/// sharedMaterial reads the values the game set on the material the squid's mesh uses, without
	/// making a per-renderer copy.
	/// </summary>
	static Material Skin { get { return Squid.GetComponent<SkinnedMeshRenderer>().sharedMaterial; } }

	[Fact]
	public void IdleSquidInCamouflageSpotTakesItsColourCannotBeSeenNorEatAndLeavingUndoesIt()
	{
		StartLevel(1, 1);
		// SwimTo is true only if the squid came within 2 units in 5 s; the 2 s after it give the
		// idle squid time to take on the camouflage.
		Assert.True(SwimTo(Items.CamouflagePosition, 5f));
		Seconds(2f);
		SquidMove move = Squid.GetComponent<SquidMove>();
		Assert.True(move.IsCamouflaged);
		Assert.False(Squid.GetComponent<SquidStats>().IsDetectable);
		Color tint = Skin.GetColor("_Color");
		// The third argument is the number of decimal places compared, so any tint that rounds to
		// 0.30 passes.
		Assert.Equal(0.3f, tint.r, 2);
		Assert.Equal(0.5f, tint.g, 2);
		Assert.Equal(0.9f, Skin.GetFloat("_RimIntensity"), 2);
		Renderer[] rock = { Host.Find("Camouflage Rock/Model").GetComponent<Renderer>(), Host.Find("Camouflage Rock/Ledge").GetComponent<Renderer>() };
		Assert.All(rock, r => Assert.Equal(0f, r.material.GetFloat("_GlowIntensity")));

		// Food drifting into reach of the hidden squid is left alone; once it swims off it is eaten.
		GameObject food = Host.Find("Food 10");
		// 1.2 units above the squid is within eating reach, so a FoodLevel still at 0 after 2 s
		// shows the hidden squid left the food alone.
		food.transform.position = Squid.transform.position + new Vector3(0f, 1.2f, 0f);
		Seconds(2f);
		Assert.Equal(0f, Squid.GetComponent<SquidEat>().FoodLevel);
		// Seven units straight up leaves the camouflage area; the result is not asserted, the
		// IsInCamouflageArea check below covers it.
		SwimTo(Items.CamouflagePosition + new Vector3(0f, 7f, 0f), 3f);
		Seconds(2f);
		Assert.False(move.IsInCamouflageArea);
		Assert.True(Squid.GetComponent<SquidStats>().IsDetectable);
		Assert.True(Squid.GetComponent<SquidEat>().FoodLevel > 0f);
		Assert.True(Skin.GetColor("_Color").g > 0.95f);
		Assert.All(rock, r => Assert.Equal(1f, r.material.GetFloat("_GlowIntensity")));
	}

	[Fact]
	public void BioGlowZoneMakesTheSquidGlowWhileItIsInside()
	{
		StartLevel(1, 1);
		Assert.True(SwimTo(Items.BioGlowPosition, 6f));
		Seconds(1.5f);
		// The intensity checks use thresholds, not exact values, so they pass whether or not the
		// glow has finished changing after 1.5 s.
		Assert.True(Squid.GetComponent<BioGlowTracker>().IsBioGlow());
		Assert.True(Skin.GetFloat("_BioIntensity") > 4.5f);

		SwimTo(Items.BioGlowPosition + new Vector3(0f, 7f, 0f), 3f);
		Seconds(1.5f);
		Assert.False(Squid.GetComponent<BioGlowTracker>().IsBioGlow());
		Assert.True(Skin.GetFloat("_BioIntensity") < 0.5f);
	}

	[Fact]
	public void LooksOnAnObjectWithoutARendererRunTheirFramesWithoutFailing()
	{
		StartLevel(1, 1);
		// The test relies on a failure during a frame showing up as text containing "Exception" on
		// standard output; the finally block restores the console even if a step throws.
		System.IO.TextWriter console = System.Console.Out;
		var log = new System.IO.StringWriter();
		System.Console.SetOut(log);
		try
		{
			// The bare object has no Renderer, so each look component must cope without one
			// through the half second of frames.
			GameObject bare = new GameObject("Bare");
			bare.AddComponent<Appearance>();
			bare.AddComponent<CausticEffect>();
			bare.AddComponent<DeathAppearance>();
			Seconds(0.5f);
		}
		finally
		{
			System.Console.SetOut(console);
		}
		Assert.DoesNotContain("Exception", log.ToString());
	}

	[Fact]
	public void SquidLooksHappyOnAStarOrAComboThenNeutralAgain()
	{
		StartLevel(1, 1);
		Animation animation = Squid.GetComponent<Animation>();
		Seconds(0.5f);
		Assert.True(animation.IsPlaying("squid_faceNeutral_anm"));
		// The swim along x to 14 for up to 4 s is what gives the squid its star or combo; 6 s
		// later the face is back to neutral.
		SwimTo(new Vector3(14f, 0f, 0f), 4f);
		Assert.True(animation.IsPlaying("squid_faceHappy_anm"));
		Seconds(6f);
		Assert.True(animation.IsPlaying("squid_faceNeutral_anm"));
	}

	[Fact]
	public void GrowthGateHoldsBackASmallSquidAndLetsAGrownOneThrough()
	{
		StartLevel(1, 1);
		ForceballResponder responder = Squid.GetComponent<ForceballResponder>();
		Vector3 beyond = Items.GatePosition + new Vector3(0f, 5f, 0f);
		// False here: the gate stops the squid short of the point 5 units above it, and the squid
		// stays below the gate's height.
		Assert.False(SwimTo(beyond, 4f));
		Assert.True(Squid.transform.position.y < Items.GatePosition.y);
		Assert.True(responder.IsGrowthGate);
		Assert.False(responder.IsBigEnough);
		Assert.True(Host.Find("Growth Gate/Strong").activeSelf);

		// Eating along the path grows the squid to size 2.
		SwimTo(new Vector3(2f, 0f, 0f), 4f);
		SwimTo(new Vector3(16f, 0f, 0f), 6f);
		// The 2.5 s after the two legs let eating and growth finish before the size is read.
		Seconds(2.5f);
		Assert.True(Squid.GetComponent<SquidStats>().Size >= 2f);
		SwimTo(new Vector3(0f, 4f, 0f), 6f);
		// Now the swim succeeds, and the gate has swapped its Strong object for its Weak one.
		Assert.True(SwimTo(beyond, 4f));
		Assert.True(Host.Find("Growth Gate/Weak").activeSelf);
		Assert.False(Host.Find("Growth Gate/Strong").activeSelf);
	}

	[Fact]
	public void PredatorChasingTheSquidIntoTheTrapIsCaught()
	{
		StartLevel(1, 1);
		FishStats predator = Host.Find("Predator").GetComponent<FishStats>();

		// Over the trap to where the predator starts to rise, then slowly nearer until it gives chase.
		SwimTo(new Vector3(50f, 0f, 0f), 15f);
		SwimTo(new Vector3(51f, -10f, 0f), 5f);
		Seconds(1.5f);
		// Within 0.5 and ahead 6 keep the finger close so the approach is slow; the until callback
		// ends the swim with true the moment the chase begins.
		Assert.True(SwimTo(Predators.PredatorPosition, 6f, 0.5f, 6f, () => FunGame.chase.IsPredatorChasing));
		// Read once the chase has begun, so the final check counts only the one
		// DEFEAT_PREDATOR_SCORE for the trapped predator.
		int score = WorldInfo.instance.currScore;

		// The squid flees back over the trap; the predator following it is caught, and the chase is over 2 s later.
		Assert.True(SwimTo(Items.TrapPosition + new Vector3(10f, 0f, 0f), 4f, 1f, 20f, () => predator.FishMode == FishStats.Mode.TRAPPED));
		// Checked at once, before the 2 s delay has run, so the chase must still be on here.
		Assert.True(FunGame.chase.IsPredatorChasing);
		Seconds(2.5f);
		Assert.False(FunGame.chase.IsPredatorChasing);
		Assert.Equal(FishStats.Mode.TRAPPED, predator.FishMode);
		Assert.True(Squid.GetComponent<HealthManager>().IsAlive);
		Assert.Equal(score + WorldInfo.DEFEAT_PREDATOR_SCORE, WorldInfo.instance.currScore);
	}

	[Fact]
	public void SamePopupShownTwiceInQuickSuccessionAwardsBothItsPoints()
	{
		StartLevel(1, 1);
		int score = WorldInfo.instance.currScore;
		ScorePopupManager popups = ScorePopupManager.instance;
		// Both calls happen in the same frame; if the second replaced the first, the score would
		// rise by one DEFEAT_PREDATOR_SCORE only. The 4 s let both popups award their points.
		popups.ShowPopup(popups.predatorPopup, WorldInfo.DEFEAT_PREDATOR_SCORE);
		popups.ShowPopup(popups.predatorPopup, WorldInfo.DEFEAT_PREDATOR_SCORE);
		Seconds(4f);
		Assert.Equal(score + 2 * WorldInfo.DEFEAT_PREDATOR_SCORE, WorldInfo.instance.currScore);
	}

	/// <summary>Inks as a player does: a double tap on the squid.</summary>
	static void InkByDoubleTap()
	{
		Vector3 tap = Camera.main.WorldToScreenPoint(Squid.transform.position);
		// {0:0} rounds to whole pixels with the invariant culture, so the host's parser never sees
		// a comma as the decimal separator.
		string touch = string.Format(CultureInfo.InvariantCulture, "touch {0:0} {1:0}", tap.x, tap.y);
		// Two touch-and-lift pairs at the squid's screen position, each step one frame apart.
		Run(touch, "frames 1", "lift", "frames 1", touch, "frames 1", "lift", "frames 1");
	}

	[Fact]
	public void InkWakesTheTorpedoRayWhichFollowsItShocksTheDarkAreaOpenAndLeaves()
	{
		StartLevel(1, 1);
		// CAN_INK_KEY set to 1 lets the squid ink; the HUD test shows that without it a double tap
		// only brings up the failure notice.
		PlayerPrefs.SetInt(Inker.CAN_INK_KEY, 1);
		GameObject ray = Host.Find("Torpedo Ray");
		SwimTo(Items.RayPosition + new Vector3(4f, 0f, 0f), 10f);
		Seconds(2f);
		// Exact equality: the ray has not moved from its rest position before the ink.
		Assert.Equal(Items.RayPosition, ray.transform.position);
		int score = WorldInfo.instance.currScore;

		InkByDoubleTap();
		Seconds(5f);
		Assert.False(Host.Find("Dark Area").GetComponent<Collider>().enabled);
		Assert.False(Host.Find("Dark Area/Murk").GetComponent<ParticleSystem>().isPlaying);
		// On its way out the ray takes no more notice of ink: its trigger stays off.
		for (float t = 0f; t < 6f; t += Host.FrameTime, Host.Step())
			Assert.False(ray.GetComponent<Collider>().enabled);
		// Over the whole sequence the score rose by exactly one DEFEAT_PREDATOR_SCORE, and the ray
		// has deactivated itself within the 6 s.
		Assert.Equal(score + WorldInfo.DEFEAT_PREDATOR_SCORE, WorldInfo.instance.currScore);
		Assert.False(ray.activeSelf);
	}

	[Fact]
	public void TorpedoRayWithoutSparksFollowsInkAwayFromTheDarkAreaAndGoesBackToRestWhenItRunsOut()
	{
		StartLevel(1, 1);
		PlayerPrefs.SetInt(Inker.CAN_INK_KEY, 1);
		GameObject ray = Host.Find("Torpedo Ray");
		// Clearing myParticles is the "without sparks" case: the dark area keeps its collider on
		// and the ray still follows the ink.
		ray.GetComponent<TorpedoRay>().myParticles = null;
		// Inking from 4 units on the negative-x side draws the ray below RayPosition.x - 1 by 5 s;
		// 20 s later it is back within 0.01 of its rest.
		SwimTo(Items.RayPosition - new Vector3(4f, 0f, 0f), 10f);
		Seconds(2f);

		InkByDoubleTap();
		Seconds(5f);
		Assert.True(ray.transform.position.x < Items.RayPosition.x - 1f);
		Seconds(20f);
		Assert.True((ray.transform.position - Items.RayPosition).magnitude < 0.01f);
		Assert.True(ray.GetComponent<Collider>().enabled);
		Assert.True(Host.Find("Dark Area").GetComponent<Collider>().enabled);
	}

	[Fact]
	public void TreasureChestOpensOnceAndGivesTenThousand()
	{
		StartLevel(1, 1);
		int score = WorldInfo.instance.currScore;
		Assert.True(SwimTo(Items.ChestPosition, 8f));
		Seconds(3f);
		Assert.Equal(score + WorldInfo.TREASURE_CHEST_SCORE, WorldInfo.instance.currScore);
		Assert.False(Host.Find("Treasure Chest/Glow").GetComponent<ParticleSystem>().isPlaying);
		// Glow stopped and collider off after the single payout of TREASURE_CHEST_SCORE.
		Assert.False(Host.Find("Treasure Chest").GetComponent<Collider>().enabled);
	}

	[Fact]
	public void VolcanoVentEruptsAndRestsInTurn()
	{
		StartLevel(1, 1);
		GameObject eruption = Host.Find("Volcano Vent/Eruption");
		// From the moment it switches on.
		for (int i = 0; i < 150 && eruption.GetComponent<Collider>().enabled; i++)
			Run("frames 1");
		// The first loop waits out any eruption already running, the second waits for the next to
		// start, each capped at 150 frames, so the timings below count from switch-on.
		for (int i = 0; i < 150 && !eruption.GetComponent<Collider>().enabled; i++)
			Run("frames 1");
		Assert.True(eruption.GetComponent<ParticleSystem>().enableEmission);
		Assert.True(Host.Find("Volcano Vent/VolcanoAudio").GetComponent<AudioSource>().isPlaying);
		// From switch-on the collider is still on at 1.8 s and off at 2.2 s, still off at 4.8 s
		// and on again at 5.2 s: an eruption of about 2 s in a cycle of about 5 s.
		Seconds(1.8f);
		Assert.True(eruption.GetComponent<Collider>().enabled);
		Seconds(0.4f);
		Assert.False(eruption.GetComponent<Collider>().enabled);
		Assert.False(eruption.GetComponent<ParticleSystem>().enableEmission);
		Seconds(2.6f);
		Assert.False(eruption.GetComponent<Collider>().enabled);
		Seconds(0.4f);
		Assert.True(eruption.GetComponent<Collider>().enabled);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void AfterGoEatingTheFrenzyFoodInTimeCancelsTheResetOtherwiseTheEncounterFailsAndResets(bool eat)
	{
		StartLevel(1, 1);
		SwimTo(Items.GoPosition, 6f);
		// Go Trigger is gone, so Find returns null, once the squid sets it off; go is the game
		// time of that moment.
		for (int i = 0; i < 60 && Host.Find("Go Trigger") != null; i++)
			Run("frames 1");
		Assert.Null(Host.Find("Go Trigger"));
		float go = Time.time;
		// Only the eat case swims 4 units above the frenzy food to eat it before the timer runs
		// out.
		if (eat)
			SwimTo(Items.FrenzyPosition + new Vector3(0f, 4f, 0f), 4f);

		// The timer runs out 5 s after "Go"; 1.5 s later the screen fades, 0.5 s after that the encounter resets.
		Seconds(go + 5f + 1.5f + 0.25f - Time.time);
		if (eat)
		{
			// Eating removed the encounter's ResetTimer and no fade was spawned.
			Assert.Null(Host.Find("Frenzy/Encounter").GetComponent<ResetTimer>());
			Assert.Null(Host.Find("FadeToBlack(Clone)"));
			Seconds(1f);
			Assert.True(Squid.transform.position.y > Items.GoPosition.y);
			return;
		}
		Assert.NotNull(Host.Find("FadeToBlack(Clone)"));
		// Before the reset the squid is still up in the encounter; 0.5 s later, 7.25 s after go
		// and past the 7 s reset, it is back near the origin and the fade is gone.
		Assert.True(Squid.transform.position.y > 10f);
		Seconds(0.5f);
		Assert.True(Squid.transform.position.magnitude < 0.5f);
		Assert.Null(Host.Find("FadeToBlack(Clone)"));
		Assert.False(Host.Find("Frenzy/Encounter").activeSelf);

		// The fail resets once: entered again, the encounter comes back and the squid stays in it.
		Assert.True(SwimTo(Items.FrenzyPosition, 8f, 2f, 20f, () => Host.Find("Frenzy/Encounter").activeSelf));
		Seconds(3f);
		Assert.True(Host.Find("Frenzy/Encounter").activeSelf);
		Assert.True(Squid.transform.position.y > 10f);
	}
}
