/*
 * Drives entry into the map state. It arms a waiter on the map-scene-loaded event and then asks
 * LoadScenesController to load that scene. When the event fires, it marks the state deactivatable,
 * resets windows to the stage map and briefing, and fades out before FinishStateActivation runs.
 * The previous state id picks a next-frame routed event, and arriving from a stage also clears it.
 */
using UnityEngine;

    public class GlobalStateMap : GlobalState
    {
        private EventsWaiter joinToMapWaiter = new EventsWaiter();


        public GlobalStateMap()
        {
            _id = GlobalSequence.GlobalStateIds.MAP;
        }

        public override void ActivateState()
        {
            Debug.Log("GlobalStateMap.ActivateState");

            base.ActivateState();

            // The waiter is armed before the load is requested, so the scene-loaded event has a
            // listener when it fires.
            StartWaitForFoingToMap();

            joinToMapWaiter.StartWaiting();

            LoadScenesController.LoadMapScene();
        }

        private void StartWaitForFoingToMap()
        {
            joinToMapWaiter.Clear();

            // Removing the handler before adding it keeps a single subscription when the state is
            // activated again.
            joinToMapWaiter.onAllEventsHappens.onEventHappen -= OnMapStateLoaded;
            joinToMapWaiter.AddEvent(LoadScenesController.onMapSceneLoaded);
            joinToMapWaiter.onAllEventsHappens.onEventHappen += OnMapStateLoaded;

            joinToMapWaiter.StartWaiting();
        }

        private void OnMapStateLoaded()
        {
            _canBeDeactivated = true;

			BaseWindowV4.HideAll();
            // Opens the chapter that holds the gamer's last opened stage.
            MapStagesWindow.ShowWindow(GamerController.gamer.GamerStages.GetLastOpenedStage().ChapterId);
            MapBriefingWindow.Activate();

            Debug.Log("GlobalStateMap.StateActivated");

            TransientController.TransientOut(TransientController.TRANSIENT_TIME, FinishStateActivation);

            if (GlobalSequenceController.previousStateId == GlobalSequence.GlobalStateIds.MENU)
            {
                EventRouter.fireNextFrame(RoutedEvent.MapLoadedAfterMenu);
            }
            else if (GlobalSequenceController.previousStateId == GlobalSequence.GlobalStateIds.STAGE)
            {
                EventRouter.fireNextFrame(RoutedEvent.MapLoadedAfterStage);

                StageController.ClearStage();
            }
        }

        public override void DeactivateState()
        {
            Debug.Log("GlobalStateMap.DeactivateState");

            base.DeactivateState();

            FinishStateDeactivation();
        }
    }
