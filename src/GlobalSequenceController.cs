/*
 * Drives the game's top-level state machine: it builds one instance of each global state, keyed by
 * id, and switches between them on request. SetNewState stores the target in newStateToSet and
 * either switches at once or after a locked transient fade that first hides all windows. A switch
 * asks the current state to deactivate and waits for its onStateDeactivated event before
 * activating the target, so deactivation may finish later than the request. Callers learn of each
 * switch through OnStateActivated, and previousStateId holds the id of the state that was left.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class GlobalSequenceController : MonoBehaviour {

	public static System.Action<GlobalSequence.GlobalStateIds> OnStateActivated = null;
	/// <summary>
	/// One instance per state id; a later state with the same id would overwrite an earlier one.
	/// </summary>
	private static Dictionary<GlobalSequence.GlobalStateIds, GlobalState> globalStatesDictionary = new Dictionary<GlobalSequence.GlobalStateIds, GlobalState>();

	public delegate void GlobalSequenceControllerEvent();
	public static event GlobalSequenceControllerEvent onGlobalSequenceCreated = null;

	private static GlobalSequence.GlobalStateIds _prevStateId = GlobalSequence.GlobalStateIds.NONE;
	public static GlobalSequence.GlobalStateIds previousStateId {
		get {
			return _prevStateId;
		}
	}

	public static GlobalState currentState {get; private set;}
	public static bool initialized {get; private set;}

	/// <summary>
	/// Single pending-target slot: a second SetNewState before the old state finishes deactivating
	/// overwrites it, so the later request is the one activated.
	/// </summary>
	private static GlobalState newStateToSet = null;

	void Awake () {
		initialized = false;
		DontDestroyOnLoad(this);
		// States are created in Awake so the dictionary is filled before Start requests PRELOADER.
		CreateGlobalStates();
	}

	void Start () {
		// currentState is still null here, so the PRELOADER branch in SetNewState activates
		// without a fade and without any deactivation.
		SetNewState(GlobalSequence.GlobalStateIds.PRELOADER);
	}

	void OnApplicationQuit() {
		// Session statistics are closed before OnAppQuit listeners run.
		GamerController.gamer.GamerStatistic.EndSession();
		if(OnAppQuit != null)
		{
			OnAppQuit();
		}
	}
	
	private void CreateGlobalStates() {
		GlobalState globalStateNone = new GlobalStateNone();
		globalStatesDictionary[globalStateNone.id] = globalStateNone;

		GlobalState globalStatePreloader = new GlobalStatePreloader();
		globalStatesDictionary [globalStatePreloader.id] = globalStatePreloader;
		
		GlobalState globalStateMenu = new GlobalStateMenu();
		globalStatesDictionary [globalStateMenu.id] = globalStateMenu;
		
		GlobalState globalStateMap = new GlobalStateMap();
		globalStatesDictionary [globalStateMap.id] = globalStateMap;
		
		GlobalState globalStateStage = new GlobalStateStage();
		globalStatesDictionary [globalStateStage.id] = globalStateStage;

		GlobalState globalStateLoading = new GlobalStateLoading();
		globalStatesDictionary[globalStateLoading.id] = globalStateLoading;

        GlobalState globalStateTiters = new GlobalStateTiters();
        globalStatesDictionary[globalStateTiters.id] = globalStateTiters;

        // Handlers of this event run while initialized is still false.
        if (onGlobalSequenceCreated != null){
			onGlobalSequenceCreated();
		}
		initialized = true;
	}

    public static System.Action OnAppQuit;

	
	public static GlobalState GetGlobalStateById(GlobalSequence.GlobalStateIds globalStateId) {
		if (globalStatesDictionary.ContainsKey (globalStateId)) {
			return globalStatesDictionary [globalStateId];
		} else {
			Debug.LogError("GlobalSequenceController.GetGlobalState cant find state by id = " + globalStateId.ToString());
			return null;
		}
	}

	public static bool IsActive(GlobalSequence.GlobalStateIds state)
	{
		// True only once the state has finished activating, not while its status is ACTIVATING.
		return currentState.id == state && currentState.status == GlobalSequence.ActiveStatus.ACTIVE;
	}
	
	// method called from other classes for the change state
	public static void SetNewState(GlobalSequence.GlobalStateIds newGlobalStateId) {
		// Requests made during a running transient are dropped, not queued.
		if (TransientController.IsActive) {
            return;
        }
		
		GlobalState newState = GetGlobalStateById (newGlobalStateId);
		
		if (newState == null) {
			Debug.LogError("newStateToSet = null " + Environment.StackTrace);
			return;
		}
		if (newState == currentState) {
            Debug.LogError("newStateToSet == currentState == " + currentState.ToString() + " " + Environment.StackTrace); return;
		}
		newStateToSet = newState;
		
		// PRELOADER, LOADING, and MENU reached from LOADING switch at once; every other change
		// waits for the fade-in callback.
		if (newGlobalStateId == GlobalSequence.GlobalStateIds.PRELOADER ||
		    newGlobalStateId == GlobalSequence.GlobalStateIds.LOADING ||
		    (newGlobalStateId == GlobalSequence.GlobalStateIds.MENU && currentState.id == GlobalSequence.GlobalStateIds.LOADING))
		{
			ActivateNextState();
		}
		else
		{
			// CHANGE OF STATE opacity in {lock=true}
			System.Action TransientInAction = new System.Action(() =>
			                                                             {
				BaseWindowV4.HideAll ();
				ActivateNextState();
					
			});
			TransientController.TransientIn(TransientController.TRANSIENT_TIME,true,TransientInAction);
        }

    }

	
	// do anctions while activating
	private static void ActivateNextState() {
		if (currentState != null) {
			DeactivateCurrentState();
        }
		else {
			ActivateNewState();
		}
	}
	
	// start deactivation last state
	private static void DeactivateCurrentState() 
	{
		// Subscribing before calling DeactivateState matters because a state may fire
		// onStateDeactivated synchronously inside that call.
		currentState.onStateDeactivated += ActivateNewState;
		currentState.DeactivateState();
	}
	
	// start activation of the new state
	// called after deactivation of the last state
	private static void ActivateNewState() 
	{
		if (currentState != null)
		{
			// Unsubscribe so this state's next deactivation does not trigger another switch.
			currentState.onStateDeactivated -= ActivateNewState;
			_prevStateId = currentState.id;
		}
        else {
			_prevStateId = GlobalSequence.GlobalStateIds.NONE; 
		}

        if (newStateToSet != null)
        {
            currentState = newStateToSet;
            currentState.ActivateState();

            newStateToSet = null;

            if (OnStateActivated != null)
            {
                // Fired right after ActivateState starts, so the new state may still be
                // ACTIVATING.
                OnStateActivated(currentState.id);
            }
        }
    }
}
