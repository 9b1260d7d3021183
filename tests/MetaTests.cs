/*
 * Each test boots the game or a level through the GameTest base and drives it with commands passed
 * to Run ("frames N" steps frames, "click" presses an object named by its hierarchy path, "touch x
 * y" holds a finger at screen coordinates, "lift" releases it) and with Seconds. The assertions
 * read scene objects found by path, the static FunGame and MetaGame state, and player prefs.
 * Expected strings come from the localization table through Text, so the checks hold in the
 * current language. Process-wide values the tests change, such as internet reachability and the
 * persistent data path, are put back in finally blocks even when an assertion fails.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Loading, tutorials, the gallery, the store and the developer aids, driven as a player (or a developer)
/// drives them.
/// </summary>
public class MetaTests : GameTest
{
	/// <summary>
	/// Every test uses this shorthand to read a component from an object named by its hierarchy
	/// path.
	/// </summary>
	static T Find<T>(string path) where T : Component
	{
		return Host.Find(path).GetComponent<T>();
	}

	/// <summary>The string the game's table holds for the key in the current language (not the key itself).</summary>
	static string Text(string key)
	{
		string text = LocalizationManager.Instance.GetString(key);
		// A result equal to the key fails here, before it is compared with anything the screen
		// shows.
		Assert.NotEqual(key, text);
		return text;
	}

	[Fact]
	public void FreeLevelLoadsBehindItsLoadingScreenAndLeavingItClearsItsState()
	{
		Boot();
		// The frames between clicks let each panel come up before the next click looks for its
		// button.
		Run("frames 10", "click Panel Title/Play Button", "frames 2", "click Level 1-1/Shell", "frames 2");
		// Right after the level is chosen, the loading scene is the only scene listed; the level
		// scene is not loaded yet.
		Assert.Equal(new[] { "LOADING SCENE" }, Host.LoadedScenes);
		Assert.True(Host.Find("Background 0").activeSelf);
		Assert.True(Host.Find("Picture 0").activeSelf);
		Assert.False(Host.Find("Background 1").activeSelf);
		Assert.Equal("Swim", Find<Renderer>("Tutorial Image").material.mainTexture.name);
		Assert.Equal(Text("IGHC_W0L1_HowToSwim"), Find<SpriteText>("Tutorial Text").Text);
		Assert.NotEqual("", Find<SpriteText>("Squid Tip").Text);
		Assert.True(Find<AudioSource>("Loading Music").isPlaying);

		Seconds(4f);
		Assert.Contains("w0_lvl_01", Host.LoadedScenes);
		Assert.Null(Host.Find("Loading Screen"));
		Assert.NotNull(FunGame.player);

		Run("click Pause Button", "click Pause Panel/Menu");
		Seconds(4f);
		Assert.Contains("GUI", Host.LoadedScenes);
		// Leaving through the pause menu must clear the static player, world info, chase and
		// encounter manager references, so nothing from the level is left once the GUI scene is
		// up.
		Assert.Null(FunGame.player);
		Assert.Null(FunGame.worldInfo);
		Assert.Null(FunGame.chase);
		Assert.Null(FunGame.encounterManager);
	}

	[Fact]
	public void TutorialTriggerShowsItsLessonOnceAndItsButtonClosesItAfterASecond()
	{
		StartLevel(1, 1);
		// The touch at screen point (512, 100) swims the squid into the first tutorial trigger.
		// While the lesson is up, the NIS manager is active and squid movement is disabled.
		Run("touch 512 100");
		Seconds(2f);
		Assert.True(Host.Find("Tutorial/TextAndImage").activeInHierarchy);
		Assert.Equal(Text("IGHC_W0L1_Motivation"), Find<SpriteText>("TextAndImage/Text").Text);
		Assert.Equal("Motive", Find<Renderer>("TextAndImage/Image").material.mainTexture.name);
		Assert.True(Find<NisManager>("Nis Manager").NisActive);
		Assert.False(Find<SquidMove>("Squid").enabled);

		// This press comes right after the lesson opens and is ignored, so the window stays up.
		// Only the press after a full second closes it.
		Run("lift", "click Tutorial/Button", "frames 1");
		Assert.True(Host.Find("Tutorial/TextAndImage").activeInHierarchy);
		Seconds(1f);
		Run("click Tutorial/Button", "frames 1");
		Assert.False(Host.Find("Tutorial/TextAndImage").activeInHierarchy);
		Assert.False(Find<NisManager>("Nis Manager").NisActive);

		// The level is replayed with the same touch, but the lesson already seen does not appear
		// again. The squid keeps its movement and sinks below y = -6.
		StartLevel(1, 1);
		Run("touch 512 100");
		Seconds(2f);
		Assert.True(Host.Find("Squid").transform.position.y < -6f);
		Assert.False(Host.Find("Tutorial/TextAndImage").activeInHierarchy);
		Assert.True(Find<SquidMove>("Squid").enabled);
	}

	[Fact]
	public void LessonShownWithThePauseStyleStopsTimeAndItsButtonClosesItAfterASecond()
	{
		StartLevel(1, 1);
		// The style is set before the trigger is touched, so this lesson freezes the game with a
		// time scale of 0.
		Find<TutorialManager>("Gameplay").Presentation = TutorialManager.PresentationStyle.Pause;
		Run("touch 512 100");
		GameObject window = Host.Find("Tutorial/TextAndImage");
		// Polls one frame at a time, at most 90 frames, and moves on as soon as the window is
		// active.
		for (int i = 0; i < 90 && !window.activeInHierarchy; i++)
			Run("frames 1");
		Assert.True(window.activeInHierarchy);
		Assert.Equal(0f, Time.timeScale);

		Run("lift");
		// 1.2 seconds is past the one-second lock on the button, so a single click closes the
		// window and the time scale returns to 1.
		Seconds(1.2f);
		Run("click Tutorial/Button", "frames 1");
		Assert.False(window.activeInHierarchy);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void MetCreatureIsCountedAndShownNewInTheGalleryUntilViewedAlsoAfterRestart()
	{
		StartLevel(1, 1);
		// Touching (192, 0) leads the squid to a creature, and meeting it raises the gallery popup
		// with the found count.
		Run("touch 192 0");
		Seconds(1.5f);
		Assert.True(Host.Find("Gallery Popup").activeInHierarchy);
		Assert.Equal("2/43", Find<SpriteText>("Gallery Popup/Count").Text);
		// Further left a treasure fish counts apart, scores and is gone.
		Run("touch 0 340");
		Seconds(4f);
		Assert.True(Host.Find("Treasure Popup").activeInHierarchy);
		Assert.Equal("1/24", Find<SpriteText>("Treasure Popup/Count").Text);
		Assert.False(Host.Find("Lanternfish").activeSelf);
		Seconds(2f);
		// After the popup, the score equals exactly one treasure fish score.
		Assert.Equal(WorldInfo.TREASURE_FISH_SCORE, FunGame.worldInfo.currScore);

		Run("lift", "click Pause Button", "click Pause Panel/Menu");
		Seconds(4f);
		// Anchored as at camera size 6 while the map's closer view is on.
		Assert.Equal(4.25f, Camera.main.orthographicSize);
		Assert.Equal("(-7.0, 5.0, 0.0)", Host.Find("Panel LevelSelectNew/Back Button").transform.position.ToString());
		Run("click Panel LevelSelectNew/Back Button", "frames 1");
		// Three entries are flagged new at this point. Viewing them in the gallery later turns the
		// badge circle off.
		Assert.Equal("3", Find<SpriteText>("New Badge/Number").Text);
		Material atlas = Find<GalleryAtlasLoader>("Panel Gallery").atlasMats[0];
		// The atlas texture is loaded only while the gallery is open: it is null before, set once
		// the panel opens, and null again after Back.
		Assert.Null(atlas.mainTexture);
		Run("click Panel Title/Gallery Button", "frames 2");
		Assert.NotNull(atlas.mainTexture);
		Assert.Equal("2/43", Find<SpriteText>("Found Count").Text);
		Assert.Equal("1/24", Find<SpriteText>("Treasure Count").Text);
		Assert.Equal(UIButton.CONTROL_STATE.NORMAL, Find<UIButton>("Panel Gallery/w1_Patrolling").controlState);
		// An entry that was never met stays disabled. A met entry is normal and shows its New
		// marker until its card is opened.
		Assert.Equal(UIButton.CONTROL_STATE.DISABLED, Find<UIButton>("Panel Gallery/w1_Hypno").controlState);
		Assert.True(Host.Find("w1_Patrolling/New").activeSelf);

		Run("click Panel Gallery/w1_Patrolling", "frames 2");
		Assert.Equal(Text("Gallery_Title_w1_Patrolling"), Find<SpriteText>("Hockey Card/FGC_Title").Text);
		Assert.Equal(Text("Gallery_Latin_w1_Patrolling"), Find<SpriteText>("Hockey Card/FGC_LatinTitle").Text);
		Assert.Equal(Text("Gallery_Text_w1_Patrolling"), Find<SpriteText>("Hockey Card/FGC_Text Body").Text);
		Assert.False(Host.Find("w1_Patrolling/New").activeSelf);
		// A tap on the card leaves it standing for the next entry.
		Run("click Panel Gallery/Hockey Card", "click Panel Gallery/lanternfish", "frames 2");
		Assert.Equal(Text("Gallery_Title_lanternfish"), Find<SpriteText>("Hockey Card/FGC_Title").Text);
		Run("click Panel Gallery/squid", "click Panel Gallery/Back Button", "frames 1");
		Assert.Null(atlas.mainTexture);
		Assert.False(Host.Find("New Badge/Circle").activeSelf);

		// A restart reads the gallery back from the saved progress.
		Restart();
		// After the restart, the found count, the enabled entry and the cleared New marker all
		// match what was saved before it.
		Run("frames 10", "click Panel Title/Gallery Button", "frames 2");
		Assert.Equal("2/43", Find<SpriteText>("Found Count").Text);
		Assert.Equal(UIButton.CONTROL_STATE.NORMAL, Find<UIButton>("Panel Gallery/w1_Patrolling").controlState);
		Assert.False(Host.Find("w1_Patrolling/New").activeSelf);
	}

	[Theory]
	[InlineData("Google")]
	[InlineData("Amazon")]
	public void StoreIsPricedRefusesTheUnpaidPurchaseAndGrantsOneThatIsPaid(string platform)
	{
		GamePlatform.app_platform = platform;
		Boot();
		Run("frames 10");
		InAppPurchase store = InAppPurchase.instance;
		// Both products report $0.99 on each platform in the theory.
		Assert.Equal("$0.99", store.GetPrice(store.buy5SuperFoods));
		Assert.Equal("$0.99", store.GetPrice(store.unlockRestOfGame));

		// Both purchases run with reachability set to a local network; the finally block restores
		// NotReachable.
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		try
		{
			bool paid = false, cancelled = false;
			// With no grant set up, the store calls the cancel callback and leaves MegaFood at 0.
			store.StartPurchase(store.buy5SuperFoods, () => paid = true, () => cancelled = true);
			Run("frames 10");
			Assert.True(cancelled);
			Assert.False(paid);
			Assert.Equal(0, PlayerPrefs.GetInt("MegaFood"));

			// The platform's billing class is told to grant the next purchase, so the same product
			// then calls the success callback and MegaFood becomes 5.
			if (platform == "Google")
				GoogleIAB.TestGrantNextPurchase();
			else
				AmazonIAP.TestGrantNextPurchase();
			cancelled = false;
			store.StartPurchase(store.buy5SuperFoods, () => paid = true, () => cancelled = true);
			Run("frames 10");
			Assert.True(paid);
			Assert.False(cancelled);
			Assert.Equal(5, PlayerPrefs.GetInt("MegaFood"));
		}
		finally
		{
			Application.internetReachability = NetworkReachability.NotReachable;
		}
	}

	[Fact]
	public void ArtPreviewSwitchesGameplayOffAndOnWhileTheFpsCounterAndScreenCaptureWork()
	{
		Boot();
		Run("frames 10", "click Panel Title/Settings Button", "frames 2", "click Art Preview/Toggle");
		Assert.Equal("Preview\nOn", Find<SpriteText>("Art Preview/FX_Text").Text);

		Run("click Panel Pause/Back Button", "click Panel Title/Play Button", "frames 2", "click Level 1-1/Shell");
		Seconds(4f);
		// With preview on, holding (1000, 384) for three seconds carries the squid past x = 8
		// while its food level stays 0.
		Run("touch 1000 384");
		Seconds(3f);
		Run("lift");
		GameObject squid = Host.Find("Squid");
		Assert.True(squid.transform.position.x > 8f);
		Assert.Equal(0f, squid.GetComponent<SquidEat>().FoodLevel);
		// The expected text is built with the same format call, so the decimal separator follows
		// the current culture in both strings.
		Assert.Equal(string.Format("{0:F2}", 30f), Find<SpriteText>("FPS").Text);

		DebugScreenCapture capture = Find<DebugScreenCapture>("Screen Capture");
		string persistent = Application.persistentDataPath;
		// Captures are written into the test's save folder; the real path is restored in the
		// finally block.
		Application.persistentDataPath = saveFolder;
		try
		{
			// Capture stays on for two frames, which writes one numbered PNG per frame: Filename +
			// "0.png" and Filename + "1.png".
			capture.Capture = true;
			Run("frames 2");
			capture.Capture = false;
			Run("frames 1");
		}
		finally
		{
			Application.persistentDataPath = persistent;
		}
		Assert.True(File.Exists(Path.Combine(saveFolder, capture.Filename + "0.png")));
		Assert.True(File.Exists(Path.Combine(saveFolder, capture.Filename + "1.png")));

		// Paused, time stands still; after the resume the counter still shows the frames drawn.
		Run("click Pause Button");
		Seconds(1f);
		Run("click Resume");
		// The reading is checked on each of 40 frames, so any single frame that shows a different
		// value fails the test.
		for (int i = 0; i < 40; i++)
		{
			Run("frames 1");
			Assert.Equal(string.Format("{0:F2}", 30f), Find<SpriteText>("FPS").Text);
		}

		Run("click Pause Button", "click Pause Panel/Menu");
		Seconds(4f);
		Run("click Panel LevelSelectNew/Back Button", "click Panel Title/Settings Button", "frames 2", "click Art Preview/Toggle");
		Assert.Equal("Preview\nOff", Find<SpriteText>("Art Preview/FX_Text").Text);
		// Turning preview off again switches eating back on.
		Assert.True(MetaGame.EnabledEating);
	}
}
