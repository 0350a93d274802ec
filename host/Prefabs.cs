// The prefabs the game loads from Resources, built in code as their Unity prefabs would hold
// them. Serialized fields left null get blank placeholders from the engine stand-in.
using System;
using UnityEngine;

namespace Host
{
	public static class Prefabs
	{
		static void Add<T>(string path, Action<T> setup = null) where T : Component
		{
			Engine.RegisterPrefab(path, () =>
			{
				GameObject go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
				go.layer = Boot.NGUILayer;
				T component = go.AddComponent<T>();
				if (setup != null) setup(component);
				return go;
			});
		}

		static void Window<T>(Action<T> setup = null) where T : BaseWindowV4 { Add("Prefabs/Windows/" + typeof(T).Name, setup); }

		public static void Register()
		{
			Window<CommonPopupWindow>();
			Window<MainAchievementsWindow>();
			Window<MainCustomizeWindowV2>();
			Window<MainMenuWindow>();
			Window<MainSettingsWindow>();
			Window<MainCollectionsWindow>();
			Window<MapBriefingWindow>();
			Window<MapStagesWindow>();
			Window<StageDialogueWindow>();
			Window<StageResultWindow>();
			Window<StageScoreWindowV2>();
			Window<StagePauseWindow>();
			Window<TooltipAchievementsWindow>();
			Window<TitersWindow>();

			Add<GamerScript>("Prefabs/Gamer/Gamer");
			Add<ParticleSystem>("Prefabs/wooden_poof");
			Add<GUIAchievement>(GUIAchievement.PATH_TO_PREFAB);
			Add<GUIDummyObject>(GUIDummyObject.PATH_TO_PREFAB);
			Add<GUICollectionItem>(GUICollectionItem.PATH_TO_PREFAB);
			Add<GUIOuterspaceObject>(GUIOuterspaceObject.PATH_TO_PREFAB);
			Add<GUICustomizeItem>(GUICustomizeItem.PATH_TO_PREFAB);
		}
	}
}
