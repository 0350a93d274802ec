// The start program: plays Unity's part for the game. It builds the boot scene, registers the
// scene and prefab builders, runs frames of simulated time and reads one command a line from
// standard input or from the file named as its first argument.
// Usage: Host [SCRIPT] [--prefs DIR] [--desktop] [--data DIR] [--screen WxH]
// (--data: a folder of data files, Dictionaries/<Name>.json and the like, read before the game's own;
// --screen: the device's screen size, 1024x768 unless given.)
using System;
using System.IO;
using UnityEngine;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string script = null;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--prefs" && i + 1 < args.Length) PlayerPrefs.Folder = args[++i];
				else if (args[i] == "--desktop") Application.isMobilePlatform = false;
				else if (args[i] == "--data" && i + 1 < args.Length) Resources.DataFolder = args[++i];
				else if (args[i] == "--screen" && i + 1 < args.Length) { string[] size = args[++i].Split('x'); Screen.width = int.Parse(size[0]); Screen.height = int.Parse(size[1]); }
				else script = args[i];
			}
			TextReader input = script == null ? Console.In : new StreamReader(script);

			Scenes.Register();
			Prefabs.Register();
			Engine.BuildFirstScene("SceneBoot", Boot.Build);
			Engine.Frame();

			var commands = new Commands();
			string line;
			while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0 || line.StartsWith("#")) continue;
				Console.WriteLine("> " + line);
				try { commands.Run(line); }
				catch (Exception e) { Console.WriteLine("Command failed: " + e.Message); }
			}
			if (!Engine.QuitRequested) Application.Quit();
			PlayerPrefs.Save();
			Console.WriteLine("Application quit");
			return 0;
		}
	}
}
