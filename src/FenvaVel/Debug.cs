using System;

namespace FenvaVel
{
	/// <summary>
	/// Debug output for the game and the engine helpers, written through Unity's console.
	/// A failed assert only logs: callers go on after it.
	/// Messages given as Func&lt;string&gt; are only built when they are written.
	/// </summary>
	public static class Debug
	{
		/// <summary>
		/// Detail of a channel message; messages above MaxLevel are not written.
		/// </summary>
		public enum Level
		{
			Info,
			Verbose,
			Everything,
		}

		/// <summary>
		/// Channel messages are written up to this level, so per-frame Verbose and Everything output stays quiet.
		/// </summary>
		private const Level MaxLevel = Level.Info;

		public static void Assert(bool condition, string message)
		{
			if (!condition)
			{
				UnityEngine.Debug.LogError("Assertion failed: " + message);
			}
		}

		public static void Assert(bool condition, Func<string> message)
		{
			if (!condition)
			{
				UnityEngine.Debug.LogError("Assertion failed: " + message());
			}
		}

		public static void Log(Squid.Channel channel, string message)
		{
			Write(channel.ToString(), Level.Info, () => message);
		}

		public static void Log(Squid.Channel channel, Func<string> message)
		{
			Write(channel.ToString(), Level.Info, message);
		}

		public static void Log(Squid.Channel channel, Level level, Func<string> message)
		{
			Write(channel.ToString(), level, message);
		}

		internal static void Log(FenvaVel.Unity.Channel channel, string message)
		{
			Write(channel.ToString(), Level.Info, () => message);
		}

		internal static void Log(FenvaVel.Unity.Channel channel, Func<string> message)
		{
			Write(channel.ToString(), Level.Info, message);
		}

		internal static void Log(FenvaVel.Unity.Channel channel, Level level, Func<string> message)
		{
			Write(channel.ToString(), level, message);
		}

		public static void Warning(string message)
		{
			UnityEngine.Debug.LogWarning(message);
		}

		public static void Warning(Func<string> message)
		{
			UnityEngine.Debug.LogWarning(message());
		}

		public static void Error(string message)
		{
			UnityEngine.Debug.LogError(message);
		}

		public static void Error(Func<string> message)
		{
			UnityEngine.Debug.LogError(message());
		}

		private static void Write(string channelName, Level level, Func<string> message)
		{
			if (level <= MaxLevel)
			{
				UnityEngine.Debug.Log("[" + channelName + "] " + message());
			}
		}
	}
}
