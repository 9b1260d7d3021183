using System;
using System.Globalization;
using UnityEngine;
using Xunit;

public class PredatorTests : GameTest
{
	static GameObject Player { get { return GameObject.FindWithTag("Player"); } }

	static string Music { get { return Host.Find("Music").GetComponent<AudioSource>().clip.name; } }

	static float Flat(Vector3 a, Vector3 b)
	{
		return new Vector2(a.x - b.x, a.y - b.y).magnitude;
	}

	/// <summary>
	/// Holds a finger ahead of the squid toward the world point (as a player steers) until the squid is that
	/// near it or until holds; false when the time runs out first.
	/// </summary>
	static bool SwimTo(Vector3 target, float near, float maxSeconds, Func<bool> until = null)
	{
		GameObject squid = Player;
		for (float t = 0f; t < maxSeconds; t += Host.FrameTime)
		{
			if (Flat(squid.transform.position, target) < near || (until != null && until()))
				return true;
			Vector3 ahead = target - squid.transform.position;
			ahead.z = 0f;
			Vector3 screen = Camera.main.WorldToScreenPoint(squid.transform.position + ahead.normalized * 8f);
			Run(string.Format(CultureInfo.InvariantCulture, "touch {0:0} {1:0}", screen.x, screen.y), "frames 1");
		}
		return false;
	}

	static bool WaitFor(Func<bool> condition, float maxSeconds)
	{
		for (float t = 0f; t < maxSeconds; t += Host.FrameTime)
		{
			if (condition())
				return true;
			Run("frames 1");
		}
		return condition();
	}

	[Fact]
	public void CameraFollowsChaseLeansToPredatorWithChaseMusicBiteKillsAndSquidRespawnsAtCheckpoint()
	{
		StartLevel(1, 1);
		Transform cam = Camera.main.transform;
		FishStats predator = Host.Find("Predator").GetComponent<FishStats>();
		Vector3 home = predator.transform.position;
		Assert.Equal("Main", Music);

		// The camera follows the squid along the path, past the checkpoint.
		Assert.True(SwimTo(new Vector3(33f, 0f, 0f), 1f, 25f));
		Assert.True(Flat(cam.position, Player.transform.position) < 0.05f);
		Assert.Equal(-30f, cam.position.z, 2);
		Assert.Equal(FishStats.Mode.IDLE, predator.FishMode);
		Appearance look = Player.GetComponent<Appearance>();
		Assert.False(look.TintIntensity.HasValue);

		// Near the lurking predator it rises: the camera leans a quarter of the way toward it, the predator
		// music plays and the squid is tinted with the warning.
		Assert.True(SwimTo(home, 0.5f, 10f, () => predator.FishMode == FishStats.Mode.EMERGE));
		Assert.True(SwimTo(home, 6f, 3f));
		Run("lift");
		Seconds(1.5f);
		Assert.Equal(FishStats.Mode.EMERGE, predator.FishMode);
		Vector3 feature = Vector3.Lerp(Player.transform.position, predator.transform.position, 0.25f);
		Assert.True(Flat(cam.position, feature) < 0.1f);
		Assert.True(Flat(cam.position, Player.transform.position) > 1f);
		Assert.Equal("Predator", Music);
		Assert.True(look.TintIntensity.HasValue && look.TintIntensity.Value > 0f);

		// Closer, it chases: the camera goes back to the squid, the music stays until the chase is over.
		Assert.True(SwimTo(home, 0.5f, 5f, () => FunGame.chase.IsPredatorChasing));
		Assert.Equal(FishStats.Mode.CHASE, predator.FishMode);
		Seconds(1f);
		Assert.True(Flat(cam.position, Player.transform.position) < 0.05f);
		Assert.Equal("Predator", Music);

		// The bite takes all health; the squid dies, the screen fades to black and it comes back at the
		// checkpoint with full health, the camera on it, the chase and its music over, the predator home.
		HealthManager health = Player.GetComponent<HealthManager>();
		Vector3 checkpoint = Host.Find("Checkpoint").transform.position;
		Assert.True(SwimTo(checkpoint, 0.3f, 10f, () => !health.IsAlive));
		Run("lift");
		Assert.True(WaitFor(() => !health.IsAlive, 5f));
		Assert.True(WaitFor(() => Host.Find("FadeToBlack(Clone)") != null, 5f));
		Assert.Equal(SquidMove.Mode.DEATH, Player.GetComponent<SquidMove>().SquidMode);
		Assert.True(WaitFor(() => health.IsAlive, 2f));
		Assert.Equal(checkpoint, Player.transform.position);
		Assert.Equal((float)HealthManager.StartingHP, health.CurrentHP);
		Assert.True((cam.position - (checkpoint + new Vector3(0f, 0f, -30f))).magnitude < 0.01f);
		Assert.False(FunGame.chase.IsPredatorChasing);
		Assert.Equal("Main", Music);
		Assert.Equal(FishStats.Mode.IDLE, predator.FishMode);
		Assert.True(Flat(predator.transform.position, home) < 0.01f);
		Seconds(1f);
		Assert.Null(Host.Find("FadeToBlack(Clone)"));

		// On to the end of the level: the camera follows again, and the results hold it at their locator.
		Assert.True(SwimTo(new Vector3(70f, 0f, 0f), 1f, 20f, () => Host.Find("Game UI(Clone)/Results").activeInHierarchy));
		Run("lift");
		Assert.True(WaitFor(() => Host.Find("Game UI(Clone)/Results").activeInHierarchy, 10f));
		Seconds(2f);
		Assert.True((cam.position - Host.Find("stat_screen_locator").transform.position).magnitude < 0.01f);
	}

	[Fact]
	public void AttackerStrikeTakesHealthAndKnocksSquidBackWhichRecovers()
	{
		StartLevel(1, 1);
		Attacking attacker = Host.Find("Attacker").GetComponent<Attacking>();
		Vector3 strike = Host.Find("Attacker/Strike").transform.position;
		HealthManager health = Player.GetComponent<HealthManager>();
		SquidMove move = Player.GetComponent<SquidMove>();

		// The squid stops within reach; the attacker observes, winds up and strikes.
		Vector3 spot = attacker.transform.position + (Vector3.zero - attacker.transform.position).normalized * 3.3f;
		Assert.True(SwimTo(spot, 0.5f, 10f));
		Run("lift");
		Assert.True(WaitFor(() => attacker.Mode == Squid.Attacking.Mode.PreAttack, 2f));
		Assert.True(WaitFor(() => health.CurrentHP < HealthManager.StartingHP, 4f));
		Run("frames 1");

		// One point of health gone (the HUD shows two thirds), and the squid is knocked away from the strike.
		Assert.Equal(HealthManager.StartingHP - 1f, health.CurrentHP);
		Assert.Equal(2f / 3f, Host.Find("Health Fill").transform.localScale.x, 3);
		Assert.Equal(SquidMove.Mode.DAMAGE, move.SquidMode);
		float before = Flat(Player.transform.position, strike);
		Seconds(0.5f);
		Assert.True(Flat(Player.transform.position, strike) > before + 0.5f);

		// Recovery: the squid takes the finger again while still immune, and the immunity ends after three
		// seconds, the health staying where the strike left it.
		Assert.True(WaitFor(() => move.SquidMode == SquidMove.Mode.IDLE, 2f));
		Assert.NotNull(health.RecoveryTimer);
		SwimTo(Vector3.zero, 0.5f, 0.5f);
		Assert.Equal(SquidMove.Mode.SWIM, move.SquidMode);
		Run("lift");
		Assert.NotNull(health.RecoveryTimer);
		Assert.True(WaitFor(() => health.RecoveryTimer == null, 2f));
		Assert.Equal(HealthManager.StartingHP - 1f, health.CurrentHP);
	}

	[Fact]
	public void SecondCreatureTouchingTheSquidDuringItsRecoveryBouncesItButLeavesAFreshHitPlaying()
	{
		StartLevel(1, 1);
		GameObject attacker = Host.Find("Attacker");
		GameObject predator = Host.Find("Predator");
		HealthManager health = Player.GetComponent<HealthManager>();
		SquidMove move = Player.GetComponent<SquidMove>();
		Action<GameObject> hit = by => Player.BroadcastMessage("Damage", new HealthManager.DamageInfo(by, 1f, false));

		// A hit, then a touch while still immune: the squid bounces off and takes the finger again.
		hit(attacker);
		Assert.True(WaitFor(() => move.SquidMode == SquidMove.Mode.IDLE, 3f));
		hit(predator);
		Assert.Equal(SquidMove.Mode.IGNOREINPUT, move.SquidMode);
		Assert.True(WaitFor(() => move.SquidMode == SquidMove.Mode.IDLE, 1f));
		Assert.True(WaitFor(() => health.RecoveryTimer == null, 3f));

		// The next hit plays out, however the other creature touches it meanwhile.
		hit(attacker);
		Assert.Equal(SquidMove.Mode.DAMAGE, move.SquidMode);
		hit(predator);
		Assert.Equal(SquidMove.Mode.DAMAGE, move.SquidMode);
		Assert.Equal(HealthManager.StartingHP - 2f, health.CurrentHP);
	}
}
