using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Game.Tests
{
	/// <summary>Runs the built start program with a command script and a fresh prefs folder, and returns what it printed.</summary>
	public static class HostRun
	{
		public static string Run(params string[] commands) { return RunWithPrefs(null, commands); }

		/// <summary>Stage 1 from the menu, the dialogue skipped and the camera's preview over.</summary>
		public static readonly string[] ToStage = { "wait 6", "press MainMenuWindow.OnPressContinueButton", "wait 10", "press StageDialogueWindow.OnPressSkipButton", "wait 8" };

		/// <summary>Continue to a stage without a dialogue (as the saves make it the last opened), its load and camera preview over.</summary>
		public static readonly string[] ToPlainStage = { "wait 6", "press MainMenuWindow.OnPressContinueButton", "wait 18" };

		/// <summary>Commands and arrays of them (nested too), as one script.</summary>
		public static string[] Commands(params object[] parts)
		{
			return parts.SelectMany(p => p is string ? new[] { (string)p } : Commands(((System.Collections.IEnumerable)p).Cast<object>().ToArray())).ToArray();
		}

		public static string Prefs(string folder) { return File.ReadAllText(Path.Combine(folder, "prefs", "playerprefs.json")); }

		public static string Yummy(int n) { return "touch CentralPoint Yummy01(Clone)#" + n; }

		/// <summary>What the run printed from the last time it ran that command on.</summary>
		public static string After(string output, string command) { return output.Substring(output.LastIndexOf("> " + command)); }

		/// <summary>The map save (' for ") with the stages before 2001 and 2001 open: Continue loads stage 2001, a plain stage without a dialogue.</summary>
		public static readonly string PastTheTutorialsMaps = "{'stageHolders': {" + string.Join(", ", new[] { 1001, 1002, 1003, 1004, 2001 }.Select(id =>
			"'" + id + "': {'StageId': " + id + ", 'IsOpened': true}")) + "}}";
		public static readonly string PastTheTutorials = "{\"GAMER_MAPS_DATA\": \"" + PastTheTutorialsMaps.Replace("'", "\\\"") + "\"}";

		/// <summary>Saves with each stage before the last done with the stars given for it, and the last, 2002, open: Continue loads it.</summary>
		public static string LastStageOpen(Func<long, int> stars)
		{
			return "{\"GAMER_MAPS_DATA\": \"" + ("{'stageHolders': {" + string.Concat(new long[] { 1001, 1002, 1003, 1004, 2001 }.Select(id =>
				"'" + id + "': {'StageId': " + id + ", 'IsCompleted': true, 'IsOpened': true, 'BestStars': " + stars(id) + "}, ")) + "'2002': {'StageId': 2002, 'IsOpened': true}}}").Replace("'", "\\\"") + "\"}";
		}

		/// <summary>Runs with a prefs file holding the given saves (key to JSON text), as a player's earlier progress would.</summary>
		public static string RunWithPrefs(string prefsJson, params string[] commands) { return RunIn(NewFolder(prefsJson), commands); }

		public static string NewFolder(string prefsJson = null)
		{
			string folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(folder, "prefs"));
			if (prefsJson != null) File.WriteAllText(Path.Combine(folder, "prefs", "playerprefs.json"), prefsJson);
			return folder;
		}

		/// <summary>Runs as a desktop player rather than a mobile one.</summary>
		public static string RunDesktop(params string[] commands) { return Start(NewFolder(), commands, ClosedPort, "--desktop"); }

		/// <summary>Runs on a device whose screen is the given size, such as "1280x720".</summary>
		public static string RunOnScreen(string size, params string[] commands) { return Start(NewFolder(), commands, ClosedPort, "--screen", size); }

		/// <summary>A local port nothing listens on: every run's http_proxy, so no run asks an outside address and each is offline.</summary>
		public const string ClosedPort = "http://127.0.0.1:9";

		/// <summary>Runs with its web requests sent through the given http_proxy.</summary>
		public static string RunWithProxy(string proxy, string prefsJson, params string[] commands) { return Start(NewFolder(prefsJson), commands, proxy); }

		/// <summary>Runs in a folder of NewFolder, keeping the progress of the runs before it there.</summary>
		public static string RunIn(string folder, params string[] commands) { return Start(folder, commands, ClosedPort); }

		static string Start(string folder, string[] commands, string proxy, params string[] options)
		{
			string script = Path.Combine(folder, "script.txt");
			File.WriteAllLines(script, commands);
			var info = new ProcessStartInfo("dotnet")
			{
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				UseShellExecute = false,
				WorkingDirectory = AppContext.BaseDirectory,
			};
			info.Environment["http_proxy"] = proxy;
			info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
			info.ArgumentList.Add(script);
			info.ArgumentList.Add("--prefs");
			info.ArgumentList.Add(Path.Combine(folder, "prefs"));
			foreach (string option in options) info.ArgumentList.Add(option);
			// A "data" folder there holds data files read before the game's own.
			if (Directory.Exists(Path.Combine(folder, "data"))) { info.ArgumentList.Add("--data"); info.ArgumentList.Add(Path.Combine(folder, "data")); }
			using (Process process = Process.Start(info))
			{
				var error = process.StandardError.ReadToEndAsync();
				string output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				return output + error.Result;
			}
		}
	}
}
