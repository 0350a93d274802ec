/*
 * Combines several EventDecoratorBase events into one: onAllEventsHappens is raised when every
 * registered event reports EventWasRaised and its Count has reached the needed count. Each
 * notification from any registered event rechecks all of them, and StartWaiting resubscribes and
 * checks at once so events raised earlier still count.
 */
using System.Collections.Generic;
using UnityEngine;

public class EventsWaiter
{
    /// <summary>
    /// Maps each watched event to the count it must reach.
    /// </summary>
    Dictionary<EventDecoratorBase, int> events = new Dictionary<EventDecoratorBase, int>();

	public EventsWaiter()
	{
        onAllEventsHappens = new EventDecoratorBase(this);
	}

    public EventDecoratorBase onAllEventsHappens { get; private set; }

    /// <summary>
    /// Subscribes at once; adding an event that is already present is ignored, keeping its first
    /// needCount.
    /// </summary>
    public void AddEvent(EventDecoratorBase eventToListen, int needCount = 1)
    {
        if(eventToListen == null)
        {
			Debug.LogError("eventToListen is null!");
			return;
        }

        if (!events.ContainsKey(eventToListen))
        {
            eventToListen.onEventHappen += OnEventToListenHappens;
            events.Add(eventToListen, needCount);
        }
    }

    private void OnEventToListenHappens()
    {
        TryToRaiseEvent();
    }

    private void TryToRaiseEvent()
    {
        if(AreAllEventsHappen())
        {
            onAllEventsHappens.RaiseEvent(this);
        }
    }

    /// <summary>
    /// With no events registered this returns true, so a check raises the combined event straight
    /// away.
    /// </summary>
    private bool AreAllEventsHappen()
    {
        foreach(EventDecoratorBase checkedEvent in events.Keys)
        {
            if(!IsRaised(checkedEvent))
            {
                return false;
            }

            if(!IsRightCount(checkedEvent))
            {
                return false;
            }
        }

        return true;
    }

    private bool IsRaised(EventDecoratorBase checkedEvent)
    {
        return checkedEvent.EventWasRaised;
    }

    private bool IsRightCount(EventDecoratorBase checkedEvent)
    {
        // For example, needCount 3 fails at Count 2 and passes at Count 3 or more.
        return events[checkedEvent] <= checkedEvent.Count;
    }

    public void StopWaiting()
    {
        // Unsubscribes but keeps the entries, so StartWaiting can resubscribe them.
        foreach(var item in events)
        {
            item.Key.onEventHappen -= OnEventToListenHappens;
        }
    }

    public void Clear()
    {
        StopWaiting();
        events.Clear();
    }

    public void StartWaiting()
    {
        // Unsubscribing first keeps the handler from being attached twice, since AddEvent has
        // already subscribed it.
        StopWaiting();

        // subscribe for all events
        foreach (var item in events)
        {
            item.Key.onEventHappen += OnEventToListenHappens;
        }

        // let's react immideately if there was previously raised event
		TryToRaiseEvent();
    }

    public void CheckEventsToProcess()
    {
        TryToRaiseEvent();
    }
}
