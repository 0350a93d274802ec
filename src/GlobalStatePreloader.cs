/*
 * Runs the first global state: activation loads the loading scene, and when that scene reports
 * loaded it asks the sequence controller to switch to the LOADING state. Deactivation finishes
 * after a one-second delay.
 */
using UnityEngine;

/// <summary>
/// State preloader.
/// Содержит логику взаимодействий с Laoding сценой сразу после запуска игры.
/// </summary>
public class GlobalStatePreloader : GlobalState 
{
	public GlobalStatePreloader()
	{
		_id = GlobalSequence.GlobalStateIds.PRELOADER;

		LoadScenesController.onLoadingSceneLoaded.onEventHappen += OnLoadingSceneLoaded;
		onStartDeactivatingState += OnStartDeactivatingState;
	}

	public override void ActivateState()
	{
		base.ActivateState();

		FinishStateActivation();
		
		// Stays false until the loading scene reports loaded, so DeactivateState can warn about
		// leaving this state too early.
		canBeDeactivated = false;
		
		LoadScenesController.LoadLoadingScene();
	}

	void OnLoadingSceneLoaded()
	{
        Debug.Log("GlobalStatePreloader.onLoadingSceneLoaded");
        
		canBeDeactivated = true;
		
		// The handler is removed before switching, so later loading-scene loads no longer request
		// LOADING.
		LoadScenesController.onLoadingSceneLoaded.onEventHappen -= OnLoadingSceneLoaded;
		
		GlobalSequenceController.SetNewState(GlobalSequence.GlobalStateIds.LOADING);
	}

	void OnStartDeactivatingState()
	{
		TimeCheckController.RunCallbackWithDelay(FinishStateDeactivation, 1f);
	}

	public override void DeactivateState()
	{
		base.DeactivateState();
		
		// Сообщаем о слишком быстрой загрузке LoadingScene.
		if (!canBeDeactivated) 
		{
			Debug.LogWarning("Не успели загрузить SceneLoading!");
		}
	}
}
