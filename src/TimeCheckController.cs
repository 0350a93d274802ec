/*
 * Keeps one persistent component serving three static services: named timestamps, delayed
 * callbacks, and coroutine starts through the stored instance. Update polls the callback list
 * every frame and compares each entry's wake time with Time.realtimeSinceStartup. Because the
 * lists are static, entries can be added before the component exists, but they run only while it
 * is updating.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class TimeCheckController : MonoBehaviour {

	/// <summary>
	/// Maps each event name to the realtimeSinceStartup value from its latest SetEventTime call; a
	/// later call overwrites the earlier value.
	/// </summary>
	private static Dictionary<string, float> eventTiming = new Dictionary<string, float>();

	static TimeCheckController singleton;

	private static List<SimpleCallbackData> simpleCallbackList = new List<SimpleCallbackData>();

	//======================
	void Awake(){
		singleton = this;
		// Keeps the object alive across scene loads so pending callbacks and coroutines keep
		// running.
		DontDestroyOnLoad(this);
	}

	void Update(){
		if (simpleCallbackList.Count > 0) {
			// Walks backwards because a callback may add or remove entries. The i >= Count check
			// skips indices left beyond a list that shrank during a callback.
			for(int i = simpleCallbackList.Count - 1; i >= 0; i--) {
				if (i < 0) {
					break;
				}
				if (i >= simpleCallbackList.Count) {
					continue;
				}
				SimpleCallbackData cbData = simpleCallbackList[i];
				if (Time.realtimeSinceStartup >= cbData.timeToAwake){
					if (cbData.simpleCallback != null) {								
						try {
							// Exceptions are logged so that one failing callback cannot stop
							// the others; the entry is still removed.
							cbData.simpleCallback();
						}
						catch (Exception e){
							Debug.LogError(e.ToString());
						}
					}
					// Removes the entry by reference wherever it now sits, because a callback may
					// have shifted indices. Entries with a null callback are removed too.
					RemoveCallBackDataFromList(cbData);
				}
			}
		}
	}

	private void RemoveCallBackDataFromList(SimpleCallbackData cbDataToRemove){
		if (simpleCallbackList.Count > 0) {
			for (int i = simpleCallbackList.Count - 1; i >= 0; i--) {
				if (simpleCallbackList[i] == cbDataToRemove){
					simpleCallbackList.RemoveAt(i);
				}
			}
		}
	}

	public static void SetEventTime(string eventName){
		eventTiming [eventName] = Time.realtimeSinceStartup;
	}

	public static float GetTimeFromEvent(string eventName){
		if (eventTiming.ContainsKey(eventName)) {
			// Returns the seconds elapsed since the event was set, or -1 if it was never set.
			return Time.realtimeSinceStartup - eventTiming [eventName];
		} else {
			return -1;
		}
	}

	public static float GetEventTime(string eventName){
		if (eventTiming.ContainsKey (eventName)) {
			return eventTiming[eventName];
		} else {
			return -1;
		}
	}

	public static void CheckEventsDistance(string eventName1, string eventName2, float maxTimeDistance){
		if (GetEventTime(eventName1) < 0) {
		}
		
		if (GetEventTime(eventName2) < 0) {
		}
		
		float dist = GetEventTime(eventName2)- GetEventTime(eventName1);
		if (dist < maxTimeDistance) {
			return;
		} else {
			return;
		}
	}

	// delayed call  
	public static void RunActionWithDelay(System.Action action, float delayTime) {
		if (action != null) {
			// Wraps action.Invoke. Delegates built the same way from the same action are equal,
			// which is how RemoveDelayAction can find this entry later.
			SimpleCallbackData cbData = new SimpleCallbackData(action.Invoke, delayTime);
			simpleCallbackList.Add(cbData);
		}
	}

	public static void RunCallbackWithDelay(SimpleCallbackData.SimpleCallbackDelegate simpleCallback, float delayTime) {
		// A null callback is still queued and is dropped when it comes due.
		SimpleCallbackData cbData = new SimpleCallbackData(simpleCallback, delayTime);
		simpleCallbackList.Add(cbData);
	}

	public static void RemoveDelayAction(Action action) {
		if (action != null) {
			SimpleCallbackData.SimpleCallbackDelegate simpleCallback = action.Invoke;
			RemoveDelayCallback(simpleCallback);
		}
	}

	public static void RemoveDelayCallback(SimpleCallbackData.SimpleCallbackDelegate simpleCallback) {
		if (simpleCallbackList.Count > 0) {
			// Removes every matching entry, not just the first one.
			for(int i = simpleCallbackList.Count - 1; i >= 0; i--) {
				if (i < 0) {
					return;
				}
				if (simpleCallback == simpleCallbackList[i].simpleCallback) {
					if (simpleCallbackList.Count > 1) {
					simpleCallbackList.RemoveAt(i);
					} else {
						simpleCallbackList.Clear();
					}
				}
			}
		}
	}

	public static void RunCoroutine(IEnumerator coroutine){
		if (null == singleton) {
			return;
		}
		// Ignored when no component has run Awake.
		singleton.StartCoroutine(coroutine);
	}
}

public class SimpleCallbackData {
	public delegate void SimpleCallbackDelegate();
	public float timeToAwake;
	public SimpleCallbackDelegate simpleCallback;

	public SimpleCallbackData(SimpleCallbackDelegate _simpleCallback, float delayTime) {
		simpleCallback = _simpleCallback;
		float timeRef = Time.realtimeSinceStartup;
		// During the first 5 seconds of game time, if real time is ahead of Time.time, Time.time
		// is the base instead. Example: realtime 3.2, Time.time 1.0 and a delay of 2 give
		// timeToAwake 3.0.
		if ((Time.realtimeSinceStartup > Time.time)&&(Time.time < 5.0f)){
			timeRef = Time.time;
		}
		timeToAwake = timeRef + delayTime;
	}
}
