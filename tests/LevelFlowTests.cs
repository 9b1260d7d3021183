using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Level select, the end of a level and its results, pause and dialogs, the special level's key
/// and the level's HUD, as a player reaches them from the host. Scene names follow the game's loader:
/// level 1-1 is w0_lvl_01, 1-2 to 1-9 are w1_lvl_01 to 08, the special level 1-10 is w1_lvl_09, 3-7 is w3_lvl_07.
/// </summary>
public class LevelFlowTests : GameTest
{
	static GameObject Player { get { return GameObject.FindWithTag("Player"); } }

	static GameObject Results { get { return Host.Find("Game UI(Clone)/Results"); } }

	static bool ResultsUp { get { return Results != null && Results.activeInHierarchy; } }

	static LevelSelect Tile(string name) { return Host.Find(name).GetComponent<LevelSelect>(); }

	/// <summary>Progress as an earlier session left it; the game reads it when it boots.</summary>
	static void Saved(params (string key, int value)[] prefs)
	{
		foreach (var (key, value) in prefs)
			PlayerPrefs.SetInt(key, value);
	}

	void OpenLevelSelect()
	{
		Boot();
		Run("frames 10", "click Panel Title/Play Button", "frames 2");
	}

	/// <summary>Taps the level's tile and waits until its scene runs.</summary>
	static void Enter(string tile, string scene)
	{
		Run("click " + tile + "/Shell");
		Seconds(4f);
		Assert.Contains(scene, Host.LoadedScenes);
	}

	/// <summary>Holds a finger ahead of the squid toward target until it is near it or until() holds.</summary>
	static bool SwimTo(Vector3 target, float near, float maxSeconds, Func<bool> until = null)
	{
		for (float t = 0f; t < maxSeconds; t += Host.FrameTime)
		{
			if (until != null && until() || Player == null)
				return until != null && until();
			Vector3 ahead = target - Player.transform.position;
			ahead.z = 0f;
			if (ahead.magnitude < near)
				return true;
			Vector3 screen = Camera.main.WorldToScreenPoint(Player.transform.position + ahead.normalized * 8f);
			Run(string.Format(CultureInfo.InvariantCulture, "touch {0:0} {1:0}", screen.x, screen.y), "frames 1");
		}
		return false;
	}

	static bool WaitFor(Func<bool> condition, float maxSeconds)
	{
		for (float t = 0f; t < maxSeconds && !condition(); t += Host.FrameTime)
			Run("frames 1");
		return condition();
	}

	static bool Near(Color a, Color b)
	{
		return Mathf.Abs(a.r - b.r) + Mathf.Abs(a.g - b.g) + Mathf.Abs(a.b - b.b) + Mathf.Abs(a.a - b.a) < 0.01f;
	}

	/// <summary>Swims along the path to the end trigger and waits for the results.</summary>
	static void SwimToEnd()
	{
		Run("touch 1000 384");
		Assert.True(WaitFor(() => ResultsUp, 40f));
		Run("lift");
	}

	[Fact]
	public void LevelSelectShowsSavedStarsAndBestScoresAndKeepsLockedAndPaidLevelsShut()
	{
		Saved(("level_unlocked", 8), ("numStars1-1", 2), ("highscore1-1", 1234), ("numStars1-2", 3), ("numStars1-3", 1));
		OpenLevelSelect();

		LevelSelect first = Tile("Level 1-1"), second = Tile("Level 1-2"), paid = Tile("Level 1-9"), locked = Tile("Level 2-1");
		Assert.True(first.star1.enabled && first.star2.enabled && first.alphieFace.enabled);
		Assert.False(first.star3.enabled);
		Assert.Equal("1234", first.highScore.Text);
		Assert.True(second.star3.enabled);
		Assert.Equal("", second.highScore.Text);
		Assert.Contains((75 - 6).ToString(), Host.Find("Star Message").GetComponent<SpriteText>().Text);
		Assert.Equal(new[] { "TIDE POOL", "CORAL REEF", "THE DEEP" },
			new[] { 1, 2, 3 }.Select(w => Host.Find("World List/World " + w).GetComponent<SpriteText>().Text));

		// 1-9 is open but unplayed: no stars, and it throbs. 2-1 lies beyond the progress: darkened and shut.
		Assert.True(paid.shellButton.enabled);
		Assert.False(paid.star1.enabled);
		Seconds(0.5f);
		Assert.True(paid.transform.localScale.x > 1f);
		Assert.False(locked.shellButton.enabled);
		Assert.Equal(0.25f, locked.shellButton.Color.r, 3);
		LevelSelect special = Tile("Special Level");
		Assert.False(special.shellButton.enabled);
		Assert.True(special.lockedShell.enabled);
		Assert.False(special.shellButton.renderer.enabled);

		Run("click Level 2-1/Shell");
		Seconds(0.5f);
		Assert.Equal(new[] { "GUI" }, Host.LoadedScenes);
		Assert.False(Unlock_buyDialog.instance.shown);

		// A drag slides the map and it glides to rest; a tap after it leaves the map where it is.
		Transform map = Host.Find("World Map").transform;
		Run("touch 800 400", "frames 2", "touch 600 400", "frames 10", "lift", "frames 30");
		Vector3 rest = map.localPosition;
		Assert.True(rest.x < 12f);
		Run("touch 500 400", "lift", "frames 30");
		Assert.Equal(rest, map.localPosition);

		// An open level past world 1's first eight needs the purchase, which the stand-in never grants.
		Run("click Level 1-9/Shell");
		Assert.True(Unlock_buyDialog.instance.shown);
		Assert.True(PanleFlapControl.instance.shown);
		Seconds(0.5f);
		Assert.Equal(new[] { "GUI" }, Host.LoadedScenes);

		Enter("Level 1-8", "w1_lvl_07");
		Assert.Equal(0, MetaGame.currentWorld);
		Assert.Equal(8, MetaGame.currentLevel);
	}

	[Fact]
	public void ResultsCountTheScoreUpShowStarsAndSaveThenTheNextLevelIsOpenBesideItsPredecessorsStars()
	{
		StartLevel(1, 1);
		SwimToEnd();
		ResultsScreen results = Results.GetComponent<ResultsScreen>();
		int score = WorldInfo.instance.currScore;
		var shown = new List<int>();
		for (float t = 0f; t < 4f; t += Host.FrameTime)
		{
			Run("frames 1");
			if (results.scoreText.Text != "")
				shown.Add(int.Parse(results.scoreText.Text));
		}
		Assert.Equal(score, shown.Last());
		Assert.Contains(shown, s => s > 0 && s < score);
		Assert.Equal(shown.OrderBy(s => s), shown);

		// Two stars: above the second star's score, not the third's. A first finish is a new best.
		Assert.True(score > WorldInfo.instance.ScoreForStarTwo && score <= WorldInfo.instance.ScoreForStarThree);
		Assert.True(results.starTwo.activeSelf);
		Assert.False(results.starThree.activeSelf);
		Assert.Equal(score.ToString(), results.bestScoreText.Text);
		Assert.True(results.highscoreText.gameObject.activeSelf);
		Assert.Equal(score, PlayerPrefs.GetInt("highscore1-1"));
		Assert.Equal(2, PlayerPrefs.GetInt("numStars1-1"));

		// The end trigger saved the time, the food stars and the finds.
		SquidStats stats = FunGame.player.GetComponent<SquidStats>();
		Assert.InRange(PlayerPrefs.GetInt("level_0_time"), 5, 40);
		Assert.Equal(stats.Stars, PlayerPrefs.GetInt("level_0_stars"));
		Assert.Equal("Y", PlayerPrefs.GetString("level_0_bubble"));
		Assert.Equal("N", PlayerPrefs.GetString("level_0_treasure"));
		Assert.Equal("Y", PlayerPrefs.GetString("level_0_fish"));

		Run("click Results/Next");
		Seconds(4f);
		Assert.Contains("w1_lvl_01", Host.LoadedScenes);
		Assert.Equal(2, MetaGame.currentLevel);

		Run("click Pause Button");
		Seconds(0.5f);
		Run("click Pause Panel/Menu");
		Seconds(4f);
		Assert.Contains("GUI", Host.LoadedScenes);
		Assert.True(Host.Find("Panel LevelSelectNew").activeInHierarchy);
		LevelSelect first = Tile("Level 1-1");
		Assert.True(first.star1.enabled && first.star2.enabled);
		Assert.False(first.star3.enabled);
		Assert.Equal(score.ToString(), first.highScore.Text);
		Assert.True(Tile("Level 1-2").shellButton.enabled);
		Assert.False(Tile("Level 1-2").star1.enabled);
	}

	[Fact]
	public void ResultsKeepTheBestScoreNextToAPaidLevelShowsTheUnlockPurchaseAndReplayPlaysAgain()
	{
		Saved(("level_unlocked", 7), ("highscore1-8", 99999), ("numStars1-8", 3));
		OpenLevelSelect();
		Enter("Level 1-8", "w1_lvl_07");
		SwimToEnd();
		Seconds(4f);

		ResultsScreen results = Results.GetComponent<ResultsScreen>();
		Assert.Equal(WorldInfo.instance.currScore.ToString(), results.scoreText.Text);
		Assert.Equal("99999", results.bestScoreText.Text);
		Assert.False(results.highscoreText.gameObject.activeSelf);
		Assert.Equal(99999, PlayerPrefs.GetInt("highscore1-8"));
		Assert.Equal(3, PlayerPrefs.GetInt("numStars1-8"));
		Assert.Equal(8, PlayerPrefs.GetInt("level_unlocked"));

		string[] scenes = Host.LoadedScenes.ToArray();
		Run("click Results/Next");
		Assert.True(Unlock_buyDialog.instance.shown);
		Assert.True(PanleFlapControl.instance.shown);
		Seconds(1f);
		Assert.Equal(scenes, Host.LoadedScenes);
		Assert.True(ResultsUp);
		Assert.Equal(8, MetaGame.currentLevel);

		Run("click Results/Replay");
		Seconds(4f);
		Assert.Contains("w1_lvl_07", Host.LoadedScenes);
		Assert.False(ResultsUp);
		Assert.True(Player.transform.position.x < 1f);
		Assert.Equal(8, MetaGame.currentLevel);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void NextWithLevelOverridesGoesToTheFollowingListedLevelInItsOwnWorld()
	{
		MetaGame.Init();
		MetaGame.SetLevelOverrides(new[] { 5, 10, 20 });
		MetaGame.currentWorld = 0;
		MetaGame.currentLevel = 6;
		var visited = new List<(int world, int level)>();
		for (int i = 0; i < 3; i++)
		{
			MetaGame.NextLevel();
			visited.Add((MetaGame.currentWorld, MetaGame.currentLevel));
		}
		Assert.Equal(new[] { (1, 2), (2, 4), (0, 6) }, visited);
	}

	[Fact]
	public void PauseSlidesThePanelInAndStopsTimeResumeRestoresItAndRestartAsksFirst()
	{
		StartLevel(1, 1);
		Run("touch 1000 384");
		Seconds(1f);
		Transform panel = Host.Find("Pause Panel").transform;

		Run("click Pause Button", "frames 3");
		Assert.True(FunGame.isPaused);
		Assert.InRange(panel.localPosition.x, -5.4f, -3.1f);
		Seconds(0.5f);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(-5.5f, panel.localPosition.x, 3);
		float x = Player.transform.position.x, time = Time.time;
		Seconds(1f);
		Assert.Equal(x, Player.transform.position.x, 3);
		Assert.Equal(time, Time.time, 3);

		// The pause panel's gallery button brings the gallery in; back, time still stopped, the pause panel comes in.
		Run("click Pause Panel/Gallery", "frames 1");
		Assert.True(Host.Find("Game UI(Clone)/Panel Gallery").activeSelf);
		Assert.False(Host.Find("Game UI(Clone)/Panel Pause").activeSelf);
		Run("click Panel Gallery/Back");
		Seconds(0.5f);
		Assert.False(Host.Find("Game UI(Clone)/Panel Gallery").activeSelf);
		Assert.True(Host.Find("Game UI(Clone)/Panel Pause").activeSelf);

		Run("click Resume");
		Seconds(0.5f);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(FunGame.isPaused);
		Assert.Equal(-3f, panel.localPosition.x, 3);
		Seconds(0.5f);
		Assert.True(Player.transform.position.x > x + 1f);

		// Restart asks first: No closes the question and the game stays paused; Yes plays the level again.
		Run("lift", "click Pause Button");
		Seconds(0.5f);
		Run("click Restart", "frames 1");
		GameObject confirm = Host.Find("Game UI(Clone)/ConfirmDialogue");
		Assert.True(confirm.activeSelf);
		Run("click ConfirmDialogue/No", "frames 1");
		Assert.False(confirm.activeSelf);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(new[] { "LOADING SCENE", "w0_lvl_01" }, Host.LoadedScenes);
		x = Player.transform.position.x;
		Assert.True(x > 5f);

		Run("click Restart", "frames 1", "click ConfirmDialogue/Yes");
		Seconds(4f);
		Assert.Contains("w0_lvl_01", Host.LoadedScenes);
		Assert.True(Player.transform.position.x < 1f);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(FunGame.isPaused);
	}

	[Fact]
	public void DialogsShowTheirButtonsAndAnEarlierTimeoutLeavesALaterDialogStanding()
	{
		Boot();
		Run("frames 10");
		GenericDialog dialog = GameObject.Find("Game").GetComponent<Game>().mainMenuDialog;

		// A wait with a timeout, then a failure's OK before it runs out: the OK stays, and its button closes it.
		dialog.ShowNoButtons("Contacting store", "", 0.5f);
		dialog.ShowOk("Purchase Failed", "Try again", null, true);
		Seconds(1f);
		Assert.Equal("Purchase Failed", dialog.titleText.Text);
		Assert.True(dialog.yesButton.activeSelf);
		Assert.Equal(0f, Time.timeScale);
		Run("click Main Menu Dialog/Yes Button", "frames 1");
		Assert.False(dialog.gameObject.activeSelf);
		Assert.Equal(1f, Time.timeScale);

		// A question after them shows both answers; no calls back and time runs again.
		bool no = false;
		dialog.ShowYesNo("Reset", "Sure?", null, () => no = true);
		Assert.True(dialog.yesButton.activeSelf && dialog.noButton.activeSelf);
		Run("click Main Menu Dialog/No Button", "frames 1");
		Assert.True(no);
		Assert.False(dialog.gameObject.activeSelf);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void HudFollowsTheSizeMeterAndShowsItsNoticesForAWhile()
	{
		StartLevel(1, 1);
		Transform health = Host.Find("Health Fill").transform, ink = Host.Find("Ink Fill").transform, size = Host.Find("Size Fill").transform;
		SpriteText sizeLevel = Host.Find("Size Level").GetComponent<SpriteText>();
		Assert.Equal(1f, health.localScale.x);
		Assert.Equal(1f, ink.localScale.x);
		Assert.Equal(0f, size.localScale.x);
		Assert.Equal("1", sizeLevel.Text);

		// A double tap before ink is learned: the notice shows for a second and the meter stays full.
		Run("touch 512 384", "frames 1", "lift", "frames 1", "touch 514 382", "frames 1", "lift", "frames 1");
		GameObject failure = Host.Find("Ink Failure");
		Assert.True(failure.activeSelf);
		Seconds(1.2f);
		Assert.False(failure.activeSelf);
		Assert.Equal(1f, ink.localScale.x);

		// Food fills the meter toward size 2 (three tenths of the level's food); at size 2 it starts again. The food
		// is new to the gallery: its popup shows for three seconds.
		SquidEat eat = Player.GetComponent<SquidEat>();
		GameObject popup = Host.Find("Gallery Popup");
		Run("touch 1000 384");
		Assert.True(WaitFor(() => eat.FoodLevel >= 1f, 5f));
		Run("frames 1");
		Assert.Equal(eat.FoodLevel / (FunGame.worldInfo.FishFractionForSize2 * FunGame.worldInfo.TotalFood), size.localScale.x, 3);
		Assert.InRange(size.localScale.x, 0.1f, 0.9f);
		Assert.True(WaitFor(() => popup.activeSelf, 2f));
		Seconds(2.5f);
		Assert.True(popup.activeSelf);
		Assert.True(WaitFor(() => !popup.activeSelf, 1f));
		Assert.True(WaitFor(() => sizeLevel.Text == "2", 10f));
		Run("lift");
		// The meter holds while the squid grows (the grow sequence), then follows size 2.
		Assert.True(WaitFor(() => !Host.Find("Nis Manager").GetComponent<NisManager>().NisActive, 3f));
		Run("frames 1");
		WorldInfo world = FunGame.worldInfo;
		float lo = world.FishFractionForSize2 * world.TotalFood + 1, hi = world.FishFractionForSize3 * world.TotalFood + 1;
		Assert.Equal(Mathf.Clamp01((eat.FoodLevel - lo) / (hi - lo)), size.localScale.x, 3);
	}

	[Fact]
	public void KeyPickedUpInLevelTwoOpensTheSpecialLevelOnLevelSelect()
	{
		Saved(("level_unlocked", 1));
		OpenLevelSelect();
		Assert.False(Tile("Special Level").shellButton.enabled);
		Assert.True(Host.Find("Special Level/Key").activeSelf);
		Enter("Level 1-2", "w1_lvl_01");

		// The key's notice stops time; Escape closes it and time runs again.
		GameObject key = Host.Find("Special Key");
		GameObject notice = Host.Find("Unlock Dialog");
		Assert.True(SwimTo(key.transform.position, 0.2f, 30f, () => !key.activeSelf));
		Assert.True(notice.activeSelf);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(Host.Find("Key Open").GetComponent<AudioSource>().isPlaying);
		Run("lift", "key Escape", "frames 1");
		Assert.False(notice.activeSelf);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(MetaGame.IsSpecialLevelUnlocked(10));

		// It counts once the level is finished: the results open the special level.
		Assert.True(SwimTo(new Vector3(70f, 0f, 0f), 1f, 30f, () => ResultsUp));
		Run("lift");
		Seconds(1f);
		Assert.True(MetaGame.IsSpecialLevelUnlocked(10));

		Run("click Results/Menu");
		Seconds(4f);
		LevelSelect special = Tile("Special Level");
		Assert.True(special.shellButton.enabled);
		Assert.True(special.shellButton.renderer.enabled);
		Assert.False(special.lockedShell.enabled);
		Assert.False(Host.Find("Special Level/Key").activeSelf);
		Enter("Special Level", "w1_lvl_09");
		Assert.False(Unlock_buyDialog.instance.shown);
	}

	[Fact]
	public void LastLevelPlaysTheOutroBeforeItsResultsAndNextShowsTheCredits()
	{
		// 3-7 needs the purchase, which the stand-in never grants, so its tile only offers it; the level is
		// loaded here as the loader would once it is bought.
		Saved(("level_unlocked", MetaGame.LEVEL_COUNT - 1));
		OpenLevelSelect();
		Run("click Level 3-7/Shell");
		Assert.True(Unlock_buyDialog.instance.shown);
		MetaGame.currentWorld = 2;
		MetaGame.currentLevel = 7;
		GameObject.Find("Game").GetComponent<LevelLoader>().Load(new Squid.Loading.LoadScene.CurrentLevel());
		Seconds(4f);
		Assert.Contains("w3_lvl_07", Host.LoadedScenes);
		OutroMovie outro = UnityEngine.Object.FindObjectOfType<OutroMovie>();
		Light light = Host.Find("Level Light").GetComponent<Light>();
		Assert.False(outro.outroObjects.activeSelf);

		// On its way to the end, the squid sets off the outro's music, then its thrash.
		Run("touch 1000 384");
		AudioSource music = Host.Find("Music").GetComponent<AudioSource>();
		Assert.True(WaitFor(() => music.clip.name == "introToOutro", 30f));
		Assert.InRange(Player.transform.position.x, GameHost.Level.OutroMusicX - 3f, GameHost.Level.OutroThrashX - 3f);
		Assert.True(WaitFor(() => music.clip.name == "outroThrash", 5f));
		Assert.True(Player.transform.position.x > GameHost.Level.OutroThrashX - 3f);

		// 3.5 s after the end trigger the outro starts: its objects, first camera and music on, the level light off.
		Assert.True(WaitFor(() => FunGame.player.GetComponent<SquidMove>().IsLevelComplete, 30f));
		Run("lift");
		Assert.True(WaitFor(() => outro.outroObjects.activeSelf, 4f));
		Assert.True(outro.cam1.enabled);
		Assert.True(outro.animShark.gameObject.activeSelf);
		Assert.True(outro.outroMusicSource.isPlaying);
		Assert.False(light.enabled);
		Assert.Equal(MetaGame.LEVEL_COUNT, PlayerPrefs.GetInt("level_unlocked"));

		// The hero darkens, grows and comes back; the cameras cut in turn to the eighth.
		Transform hero = outro.alphieScaleTransform;
		Assert.True(WaitFor(() => outro.cam3.enabled, 5f));
		Assert.Equal(1.5f, hero.localScale.x, 3);
		Assert.True(WaitFor(() => Near(outro.alphieTweenColor.color, Color.black), 5f));
		Assert.True(WaitFor(() => hero.localScale.x >= 2.5f, 4f));
		Assert.True(WaitFor(() => outro.cam5.enabled, 4f));
		Assert.True(WaitFor(() => hero.localScale.x >= 6f, 2f));
		Assert.True(outro.cam5.enabled);
		Assert.True(WaitFor(() => outro.cam6.enabled, 10f));
		Assert.False(outro.cam5.enabled);
		Assert.True(WaitFor(() => Near(outro.alphieTweenColor.color, Color.white) && hero.localScale.x == 1f, 2f));
		Assert.True(WaitFor(() => outro.cam8.enabled, 8f));
		Assert.False(outro.animShark.gameObject.activeSelf);
		Assert.False(ResultsUp);

		// Faded to black, the outro ends with the results.
		Assert.True(WaitFor(() => ResultsUp, 8f));
		Assert.True(light.enabled);
		Assert.False(outro.outroObjects.activeSelf);
		Assert.False(outro.cam8.enabled);

		Seconds(4f);
		Unlock_buyDialog.instance.hideUnlockbuyDialog();
		Run("click Results/Next");
		Assert.True(MetaGame.InCreditsBecauseGameIsOver);
		Assert.False(Unlock_buyDialog.instance.shown);
		Assert.True(WaitFor(() => Host.LoadedScenes.Contains("GUI") && Host.Find("Panel Credits").activeInHierarchy, 6f));
		Seconds(2f);
		Assert.True(Host.Find("Panel Credits").activeInHierarchy);
		Assert.False(Host.Find("Panel Title").activeInHierarchy);

		// Back on the title, the game is no longer over.
		Run("click Panel Credits/Back Button", "frames 4");
		Assert.True(Host.Find("Panel Title").activeInHierarchy);
		Assert.False(MetaGame.InCreditsBecauseGameIsOver);
	}
}
