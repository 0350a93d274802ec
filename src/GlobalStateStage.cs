/*
 * Drives entry into the stage. Activation arms a waiter for both the fake-loading-done and
 * stage-scene-loaded events, then requests the stage scene. Once both events have fired, the stage
 * is set inactive and loaded. When that load completes, a transient out runs, and its callback
 * completes the stage load, shows the outer space view and finishes activation. Deactivation
 * resets those systems before the base call and finishes at once.
 */
using UnityEngine;

/// <summary>
/// State stage.
/// Содержит логику взаимодействий между активацией StageScene.
/// </summary>
public class GlobalStateStage : GlobalState 
{
	EventsWaiter joinToStageWaiter = new EventsWaiter();

	public GlobalStateStage()
	{
		_id = GlobalSequence.GlobalStateIds.STAGE;
	}

	public override void ActivateState()
	{
        Debug.LogWarning("GlobalStateStage.ActivateState");

		base.ActivateState();

		canBeDeactivated = false;
		
		// The waiter is armed before the scene load is requested, so the load's events find it
		// already listening.
		StartWaiting();
		
		LoadScenesController.LoadStageScene();
	}

	void StartWaiting()
	{
		joinToStageWaiter.Clear();
		// The handler is removed before it is added again, so repeated activations never register
		// it twice.
		joinToStageWaiter.onAllEventsHappens.onEventHappen -= OnStageStateLoaded;
		
		joinToStageWaiter.AddEvent(LoadScenesController.onFakeLoadingDone, 1);
		joinToStageWaiter.AddEvent(LoadScenesController.onStageSceneLoaded, 1);
		
		joinToStageWaiter.onAllEventsHappens.onEventHappen += OnStageStateLoaded;
		
		joinToStageWaiter.StartWaiting();
	}

	void OnStageStateLoaded()
	{
		canBeDeactivated = true;

        Debug.Log("GlobalStateStage.StateActivated");
		
		StageController.SetStatus(EStageStatus.INACTIVE);
		StageController.LoadStage(OnStageStateAfterLoading);	// Перед тем, как позволить пользователю играть - дождаться пока стадия полностью подгрузится.
	}

	void OnStageStateAfterLoading()
	{
		TransientController.TransientOut(TransientController.TRANSIENT_TIME, delegate {
			StageController.OnLoadStageComplete();
			
			OuterspaceController.Show();
			
			FinishStateActivation();
		});
	}

	public override void DeactivateState()
	{
        Debug.LogWarning("GlobalStateStage.DeactivateState");
		
		OuterspaceController.Reset();
		
		StageController.StageParameters.UnInit();
		
		PoolController.ReleaseAll();

		base.DeactivateState();
		
		FinishStateDeactivation();
	}
}
