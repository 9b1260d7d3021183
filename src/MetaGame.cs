/*
 * Keeps global game progress in static state: the current world and level, one LevelInfo per
 * level, and how far the player has unlocked. Levels are addressed either as a 1-based level
 * inside a world or as a 0-based absolute index that AbsoluteLevel derives from LEVEL_INDEX_START.
 * Init must run first: it loads LevelData and levelUnlocked from PlayerPrefs. The SetCurrentLevel
 * methods then update those values in memory through CurrentLevelIndex until SaveCurrentResults
 * writes them back. A list of active levels set by SetLevelOverrides replaces both the normal
 * unlock rule and the level order in NextLevel, and ArtPreview turns off every Enabled gameplay
 * switch.
 */
using System.Collections.Generic;
using System.Linq;
using Debug = FenvaVel.Debug;
using UnityEngine;

public static class MetaGame
{
	public const int WORLD_COUNT = 3;

	// provide level state
	public static int currentWorld;
	public static int currentLevel;
	public static bool ArtPreview;
	public static bool Ready;

	public static bool InCreditsBecauseGameIsOver;

	/// <summary>
	/// LEVEL_INDEX_START holds the running sums 0, 9 and 17 of these counts, and LEVEL_COUNT is 24.
	/// </summary>
	public static int[] LEVELS_PER_WORLD = { 9, 8, 7 };
	public static int[] LEVEL_INDEX_START =
	{
		0,
		LEVELS_PER_WORLD[0],
		LEVELS_PER_WORLD[0] + LEVELS_PER_WORLD[1]
	};
	public static int LEVEL_COUNT = LEVELS_PER_WORLD[0] + LEVELS_PER_WORLD[1] + LEVELS_PER_WORLD[2];

	public static int starsCollected = 0;
	public static List<MetaWorld> worlds = new List<MetaWorld>();
	/// <summary>
	/// One entry per absolute level, created by LoadProgress; null until Init runs.
	/// </summary>
	public static LevelInfo[] LevelData;

	/// <summary>
	/// With ArtPreview set, every gameplay switch below reads false.
	/// </summary>
	public static bool EnabledGrowing { get { return !ArtPreview; } }
	public static bool EnabledCurrents { get { return !ArtPreview; } }
	public static bool EnabledEating { get { return !ArtPreview; } }
	public static bool EnabledFishAvoiding { get { return !ArtPreview; } }
	public static bool EnabledPredatorChasing { get { return !ArtPreview; } }
	public static bool EnabledAttackers { get { return !ArtPreview; } }
	public static bool EnabledDamage { get { return !ArtPreview; } }
	public static bool EnabledHypnosis { get { return !ArtPreview; } }
	public static bool EnabledTutorials { get { return !ArtPreview; } }

	/// <summary>
	/// Ready is set before progress loads; the three MetaWorld entries follow world order 0 to 2.
	/// </summary>
	public static void Init()
	{
		Ready = true;

		LoadProgress();

		worlds.Clear();
		worlds.Add(new MetaWorld("TIDE POOL"));
		worlds.Add(new MetaWorld("CORAL REEF"));
		worlds.Add(new MetaWorld("THE DEEP"));
	}

	/// <summary>
	/// Turns a 1-based level in a world into a 0-based absolute index after clamping both inputs.
	/// Example: world 1, level 3 gives 9 + (3 - 1) = 11.
	/// </summary>
	public static int AbsoluteLevel(int world, int level)
	{
		Debug.Assert(world >= 0 && world <= WORLD_COUNT, "Invalid world '" + world + "'!");
		Debug.Assert(level >= 0 && level <= LEVELS_PER_WORLD[world], "Invalid level '" + level + "'!");

		world = Mathf.Clamp(world, 0, WORLD_COUNT);
		level = Mathf.Clamp(level, 0, LEVELS_PER_WORLD[world]);

		return LEVEL_INDEX_START[world] + (level - 1);
	}

	private static int CurrentLevelIndex
	{
		get
		{
			return MetaGame.AbsoluteLevel(MetaGame.currentWorld, MetaGame.currentLevel);
		}
	}

	/// <summary>
	/// A special level counts as unlocked only when its key holds exactly 1; a missing key reads as
	/// 0.
	/// </summary>
	public static bool IsSpecialLevelUnlocked(int levelNum)
	{
		return PlayerPrefs.GetInt("SPECIAL_LEVEL_UNLOCKED_" + levelNum, 0) == 1;
	}

	public static void UnlockSpecialLevel(int levelNum)
	{
		PlayerPrefs.SetInt("SPECIAL_LEVEL_UNLOCKED_" + levelNum, 1);
	}

	/// <summary>
	/// Highest absolute index the normal rule treats as unlocked; index 0 is always open because
	/// the test is &lt;=.
	/// </summary>
	private static int levelUnlocked = 0;

	/// <summary>
	/// When non-empty, these are the only absolute levels reported as unlocked and the cycle that
	/// NextLevel follows.
	/// </summary>
	private static int[] activeLevels = new int[0];

	public static bool IsLevelUnlocked(int absoluteLevel)
	{
		if (activeLevels.Length > 0)
		{
			return activeLevels.Contains(absoluteLevel);
		}

		return absoluteLevel <= levelUnlocked;
	}

	public static int NUM_SPECIAL_LEVELS = 1;

	public static void SetLevelOverrides(ICollection<int> activeLevels)
	{
		// ToArray copies the collection, so later changes to it do not alter the overrides.
		MetaGame.activeLevels = activeLevels.ToArray();
	}

	public static void ClearLevelOverrides()
	{
		MetaGame.activeLevels = new int[0];
	}

	/// <summary>
	/// Replaces every LevelInfo with zeros, relocks levels and saves, then resets tutorials and the
	/// gallery if one exists. PlayerPrefs.DeleteAll then removes every stored key, special-level
	/// unlocks included, and LoadProgress reads missing keys back as 0 or empty. Needs LevelData to
	/// exist.
	/// </summary>
	public static void ResetProgress()
	{
		for (int i = 0; i < MetaGame.LEVEL_COUNT; ++i)
		{
			LevelData[i] = new LevelInfo();
			LevelData[i].bubble = false;
			LevelData[i].treasure = false;
			LevelData[i].fish = false;
			LevelData[i].time = 0;
			LevelData[i].stars = 0;

		}

		levelUnlocked = 0;

		SaveCurrentResults();
		
		TutorialStorage.ResetAllFromFrontEnd();
		if( FunGame.gallery!=null )
			FunGame.gallery.Reset();
		
		PlayerPrefs.DeleteAll();
	}

	/// <summary>
	/// Without overrides this steps to the next level, rolling into the next world and wrapping
	/// from the last level of the last world back to world 0 level 1.
	/// </summary>
	public static void NextLevel()
	{
		if (activeLevels.Length > 0)
		{
			var index = AbsoluteLevel(currentWorld, currentLevel);
			// IndexOf gives -1 when the current level is not in the list, so the step below lands
			// on the first active level; the modulo wraps from the last entry back to the first.
			var activeIndex = System.Array.IndexOf(activeLevels, index);
			activeIndex = (activeIndex + 1) % activeLevels.Length;
			var nextAbsoluteLevel = activeLevels[activeIndex];

			// Picks the last world whose start index does not exceed the target. Example: absolute
			// 10 skips world 2 (start 17), picks world 1 (start 9), and gives level 10 - 9 + 1 =
			// 2.
			for (var w = WORLD_COUNT - 1; w >= 0; w--)
			{
				if (nextAbsoluteLevel >= LEVEL_INDEX_START[w])
				{
					currentWorld = w;
					break;
				}
			}

			currentLevel = nextAbsoluteLevel - LEVEL_INDEX_START[currentWorld] + 1;
			return;
		}

		// E.g. world 0 level 9 becomes world 1 level 1.
		if (++currentLevel > LEVELS_PER_WORLD[currentWorld])
		{
			currentLevel = 1;

			if (++currentWorld >= WORLD_COUNT)
			{
				currentWorld = 0;
			}
		}
	}
	
	// The first level of each world has a movie
	public static int? CurrentLevelMovieIndex
	{
		// Null when not on level 1 or when overrides are active; otherwise the world number plus
		// one, so 1 to 3.
		get
		{
			int? movieNum = null;
			if (MetaGame.currentLevel == 1 && activeLevels.Length <= 0)
			{
				movieNum = MetaGame.currentWorld + 1;
			}
			return movieNum;
		}
	}

	/// <summary>
	/// Only ever raises levelUnlocked. World 0 level 10 lifts it to 5 if it is lower; any other
	/// level lifts it to its absolute index plus one, so finishing index 11 unlocks index 12.
	/// </summary>
	public static void SetCurrentLevelComplete()
	{
		if (MetaGame.currentWorld == 0 && MetaGame.currentLevel == 10)
		{
			if (levelUnlocked <= 5)
			{
				levelUnlocked = 5;
			}
		}
		else
		{
			var level = CurrentLevelIndex;

			if (level + 1 > levelUnlocked)
			{
				levelUnlocked = level + 1;
			}
		}
    }

	public static void SetCurrentLevelTime( int time )
	{
		int level = MetaGame.CurrentLevelIndex;
		
		// A stored time of 0 means none recorded yet, so the first time is kept and afterwards
		// only a lower one replaces it.
		if( LevelData[level].time == 0 || time < LevelData[level].time )
		{
			LevelData[level].time = time;
		}
	}
	
	public static void SetCurrentLevelStars( int stars )
	{
		int level = MetaGame.CurrentLevelIndex;
		
		// Keeps the highest star count reached.
		if( stars > LevelData[level].stars )
		{
			LevelData[level].stars = stars;
		}
	}
	
	public static void SetCurrentLevelBubble( bool got )
	{
		// A false argument leaves an earlier true in place; treasure and fish below behave the
		// same way.
		if( got )
		{
			int level = MetaGame.CurrentLevelIndex;
			LevelData[level].bubble = true;
		}
	}
	
	public static void SetCurrentLevelTreasure( bool got )
	{
		if( got )
		{
			int level = MetaGame.CurrentLevelIndex;
			LevelData[level].treasure = true;
		}
	}
	
	public static void SetCurrentLevelFish( bool got )
	{
		if( got )
		{
			int level = MetaGame.CurrentLevelIndex;
			LevelData[level].fish = true;
		}
	}

	public static void DebugUnlockEverything(bool resetGallery)
	{
		// At LEVEL_COUNT every index 0 to 23 passes the <= test in IsLevelUnlocked.
		MetaGame.levelUnlocked = MetaGame.LEVEL_COUNT;
		MetaGame.UnlockSpecialLevel(10);

		// Requires FunGame.gallery to be set; the gallery is reset, then each listed item is
		// passed to InteractWithItem.
		if (resetGallery)
		{
			FunGame.gallery.Reset();
			FunGame.gallery.InteractWithItem("Barnacle", false);
			FunGame.gallery.InteractWithItem("Barracuda", false);
			FunGame.gallery.InteractWithItem("FishEggClutch", false);
			FunGame.gallery.InteractWithItem("FunCrab", false);
			FunGame.gallery.InteractWithItem("FunScallop", false);
			FunGame.gallery.InteractWithItem("w1_FodderFast", false);
			FunGame.gallery.InteractWithItem("w1_FodderSlow", false);
			FunGame.gallery.InteractWithItem("w1_Hypno", false);
			FunGame.gallery.InteractWithItem("w1_Patrolling", false);
			FunGame.gallery.InteractWithItem("w1_ShyHider", false);
			FunGame.gallery.InteractWithItem("w1_ShyRunner", false);
			FunGame.gallery.InteractWithItem("w1_urchin", false);
			FunGame.gallery.InteractWithItem("yellowSnapperEnemy", false);
			FunGame.gallery.InteractWithItem("clownCrab", false);
			FunGame.gallery.InteractWithItem("ChristmasTreeWormClutch", false);
			FunGame.gallery.InteractWithItem("FunJellyFish", false);
			FunGame.gallery.InteractWithItem("GreyblockShark", false);
			FunGame.gallery.InteractWithItem("MorayEel", false);
			FunGame.gallery.InteractWithItem("PufferFish", false);
			FunGame.gallery.InteractWithItem("reefShark", false);
			FunGame.gallery.InteractWithItem("w2_Camo", false);
			FunGame.gallery.InteractWithItem("w2_FodderFast", false);
			FunGame.gallery.InteractWithItem("w2_FodderSlow", false);
			FunGame.gallery.InteractWithItem("w2_Hypno", false);
			FunGame.gallery.InteractWithItem("w2_Patrolling", false);
			FunGame.gallery.InteractWithItem("w2_ShyHider", false);
			FunGame.gallery.InteractWithItem("w2_ShyRunner", false);
			FunGame.gallery.InteractWithItem("w2_urchin", false);
			FunGame.gallery.InteractWithItem("AnglerFish", false);
			FunGame.gallery.InteractWithItem("DeepSeaRoughie", false);
			FunGame.gallery.InteractWithItem("GoblinShark", false);
			FunGame.gallery.InteractWithItem("PatrollingDeepSeaJellyfish", false);
			FunGame.gallery.InteractWithItem("PelicanEel", false);
			FunGame.gallery.InteractWithItem("Spidercrab", false);
			FunGame.gallery.InteractWithItem("w3_Camo", false);
			FunGame.gallery.InteractWithItem("w3_FodderFast", false);
			FunGame.gallery.InteractWithItem("w3_FodderSlow", false);
			FunGame.gallery.InteractWithItem("w3_food", false);
			FunGame.gallery.InteractWithItem("w3_Hypno", false);
			FunGame.gallery.InteractWithItem("w3_ShyRunner", false);
			FunGame.gallery.InteractWithItem("w3_urchin_deepSea", false);
			FunGame.gallery.InteractWithItem("swordfish", true);
			FunGame.gallery.InteractWithItem("spottedPrawn", true);
			FunGame.gallery.InteractWithItem("fusilier", true);
			FunGame.gallery.InteractWithItem("lanternfish", true);
			FunGame.gallery.InteractWithItem("pompfret", true);
			FunGame.gallery.InteractWithItem("rabbitfish", true);
			FunGame.gallery.InteractWithItem("seaGoldie", true);
			FunGame.gallery.InteractWithItem("butterfish", true);
			FunGame.gallery.InteractWithItem("larvalLeafScorpionfish", true);
			FunGame.gallery.InteractWithItem("flameAngel", true);
			FunGame.gallery.InteractWithItem("char", true);
			FunGame.gallery.InteractWithItem("yellowTang", true);
			FunGame.gallery.InteractWithItem("fiveLinedSnapper", true);
			FunGame.gallery.InteractWithItem("regalBlueTang", true);
			FunGame.gallery.InteractWithItem("flameHawkfish", true);
			FunGame.gallery.InteractWithItem("mandarinFish", true);
			FunGame.gallery.InteractWithItem("lionfish", true);
			FunGame.gallery.InteractWithItem("moonJelly", true);
			FunGame.gallery.InteractWithItem("pollack", true);
			FunGame.gallery.InteractWithItem("mackerel", true);
			FunGame.gallery.InteractWithItem("blueFinTuna", true);
			FunGame.gallery.InteractWithItem("Hokie", true);
			FunGame.gallery.InteractWithItem("bonito", true);
			FunGame.gallery.InteractWithItem("yellowFinTuna", true);
			FunGame.gallery.InteractWithItem("sunfish", true);
			FunGame.gallery.InteractWithItem("squid", false);
			FunGame.gallery.InteractWithItem("torpedoRay", false);
		}

		// Persists the raised unlock level together with the unchanged LevelData.
		MetaGame.SaveCurrentResults();
	}

	/// <summary>
	/// Writes each level under keys level_&lt;i&gt;_time, _stars, _bubble, _treasure and _fish,
	/// with flags stored as Y or N, then the unlock level; LevelData must already hold LEVEL_COUNT
	/// entries.
	/// </summary>
	public static void SaveCurrentResults()
	{
		Debug.Log(Squid.Channel.MetaGame, "save RESULTS");

		for (int i = 0; i < MetaGame.LEVEL_COUNT; ++i)
		{
			PlayerPrefs.SetInt("level_" + i + "_time", LevelData[i].time);
			PlayerPrefs.SetInt("level_" + i + "_stars", LevelData[i].stars);

			PlayerPrefs.SetString("level_" + i + "_bubble", LevelData[i].bubble ? "Y" : "N");
			PlayerPrefs.SetString("level_" + i + "_treasure", LevelData[i].treasure ? "Y" : "N");
			PlayerPrefs.SetString("level_" + i + "_fish", LevelData[i].fish ? "Y" : "N");
		}

		PlayerPrefs.SetInt("level_unlocked", levelUnlocked);
	}

	/// <summary>
	/// Rebuilds LevelData from PlayerPrefs. Missing int keys read as 0 and missing string keys as
	/// empty, so with nothing saved every level has zero time and stars and no flags, and only
	/// index 0 is unlocked.
	/// </summary>
	private static void LoadProgress()
	{
		LevelData = new LevelInfo[MetaGame.LEVEL_COUNT];

		for (int i = 0; i < MetaGame.LEVEL_COUNT; ++i)
		{
			Debug.Log(Squid.Channel.MetaGame, "loading progress " + i);

			LevelData[i] = new LevelInfo();
			LevelData[i].bubble = false;
			LevelData[i].treasure = false;
			LevelData[i].fish = false;

			LevelData[i].time = PlayerPrefs.GetInt("level_" + i + "_time");
			LevelData[i].stars = PlayerPrefs.GetInt("level_" + i + "_stars");

			if (PlayerPrefs.GetString("level_" + i + "_bubble") == "Y")
			{
				LevelData[i].bubble = true;
			}
			if (PlayerPrefs.GetString("level_" + i + "_treasure") == "Y")
			{
				LevelData[i].treasure = true;
			}
			if (PlayerPrefs.GetString("level_" + i + "_fish") == "Y")
			{
				LevelData[i].fish = true;
			}

		}

		levelUnlocked = PlayerPrefs.GetInt("level_unlocked");
	}
}
