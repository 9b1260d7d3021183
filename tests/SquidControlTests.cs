using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Steering and ink: a finger held, swiped or double tapped on the level's Gameplay Surface.
/// The screen is 1024 x 768 and the camera follows the squid, so (512, 384) lies on it.
/// </summary>
public class SquidControlTests : GameTest
{
	static GameObject Squid { get { return GameObject.FindWithTag("Player"); } }

	static float Facing { get { return Squid.transform.eulerAngles.z; } }

	static float InkMeter { get { return Host.Find("Ink Fill").transform.localScale.x; } }

	static int InkClouds { get { return UnityEngine.Object.FindObjectsOfType<Ink>().Length; } }

	/// <summary>The touch command for the screen point where the world point shows.</summary>
	static string TouchAt(Vector3 world)
	{
		Vector3 screen = Camera.main.WorldToScreenPoint(world);
		return string.Format(CultureInfo.InvariantCulture, "touch {0:0} {1:0}", screen.x, screen.y);
	}

	/// <summary>Runs frames (at most seconds' worth), each after step, until done holds.</summary>
	static bool Until(Func<bool> done, float seconds, Action step = null)
	{
		for (float t = 0f; t < seconds; t += Host.FrameTime)
		{
			if (done())
				return true;
			step?.Invoke();
			Run("frames 1");
		}
		return done();
	}

	/// <summary>Two taps on the squid, two frames apart, each lifted where it came down.</summary>
	static void DoubleTap()
	{
		string tap = TouchAt(Squid.transform.position);
		Run(tap, "frames 1", "lift", "frames 1", tap, "frames 1", "lift", "frames 1");
	}

	/// <summary>A fast stroke to the right, beginning beside the squid, then lifted.</summary>
	static void Swipe()
	{
		Run("touch 560 384", "frames 1", "touch 660 384", "frames 1", "touch 760 384", "frames 1", "lift", "frames 1");
	}

	/// <summary>Swims into the lesson trigger at the point, checks its lesson and closes it after a second.</summary>
	static void TakeLesson(Vector3 trigger, string lesson)
	{
		Assert.True(Until(() => Host.Find("Tutorial").activeInHierarchy && Host.Find("Tutorial/TextAndImage").activeSelf, 10f, () =>
		{
			Vector3 toward = trigger - Squid.transform.position;
			toward.z = 0f;
			Run(TouchAt(Squid.transform.position + toward.normalized * 8f));
		}));
		Assert.Equal(lesson, Host.Find("TextAndImage/Text").GetComponent<SpriteText>().LocalizationID);
		Run("lift");
		Seconds(1.2f);
		Run("click Tutorial/Button");
		Seconds(1f);
	}

	[Fact]
	public void SwimmingThroughTheirLessonsTeachesInkIn1_1AndDashIn1_5()
	{
		StartLevel(1, 1);
		TakeLesson(GameHost.Extras.InkLessonPosition, "IGHC_W0L1_Inking");
		DoubleTap();
		Assert.Equal(1, InkClouds);

		PlayerPrefs.SetInt("level_unlocked", 4);
		StartLevel(1, 5);
		DashiSquid controller = Squid.GetComponent<DashiSquid>();
		Swipe();
		Assert.False(controller.IsDashing);
		Seconds(1f);
		TakeLesson(GameHost.Extras.InkLessonPosition, "IGHC_W1L4_Dashing");
		Swipe();
		Assert.True(controller.IsDashing);
	}

	[Fact]
	public void HypnoLearnedFromItsLessonBringsOutTheLurkerBelowAndLiftingEndsIt()
	{
		StartLevel(1, 1);
		SquidMove move = Squid.GetComponent<SquidMove>();
		FishStats lurker = Host.Find("Hypno Lurker").GetComponent<FishStats>();
		Run(TouchAt(Squid.transform.position));
		Seconds(2f);
		Assert.NotEqual(SquidMove.Mode.HYPNO, move.SquidMode);
		Run("lift");

		TakeLesson(GameHost.Extras.HypnoLessonPosition, "IGHC_W0L1_Hypno");
		Assert.Equal(FishStats.Mode.IDLE, lurker.FishMode);
		// The hypno ring shows at its material's alpha while the squid hypnotises, fades out after the lift and is off after.
		MeshRenderer ring = Host.Find("Hypno Ring").GetComponent<MeshRenderer>();
		float alpha = ring.sharedMaterial.color.a;
		Assert.False(ring.enabled);
		Run(TouchAt(Squid.transform.position));
		Assert.True(Until(() => lurker.FishMode == FishStats.Mode.EMERGE, 4f));
		Assert.Equal(SquidMove.Mode.HYPNO, move.SquidMode);
		Assert.True(ring.enabled);
		Assert.Equal(alpha, ring.sharedMaterial.color.a);
		Run("lift");
		Seconds(0.75f);
		Assert.InRange(ring.sharedMaterial.color.a, 0.1f * alpha, 0.9f * alpha);
		Assert.True(Until(() => move.SquidMode != SquidMove.Mode.HYPNO, 3f));
		Assert.False(ring.enabled);
		Assert.True(Until(() => lurker.FishMode == FishStats.Mode.CHASE, 2f));
	}

	[Fact]
	public void HeldFingerTurnsAndSwimsTheSquidTowardItAndReleaseIdlesItUpright()
	{
		StartLevel(1, 1);
		SquidMove move = Squid.GetComponent<SquidMove>();
		Assert.Equal(SquidMove.Mode.IDLE, move.SquidMode);

		Run("touch 1000 384");
		Seconds(1f);
		Assert.Equal(SquidMove.Mode.SWIM, move.SquidMode);
		Assert.True(Squid.transform.position.x > 2f);
		Assert.True(Mathf.Abs(Squid.transform.position.y) < 0.5f);
		Assert.True(Mathf.Abs(Mathf.DeltaAngle(Facing, -90f)) < 1f);
		// The bubbles above it keep pointing up; its swim trail is off while it swims.
		Assert.True(Mathf.Abs(Mathf.DeltaAngle(Host.Find("Squid/Bubbles").transform.eulerAngles.z, 0f)) < 1f);
		TrailRenderer trail = Host.Find("Squid/Swim Trail").GetComponent<TrailRenderer>();
		Assert.False(trail.enabled);

		Run("lift");
		Seconds(3f);
		Assert.True(trail.enabled);
		Assert.Equal(SquidMove.Mode.IDLE, move.SquidMode);
		Assert.Equal(0f, move.Speed);
		Assert.True(Mathf.Abs(Mathf.DeltaAngle(Facing, 0f)) < 1f);
		float x = Squid.transform.position.x;
		Seconds(1f);
		Assert.Equal(x, Squid.transform.position.x, 3);
	}

	[Fact]
	public void ResetOnSwimmingDoesNotHoldOffATrailThatDrawsNothing()
	{
		StartLevel(1, 1);
		GameObject timed = Host.Find("Squid/Timed Trail");
		TrailRenderer trail = timed.GetComponent<TrailRenderer>();
		// Once its sequence is over the trail draws nothing (a lifetime of 0), and a reset keeps it off for no time.
		Assert.True(Until(() => trail.time == 0f, 3f));
		timed.AddComponent<TrailRendererDisabler>().Disablers.Add(new TrailRendererDisabler.Disabler
		{
			Type = TrailRendererDisabler.DisableType.Reset,
			Start = "StartSwim",
		});
		Run("touch 1000 384", "frames 15", "lift");
		Seconds(3f);
		Assert.Equal(SquidMove.Mode.IDLE, Squid.GetComponent<SquidMove>().SquidMode);
		Assert.True(trail.enabled);
	}

	[Fact]
	public void SwipeDashesOnlyOnceDashIsLearned()
	{
		StartLevel(1, 1);
		DashiSquid controller = Squid.GetComponent<DashiSquid>();

		Swipe();
		Assert.False(controller.IsDashing);
		Seconds(1f);
		Assert.True(Squid.transform.position.x < 1f);

		PlayerPrefs.SetInt(DashiSquid.CAN_DASH_KEY, 1);
		Swipe();
		Assert.True(controller.IsDashing);
		Seconds(0.3f);
		Assert.True(controller.IsDashing);
		Assert.True(controller.Speed > controller.TOP_SIZE1_SPEED);
		Assert.True(Mathf.Abs(Mathf.DeltaAngle(Facing, -90f)) < 1f);
		Seconds(0.5f);
		Assert.False(controller.IsDashing);
		Assert.True(Squid.transform.position.x > 6f);
		Seconds(2f);
		Assert.Equal(0f, controller.Speed);
	}

	[Fact]
	public void DoubleTapInksWhenLearnedAndTheReservoirIsFullAndTheMeterDrainsAndRefills()
	{
		StartLevel(1, 1);
		Assert.Equal(1f, InkMeter);

		DoubleTap();
		Assert.Equal(0, InkClouds);
		Assert.True(Host.Find("Ink Failure").activeSelf);

		PlayerPrefs.SetInt(Inker.CAN_INK_KEY, 1);
		Seconds(1f);
		Run("touch 512 384", "frames 1", "lift", "frames 1");
		Seconds(1f);
		Assert.Equal(0, InkClouds);

		DoubleTap();
		Assert.Equal(1, InkClouds);
		Seconds(0.6f);
		int clouds = InkClouds;
		Assert.InRange(clouds, 3, 1 + 5);
		Assert.True(InkMeter < 0.1f);
		Assert.False(Host.Find("Ink Full").activeSelf);

		DoubleTap();
		Assert.Equal(clouds, InkClouds);

		Seconds(2.5f);
		Assert.Equal(1f, InkMeter);
		Assert.True(Host.Find("Ink Full").activeSelf);
		Seconds(1f);
		Assert.Equal(0, InkClouds);
	}

	[Fact]
	public void CurrentPushesTheSquidAlongItAndTurnsItThatWayWhileIdle()
	{
		StartLevel(1, 1);
		ForceballResponder responder = Squid.GetComponent<ForceballResponder>();
		ForceBall current = Host.Find("Current").GetComponent<ForceBall>();

		// Up and to the right, toward the current at (10, 8).
		Run("touch 800 620");
		Assert.True(Until(() => responder.Influences.Contains(current), 3f));
		Run("frames 3", "lift");
		Seconds(1f);

		SquidMove move = Squid.GetComponent<SquidMove>();
		Assert.Equal(SquidMove.Mode.IDLE, move.SquidMode);
		Assert.Equal(0f, move.Speed);
		Vector3 before = Squid.transform.position;
		Seconds(1f);
		Vector3 after = Squid.transform.position;
		Assert.True(after.x - before.x > 0.3f);
		Assert.Equal(before.y, after.y, 2);
		Seconds(1f);
		Assert.True(Mathf.Abs(Mathf.DeltaAngle(Facing, -90f)) < 1f);
	}

	[Fact]
	public void SwimmingIntoTheCurrentAngersTheSquidAndTurningWithItShocksIt()
	{
		StartLevel(1, 1);
		Animation animation = Squid.GetComponent<Animation>();

		// Into the current's middle (10, 8), against its push to the right, then turned back along it.
		Assert.True(SwimTo(new Vector3(9f, 8f, 0f), 5f, 1f));
		Assert.True(Until(() => animation.IsPlaying("squid_faceAngry_anm"), 1.5f, () => Run(TouchAt(Squid.transform.position + Vector3.left * 8f))));
		Assert.True(Until(() => animation.IsPlaying("squid_faceShocked_anm"), 1.5f, () => Run(TouchAt(Squid.transform.position + Vector3.right * 8f))));
	}

	[Fact]
	public void InkOnAChasingPredatorStunsItAndEndsTheChase()
	{
		StartLevel(1, 1);
		PlayerPrefs.SetInt(Inker.CAN_INK_KEY, 1);
		FishStats predator = Host.Find("Predator").GetComponent<FishStats>();
		Vector3 home = predator.transform.position;

		// Swim at the lurking predator until it gives chase; the camera has zoomed in after half a second.
		Assert.True(Until(() => FunGame.chase.IsPredatorChasing, 30f, () =>
		{
			Vector3 toward = home - Squid.transform.position;
			toward.z = 0f;
			Run(TouchAt(Squid.transform.position + toward.normalized * 8f));
		}));
		Run("lift");
		Seconds(0.6f);
		Assert.Equal(FishStats.Mode.CHASE, predator.FishMode);

		// Fleeing up and away, the squid inks the chaser behind it.
		Run(TouchAt(Squid.transform.position + new Vector3(-8f, 3f, 0f)));
		Seconds(0.7f);
		Run("lift", "frames 1");
		DoubleTap();
		Assert.True(Until(() => predator.FishMode == FishStats.Mode.INKED, 1f));
		// Inked, it lunges at the breakable pillar on its way, and smashes on through it.
		Vector3 pillar = GameHost.Scenery.PillarPosition, lunge = predator.rigidbody.velocity;
		Assert.True(lunge.magnitude > 1f && Vector3.Angle(lunge, pillar - predator.transform.position) < 10f);
		Assert.True(FunGame.chase.IsPredatorCurrentlyInked);
		Assert.False(FunGame.chase.IsPredatorChasing);
		Assert.True(Until(() => predator.transform.position.x < pillar.x, 2f));
		Assert.True(predator.rigidbody.velocity.magnitude > 3f);
		Assert.True(Until(() => predator.FishMode == FishStats.Mode.STUNNED, 2f));
		Assert.True(Squid.GetComponent<HealthManager>().IsAlive);
	}
}
