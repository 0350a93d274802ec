// The start program's commands: each line is one of wait, press, key, dump and quit, run
// between frames.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Host
{
	public class Commands
	{
		public void Run(string line)
		{
			string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			switch (words[0])
			{
				case "wait": Wait(float.Parse(words[1], CultureInfo.InvariantCulture)); break;
				case "press": Press(words[1], words.Length > 2 ? string.Join(" ", words.Skip(2)) : null); break;
				case "key": Key((KeyCode)Enum.Parse(typeof(KeyCode), words[1])); break;
				case "dump": Dump.Print(); break;
				case "quit": Application.Quit(); break;
				default: Console.WriteLine("Unknown command: " + words[0]); break;
			}
		}

		static void Wait(float seconds)
		{
			float end = Time.realtimeSinceStartup + seconds - Engine.FrameStep / 2;
			while (Time.realtimeSinceStartup < end && !Engine.QuitRequested) Engine.Frame();
		}

		static void Key(KeyCode key)
		{
			Input.Press(key, true);
			Engine.Frame();
			Input.Press(key, false);
			Engine.Frame();
		}

		/// <summary>Calls T.Method on the live active component of type T, or on the active object named T, as its button would.</summary>
		static void Press(string target, string arg)
		{
			int dot = target.LastIndexOf('.');
			string who = target.Substring(0, dot), method = target.Substring(dot + 1);
			int index = 1;
			int hash = who.IndexOf('#');
			if (hash >= 0)
			{
				index = int.Parse(who.Substring(hash + 1));
				who = who.Substring(0, hash);
			}
			var live = UnityEngine.Object.FindObjectsOfType<GameObject>();
			var candidates = live.SelectMany(g => g.GetComponents<Component>())
				.Where(c => c.GetType().Name == who && (!(c is Behaviour) || ((Behaviour)c).enabled)).ToList();
			if (candidates.Count == 0)
				candidates = live.Where(g => g.name == who)
					.Select(g => g.GetComponents<Component>().FirstOrDefault(c => Engine.FindMethod(c.GetType(), method) != null))
					.Where(c => c != null).ToList();
			if (candidates.Count < index) { Console.WriteLine("press: no active " + who + (hash >= 0 ? "#" + index : "")); return; }
			Component component = candidates[index - 1];
			MethodInfo m = Engine.FindMethod(component.GetType(), method);
			if (m == null) { Console.WriteLine("press: " + who + " has no " + method); return; }
			ParameterInfo[] ps = m.GetParameters();
			object[] values = ps.Select((p, i) => i == 0 && arg != null ? Convert(arg, p.ParameterType) : p.HasDefaultValue ? p.DefaultValue : null).ToArray();
			try { m.Invoke(component, values); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}

		static object Convert(string text, Type type)
		{
			if (type == typeof(string)) return text;
			if (type.IsEnum) return Enum.Parse(type, text);
			return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		}
	}
}
