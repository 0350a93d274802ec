using UnityEngine;

/// <summary>
/// State titers.
/// Содержит логику взаимодействий с активацией TitersScene.
/// </summary>
public class GlobalStateTiters : GlobalState 
{
	EventsWaiter joinToTitersWaiter = new EventsWaiter();

	public GlobalStateTiters()
	{
		_id = GlobalSequence.GlobalStateIds.TITERS;
	}

	public override void ActivateState()
	{
        Debug.LogWarning("GlobalStateTiters.ActivateState");

		base.ActivateState();

		canBeDeactivated = false;
		
		StartWaitForJoingToTiters();
		
		joinToTitersWaiter.StartWaiting();

		LoadScenesController.LoadTitersScene();
	}
	void StartWaitForJoingToTiters()
	{
		joinToTitersWaiter.Clear();
		// Removing the handler before adding it again keeps repeated activations from stacking
		// subscriptions on the reused waiter.
		joinToTitersWaiter.onAllEventsHappens.onEventHappen -= OnTitersStateLoaded;
		
		joinToTitersWaiter.AddEvent(LoadScenesController.onTitersSceneLoaded, 1);
		
		joinToTitersWaiter.onAllEventsHappens.onEventHappen += OnTitersStateLoaded;
		
		joinToTitersWaiter.StartWaiting();
	}

	void OnTitersStateLoaded()
	{
		canBeDeactivated = true;
		
		// The level is cleared and the finish-screen event fired only when arriving from the stage
		// state.
		if (GlobalSequenceController.previousStateId == GlobalSequence.GlobalStateIds.STAGE)
		{
			// Необходимо вызвать данное события на следующем фрейме, чтобы данное событие отрабатало после того как OnDisable завершен.
			// Иначе триггера на StageFinishScreen еще будут деактивны.
			EventRouter.fireNextFrame(RoutedEvent.TitersLoadedAfterStage);
			
			// Очищаем уровень.
			StageController.ClearStage();
		}

		// FinishStateActivation runs after the 0.5 s transition, not at once.
		TransientController.TransientOut(TransientController.TRANSIENT_TIME, FinishStateActivation);

        Debug.Log("GlobalStateTiters.StateActivated");
    }

	public override void DeactivateState()
	{
        Debug.LogWarning("GlobalStateTiters.DeactivateState");

        base.DeactivateState();
		
		FinishStateDeactivation();
	}
}
