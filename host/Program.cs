using System;
using System.IO;
using UnityEngine;

namespace Host {
	/// <summary>
	/// The console start: `dotnet run --project host [--debug] [SCENE]`, then commands on standard
	/// input, one a line; after each, the screen as text.
	/// </summary>
	public static class Program {
		// Where the saved data lives unless GAME_PREFS names a file.
		public const string kPrefsVariable = "GAME_PREFS";
		public const string kDataFolder = "CardGameHost";

		public static int Main(string[] args) {
			bool debug = false;
			string scene = null;
			foreach (string arg in args) {
				if (arg == "--debug") {
					debug = true;
				} else if (arg.StartsWith("-", StringComparison.Ordinal)) {
					Console.Error.WriteLine("usage: Host [--debug] [SCENE]");
					return 2;
				} else {
					scene = arg;
				}
			}

			EngineHost.isDebugBuild = debug;
			EngineHost.prefsPath = PrefsPath();
			if (scene == null) {
				Boot.StartGame(debug);
			} else {
				Boot.StartScene(scene);
			}
			Console.WriteLine(Session.Run(string.Empty));

			string line;
			while ((line = Console.ReadLine()) != null) {
				if (line.Trim().Length == 0) {
					continue;
				}
				Console.WriteLine("> " + line.Trim());
				Console.WriteLine(Session.Run(line));
				if (Session.quit) {
					return 0;
				}
			}
			Session.Run("quit");
			return 0;
		}

		static string PrefsPath() {
			string path = Environment.GetEnvironmentVariable(kPrefsVariable);
			if (!string.IsNullOrEmpty(path)) {
				return path;
			}
			string folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
			if (string.IsNullOrEmpty(folder)) {
				folder = Path.GetTempPath();
			}
			folder = Path.Combine(folder, kDataFolder);
			Directory.CreateDirectory(folder);
			return Path.Combine(folder, "prefs.txt");
		}
	}
}
