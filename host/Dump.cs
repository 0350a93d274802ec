// The start program's dump command: the current state, the money, and each visible window with
// its active widgets.
using System;
using System.Linq;
using UnityEngine;

namespace Host
{
	public static class Dump
	{
		public static void Print()
		{
			Console.WriteLine("State: " + (GlobalSequenceController.currentState == null ? "none" : GlobalSequenceController.currentState.id.ToString()));
			Console.WriteLine("Money: " + GamerController.gamer.GamerMoney.Money);
			foreach (EasyFontTextMesh text in UnityEngine.Object.FindObjectsOfType<EasyFontTextMesh>())
				Console.WriteLine("Text " + text.name + ": " + text.Text);
			Transform stage = Stage2DController.StageTransform;
			if (stage != null)
				Console.WriteLine("Stage objects: " + string.Join(", ", stage.Cast<Transform>().Where(t => t.gameObject.activeInHierarchy).Select(t => t.name)));
			GamerScript gamer = GamerController.gamer.GamerScript;
			if (gamer != null)
				Console.WriteLine("Gamer: " + gamer.State + " at screen " + (Vector2)Camera.main.WorldToScreenPoint(gamer.Position));
			foreach (BaseWindowV4 window in BaseWindowV4.ShowedWindows.Where(w => w != null))
			{
				Console.WriteLine("Window " + window.GetType().Name);
				foreach (Component widget in window.GetComponentsInChildren<Component>())
				{
					string value = Describe(widget);
					if (value != null) Console.WriteLine("  " + widget.name + ": " + value);
				}
			}
		}

		static string Describe(Component c)
		{
			if (c is UILabel) return "\"" + ((UILabel)c).text + "\"";
			if (c is UISprite) return "sprite " + ((UISprite)c).spriteName;
			if (c is UIToggle) return "toggle " + ((UIToggle)c).value;
			if (c is UISlider) return "slider " + ((UISlider)c).value;
			return null;
		}
	}
}
