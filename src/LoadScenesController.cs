/*
 * Loads scenes asynchronously through one persistent singleton and tells listeners when each scene
 * is ready. Each static Load method starts the LoadScene coroutine. That coroutine unloads unused
 * assets, waits for the async load and then waits SAFE_FRAMES more end-of-frame steps. It then
 * raises that scene's event and resets the counts of the other scene events. Loading the stage
 * scene also starts a parallel timer that raises onFakeLoadingDone. Awake must run before any Load
 * call, since every one of them goes through singleton.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//-------------------------------------------------------------------------------------------------
/// <summary>
/// Async scene loader
/// </summary>
public class LoadScenesController : MonoBehaviour
{
	const string sceneMenu = "SceneMenu";
	const string sceneStage = "SceneStage";
	const string sceneMap = "SceneMap";
	const string sceneLoading = "SceneLoading";
	const string sceneTiters = "SceneTiters";

	const int SAFE_FRAMES = 20; // some timers can fire callback in next frames 

	public static LoadScenesController singleton;

	string lastLoadedLevelBundle = string.Empty;

	public static EventDecoratorBase onMenuSceneLoaded = new EventDecoratorBase();
	public static EventDecoratorBase onStageSceneLoaded = new EventDecoratorBase();
	public static EventDecoratorBase onMapSceneLoaded = new EventDecoratorBase();
	public static EventDecoratorBase onLoadingSceneLoaded = new EventDecoratorBase();
	public static EventDecoratorBase onTitersSceneLoaded = new EventDecoratorBase();
	/// <summary>
	/// Not in eventsToResetMain; LoadFakeScene resets its count itself right after raising it.
	/// </summary>
	public static EventDecoratorBase onFakeLoadingDone = new EventDecoratorBase();

    /// <summary>
    /// Static list of the five scene-loaded events that ResetEvents walks; Awake fills it.
    /// </summary>
    private static List<EventDecoratorBase> eventsToResetMain = new List<EventDecoratorBase>();

	void Awake()
	{
		singleton = this;

		onMenuSceneLoaded.SetOwner(this);
		onStageSceneLoaded.SetOwner(this);
		onMapSceneLoaded.SetOwner(this);
		onLoadingSceneLoaded.SetOwner(this);
		onTitersSceneLoaded.SetOwner(this);

        eventsToResetMain.Add(onMenuSceneLoaded);
        eventsToResetMain.Add(onStageSceneLoaded);
        eventsToResetMain.Add(onMapSceneLoaded);
		eventsToResetMain.Add(onLoadingSceneLoaded);
        eventsToResetMain.Add(onTitersSceneLoaded);
		
		onFakeLoadingDone.SetOwner(this);
		
		DontDestroyOnLoad(this);
	}

	//---------------------------------------------------------------------------------------------
	public static void LoadMenuScene()
	{
		singleton.StartCoroutine(singleton.LoadScene(sceneMenu));
	}

	//---------------------------------------------------------------------------------------------
	public static void LoadStageScene()
	{
		singleton.StartCoroutine(singleton.LoadScene(sceneStage));
		// Both coroutines start at the same moment and run independently. If the scene takes
		// longer than GameFakeLoadingTime seconds to load, onFakeLoadingDone is raised before
		// onStageSceneLoaded.
		singleton.StartCoroutine(singleton.LoadFakeScene(GameDictionaries.GlobalSettings.GameFakeLoadingTime));
	}

	//---------------------------------------------------------------------------------------------
	public static void LoadMapScene()
	{
		singleton.StartCoroutine(singleton.LoadScene(sceneMap));
	}
	
	//---------------------------------------------------------------------------------------------
	public static void LoadLoadingScene()
	{
		singleton.StartCoroutine(singleton.LoadScene(sceneLoading));
	}

    public static void LoadTitersScene()
    {
        singleton.StartCoroutine(singleton.LoadScene(sceneTiters));
    }

	//---------------------------------------------------------------------------------------------
	private IEnumerator WaitSafeFrames()
	{
		// Yields SAFE_FRAMES end-of-frame waits, so the scene event comes at least 20 frames after
		// the load completes.
		for (int i = 0; i < SAFE_FRAMES; i++) 
		{
			yield return new WaitForEndOfFrame();
		}
	}

	//---------------------------------------------------------------------------------------------
	IEnumerator LoadFakeScene(float fakeLoadingTime)
	{
		Debug.Log("StartFakeLoading: " + fakeLoadingTime + " sec");
		yield return new WaitForSeconds(fakeLoadingTime);
		
		onFakeLoadingDone.RaiseEvent(this);
		onFakeLoadingDone.ResetEventCount();
	}

	//---------------------------------------------------------------------------------------------
	private IEnumerator LoadScene(string name)
	{
		Debug.Log("LoadScene: " + name);

        // Called before the new load starts, so assets that are no longer referenced are released.
        Resources.UnloadUnusedAssets();
        
		AsyncOperation async = Application.LoadLevelAsync(name);
		// Yielding the AsyncOperation suspends the coroutine until the scene has finished loading.
		yield return async;
		
		// Yielding the nested enumerator runs WaitSafeFrames to the end before any event is
		// raised.
		yield return WaitSafeFrames();

        // The name is matched against the scene constants; a name with no matching case raises no
        // event.
        switch (name) 
        {
			case sceneMenu: 
			{
				onMenuSceneLoaded.RaiseEvent(this);
				ResetEvents(onMenuSceneLoaded);
				break;
			}
			case sceneStage: 
			{
                onStageSceneLoaded.RaiseEvent(this);
                ResetEvents(onStageSceneLoaded);
				break;
			}
			case sceneMap: 
			{
				onMapSceneLoaded.RaiseEvent(this);
				ResetEvents(onMapSceneLoaded);
				break;
			}
			case sceneLoading:
			{
				onLoadingSceneLoaded.RaiseEvent(this);
				ResetEvents(onLoadingSceneLoaded);
				break;
			}
            case sceneTiters:
            {
                onTitersSceneLoaded.RaiseEvent(this);
                ResetEvents(onTitersSceneLoaded);
                break;
            }
        }
    }

    /// <summary>
    /// Resets the count on every listed scene event except the one just raised. For example, after
    /// a map load the menu, stage, loading and titers events are reset, while onMapSceneLoaded
    /// keeps its count.
    /// </summary>
    private void ResetEvents(EventDecoratorBase sceneLoadedEvent)
    {
        foreach (EventDecoratorBase @event in eventsToResetMain)
        {
            if (@event != sceneLoadedEvent)
            {
                @event.ResetEventCount();
            }
        }
    }
}
