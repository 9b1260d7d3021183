using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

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
		return typeof(GalleryTracker).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition)
			.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			.Where(f => !f.IsLiteral && !f.IsInitOnly);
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
				field.SetValue(null, Copy(value));
	}

	/// <summary>Runs host commands, as typed on the host's standard input.</summary>
	protected static string Run(params string[] lines)
	{
		return string.Join("\n", lines.Select(GameHost.Shell.Run));
	}
}
