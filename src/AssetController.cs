/*
 * Preloads window prefabs and shared prefabs with Resources.LoadAsync, tracks how many have
 * finished, and raises OnLoadResourcesDone when the load ends. A single instance is stored in
 * Awake and kept across scenes, and all static members read it, so Awake must run first.
 * LoadResources reads a global setting: in async mode it queues an AssetHolder per path, starts
 * one coroutine per holder and waits on an EventsWaiter for every holder's onAssetLoaded event;
 * otherwise it reports completion immediately. Load then serves prefabs from that cache or falls
 * back to a synchronous load.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using static GameEntities;

public class AssetController : MonoBehaviour 
{
	private static AssetController instance = null;
	public static EventDecoratorBase OnLoadResourcesDone = new EventDecoratorBase();
	
	public static System.Action OnAssetLoaded = null;
	public static System.Action OnAssetLoadStart = null;
	
	/// <summary>
	/// Extra prefab paths queued alongside the window prefabs.
	/// </summary>
	private static readonly List<string> STAGE_PREFABS_PATHS = new List<string> {
		"Prefabs/Gamer/Gamer",
		"Prefabs/wooden_poof",
		GUIAchievement.PATH_TO_PREFAB,
		"Prefabs/Windows/MainCustomizeWindow/GUIDummy",
		GUICollectionItem.PATH_TO_PREFAB,
		"Prefabs/Tutorial/TutorialOuterspace",
		GUICustomizeItem.PATH_TO_PREFAB
	};
	
	private static bool asyncLoading = false;
	/// <summary>
	/// When true, prefabs loaded synchronously by Load in async mode are added to the cache.
	/// </summary>
	private static bool useDynamicLoading = false;
	
	private System.DateTime loadingStartTime;
	private bool loadingCompleted = false;
	private bool loadingNow = false;
	private EventsWaiter loadingWaiter = new EventsWaiter();
	/// <summary>
	/// Keyed by resource path; each queued path appears once, and its count is the denominator of
	/// the loading progress.
	/// </summary>
	private Dictionary<string, AssetHolder> loadedAssets = new Dictionary<string, AssetHolder>();
	private int loadingCurrentCount = 0;
	
	private void Awake() 
	{
		instance = this;
		DontDestroyOnLoad(this);
		OnLoadResourcesDone.SetOwner(this);
	}
	
	public static bool IsLoadingNow
	{
		get { return instance.loadingNow; }
	}
	
	public static bool IsLoadingCompleted
	{
		get { return instance.loadingCompleted; }
	}
	
	public static void LoadResources()
	{
		asyncLoading = GameDictionaries.GlobalSettings.GameAsyncLoadEnabled;
		if (asyncLoading)
		{
			instance.loadingStartTime = System.DateTime.Now;
			instance.loadingCompleted = false;
			instance.loadingNow = true;
			instance.loadingCurrentCount = 0;
			
			instance.loadingWaiter.Clear();
			// Removing the handler before it is re-added keeps repeated LoadResources calls from
			// subscribing OnAssetsLoaded twice.
			instance.loadingWaiter.onAllEventsHappens.onEventHappen -= OnAssetsLoaded;
			instance.loadedAssets.Clear();
			
			instance.AddHolderToLoad<CommonPopupWindow>();
			instance.AddHolderToLoad<MainAchievementsWindow>();
			instance.AddHolderToLoad<MainCustomizeWindowV2>();
			instance.AddHolderToLoad<MainMenuWindow>();
			instance.AddHolderToLoad<MainSettingsWindow>();
			instance.AddHolderToLoad<MainCollectionsWindow>();
			instance.AddHolderToLoad<MapBriefingWindow>();
			instance.AddHolderToLoad<MapStagesWindow>();
			instance.AddHolderToLoad<StageDialogueWindow>();
			instance.AddHolderToLoad<StageResultWindow>();
			instance.AddHolderToLoad<StageScoreWindowV2>();
			instance.AddHolderToLoad<StagePauseWindow>();
			instance.AddHolderToLoad<TooltipAchievementsWindow>();
			instance.AddHolderToLoad<TitersWindow>();
			instance.AddHolderToLoad(STAGE_PREFABS_PATHS);
			
			instance.LoadAssets();
			
			instance.loadingWaiter.onAllEventsHappens.onEventHappen += OnAssetsLoaded;
			// Waiting starts only after every holder is queued and every load has started.
			instance.loadingWaiter.StartWaiting();
		}
		else
		{
			instance.loadingNow = false;
			instance.loadingCompleted = true;
			// In synchronous mode nothing is preloaded, and listeners are told at once that
			// loading is done.
			OnLoadResourcesDone.RaiseEvent(instance);
		}
	}
	
	private static void OnAssetsLoaded()
	{
		// The elapsed time is measured from loadingStartTime and sent to analytics in seconds.
		float loadingTime = (float)System.DateTime.Now.Subtract(instance.loadingStartTime).TotalSeconds;
		instance.loadingNow = false;
		instance.loadingCompleted = true;
		OnLoadResourcesDone.RaiseEvent(instance);
		
		AnalyticController.logEvent(Constants.AnalyticCategory.GLOBAL, "Loading time", loadingTime.ToString());
		Debug.LogWarning(string.Format("ALL {0} ASSETS LOADED FOR {1} SECONDS", instance.loadedAssets.Count, loadingTime));
	}

	private void AddToLoadingQueue(AssetHolder holder)
	{
		// Null holders and paths that are already queued are ignored, so each path has one waiter
		// event.
		if (holder != null && !loadedAssets.ContainsKey(holder.path))
		{
			loadedAssets.Add(holder.path, holder);
			loadingWaiter.AddEvent(holder.onAssetLoaded);
		}
	}

	private void AddHolderToLoad(List<string> paths)
	{
		foreach (string path in paths)
		{
			AddHolderToLoad(path);
		}
	}
	
	private void AddHolderToLoad(string path)
	{
		if (!string.IsNullOrEmpty(path))
		{
			AddToLoadingQueue(new AssetHolder(path));
		}
	}
	
	private void AddHolderToLoad<T>() where T : BaseWindowV4
	{
		// The path is built from the window type, for example MainMenuWindow gives
		// "Prefabs/Windows/MainMenuWindow".
		AddHolderToLoad(
			string.Format("Prefabs/Windows/{0}", typeof(T)));
	}
	
	private void AddHolderToLoad<T>(List<T> list) where T : GameObjectEntity
	{
		foreach(T entity in list)
		{
			AddHolderToLoad(entity.PrefabName);
		}
	}
	
	private void LoadAssets()
	{
		if (OnAssetLoadStart != null) OnAssetLoadStart();
		
		foreach (KeyValuePair<string, AssetHolder> pair in loadedAssets)
		{
			StartCoroutine(LoadAsset(pair.Value));
		}
	}
	
	private IEnumerator LoadAsset(AssetHolder holder)
	{
		ResourceRequest request = Resources.LoadAsync(holder.path, typeof(GameObject));
		yield return request;
		
		holder.SetLoadedPrefab(request.asset as GameObject);
		// The counter also advances when the asset is missing, so a failed load still counts
		// toward progress.
		loadingCurrentCount++;
		if (OnAssetLoaded != null) OnAssetLoaded();
		
		Debug.LogWarning(string.Format("AssetController.LoadAsset path = {0}, progress = {1}", holder.path, loadingProgress));
	}
	
	
	public static string LoadingProgressString
	{
		// The percentage is rounded up: 7 of 15 loaded gives 0.4667, which shows as 47.
		get { return string.Format(LocaleResources.GetStringByName("loading_string"), Mathf.CeilToInt(instance.loadingProgress * 100f)); }
	}
	
	
	private float loadingProgress
	{
		get { return Mathf.Clamp01((float)loadingCurrentCount / instance.loadedAssets.Values.ToList().Count); }
	}
	
	public static GameObject Load(string path) 
	{
		// Synchronous mode bypasses the cache entirely.
		if (!asyncLoading) return Resources.Load(path, typeof(GameObject)) as GameObject;
		
		// A path that is queued but still loading returns its holder's prefab, which is null until
		// SetLoadedPrefab runs.
		if (instance.loadedAssets.ContainsKey(path)) return instance.loadedAssets[path].prefab;

		// A path that was not preloaded is loaded synchronously.
		GameObject prefab = Resources.Load(path, typeof(GameObject)) as GameObject;
		
		if (useDynamicLoading)
		{
			AssetHolder holder = new AssetHolder(path);
			holder.SetLoadedPrefab(prefab);
			instance.loadedAssets.Add(path, holder);
		}
		
		return prefab;
	}
}
