/*
 * Drives entry into the menu state by arming a waiter on the menu-scene-loaded event before
 * requesting that scene. On load it marks the state deactivatable. Arriving from the preloader or
 * loading state, it finishes activation at once and starts a gamer statistics session. Arriving
 * from a stage, it fades out, fires a next-frame routed event and clears the stage. Finishing
 * activation runs a platform genuineness check.
 */
using UnityEngine;

    public class GlobalStateMenu : GlobalState
    {
        private EventsWaiter joinToMenuWaiter = new EventsWaiter();


        public GlobalStateMenu()
        {
            _id = GlobalSequence.GlobalStateIds.MENU;
        }

        public override void ActivateState()
        {
            Debug.Log("GlobalStateMenu.ActivateState");

            base.ActivateState();

            StartWaitForJoiningMenu();

            joinToMenuWaiter.StartWaiting();

            LoadScenesController.LoadMenuScene();
        }

        private void StartWaitForJoiningMenu()
        {
            joinToMenuWaiter.Clear();

            // Removing the handler before adding it keeps one OnMenuStateLoaded subscription
            // across repeated activations.
            joinToMenuWaiter.onAllEventsHappens.onEventHappen -= OnMenuStateLoaded;
            joinToMenuWaiter.AddEvent(LoadScenesController.onMenuSceneLoaded);
            joinToMenuWaiter.onAllEventsHappens.onEventHappen += OnMenuStateLoaded;

            joinToMenuWaiter.StartWaiting();
        }

        private void OnMenuStateLoaded()
        {
            _canBeDeactivated = true;

            // A fade-out runs only when arriving from a state other than the preloader or loading
            // state. From those two, activation finishes immediately with no transition.
            if(GlobalSequenceController.previousStateId != GlobalSequence.GlobalStateIds.PRELOADER && GlobalSequenceController.previousStateId != GlobalSequence.GlobalStateIds.LOADING)
						{
								TransientController.TransientOut(TransientController.TRANSIENT_TIME, FinishStateActivation);
						}
						else
            {
                FinishStateActivation();
            }
            if (GlobalSequenceController.previousStateId == GlobalSequence.GlobalStateIds.PRELOADER || GlobalSequenceController.previousStateId == GlobalSequence.GlobalStateIds.LOADING)
            {
                GamerController.gamer.GamerStatistic.StartSession();
            }
            else if (GlobalSequenceController.previousStateId == GlobalSequence.GlobalStateIds.STAGE)
            {
                EventRouter.fireNextFrame(RoutedEvent.MenuLoadedAfterStage);
							
                StageController.ClearStage();
            }

            Debug.Log("GlobalStateMenu.StateActivated from " + GlobalSequenceController.previousStateId);
        }

        public override void DeactivateState()
        {
            Debug.Log("GlobalStateMenu.DeactivateState");

            base.DeactivateState();

            FinishStateDeactivation();
        }

        protected override void FinishStateActivation()
        {
            base.FinishStateActivation();

		    // Access holds when the platform cannot run the genuine check, or when it can and
		    // reports the build as genuine. In every other case the genuine popup is shown.
		    bool access = !Application.genuineCheckAvailable || (Application.genuineCheckAvailable && Application.genuine);
		    if (access == true)
		    {
		    }
		    else
		    {
                MenuGUIController.ShowGenuinePopupWindow(null);
		    }
        }
    }
