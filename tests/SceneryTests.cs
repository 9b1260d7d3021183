using System.Globalization;
using System.Linq;
using GameHost;
using UnityEngine;
using Xunit;

/// <summary>
/// The level's staging: what level 1-1 sets up as it loads, the triggers on the squid's path and the
/// row of zones above it (host/Scenery.cs).
/// </summary>
public class SceneryTests : GameTest
{
	static GameObject Squid { get { return GameObject.FindWithTag("Player"); } }

	/// <summary>GameTest.SwimTo with the finger 10 units ahead of the squid.</summary>
	static bool SwimTo(Vector3 target, float seconds, float within = 1.5f, System.Func<bool> until = null)
	{
		return SwimTo(target, seconds, within, 10f, until);
	}

	[Fact]
	public void LevelLoadsItsStagingAndThePathsTriggersSpawnAndSwitchTheCamera()
	{
		StartLevel(1, 1);
		// As it loads: four copies of the patch's food within its radius, one of the two spare chests, a glow over
		// the level's chest, the first world's sign only, no placeholder art, the hint up, the distant kelp off and
		// the caustics on the seabed.
		Vector3 patch = Host.Find("Food Patch").transform.position;
		GameObject[] copies = Object.FindObjectsOfType<FunEdible>().Where(f => f.name == "Patch Food(Clone)").Select(f => f.gameObject).ToArray();
		Assert.Equal(4, copies.Length);
		Assert.All(copies, c => Assert.True((c.transform.position - patch).magnitude <= 2f));
		Assert.Equal(1, new[] { "Spare Chest 1", "Spare Chest 2" }.Count(c => Host.Find(c).activeSelf));
		Vector3 chest = Host.Find("Treasure Chest").transform.position;
		Assert.Equal(new Vector3(chest.x, chest.y, 1f), Host.Find("Chest Glow").transform.position);
		Assert.True(Host.Find("World 1 Sign").activeSelf);
		Assert.False(Host.Find("World 2 Sign").activeSelf);
		Assert.False(Host.Find("World 3 Sign").activeSelf);
		Assert.Null(Host.Find("Placeholder Rock"));
		Assert.True(Host.Find("Swim Hint").activeSelf);
		Assert.False(Host.Find("Kelp").activeSelf);
		Assert.Null(Host.Find("Ambush Fish(Clone)"));
		// The light's caustics play over the seabed as the level's .Guts give them.
		CausticValues caustics = GameObject.Find(".Guts").GetComponent<CausticValues>();
		Material seabed = Host.Find("Seabed").GetComponent<Renderer>().sharedMaterial;
		Assert.Equal(new Vector4(caustics.LgtDir.x, caustics.LgtDir.y, caustics.LgtDir.z, caustics.Intensity), seabed.GetVector("_CausticVec"));
		Assert.Equal(new Vector4(caustics.Speed, caustics.Amplitude, caustics.Scale, caustics.Wrap), seabed.GetVector("_CausticVec2"));

		// Along the path: the spawn trigger wakes its spawner once, though a second body rides in with the squid, the
		// kelp comes on as the camera nears it, and the hint is gone after its ten seconds.
		GameObject rider = new GameObject("Rider");
		rider.transform.parent = Squid.transform;
		rider.transform.localPosition = Vector3.zero;
		rider.AddComponent<SphereCollider>().radius = Squid.GetComponent<SphereCollider>().radius;
		rider.AddComponent<Rigidbody>();
		Assert.True(SwimTo(Scenery.SpawnTriggerPosition, 15f));
		Seconds(0.5f);
		Assert.Equal(3, Host.Find("Ambush Spawner").transform.childCount);
		Object.Destroy(rider);
		Assert.True(Host.Find("Kelp").activeSelf);
		Seconds(5f);
		Assert.False(Host.Find("Swim Hint").activeSelf);

		// Before the end the camera draws back and leans toward the end of the level.
		Assert.True(SwimTo(Scenery.CameraSwitchPosition, 15f, 0.5f));
		Seconds(2f);
		Transform cam = Camera.main.transform;
		Assert.Equal(-40f, cam.position.z, 1);
		Assert.Equal((Squid.transform.position.x + Level.EndX) / 2f, cam.position.x, 1);
	}

	[Fact]
	public void ZonesAboveThePathAnswerTheSquidSwimmingThrough()
	{
		StartLevel(1, 1);
		Animation animation = Squid.GetComponent<Animation>();
		Light lamp = Host.Find("Lamp").GetComponent<Light>();
		Assert.False(lamp.enabled);
		Assert.True(SwimTo(new Vector3(Scenery.EmotionPosition.x, 0f, 0f), 15f));

		// Inside the scary zone the squid's face is scared.
		Assert.True(SwimTo(Scenery.EmotionPosition, 10f, 0.5f));
		Seconds(0.3f);
		Assert.True(animation.IsPlaying("squid_faceScared_anm"));

		// The kelp switch swaps the closed kelp for the open one; the lamp is lit only while the squid is inside.
		Assert.True(SwimTo(Scenery.TogglePosition, 5f, 0.5f));
		Assert.True(Host.Find("Kelp Open").activeSelf);
		Assert.False(Host.Find("Kelp Closed").activeSelf);
		Assert.True(SwimTo(Scenery.LampSwitchPosition, 5f, 0.5f));
		Assert.True(lamp.enabled);

		// The clam snaps open with its sound and one burst of bubbles; touched again within 3 s, it does nothing,
		// and after that it snaps again.
		Assert.True(SwimTo(Scenery.ClamPosition, 5f, 0.5f));
		Assert.False(lamp.enabled);
		Run("frames 1");
		Assert.True(Host.Find("Clam").GetComponent<Animation>().IsPlaying("clam_open_anm"));
		Assert.True(Host.Find("Clam").GetComponent<AudioSource>().isPlaying);
		Assert.Single(Object.FindObjectsOfType<ParticleSystem>(), p => p.name == "Bubbles(Clone)");
		Vector3 aside = new Vector3(0f, 3f, 0f);
		Assert.True(SwimTo(Scenery.ClamPosition + aside, 3f, 0.5f));
		Assert.True(SwimTo(Scenery.ClamPosition, 3f, 0.5f));
		Assert.Single(Object.FindObjectsOfType<ParticleSystem>(), p => p.name == "Bubbles(Clone)");
		Assert.True(SwimTo(Scenery.ClamPosition + aside, 3f, 0.5f));
		Seconds(2f);
		Assert.True(SwimTo(Scenery.ClamPosition, 3f, 0.5f));
		Assert.Equal(2, Object.FindObjectsOfType<ParticleSystem>().Count(p => p.name == "Bubbles(Clone)"));

		// The shy food flees the squid coming near.
		Vector3 food = Host.Find("Shy Food").transform.position;
		Assert.True(SwimTo(Scenery.ShyFoodPosition - new Vector3(3f, 0f, 0f), 5f, 0.5f));
		Seconds(1f);
		Assert.True(Host.Find("Shy Food").transform.position.x > food.x + 2f);

		// The gate to the next area: the load screen fades in while the game all but stops, the reef encounter is
		// placed under its parent, and the screen fades out again.
		Assert.True(SwimTo(Scenery.NextAreaPosition, 8f, 0f, () => Host.Find("Load Screen").activeSelf));
		Assert.True(Host.Find("Load Screen").activeSelf);
		Assert.True(Time.timeScale < 0.01f);
		Run("frames 8");
		Assert.Equal(Color.black, Host.Find("Load Screen").GetComponent<MeshRenderer>().sharedMaterial.color);
		Run("frames 20");
		Assert.Equal(1f, Time.timeScale);
		Assert.False(Host.Find("Load Screen").activeSelf);
		Assert.Equal(Host.Find("Next Area").transform, Host.Find("Reef Encounter(Clone)").transform.parent);

		// Shown again while it fades out, as a next load right after one, it stays up.
		LoadScreen screen = LoadScreen.instance;
		screen.ShowLoadScreen("", false);
		Run("frames 12");
		screen.HideLoadScreen();
		Run("frames 3");
		screen.ShowLoadScreen("", false);
		Run("frames 12");
		Assert.True(screen.gameObject.activeSelf);
		Assert.Equal(Color.black, screen.loadScreenMat.color);
	}
}
