using System;
using System.Collections;
using System.Collections.Generic;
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
}
