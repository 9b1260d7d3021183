// Stand-in for the Unity engine: Application (a player build that is always playing, level loads handed to the host).
using System;
using System.IO;

namespace UnityEngine
{
	public enum SystemLanguage
	{
		Afrikaans,
		Arabic,
		Basque,
		Belarusian,
		Bulgarian,
		Catalan,
		Chinese,
		Czech,
		Danish,
		Dutch,
		English,
		Estonian,
		Faroese,
		Finnish,
		French,
		German,
		Greek,
		Hebrew,
		Hungarian,
		Icelandic,
		Indonesian,
		Italian,
		Japanese,
		Korean,
		Latvian,
		Lithuanian,
		Norwegian,
		Polish,
		Portuguese,
		Romanian,
		Russian,
		SerboCroatian,
		Slovak,
		Slovenian,
		Spanish,
		Swedish,
		Thai,
		Turkish,
		Ukrainian,
		Vietnamese,
		ChineseSimplified,
		ChineseTraditional,
		Unknown
	}

	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaCarrierDataNetwork,
		ReachableViaLocalAreaNetwork
	}

	public static class Application
	{
		/// <summary>Set by the host: loads the named scene (additive or not) and gives the operation that tracks it.</summary>
		public static Func<string, bool, AsyncOperation> EngineLoadLevel;

		public static bool isPlaying
		{
			get { return true; }
		}

		public static bool isEditor
		{
			get { return false; }
		}

		/// <summary>The device's language; the host may set it (English by default).</summary>
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

		/// <summary>The stand-in has no network unless the host (or a test) says the device is online.</summary>
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.NotReachable;

		/// <summary>The game's data folder: "Data" under the current directory.</summary>
		public static string dataPath
		{
			get { return Directory.GetCurrentDirectory().Replace('\\', '/').TrimEnd('/') + "/Data"; }
		}

		/// <summary>Where the game may write files; the host may set it (a temporary folder by default).</summary>
		public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "UnityEngine-persistent").Replace('\\', '/');

		public static void LoadLevel(string name)
		{
			Load(name, false);
		}

		public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
		{
			return Load(levelName, true);
		}

		static AsyncOperation Load(string name, bool additive)
		{
			if (EngineLoadLevel == null)
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded: no host to load it.");
				return null;
			}
			return EngineLoadLevel(name, additive);
		}

		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
		}

		/// <summary>Writes a PNG of the screen's size (blank: nothing is drawn) under persistentDataPath.</summary>
		public static void CaptureScreenshot(string filename)
		{
			string path = Path.IsPathRooted(filename) ? filename : Path.Combine(persistentDataPath, filename);
			string folder = Path.GetDirectoryName(path);
			if (!string.IsNullOrEmpty(folder))
			{
				Directory.CreateDirectory(folder);
			}
			File.WriteAllBytes(path, EnginePng.Encode(Screen.width, Screen.height));
		}
	}
}
