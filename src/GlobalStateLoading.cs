using UnityEngine;
using System.Linq;

public class GlobalStateLoading : GlobalState
{
	EventsWaiter joinToLoadingWaiter = new EventsWaiter ();

	public GlobalStateLoading()
	{
		_id = GlobalSequence.GlobalStateIds.LOADING;
	}

	public override void ActivateState()
	{
		base.ActivateState();

		//нельзя деактивировать состояние, пока не загрузятся ресурсы
		canBeDeactivated = false;
	
		// waiting events
		StartWaitForLoadingAssets();
		// StartWaitForLoadingAssets already starts waiting, so this call starts it a second time.
		joinToLoadingWaiter.StartWaiting();

		AssetController.LoadResources();
	}
	
	private void StartWaitForLoadingAssets()
	{
		//clear from old events
		joinToLoadingWaiter.Clear();
		// Activation can run more than once, so the handler is removed before it is added again.
		joinToLoadingWaiter.onAllEventsHappens.onEventHappen -= OnLoadResourcesDone;//preventing from multiple subscription
		
		joinToLoadingWaiter.AddEvent(AssetController.OnLoadResourcesDone, 1);
		joinToLoadingWaiter.onAllEventsHappens.onEventHappen += OnLoadResourcesDone;
		
		joinToLoadingWaiter.StartWaiting();
	}

	void OnLoadResourcesDone () {
		//can be deactivated, sequence can change This state
		canBeDeactivated = true;
        GlobalSequenceController.SetNewState(GlobalSequence.GlobalStateIds.MENU);
    }

	// request for deactivating the state
	public override void DeactivateState ()
	{
		Debug.Log ("GlobalStateLoading.DeactivateState");
		base.DeactivateState ();
		
		// Finishes immediately, so ActivateNewState runs even when base deactivation was only
		// deferred.
		FinishStateDeactivation ();
	}
}
