// The first (boot) scene, built in code as the game's Unity scene would hold it: the persistent
// controllers, woken in the order their callers need.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static class Boot
	{
		public const int NGUILayer = 8;

		/// <summary>Makes an object with component T, lets setup fill what the scene would, then wakes it.</summary>
		public static T Make<T>(string name, Action<T> setup = null) where T : Component
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			T component = go.AddComponent<T>();
			if (setup != null) setup(component);
			go.SetActive(true);
			return component;
		}

		public static GameObject Child(GameObject parent, string name, bool active = true)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			go.transform.SetParent(parent.transform, false);
			go.layer = parent.layer;
			if (active) go.SetActive(true);
			return go;
		}

		public static void Build()
		{
			// NGUI root: windows are parented to its first child, the NGUI camera on layer 8.
			GameObject ngui = new GameObject("NGUIMain");
			ngui.SetActive(false);
			ngui.layer = NGUILayer;
			ngui.AddComponent<UIRoot>();
			GameObject uiCameraGO = Child(ngui, "Camera", false);
			uiCameraGO.AddComponent<Camera>().cullingMask = 1 << NGUILayer;
			uiCameraGO.AddComponent<UICamera>();
			uiCameraGO.SetActive(true);
			ngui.AddComponent<NGUIMain>();
			ngui.SetActive(true);

			// These subscribe to GlobalSettingsController.OnSettingsLoaded, raised once in its Awake.
			Make<PoolController>("PoolController");
			Make<ScreenController>("ScreenController");
			Make<CameraController>("Main Camera", c => { c.tag = "MainCamera"; c.transform.position = new Vector3(0, 0, -10); });
			Make<SoundController>("SoundController");
			Make<MusicController>("MusicController");
			Make<AchievementController>("AchievementController");
			Make<TutorialController>("TutorialController");

			Make<TimeCheckController>("TimeCheckController");
			Make<EventRouter>("EventRouter");
			Make<LoadScenesController>("LoadScenesController");
			Make<AssetController>("AssetController");
			Make<TransientController>("TransientController", BuildTransient);

			Make<GlobalSettingsController>("GlobalSettingsController");

			Make<GamerController>("GamerController");
			Make<AnalyticController>("AnalyticController", a => a.gameObject.AddComponent<FPSController>());
			Make<SocialNetworkController>("SocialNetworkController", s =>
			{
				// Inert services, kept with the social controller across scenes.
				s.gameObject.AddComponent<TwitterController>();
				s.gameObject.AddComponent<FacebookController>();
				s.gameObject.AddComponent<InAppController>();
				s.gameObject.AddComponent<IOSGameCenterController>();
				s.gameObject.AddComponent<IOSNotificationsController>();
				s.gameObject.AddComponent<IOSReviewAppController>();
			});
			Make<CheatsController>("CheatsController");
			Make<StageController>("StageController");
			Make<OuterspaceController>("OuterspaceController");
			Make<DialogueController>("DialogueController");

			Make<GlobalSequenceController>("GlobalSequenceController");
		}

		static void BuildTransient(TransientController transient)
		{
			GameObject go = transient.gameObject;
			// The overlay starts hidden: the first entry into the menu never fades out.
			GameObject overlay = Child(go, "transientGO", false);
			overlay.AddComponent<MeshRenderer>();
			overlay.AddComponent<BoxCollider>().enabled = false;
			Set(transient, "transientGO", overlay);
			Set(transient, "transientRenderer", overlay.GetComponent<MeshRenderer>());
			Set(transient, "transientCollider", overlay.GetComponent<BoxCollider>());
			GameObject canvas = Child(go, "loadingCanvas");
			canvas.AddComponent<Canvas>().enabled = false;
			Set(transient, "loadingCanvas", canvas.GetComponent<Canvas>());
			Set(transient, "loadingLabel", Child(canvas, "loadingLabel").AddComponent<Text>());
			Set(transient, "tooltipLabel", Child(canvas, "tooltipLabel").AddComponent<Text>());
		}

		/// <summary>Sets a serialized field, as the scene file would.</summary>
		public static void Set(object target, string field, object value)
		{
			target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
		}
	}
}
