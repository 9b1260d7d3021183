using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Base of every test: a fresh engine, PlayerPrefs in a temporary folder and the game's static state as
/// it was before the first test.
/// </summary>
public abstract class GameTest : IDisposable
{
	static List<(FieldInfo field, object value)> statics;
	protected readonly string saveFolder = Path.Combine(Path.GetTempPath(), "squid-test-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Directory.CreateDirectory(saveFolder);
		Host.Reset(Path.Combine(saveFolder, "PlayerPrefs.txt"));
		RestoreStatics();
	}

	public void Dispose()
	{
		Directory.Delete(saveFolder, true);
	}

	static IEnumerable<FieldInfo> GameStatics()
	{
		return new[] { typeof(MetaGame).Assembly, typeof(UIButton).Assembly }.SelectMany(a => a.GetTypes()).Where(t => !t.IsGenericTypeDefinition)
			.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			.Where(f => !f.IsLiteral && (!f.IsInitOnly || f.FieldType.GetInterface("ICollection") != null));
	}

	static object Copy(object v)
	{
		if (v is Array a)
			return a.Clone();
		if (v is IList list && v.GetType().IsGenericType)
			return Activator.CreateInstance(v.GetType(), list);
		if (v is IDictionary d && v.GetType().IsGenericType)
			return Activator.CreateInstance(v.GetType(), d);
		return v;
	}

	static void RestoreStatics()
	{
		if (statics == null)
			statics = GameStatics().Select(f => (f, Copy(f.GetValue(null)))).ToList();
		else
			foreach (var (field, value) in statics)
				if (!field.IsInitOnly)
					field.SetValue(null, Copy(value));
				else if (field.GetValue(null) is IDictionary d)
				{
					d.Clear();
					foreach (DictionaryEntry e in (IDictionary)value)
						d.Add(e.Key, e.Value);
				}
				else if (field.GetValue(null) is IList l && !(l is Array))
				{
					l.Clear();
					foreach (object e in (IList)value)
						l.Add(e);
				}
	}

	/// <summary>Starts the game as the host does, at "GUI", keeping PlayerPrefs in this test's folder.</summary>
	protected void Boot()
	{
		GameHost.Shell.Boot(saveFolder);
	}

	/// <summary>Quits and starts the game again: the game's static state as at launch, PlayerPrefs from the file.</summary>
	protected void Restart()
	{
		RestoreStatics();
		Boot();
	}

	/// <summary>Advances the frames of about that many seconds.</summary>
	protected static void Seconds(float seconds)
	{
		Host.Step((int)System.Math.Ceiling(seconds / Host.FrameTime));
	}

	/// <summary>From the title, taps the level's tile and waits until the level runs (world from 1).</summary>
	protected void StartLevel(int world, int level)
	{
		Boot();
		Run("frames 10", "click Panel Title/Play Button", "frames 2", "click Level " + world + "-" + level + "/Shell");
		Seconds(4f);
		Assert.Contains(Host.LoadedScenes, scene => scene.Contains("_lvl_"));
	}

	/// <summary>Runs host commands, as typed on the host's standard input.</summary>
	protected static string Run(params string[] lines)
	{
		return string.Join("\n", lines.Select(GameHost.Shell.Run));
	}

	/// <summary>
	/// Holds a finger ahead of the squid on its way to target, as a player steers (the farther ahead, the faster
	/// it swims), until it is within reach of it (at full speed it glides on about two units), until holds, or
	/// until the seconds are up; then lifts. Returns whether it got there or until held.
	/// </summary>
	protected static bool SwimTo(Vector3 target, float seconds, float within = 2f, float ahead = 20f, System.Func<bool> until = null)
	{
		for (float t = 0f; t < seconds; t += 0.1f)
		{
			Transform squid = GameObject.FindWithTag("Player").transform;
			Vector3 way = target - squid.position;
			if (way.magnitude < within || (until != null && until()))
			{
				Run("lift");
				return true;
			}
			Vector3 finger = Camera.main.WorldToScreenPoint(squid.position + way.normalized * ahead);
			Run(string.Format(CultureInfo.InvariantCulture, "touch {0:0} {1:0}", finger.x, finger.y));
			Seconds(0.1f);
		}
		Run("lift");
		return false;
	}
}
