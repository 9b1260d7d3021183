/*
 * Boots the game under Host and answers a line-based command language. Run splits a line into
 * words, and each command steps Host time, injects touch or key input, or inspects objects found
 * by path. Click and Slide act on a UIButton or UISlider the way a finger would, refusing inactive
 * objects. Show dumps an object's components and public members through Format. Boot sets up the
 * PlayerPrefs file and the first scene that the other commands then act on.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace GameHost
{
	/// <summary>
	/// The start: boots the stand-in engine with the game's scenes and runs the typed commands.
	/// </summary>
	public static class Shell
	{
		/// <summary>Resets the engine, keeps PlayerPrefs in saveFolder and loads the first scene, "GUI".</summary>
		public static void Boot(string saveFolder)
		{
			Directory.CreateDirectory(saveFolder);
			// The prefs file lives in the save folder, which the line above makes sure exists.
			Host.Reset(Path.Combine(saveFolder, "PlayerPrefs.txt"));
			Scenes.Register();
			Host.LoadScene("GUI");
		}

		/// <summary>Runs one command line; returns what it prints, or null for quit.</summary>
		public static string Run(string line)
		{
			// A null separator array splits on any whitespace, and empty entries are dropped, so
			// runs of spaces count as one.
			string[] w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0)
				return "";
			// rest is everything after the command word with inner spaces kept, so paths may
			// contain spaces: "click Menu/Play Button" gives rest "Menu/Play Button".
			string rest = line.Trim().Substring(w[0].Length).Trim();
			switch (w[0])
			{
				case "frames":
					// With no count, one frame is stepped.
					Host.Step(w.Length > 1 ? int.Parse(w[1]) : 1);
					return "frame " + Time.frameCount + ", time " + Time.time.ToString("0.00", CultureInfo.InvariantCulture);
				case "touch":
					Input.EngineSetTouch(new Vector2(Num(w[1]), Num(w[2])));
					return "touch " + w[1] + " " + w[2];
				case "lift":
					Input.EngineSetTouch(null);
					return "lift";
				case "key":
					return Input.EngineKey(rest) ? "key " + rest : "no key " + rest;
				case "click":
					return Click(rest);
				case "slide":
					// The last word is the value and everything before the last space is the path:
					// "slide Options/Volume 0.5" gives path "Options/Volume" and value 0.5.
					return Slide(rest.Substring(0, rest.LastIndexOf(' ') + 1).Trim(), Num(w[w.Length - 1]));
				case "show":
					return Show(rest);
				case "prefs":
					return string.Join("\n", PlayerPrefs.All.Select(kv => kv.Key + " = " + kv.Value));
				case "scenes":
					return string.Join("\n", Host.LoadedScenes);
				case "quit":
					return null;
				default:
					return "commands: frames N, touch X Y, lift, key NAME, click PATH, slide PATH VALUE, show PATH, prefs, scenes, quit";
			}
		}

		/// <summary>
		/// Invariant culture makes "0.5" parse the same whatever the machine's locale.
		/// </summary>
		static float Num(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

		public static string Click(string path)
		{
			GameObject go = Host.Find(path);
			UIButton button = go == null ? null : go.GetComponent<UIButton>();
			if (button == null)
				return "no button at " + path;
			// A disabled component, an inactive object or the DISABLED control state each refuse
			// the tap.
			if (!button.enabled || !go.activeInHierarchy || button.controlState == UIButton.CONTROL_STATE.DISABLED)
				return "the button at " + path + " takes no taps now";
			// The tap goes straight to the button's OnInput as a TAP event, with no screen
			// position involved.
			var ptr = new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.TAP };
			button.OnInput(ref ptr);
			return "clicked " + path;
		}

		/// <summary>Moves the slider on the object at PATH to value (0 to 1), as a finger's drag would.</summary>
		public static string Slide(string path, float value)
		{
			GameObject go = Host.Find(path);
			UISlider slider = go == null ? null : go.GetComponent<UISlider>();
			if (slider == null)
				return "no slider at " + path;
			if (!go.activeInHierarchy)
				return "the slider at " + path + " takes no drags now";
			slider.Value = value;
			// The value is read back from the slider, so the reply shows what it holds after the
			// assignment.
			return "slid " + path + " to " + slider.Value.ToString(CultureInfo.InvariantCulture);
		}

		public static string Show(string path)
		{
			GameObject go = Host.Find(path);
			if (go == null)
				return "nothing at " + path;
			var sb = new StringBuilder();
			sb.Append(go.name).Append(go.activeInHierarchy ? " active" : " inactive").Append(" at ").Append(go.transform.position).AppendLine();
			foreach (Component c in go.GetComponents<Component>())
			{
				sb.Append("  ").Append(c.GetType().Name);
				if (c is Behaviour b && !b.enabled || c is Renderer r && !r.enabled)
					sb.Append(" (disabled)");
				sb.AppendLine();
				if (c is Transform tr)
				{
					sb.Append("    localScale = ").Append(tr.localScale).AppendLine();
					sb.Append("    eulerAngles = ").Append(tr.eulerAngles).AppendLine();
					continue;
				}
				// Components that enumerate items list each one, leaving out items whose enabled
				// property reads false; items without such a property are still listed.
				if (c is IEnumerable items)
					foreach (object item in items)
						if (!(item.GetType().GetProperty("enabled")?.GetValue(item) is false))
							sb.Append("    ").Append(item).AppendLine();
				foreach (MemberInfo m in c.GetType().GetMembers(BindingFlags.Public | BindingFlags.Instance))
				{
					// Members declared in the engine's assembly are skipped, unless the
					// component's own engine type declares them, so game scripts show only their
					// own members and built-in components show just theirs.
					if (m.DeclaringType.Assembly == typeof(Component).Assembly && !(c.GetType().Assembly == m.DeclaringType.Assembly && m.DeclaringType == c.GetType()))
						continue;
					object v;
					try
					{
						if (m is FieldInfo f)
							v = f.GetValue(c);
						else if (m is PropertyInfo p && p.CanRead && p.GetIndexParameters().Length == 0)
							v = p.GetValue(c);
						else
							continue;
					}
					catch (Exception)
					{
						// A getter that throws is left out rather than ending the dump.
						continue;
					}
					sb.Append("    ").Append(m.Name).Append(" = ").Append(Format(v)).AppendLine();
				}
			}
			return sb.ToString().TrimEnd();
		}

		static string Format(object v)
		{
			if (v is string s)
				return "\"" + s + "\"";
			if (v is Material m)
				return m.name + " (texture " + Format(m.mainTexture) + ")";
			if (v is UnityEngine.Object o)
				return o ? o.name : "null";
			if (v is IEnumerable e && !(v is string))
				return "[" + string.Join(", ", e.Cast<object>().Take(12).Select(Format)) + "]";
			return v == null ? "null" : Convert.ToString(v, CultureInfo.InvariantCulture);
		}
	}
}
