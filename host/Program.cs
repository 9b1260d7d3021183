using System;
using System.IO;

namespace GameHost
{
	/// <summary>
	/// `dotnet run --project host [--save DIR]`: starts the game at "GUI" and reads one command a line from
	/// standard input. PlayerPrefs live in DIR (or $SQUID_SAVE, or ./save), so progress survives a restart.
	/// </summary>
	public static class Program
	{
		public static void Main(string[] args)
		{
			string save = Environment.GetEnvironmentVariable("SQUID_SAVE") ?? "save";
			int i = Array.IndexOf(args, "--save");
			if (i >= 0 && i + 1 < args.Length)
				save = args[i + 1];
			Shell.Boot(Path.GetFullPath(save));
			Console.WriteLine(Shell.Run("help"));
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				string output;
				try
				{
					output = Shell.Run(line);
				}
				catch (Exception e)
				{
					// As the engine does, a script's exception is logged and the game goes on.
					output = "Error: " + e;
				}
				if (output == null)
					break;
				if (output.Length > 0)
					Console.WriteLine(output);
			}
			UnityEngine.PlayerPrefs.Save();
		}
	}
}
