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
			foreach (string clip in new[] { "panda_idle01", "panda_hit01" }) face.AddClip(new AnimationClip { name = clip, length = clip == "panda_hit01" ? 0.5f : 0 }, clip);
			Boot.Set(gamer, "animationGO", face);
			gamer.alarm = Boot.Child(gamer.partsGO, "alarm").AddComponent<Animation>();
		}

		/// <summary>Puts a stage object's prefab on the stage's layer; returns its object.</summary>
		static GameObject Stage(Component c)
		{
			c.gameObject.layer = 0;
			return c.gameObject;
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
			Window<MainCustomizeWindowV2>(w => w.StopPlayingIfShown = true);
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
			// The credits' job line is the child "label".
			Window<TitersWindow>(w => w.jobLabel = Boot.Child(w.gameObject, "label").AddComponent<UILabel>());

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
				foreach (string coef in new[] { "paralax00coefX", "paralax00coefY", "paralax01coefX", "paralax01coefY" }) Boot.Set(b, coef, coef.StartsWith("paralax00") ? 2f : 4f);
				// The ambient loop is loudest at the bottom of the stage, where the background sits.
				GameObject ambient = Boot.Child(b.gameObject, "ambient");
				ambient.AddComponent<AudioSource>().clip = new AudioClip { name = "ambient" };
				Boot.Set(ambient.AddComponent<AmbientBackgroundObject>(), "radius", 20f);
			});
			Add<BaseUsableObject>("Prefabs/Usable/Yummy01", Usable);
			Add<BaseUsableObject>("Prefabs/Usable/Toy01", Usable);
			Add<BaseUsableObject>("Prefabs/Usable/Gift01", Usable);
			Add<BaseBasketObject>("Prefabs/Baskets/Basket01", Basket);
			Add<ParticleSystem>("Prefabs/wooden_poof", p => p.duration = 1);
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
				"OnPressFullscreenButton fullscreenToggle", "OnSliderChanged rightSlider" })
				Controls[handler.Split(' ')[0]] = handler.Split(' ')[1];

			// Customizing: a second gift, and each item's model, put on the gamer's customize point when worn.
			Add<BaseUsableObject>("Prefabs/Usable/Gift02", Usable);
			foreach (GameEntities.CustomizeEntity customize in JsonFx.Json.JsonReader.Deserialize<GameEntities.CustomizeEntity[]>(Resources.Load<TextAsset>("Dictionaries/CustomizeEntity").text))
				Add<SpriteRenderer>(customize.PrefabName, s => s.gameObject.layer = 0);

			// Stage objects and skills: obstacles, hinges, portals, trampolines, signs, the carousel and its cart,
			// generators and their items, blinkers, and the skills' objects.
			Add<BaseBarrierObject>("Prefabs/Barriers/Barrier01", b => Stage(b).AddComponent<BoxCollider>());
			Add<BaseBarrierObject>("Prefabs/Barriers/BarrierMovable01", b => Stage(b).AddComponent<BoxCollider>().gameObject.AddComponent<BaseMovableModificator>());
			Add<BaseBarrierObject>("Prefabs/Barriers/BarrierRotatable01", b => Stage(b).AddComponent<BoxCollider>().gameObject.AddComponent<BaseRotatableModificator>());
			Add<BaseHingeObject>("Prefabs/Hinges/Hinge01", h =>
			{
				Stage(h);
				h.hinge_GO = Boot.Child(h.gameObject, "hinge_GO").AddComponent<BaseHingePart>();
				h.hinge_GO.GetComponent<Rigidbody>().useGravity = false;
			});
			Add<BasePortalObject>("Prefabs/Portals/Portal01", p =>
			{
				Stage(p);
				BasePortalPart part = Boot.Child(p.gameObject, "portalPart_GO").AddComponent<BasePortalPart>();
				part.gameObject.AddComponent<SphereCollider>().isTrigger = true;
				Animations(part, "partAnimation");
				p.portalPart_GO = part.gameObject;
			});
			Add<BaseTrampolineObject>("Prefabs/Trampolines/Trampoline01", t =>
			{
				Stage(t).GetComponent<Rigidbody>().isKinematic = true;
				t.trampolineCollider = t.GetComponent<CapsuleCollider>();
				Animations(t, "animation");
				t.animation.clip.length = 0.5f;
			});
			Add<BaseTutorialObject>("Prefabs/Tutorial/TutorialSign01", s =>
			{
				Stage(s);
				s.lables = new[] { Boot.Child(s.gameObject, "line1").AddComponent<EasyFontTextMesh>(), Boot.Child(s.gameObject, "line2").AddComponent<EasyFontTextMesh>() };
			});
			Add<CaruselUniqueObject>("Prefabs/Unique/Carusel01", c =>
			{
				Stage(c).AddComponent<SphereCollider>();
				c.base_GO = Boot.Child(c.gameObject, "base_GO");
				for (int i = 1; i <= 2; i++)
				{
					GameObject socket = Boot.Child(c.base_GO, "socket" + i);
					socket.transform.localPosition = new Vector3(i == 1 ? -1.5f : 1.5f, 0, 0);
					socket.AddComponent<Rigidbody>().isKinematic = true;
				}
				c.stems_GO = new[] { Boot.Child(c.base_GO, "stem1"), Boot.Child(c.base_GO, "stem2") };
				c.trigger = Boot.Child(c.gameObject, "trigger").AddComponent<CaruselUniqueTrigger>();
				c.trigger.gameObject.AddComponent<BoxCollider>().isTrigger = true;
			});
			Add<CaruselUniqueCart>("Prefabs/Unique/Cart01", c =>
			{
				Stage(c);
				c.triggerCollider = Boot.Child(c.gameObject, "cartTrigger");
				c.triggerCollider.AddComponent<BoxCollider>().isTrigger = true;
				foreach (string door in new[] { "leftDoor", "rightDoor" })
				{
					AnimationBehaviour behaviour = Boot.Child(c.gameObject, door).AddComponent<AnimationBehaviour>();
					behaviour.clip = new AnimationClip { name = door + "Open", length = 0.5f };
					behaviour.EndFrame = 15;
					Boot.Set(c, door, behaviour);
				}
				c.colliderDoor = Boot.Child(c.gameObject, "colliderDoor").AddComponent<BoxCollider>();
				c.socketRigidbody = Boot.Child(c.gameObject, "socketRigidbody").AddComponent<Rigidbody>();
				c.socketRigidbody.isKinematic = true;
				c.socketRigidbody.gameObject.AddComponent<HingeJoint>();
			});
			Add<BaseGeneratorObject>("Prefabs/Generators/Generator01", g => Stage(g));
			Add<SpriteRenderer>("Prefabs/Generators/Leaf01", s => Stage(s).AddComponent<Rigidbody>());
			Add<BaseBlinkObject>("Prefabs/Blinkers/Blinker01", b =>
			{
				Boot.Set(b, "collider", Stage(b).GetComponent<BoxCollider>());
				Parts(b, "container", "sprite");
				Boot.Set(b, "blinkClip", new AnimationClip { name = "blink", length = 0.5f });
			});
			Add<BaseUsableObject>("Prefabs/Usable/Rocket01", Usable);
			Add<BaseUsableObject>("Prefabs/Usable/Antigravity01", Usable);
			Add<RocketSkillObject>("Prefabs/Skills/RocketSkillObject");
			Add<AntigravitySkillObject>("Prefabs/Skills/AntigravitySkillObject");
			Add<AntigravitySkillBaloon>("Prefabs/Skills/AntigravitySkillBaloon");

			// The review prompt that a debug key of the menu shows (its labels are placeholders).
			Window<MapReviewAppWindow>();
		}

		/// <summary>The toggle or slider field each handler is wired to: a press with a value sets it first, as a click or a drag would.</summary>
		public static readonly Dictionary<string, string> Controls = new Dictionary<string, string>();
	}
}
