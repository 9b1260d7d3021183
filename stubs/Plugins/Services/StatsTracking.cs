// Stand-in for the analytics wrapper StatsTracking: there is no analytics service here, so each event is
// written to the log, and a commit logs how many events it sends.
using System.Collections.Generic;
using UnityEngine;

public static class StatsTracking
{
	private static int s_uncommitted;

	public static void logEvent(string eventName, string key, string value)
	{
		s_uncommitted++;
		Debug.Log("StatsTracking event '" + eventName + "': " + key + "=" + value);
	}

	public static void logEvent(string eventName, Dictionary<string, string> parameters)
	{
		s_uncommitted++;
		List<string> pairs = new List<string>();
		foreach (KeyValuePair<string, string> pair in parameters)
			pairs.Add(pair.Key + "=" + pair.Value);
		Debug.Log("StatsTracking event '" + eventName + "': " + string.Join(", ", pairs.ToArray()));
	}

	public static void CommitLogTransaction()
	{
		Debug.Log("StatsTracking commit: " + s_uncommitted + " events");
		s_uncommitted = 0;
	}
}
