using UnityEngine;
using Squid;

/// <summary>
/// Static handles shared across scenes; each stays null until something assigns it, so readers must
/// check before use.
/// </summary>
public static class FunGame
{
  public static GameObject   player;
  public static GameObject   mouth;
  public static ChaseMan     chase;
  /// <summary>
  /// Running total of food spawned in the level.
  /// </summary>
  public static float        TotalFoodSpawned;
  public static EncounterManager encounterManager;
  public static ProgressStorage progressStorage;
  public static WorldInfo    worldInfo;
  public static bool         isPaused = false;
  public static Map          map;
  public static bool         SkipToLevelSelect;
  public static GalleryTracker gallery;
  /// <summary>
  /// Read once on return to the level map to choose the objective window over the world view.
  /// </summary>
  public static bool isWinScreen;  // 1st time we come back to the level meta we know
                                   // To show the objective window instead of the
                                   // world itch.
  public static bool instantiationDone;	// True only after we have instantiated the player, and it exists.
}
