// The start program's commands: each line is one of wait, press, key, mouse, tilt, touch, gui,
// dump and quit, run between frames.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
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
				case "mouse": Mouse(words[1], Number(words[2]), Number(words[3])); break;
				case "tilt": Input.acceleration.x = Number(words[1]); break;
				case "touch": Touch(words[1], words[2]); break;
				case "gui": Gui(Regex.Matches(line, "\"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToArray()); break;
				case "dump": if (words.Length > 1) Dump.Print(words[1]); else Dump.Print(); break;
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

		/// <summary>In the next frame, presses the immediate-mode button or toggle showing LABEL, or types TEXT into the field after label LABEL.</summary>
		static void Gui(string[] quoted)
		{
			GUI.Command(quoted[0], quoted.Length > 1 ? quoted[1] : null);
			Engine.Frame();
		}

		static float Number(string text) { return float.Parse(text, CultureInfo.InvariantCulture); }

		/// <summary>Mouse button 0 goes down, moves or goes up at a screen point, over one frame.</summary>
		static void Mouse(string action, float x, float y)
		{
			Input.mousePosition = new Vector3(x, y, 0);
			if (action != "move") Input.Press(KeyCode.Mouse0, action == "down");
			Engine.Frame();
		}

		/// <summary>The active objects named A and B (NAME#N the Nth) touch: Enter in one frame, Exit in the next.</summary>
		static void Touch(string a, string b)
		{
			GameObject first = Find(a), second = Find(b);
			if (first == null || second == null) { Console.WriteLine("touch: no active " + (first == null ? a : b)); return; }
			Physics.Touch(first, second, true);
			Engine.Frame();
			Physics.Touch(first, second, false);
			Engine.Frame();
		}

		static GameObject Find(string name)
		{
			int index = 1, hash = name.IndexOf('#');
			if (hash >= 0) { index = int.Parse(name.Substring(hash + 1)); name = name.Substring(0, hash); }
			return UnityEngine.Object.FindObjectsOfType<GameObject>().Where(g => g.name == name).Skip(index - 1).FirstOrDefault();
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
			ParameterInfo[] parameters = m.GetParameters();
			string control;
			if (arg != null && parameters.Length == 0 && Prefabs.Controls.TryGetValue(method, out control)) SetControl(component, control, arg);
			object[] values = parameters.Select((p, i) => i == 0 && arg != null ? Convert(arg, p.ParameterType) : p.HasDefaultValue ? p.DefaultValue : null).ToArray();
			try { m.Invoke(component, values); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}

		/// <summary>Sets the toggle or slider that the handler reads, as the click or drag that calls it would.</summary>
		static void SetControl(Component owner, string field, string value)
		{
			object control = owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(owner);
			if (control is UIToggle) ((UIToggle)control).value = bool.Parse(value);
			else ((UISlider)control).value = Number(value);
		}

		static object Convert(string text, Type type)
		{
			if (type == typeof(string)) return text;
			if (type.IsEnum) return Enum.Parse(type, text);
			return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		}
	}
}
