/*
 * Holds the static platform name that GameConstants.app_platform reads.
 */
using UnityEngine;

public class GamePlatform : MonoBehaviour {

	public static string app_platform = "Google";
	
	public const string playhaven_app = "";
	public const string playhaven_secret = "";
}
