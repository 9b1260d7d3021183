/*
 * Drives the booted game through host commands ("click", "slide", "touch", "frames") and checks
 * four things: the title splash, the language choice, the volume sliders with the reset dialogue,
 * and the music handed between requests. Restart() is what proves persistence: settings and
 * progress are written before it and read back after it through PlayerPrefs and the game's own
 * stores. The MusicMan test works on the level's music source directly, pushing and stopping
 * handles and reading the clip name and play time to see which request is heard.
 */
using System.Reflection;
using Squid.Audio;
using UnityEngine;
using Xunit;

/// <summary>
/// The start and title, the settings and the music.
/// </summary>
public class SettingsTests : GameTest
{
	static float Alpha(string path)
	{
		// Alpha of the renderer's material colour at a host path; the splash test reads it to
		// catch a fade part way (between 0.1 and 0.9) or finished (0).
		return Host.Find(path).GetComponent<Renderer>().material.color.a;
	}

	[Fact]
	public void SplashFadesAfterFiveSecondsThenTwoAndTheLanguageIsKeptWithTheWorldTitleFromItsTable()
	{
		Boot();
		// Half a second past the five-second mark, the headphones image is mid-fade. At 6.5 s it
		// is gone and the background is fading. At 7.2 s the whole splash is off.
		Seconds(5.5f);
		Assert.True(Host.Find("Panel Title").activeSelf);
		Assert.InRange(Alpha("Headphones Splash/Headphones"), 0.1f, 0.9f);
		Seconds(1f);
		Assert.Equal(0f, Alpha("Headphones Splash/Headphones"));
		Assert.InRange(Alpha("Headphones Splash/Background"), 0.1f, 0.9f);
		Seconds(0.7f);
		Assert.False(Host.Find("Headphones Splash").activeSelf);

		// Only ChineseSimplified is offered: a tap on the flag keeps it and saves it.
		Run("click Panel Title/Language Button");
		Assert.Equal("ChineseSimplified", PlayerPrefs.GetString("Language"));

		// After the restart the saved language is loaded again, and the world title is drawn from
		// that language's table.
		Restart();
		Run("frames 10", "click Panel Title/Play Button", "frames 2");
		Assert.Equal(LocalizationManager.AlphieSystemLanguage.ChineseSimplified, LocalizationManager.Instance.CurrentLanguage);
		Assert.Equal("第一世界：浅海", Host.Find("World Title").GetComponent<SpriteText>().Text);
	}

	[Fact]
	public void SlidersAreKeptAfterRestartAndSetTheLevelMusicAndEffects()
	{
		Boot();
		Run("frames 10", "click Panel Title/Settings Button", "frames 2");
		UISlider fx = Host.Find("Panel Pause/FX Slider").GetComponent<UISlider>();

		// The sliders start at the stored volumes, full when none is stored.
		Assert.Equal(1f, fx.Value);
		// No frames run between the slides and the asserts, so AudioSettings must take the slider
		// value at once.
		Run("slide Panel Pause/Music Slider 0.2", "slide Panel Pause/FX Slider 0.5");
		Assert.Equal(0.2f, AudioSettings.instance.MusicVolume);
		Assert.Equal(0.5f, AudioSettings.instance.SfxVolume);

		Restart();
		Run("frames 10", "click Panel Title/Play Button", "frames 2", "click Level 1-1/Shell");
		// Four seconds covers the loading scene, as in the start test, before the level's music
		// sources are looked up.
		Seconds(4f);
		AudioSource levelMusic = Host.Find("Music").GetComponent<AudioSource>();
		Assert.Equal("Main", levelMusic.clip.name);
		Assert.True(levelMusic.isPlaying);
		Assert.Equal(0.2f, levelMusic.volume);
		Assert.Equal(0.2f, LoadMusic.instance.audio.volume);
		Assert.Equal(0.2f, Host.Find("Panel Pause/Music Slider").GetComponent<UISlider>().Value);
		Assert.Equal(0.5f, Host.Find("Panel Pause/FX Slider").GetComponent<UISlider>().Value);

		AudioSource popups = Host.Find("Score Popups").GetComponent<AudioSource>();
		// The seven frames give the level's sources time to pick up the new slider values.
		Run("slide Panel Pause/Music Slider 0.8", "slide Panel Pause/FX Slider 0.6", "frames 7");
		Assert.Equal(0.8f, levelMusic.volume);
		Assert.Equal(0.6f, popups.volume);

		// Eating five in a row plays the combo sound at the effects volume.
		Run("touch 1000 384");
		// Holds the finger right of centre so the squid swims right through the food, for up to
		// 600 frames until the popups source plays. The first sound on it must be the combo.
		for (int i = 0; i < 600 && !popups.isPlaying; i++)
			Run("frames 1");
		Assert.Equal("Combo", popups.clip.name);
		Assert.Equal(0.6f, popups.volume);
	}

	[Fact]
	public void ResetAsksFirstThenYesErasesProgressAndGalleryAndNoKeepsThem()
	{
		// Progress and a gallery find are written straight to storage before any boot, so the
		// restart below has something to load and the reset has something to erase.
		MetaGame.Init();
		MetaGame.currentWorld = 0;
		MetaGame.currentLevel = 1;
		MetaGame.SetCurrentLevelComplete();
		MetaGame.SaveCurrentResults();
		var gallery = new GalleryTracker();
		gallery.InteractWithItem("w1_Hypno", false);
		gallery.WriteToStorage();

		Restart();
		Run("frames 10");
		Assert.True(MetaGame.IsLevelUnlocked(1));
		Assert.True(FunGame.gallery.HasFoundItem("w1_Hypno"));

		Run("click Panel Title/Settings Button", "frames 2", "click Panel Pause/Reset Button", "frames 2");
		Assert.True(Host.Find("ConfirmDialogue").activeSelf);
		// "No" closes the dialogue and leaves both the unlock and the gallery find in place.
		Run("click ConfirmDialogue/No Button", "frames 2");
		Assert.False(Host.Find("ConfirmDialogue").activeSelf);
		Assert.True(MetaGame.IsLevelUnlocked(1));
		Assert.True(FunGame.gallery.HasFoundItem("w1_Hypno"));

		// The effect of "Yes" is only checked after a restart, so it must reach storage and not
		// just memory.
		Run("click Panel Pause/Reset Button", "frames 2", "click ConfirmDialogue/Yes Button", "frames 2");
		Assert.False(Host.Find("ConfirmDialogue").activeSelf);

		Restart();
		Run("frames 10", "click Panel Title/Play Button", "frames 2");
		Assert.False(Host.Find("Level 1-2/Shell").GetComponent<UIButton>().enabled);
		Assert.False(FunGame.gallery.HasFoundItem("w1_Hypno"));
	}

	[Fact]
	public void Level1To2StartsItsMainMusicTwoSecondsAfterItsFirstCutSceneEnds()
	{
		PlayerPrefs.SetInt("level_unlocked", 1);
		StartLevel(1, 2);
		AudioSource music = Host.Find("Music").GetComponent<AudioSource>();
		NisManager nis = Host.Find("Nis Manager").GetComponent<NisManager>();
		Assert.False(music.isPlaying);

		// The grow sequence is its first cut-scene.
		Run("touch 1000 384");
		// Waits up to 420 frames for the cut-scene to begin, then up to 90 for it to end. The
		// music must still be silent at that point.
		for (int i = 0; i < 420 && !nis.NisActive; i++)
			Run("frames 1");
		for (int i = 0; i < 90 && nis.NisActive; i++)
			Run("frames 1");
		Assert.False(nis.NisActive);
		Assert.False(music.isPlaying);
		float ended = Time.time;
		for (int i = 0; i < 90 && !music.isPlaying; i++)
			Run("frames 1");
		// The range allows a few frames' slack around the two-second delay measured from the
		// cut-scene's end.
		Assert.InRange(Time.time - ended, 1.95f, 2.2f);
		Assert.Equal("Main", music.clip.name);
	}

	[Fact]
	public void MusicPlaysTheLatestOfTheHighestRequestsAndFallsBackWhereItLeftOff()
	{
		StartLevel(1, 1);
		MusicMan music = Host.Find("Music").GetComponent<MusicMan>();
		AudioSource source = music.audio;
		Assert.Equal("Main", source.clip.name);
		float mainTime = source.time;

		// A chase (FishStats), the results (ResultsScreen), the outro (TriggerOutroMusic) asking above the top.
		MusicHandle chase = music.PlayMusic("Predator", false, 2);
		Seconds(1f);
		MusicHandle results = music.PlayMusic("StatsSuccess", true, 15);
		Assert.Equal("StatsSuccess", source.clip.name);
		music.PlayMusic("introToOutro", false, int.MaxValue);
		Assert.Equal("introToOutro", source.clip.name);

		// The outro ends: the results continue; paused (OutroMovie) they hold, resumed (EndOfLevel) they go on.
		source.time = source.clip.length - 0.5f;
		Seconds(1f);
		Assert.Equal("StatsSuccess", source.clip.name);
		music.Current.Pause();
		float paused = source.time;
		Seconds(1f);
		Assert.False(source.isPlaying);
		music.Current.Resume();
		Run("frames 1");
		Assert.True(source.isPlaying);
		Assert.InRange(source.time, paused, paused + 0.1f);

		// Stopping the results goes back to the chase where it stopped, then to the main music.
		music.StopMusic(results);
		Assert.Equal("Predator", source.clip.name);
		// The chase had played for one second before the results took over, so it resumes about
		// one second in.
		Assert.InRange(source.time, 0.9f, 1.1f);
		music.StopMusic(chase);
		Assert.Equal("Main", source.clip.name);
		Assert.InRange(source.time, mainTime, mainTime + 0.1f);
		Assert.True(source.isPlaying);
	}
}
