/*
 * Represents the empty global state. Activation marks it deactivatable at once and starts a waiter
 * with no events added, and deactivation finishes immediately without loading any scene.
 */
using UnityEngine;

    public class GlobalStateNone : GlobalState
    {
        private EventsWaiter joinToLoadingWaiter = new EventsWaiter();

        public GlobalStateNone()
        {
            _id = GlobalSequence.GlobalStateIds.NONE;
        }

        public override void ActivateState()
        {
            base.ActivateState();

            canBeDeactivated = true;

            joinToLoadingWaiter.StartWaiting();

            LoadVariableScene();
        }

        private void LoadVariableScene()
        {
            canBeDeactivated = true;
        }

        public override void DeactivateState()
        {
            Debug.Log("GlobalStateLoading.DeactivateState");

            base.DeactivateState();

            FinishStateDeactivation();
        }
    }
