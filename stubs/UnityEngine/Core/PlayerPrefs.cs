// Stand-in for the Unity engine: PlayerPrefs, kept in a file so progress survives a restart.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static readonly SortedDictionary<string, object> values = new SortedDictionary<string, object>();
		static string file;
		static bool dirty;

		/// <summary>Host side: where the prefs live; loads what the file holds.</summary>
		internal static void Open(string path)
		{
			Flush();
			values.Clear();
			file = path;
			if (file == null || !File.Exists(file))
				return;
			// Unity keeps prefs in platform storage; this stub reads a text file of "type tab key
			// tab value" lines, with type "i", "f" or anything else read as a string, and skips
			// any line that does not have exactly three fields.
			foreach (string line in File.ReadAllLines(file))
			{
				string[] p = line.Split('\t');
				if (p.Length != 3)
					continue;
				string key = Unescape(p[1]), v = Unescape(p[2]);
				values[key] = p[0] == "i" ? int.Parse(v, CultureInfo.InvariantCulture)
					: p[0] == "f" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

		static string Unescape(string s)
		{
			var sb = new System.Text.StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\\' && i + 1 < s.Length)
				{
					char c = s[++i];
					sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
				}
				else
					sb.Append(s[i]);
			}
			return sb.ToString();
		}

		/// <summary>Engine side: writes what changed, at the end of each frame and before another file opens.</summary>
		internal static void Flush()
		{
			if (dirty)
				Save();
		}

		public static void Save()
		{
			dirty = false;
			// With no file, nothing is written, so prefs last only until the next Host.Reset,
			// unlike Unity, which persists them.
			if (file == null)
				return;
			File.WriteAllLines(file, values.Select(kv => (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" + Escape(kv.Key) + "\t"
				+ Escape(System.Convert.ToString(kv.Value, CultureInfo.InvariantCulture))));
		}

		static void Set(string key, object value)
		{
			values[key] = value;
			dirty = true;
		}

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue ?? ""; }

		public static bool HasKey(string key) { return values.ContainsKey(key); }

		public static void DeleteKey(string key)
		{
			values.Remove(key);
			dirty = true;
		}

		public static void DeleteAll()
		{
			values.Clear();
			dirty = true;
		}

		/// <summary>Host side: every key and value, for the host's `prefs` command.</summary>
		public static IEnumerable<KeyValuePair<string, object>> All { get { return values.ToArray(); } }
	}
}
