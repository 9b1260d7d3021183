/*
 * Static configuration shared across the game: platform name constants, starting amounts, service
 * keys and contact strings, plus a per-platform key lookup. The platform is read live from
 * GamePlatform.app_platform on every access, so changing that static field changes what
 * app_platform and FLURRY_KEY report.
 */
using UnityEngine;

public static class GameConstants 
{
	public const bool VERBOSE_DEBUGGING = false;
	
	public const string PLATFORM_IOS = "iOS";
	public const string PLATFORM_GOOGLE = "Google";
	public const string PLATFORM_AMAZON = "Amazon";
	
	public const string bucketFolder = "Explosions";

	public const string versionNumber = "1.0";
	public const int START_COINS_AMOUNT = 0;
	public const int START_TNT_AMOUNT = 100;
	public const bool GOOGLE_STORE_IS_SANDBOXED = false;

	public static string googlePublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
	public static string TWITTER_KEY = "YOUR_TWITTER_KEY";
	public static string TWITTER_SECRET = "YOUR_TWITTER_SECRET";

	public static string EVER_FB_CONNECT_PARAM = "EverFbConnected";

	// Facebook Sharing

	public static string FB_KEY = "YOUR_FACEBOOK_APP_ID";
	public static string FB_SECRET = "YOUR_FACEBOOK_APP_SECRET";
	public static string ALPHIE_URL = "http://game.example/download";
	public static string ALPHIE_FB_ICON_URL = "http://game.example/fbicon";
	public static string ALPHIE_SUPPORT_EMAIL = "support@studio.example";
	
	public static string app_platform
	{
		get
		{
			return GamePlatform.app_platform;
		}
	}
	
	/// <summary>
	/// Picks the analytics key by comparing the current platform against the three platform
	/// constants; with GamePlatform.app_platform set to "Google" it returns the Google key.
	/// </summary>
	public static string FLURRY_KEY()
	{
		if(app_platform == PLATFORM_IOS)
		{
			return "YOUR_FLURRY_IOS_KEY";
		}
		else if(app_platform == PLATFORM_GOOGLE)
		{
			return "YOUR_FLURRY_GOOGLE_KEY";
		}
		else if(app_platform == PLATFORM_AMAZON)
		{
			return "YOUR_FLURRY_AMAZON_KEY";
		}
		else
		{
			// Any other platform string logs an error and yields null, so callers must handle a
			// null key.
			Debug.LogError("WARNING!!! NO FLURRY KEY SPECIFIED!");
			return null;
		}
	}
}
