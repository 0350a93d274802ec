// The prefabs the game loads from Resources, built in code as their Unity prefabs would hold
// them; the engine stand-in names each after its path. Serialized fields left null get blank
// placeholders from the engine stand-in.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Host
{
	public static class Prefabs
	{
		static void Add<T>(string path, Action<T> setup = null) where T : Component
		{
			Engine.RegisterPrefab(path, () =>
			{
				GameObject go = new GameObject();
				go.layer = Boot.NGUILayer;
				T component = go.AddComponent<T>();
				if (setup != null) setup(component);
				return go;
			});
		}

		static void Marker(GUIBaseMapMarkerObject marker)
		{
			marker.gameObject.AddComponent<UISprite>();
			marker.gameObject.AddComponent<UIButton>();
			for (int i = 0; i < marker.imageStars.Length; i++)
				marker.imageStars[i] = Boot.Child(marker.gameObject, "star" + (i + 1)).AddComponent<UISprite>();
		}

		/// <summary>Gives each named Animation field a child carrying an Animation with one empty clip named after the field.</summary>
		static void Animations(Component owner, params string[] fields)
		{
			foreach (string field in fields)
			{
				Animation animation = Boot.Child(owner.gameObject, field).AddComponent<Animation>();
				animation.clip = new AnimationClip { name = field };
				animation.AddClip(animation.clip, field);
				Boot.Set(owner, field, animation);
			}
		}

		/// <summary>The gamer: a jelly body, its parts and customize points, the rope and the animated face.</summary>
		static void Gamer(GamerScript gamer)
		{
			GameObject root = gamer.gameObject;
			root.layer = 0;
			GameObject body = Boot.Child(root, "body_GO");
			body.tag = "Blob";
			gamer.jelly = body.AddComponent<JellySprite>();
			gamer.bodyGO = body;
			gamer.partsGO = Boot.Child(root, "parts_GO");
			gamer.mouthGO = Boot.Child(root, "mouth_GO");
			gamer.rightHandGO = Boot.Child(gamer.partsGO, "rightHand_GO");
			foreach (string point in new[] { "hat_GO", "face_GO", "hand_GO" }) Boot.Child(root, point).AddComponent<GamerCustomizePoint>();
			Boot.Set(gamer, "rope", Boot.Child(root, "rope").AddComponent<SpriteRenderer>());
			Animation face = Boot.Child(gamer.partsGO, "animationGO").AddComponent<Animation>();
			foreach (string clip in new[] { "panda_idle01", "panda_hit01" }) face.AddClip(new AnimationClip { name = clip }, clip);
			Boot.Set(gamer, "animationGO", face);
			gamer.alarm = Boot.Child(gamer.partsGO, "alarm").AddComponent<Animation>();
		}

		static void Usable(BaseUsableObject usable)
		{
			usable.gameObject.layer = 0;
			usable.gameObject.AddComponent<SphereCollider>().isTrigger = true;
		}

		static void Basket(BaseBasketObject basket)
		{
			GameObject root = basket.gameObject;
			root.layer = 0;
			root.AddComponent<BoxCollider>().isTrigger = true;
			GameObject baseGO = Boot.Child(root, "base_GO");
			baseGO.AddComponent<BoxCollider>();
			Boot.Set(basket, "baseGO", baseGO);
			foreach (string label in new[] { "commonLabel", "bonusLabel" })
			{
				GameObject go = Boot.Child(root, label);
				go.AddComponent<Animation>();
				Boot.Set(basket, label, go.AddComponent<EasyFontTextMesh>());
			}
			GameObject particles = Boot.Child(root, "explosionParticles");
			particles.AddComponent<Renderer>();
			Boot.Set(basket, "explosionParticles", particles.AddComponent<ParticleSystem>());
		}

		/// <summary>Gives the serialized field a child object (its component, if the field is one), with the inner fields as its children.</summary>
		static void Parts(Component owner, string field, params string[] inner)
		{
			GameObject go = Part(owner, owner.gameObject, field);
			foreach (string name in inner) Part(owner, go, name);
		}

		static GameObject Part(Component owner, GameObject parent, string field)
		{
			GameObject go = Boot.Child(parent, field);
			Type type = owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).FieldType;
			Boot.Set(owner, field, type == typeof(GameObject) ? go : type == typeof(Transform) ? go.transform : (object)go.AddComponent(type));
			return go;
		}

		static void Window<T>(Action<T> setup = null) where T : BaseWindowV4 { Add("Prefabs/Windows/" + typeof(T).Name, setup); }

		public static void Register()
		{
			Window<CommonPopupWindow>();
			Window<MainCustomizeWindowV2>();
			Window<MainMenuWindow>();
			Window<MapBriefingWindow>();
			Window<MapStagesWindow>();
			Window<StageDialogueWindow>(w =>
			{
				// The first button in the window is the skip button, carrying its label.
				GameObject skip = Boot.Child(w.gameObject, "skipButton");
				skip.AddComponent<UIButton>();
				w.skipButtonLabel = skip.AddComponent<UILabel>();
			});
			Window<StageResultWindow>(w =>
			{
				// Each star waits for the star clip's length after the one before it.
				var stars = new UISprite[3];
				for (int i = 0; i < stars.Length; i++) stars[i] = Boot.Child(w.gameObject, "star" + (i + 1)).AddComponent<UISprite>();
				Boot.Set(w, "imageStars", stars);
				Boot.Set(w, "particlesWin", new ParticleSystem[0]);
				Boot.Set(w, "imageStarAnimation", new AnimationClip { name = "imageStarAnimation", length = 0.5f });
				// Hiding a panel or button hides what it holds.
				Parts(w, "customizeSubPanel", "customizeSubTitle", "customizeSubDescription", "customizeSubAnimation", "dummyRoot");
				Parts(w, "collectToySubPanel", "collectToySprite", "collectToySpriteName", "collectToySubTitle", "collectToySubDescription", "collectToySubAnimation");
				Parts(w, "losePanel", "loseLabel");
				Parts(w, "buttonFacebook", "buttonFacebookChecker");
				Parts(w, "buttonTwitter", "buttonTwitterChecker");
			});
			Window<StageScoreWindowV2>(w =>
			{
				// The HUD has no hide animation: it is hidden and shown again in one frame when a stage loads.
				Engine.LeaveEmpty(w, "OnHideAnimation");
				Animations(w, "topLeftPanelAnimation", "topRightPanelAnimation");
			});
			Window<TitersWindow>();

			Add<GUIMapMarkerObject>("Prefabs/Map/MapMarker", Marker);
			Add<GUIMapMarkerBonusObject>("Prefabs/Map/MapMarkerBonus", Marker);

			// Each sound's and music's prefab: an AudioSource with a blank clip of the entity's length, playing on awake.
			foreach (string table in new[] { "SoundEntity", "MusicEntity" })
				foreach (GameEntities.AudioEntity audio in JsonFx.Json.JsonReader.Deserialize<GameEntities.AudioEntity[]>(Resources.Load<TextAsset>("Dictionaries/" + table).text))
					Add<AudioSource>(audio.PrefabName, a => a.clip = new AudioClip { name = audio.Name, length = audio.Length });
			Add<GUITooltipObject>("Prefabs/Tooltips/TooltipText");

			Add<GamerScript>("Prefabs/Gamer/Gamer", Gamer);
			Add<BaseBackgroundObject>("Prefabs/Backgrounds/Background01", b =>
			{
				b.paralax00 = new[] { Boot.Child(b.gameObject, "paralax00") };
				b.paralax01 = new[] { Boot.Child(b.gameObject, "paralax01") };
				b.paralax02 = new[] { Boot.Child(b.gameObject, "paralax02") };
				b.highQualityObjects = new[] { Boot.Child(b.gameObject, "highQuality") };
			});
			Add<BaseUsableObject>("Prefabs/Usable/Yummy01", Usable);
			Add<BaseUsableObject>("Prefabs/Usable/Toy01", Usable);
			Add<BaseUsableObject>("Prefabs/Usable/Gift01", Usable);
			Add<BaseBasketObject>("Prefabs/Baskets/Basket01", Basket);
			Add<ParticleSystem>("Prefabs/wooden_poof");
			Add<GUIDummyObject>(GUIDummyObject.PATH_TO_PREFAB);
			Add<GUIOuterspaceObject>(GUIOuterspaceObject.PATH_TO_PREFAB);
			Add<GUICustomizeItem>(GUICustomizeItem.PATH_TO_PREFAB);

			// Achievements and collections: the toast, the two paged windows and their tiles, and the toys of other stages.
			Window<TooltipAchievementsWindow>(w =>
			{
				// The labels ride on the container that slides in from hidePos to showPos.
				Parts(w, "container", "nameLabel", "progressLabel");
				w.hidePos = new Vector3(0, 500, 0);
				w.showPos = new Vector3(0, 300, 0);
			});
			// A page of six achievements and one of four toys; nothing is drawn, so the tiles may share a position.
			Window<MainAchievementsWindow>(w => Boot.Set(w, "achievementPositions", new Vector3[6]));
			Add<GUIAchievement>(GUIAchievement.PATH_TO_PREFAB, a =>
			{
				a.panel = a.gameObject.AddComponent<UIPanel>();
				a.cupSprite = Boot.Child(a.gameObject, "achievementCup").AddComponent<UISprite>();
				a.backgroundActive = Boot.Child(a.gameObject, "background").AddComponent<UISprite>();
				a.backgroundInactive = Boot.Child(a.gameObject, "backgroundSelected").AddComponent<UISprite>();
			});
			Window<MainCollectionsWindow>(w => Boot.Set(w, "itemPositions", new Vector3[4]));
			Add<GUICollectionItem>(GUICollectionItem.PATH_TO_PREFAB, c => c.panel = c.gameObject.AddComponent<UIPanel>());
			Add<BaseUsableObject>("Prefabs/Usable/Toy02", Usable);
			Add<BaseUsableObject>("Prefabs/Usable/Toy03", Usable);

			// Pause and settings: play stops while they are shown over a stage.
			Window<StagePauseWindow>(w =>
			{
				w.StopPlayingIfShown = true;
				// Map, Customize and Exit carry their label on the button itself.
				foreach (string button in new[] { "buttonMap", "buttonCustomize", "buttonExit" })
				{
					GameObject go = Boot.Child(w.gameObject, button);
					Boot.Set(w, button, go.AddComponent<UIButton>());
					Boot.Set(w, button + "Label", go.AddComponent<UILabel>());
				}
			});
			Window<MainSettingsWindow>(w => w.StopPlayingIfShown = true);
			Window<MainSettingsWindowPC>(w => w.StopPlayingIfShown = true);
			foreach (string handler in new[] { "OnPressMusicOnButton musicOnToggle", "OnPressMusicOffButton musicOffToggle",
				"OnPressSoundOnButton soundOnToggle", "OnPressSoundOffButton soundOffToggle", "OnPressQualityHighButton qualityHighToggle",
				"OnPressQualityLowButton qualityLowToggle", "OnSlideMusicVolume musicVolumeSlider", "OnSlideSoundVolume soundVolumeSlider",
				"OnPressFullscreenButton fullscreenToggle" })
				Controls[handler.Split(' ')[0]] = handler.Split(' ')[1];

			// Customizing: a second gift, and each item's model, put on the gamer's customize point when worn.
			Add<BaseUsableObject>("Prefabs/Usable/Gift02", Usable);
			foreach (GameEntities.CustomizeEntity customize in JsonFx.Json.JsonReader.Deserialize<GameEntities.CustomizeEntity[]>(Resources.Load<TextAsset>("Dictionaries/CustomizeEntity").text))
				Add<SpriteRenderer>(customize.PrefabName, s => s.gameObject.layer = 0);
		}

		/// <summary>The toggle or slider field each handler is wired to: a press with a value sets it first, as a click or a drag would.</summary>
		public static readonly Dictionary<string, string> Controls = new Dictionary<string, string>();
	}
}
