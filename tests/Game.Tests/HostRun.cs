using System;
using System.Diagnostics;
using System.IO;

namespace Game.Tests
{
	/// <summary>Runs the built start program with a command script and a fresh prefs folder, and returns what it printed.</summary>
	public static class HostRun
	{
		public static string Run(params string[] commands)
		{
			string folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			string script = Path.Combine(folder, "script.txt");
			File.WriteAllLines(script, commands);
			var info = new ProcessStartInfo("dotnet")
			{
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				UseShellExecute = false,
				WorkingDirectory = AppContext.BaseDirectory,
			};
			info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
			info.ArgumentList.Add(script);
			info.ArgumentList.Add("--prefs");
			info.ArgumentList.Add(Path.Combine(folder, "prefs"));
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
