// Stand-in for Google's GooglePlayDownloader (Play Store expansion files). This build carries all its data,
// so there is nothing to download: the main expansion file counts as present.
using UnityEngine;

public static class GooglePlayDownloader
{
	/// <summary>
	/// The folder expansion files would be kept in.
	/// </summary>
	public static string GetExpansionFilePath()
	{
		return "obb";
	}

	/// <summary>
	/// Where the main expansion file is; never null here, as its data is in the build.
	/// </summary>
	public static string GetMainOBBPath(string expansionFilePath)
	{
		return expansionFilePath + "/main.obb";
	}

	public static void FetchOBB()
	{
		Debug.Log("GooglePlayDownloader.FetchOBB: nothing to download");
	}
}
