// The start program's dump command: the current state, the money, the screen and the audio, the
// stage, and each visible window with its active widgets.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// Reads the live scene afresh on each call and keeps no state; both Print overloads only write
	/// lines to standard output.
	/// </summary>
	public static class Dump
	{
		/// <summary>
		/// Sections come out in a fixed order; the stage, background and gamer sections are skipped
		/// when their source is null.
		/// </summary>
		public static void Print()
		{
			Console.WriteLine("State: " + (GlobalSequenceController.currentState == null ? "none" : GlobalSequenceController.currentState.id.ToString()));
			Console.WriteLine("Money: " + GamerController.gamer.GamerMoney.Money);
			Console.WriteLine("Screen: " + Screen.width + "x" + Screen.height + (Screen.fullScreen ? " fullscreen" : " windowed")
				+ ", sound " + Audio<SoundController>() + ", music " + Audio<MusicController>());
			foreach (EasyFontTextMesh text in UnityEngine.Object.FindObjectsOfType<EasyFontTextMesh>())
				Console.WriteLine("Text " + text.name + ": " + text.Text);
			Transform stage = Stage2DController.StageTransform;
			if (stage != null)
				Console.WriteLine("Stage objects: " + string.Join(", ", stage.Cast<Transform>().Where(t => t.gameObject.activeInHierarchy).Select(t => t.name)));
			BaseBackgroundObject background = StageController.StageParameters == null ? null : StageController.StageParameters.Background;
			// Background children are listed when active themselves, so their own flag decides,
			// not their parents'.
			if (background != null)
				Console.WriteLine("Background: " + string.Join(", ", background.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name)));
			GamerScript gamer = GamerController.gamer.GamerScript;
			if (gamer != null)
			{
				// The body's size on screen: its reference points' extent.
				var body = gamer.jelly.ReferencePoints.Select(p => Camera.main.WorldToScreenPoint(p.GameObject.transform.position)).ToList();
				// The body size is the spread of its reference points on screen: points at x 400,
				// 460 and 520 give a width of 120, and the height is found the same way.
				Console.WriteLine("Gamer: " + gamer.State + " at screen " + (Vector2)Camera.main.WorldToScreenPoint(gamer.Position)
					+ ", body " + Mathf.RoundToInt(body.Max(p => p.x) - body.Min(p => p.x)) + "x" + Mathf.RoundToInt(body.Max(p => p.y) - body.Min(p => p.y)));
			}
			// Null entries in the shown-window list are skipped.
			foreach (BaseWindowV4 window in BaseWindowV4.ShowedWindows.Where(w => w != null))
			{
				Console.WriteLine("Window " + window.GetType().Name);
				// Every component under the window is offered to Describe, which returns null for
				// anything that is not a listed widget type, so only those print.
				foreach (Component widget in window.GetComponentsInChildren<Component>())
				{
					string value = Describe(widget);
					if (value != null) Console.WriteLine("  " + widget.name + ": " + value);
				}
			}
		}

		/// <summary>On or off, and the volume, of a sound or music controller.</summary>
		static string Audio<T>() where T : BaseAudioController
		{
			T audio = UnityEngine.Object.FindObjectOfType<T>();
			// The two properties are non-public on BaseAudioController and are read through
			// reflection, so they work for either subclass.
			Func<string, object> get = name => typeof(BaseAudioController).GetProperty(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(audio);
			// Gives "on " or "off " and then the volume, for example "on 0.5".
			return ((bool)get("audioEnabled") ? "on " : "off ") + get("audioVolume");
		}

		/// <summary>The active objects of that name: where each is, its turn, its parts' states and its hidden children.</summary>
		public static void Print(string name)
		{
			// One line per matching object: position, angle rounded to whole degrees, then each
			// component's state in component order, then each child inactive itself as "NAME
			// hidden".
			foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>().Where(g => g.name == name))
				Console.WriteLine("Object " + name + ": at " + (Vector2)go.transform.position + ", angle " + go.transform.eulerAngles.z.ToString("0")
					+ string.Concat(go.GetComponents<Component>().Select(State).Where(s => s != null).Select(s => ", " + s))
					+ string.Concat(go.transform.Cast<Transform>().Where(t => !t.gameObject.activeSelf).Select(t => ", " + t.name + " hidden")));
		}

		/// <summary>
		/// Returns null for unlisted components and for an Animation with nothing playing, so
		/// neither adds text.
		/// </summary>
		static string State(Component c)
		{
			if (c is Collider) return "collider " + (((Collider)c).enabled ? "on" : "off");
			if (c is SpriteRenderer) return "alpha " + ((SpriteRenderer)c).color.a.ToString("0.00") + (((Renderer)c).enabled ? "" : " hidden");
			if (c is Rigidbody) return "velocity " + (Vector2)((Rigidbody)c).velocity + ", spin " + ((Rigidbody)c).angularVelocity.z.ToString("0.0");
			if (c is AudioSource) return "volume " + ((AudioSource)c).volume.ToString("0.00");
			Animation animation = c as Animation;
			if (animation == null) return null;
			// A state playing at negative speed is marked backwards, as in "open backwards".
			string playing = string.Join(" ", animation.Cast<AnimationState>().Where(s => animation.IsPlaying(s.name)).Select(s => s.name + (s.speed < 0 ? " backwards" : "")));
			return playing.Length == 0 ? null : "playing " + playing;
		}

		/// <summary>A widget's alpha, when it isn't the full 1 (a fade); a texture is listed only then.</summary>
		static string Alpha(UIWidget widget) { return widget.alpha == 1 ? "" : ", alpha " + widget.alpha.ToString("0.00"); }

		static string Describe(Component c)
		{
			// A button is listed only when it is disabled.
			if (c is UIButton) return ((UIButton)c).isEnabled ? null : "disabled";
			if (c is UILabel) return "\"" + ((UILabel)c).text + "\"" + Alpha((UIWidget)c);
			// A texture is listed only when faded: alpha 0.5 gives "texture, alpha 0.50".
			if (c is UITexture) return ((UIWidget)c).alpha == 1 ? null : "texture" + Alpha((UIWidget)c);
			if (c is UISprite) return "sprite " + ((UISprite)c).spriteName;
			if (c is UIToggle) return "toggle " + ((UIToggle)c).value;
			if (c is UISlider) return "slider " + ((UISlider)c).value;
			return null;
		}
	}
}
