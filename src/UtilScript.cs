using UnityEngine;

/// <summary>
/// Small shared helpers: logging and the device class.
/// </summary>
public static class UtilScript
{
	/// <summary>
	/// Screens whose longer side has fewer pixels than this are low-end devices, which get the SD
	/// atlases and the cheaper shaders.
	/// </summary>
	private const int HighDefinitionMinPixels = 960;

	public static void Log(string message)
	{
		Debug.Log(message);
	}

	public static void LogError(string message)
	{
		Debug.LogError(message);
	}

	public static bool isShittyDevice()
	{
		return Mathf.Max(Screen.width, Screen.height) < HighDefinitionMinPixels;
	}
}
