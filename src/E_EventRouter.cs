/*
 * Global event bus with one instance that survives scene loads. Listeners are kept per RoutedEvent
 * in an array of lists indexed by the enum's integer value, together with an owner object. fire
 * calls the listeners synchronously, while fireNextFrame queues events that Update delivers on a
 * later frame. About every tenth frame, listeners whose owner is null or a destroyed Unity object
 * are removed. The static methods forward to the instance, which logs an error when none exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EventRouter : MonoBehaviour
{
    bool LOG_ALL_EVENTS = false;

    /// <summary>
    /// Indexed by (int)RoutedEvent and sized by the number of enum values, so the enum's values
    /// must run from 0 to that count minus one.
    /// </summary>
    List<DelegateAndOwner>[] delegates;

    static EventRouter _instance = null;

    static EventRouter instance
    {
        get
        {
            if (_instance == null)
            {
                // The null is still returned, so the calling static method then throws a
                // NullReferenceException.
                Debug.LogError("EventRouter.instance == null!");
            }

            return _instance;
        }
    }

    public static void fire(RoutedEvent ev)
	{
        instance.fireInst(ev);
    }

    public static void fire(RoutedEvent ev, params object[] paramValues)
    {
        instance.fireInst(ev, paramValues);
    }

    public static void fireNextFrame(RoutedEvent ev)
    {
        instance.fireNextFrameInst(ev);
    }

    public static void fireNextFrame(RoutedEvent ev, params object[] paramValues)
    {
        instance.fireNextFrameInst(ev, paramValues);
    }

    public static void addListener(RoutedEvent ev, MWOEventDelegate del, object owner)
    {
        instance.addListenerInst(ev, del, owner);
    }

    public static void removeListener(RoutedEvent ev, MWOEventDelegate del)
    {
        instance.removeListenerInst(ev, del);
    }

    public static void removeListener(MWOEventDelegate del)
    {
        instance.removeListenerInst(del);
    }

    //events queued with fireNextFrame are delivered from Update
    List<SavedEvent> thisFrameSEvents = new List<SavedEvent>();
    List<SavedEvent> nextFrameSEvents = new List<SavedEvent>();

    void Awake()
    {
        _instance = this;
        // Keeps the router and its listener lists alive across scene loads.
        DontDestroyOnLoad(this);

        int evArrSize = Enum.GetValues(typeof(RoutedEvent)).Length;
        delegates = new List<DelegateAndOwner>[evArrSize];

        for (int i = 0; i < evArrSize; i++)
        {
            delegates[i] = new List<DelegateAndOwner>();
        }
    }

    void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }

        // After this, fireInst and listener methods on this object would fail, and _instance has
        // already been cleared.
        delegates = null;
    }

    void Update()
    {
        //fireNextFrame events: fire everything in the current queue, then swap the 2 queues

        while (thisFrameSEvents.Count > 0)
        {
            SavedEvent se = thisFrameSEvents[0];
            // Delivery goes through the static fire, so it reaches whichever router is current in
            // _instance.
            fire(se.ev, se.paramValues);
            thisFrameSEvents.Remove(se);
        }

        //now swap the stacks
        List<SavedEvent> tmp = thisFrameSEvents;
        // An event queued before this Update in a frame is delivered on the next frame's Update;
        // one queued after it waits two Updates, because it lands in the list that only becomes
        // current at the next swap.
        thisFrameSEvents = nextFrameSEvents;
        nextFrameSEvents = tmp;

        // Runs when the frame count is a multiple of 10.
        if (Time.frameCount % 10 == 0) //every 10 frames or so, not worth doing every frame
        {
            removeDeadCallbacks();
        }
    }

    public void SetLogAllEvents(bool value)
    {
        LOG_ALL_EVENTS = value;
    }

    void fireInst(RoutedEvent ev)
    {
        fireInst(ev, null);
    }

    void fireInst(RoutedEvent ev, params object[] paramValues)
    {
        List<DelegateAndOwner> delList = delegates[(int)ev];

        if (LOG_ALL_EVENTS)
        {
            Debug.Log("EventRouter: firing '" + ev + "' event. Params: "
            + Utils.ArrayToString(paramValues) + ". Listener count " + (delList == null ? 0 : delList.Count));
        }

        callDelegates(delList, ev, paramValues);
    }

    void fireNextFrameInst(RoutedEvent ev)
    {
        fireNextFrameInst(ev, null);
    }

    void fireNextFrameInst(RoutedEvent ev, params object[] paramValues)
    {
        //events fired on lastFrame go to the current queue, all others wait for the next one

        SavedEvent sev = new SavedEvent();
        sev.ev = ev;
        sev.paramValues = paramValues;

        int frame = Time.frameCount;
        // When lastFrame equals the current frame the event goes into the list the next Update
        // drains; otherwise it goes into the other list, which only becomes current after a swap.
        if (lastFrame == frame)
        {
            thisFrameSEvents.Add(sev);
        }
        else
        {
            nextFrameSEvents.Add(sev);
        }
    }

    void addListenerInst(RoutedEvent ev, MWOEventDelegate del, object owner)
    {
        if (del == null)
            return;

        if (owner == null)
        {
            // With the router as owner, the listener is never dropped by removeDeadCallbacks while
            // the router exists.
            owner = this; //debug help
        }

        int evArrIdx = (int)ev;
        List<DelegateAndOwner> delList = delegates[evArrIdx];

        // A second add of an equal delegate is ignored even with a different owner, so the first
        // owner stays in charge of its lifetime.
        if (!containsDelegate(del, delList))
        {
            delList.Add(new DelegateAndOwner(del, owner));
        }
    }

    void removeListenerInst(RoutedEvent ev, MWOEventDelegate del)
    {
        if (del == null)
            return;

        int evArrIdx = (int)ev;
        List<DelegateAndOwner> delList = delegates[evArrIdx];
        // Removes every entry for this delegate under the given event only.
        removeDelegate(del, delList);
    }

    void removeListenerInst(MWOEventDelegate del)
    {
        if (del == null)
            return;

        foreach (List<DelegateAndOwner> delList in delegates)
        {
            removeDelegate(del, delList);
        }
    }

    void callDelegates(List<DelegateAndOwner> delList, RoutedEvent ev, params object[] paramValues)
    {
        if (delList == null)
            return;

        // Iterates a snapshot, so listeners may add or remove listeners during dispatch; ones
        // added now are not called this time. One listener throwing is logged and the rest still
        // run.
        foreach (DelegateAndOwner eo in delList.ToArray())
        {
            try
            {
                eo.del(ev, paramValues);
            }
            catch (Exception e)
            {
                Debug.LogError(string.Format("Exception during delegate call of event {0} in owner {2}\n{1}",
                    ev, e.ToString(), eo.owner));
            }
        }
    }

    bool containsDelegate(MWOEventDelegate del, List<DelegateAndOwner> delList)
    {
        if (delList == null)
        {
            return false;
        }

        foreach (DelegateAndOwner eo in delList)
        {
            // Uses delegate equality, so two delegates made from the same method on the same
            // target count as the same listener.
            if (eo.del == del)
            {
                return true;
            }
        }

        return false;
    }

    void removeDelegate(MWOEventDelegate del, List<DelegateAndOwner> delList)
    {
        if (delList == null)
        {
            return;
        }

        delList.RemoveAll(x => x.del == del);
    }

    int lastFrame;

    void removeDeadCallbacks()
    {
        for (int i = 0; i < delegates.Length; i++)
        {
            // Any listener whose owner reads as null, or is a destroyed Unity object, is dropped
            // without notice.
            delegates[i].RemoveAll(x => x.owner == null || (x.owner is UnityEngine.Object && (UnityEngine.Object)x.owner == null));
        }
    }
}

/// <summary>
/// A value type, so the lists hold copies and an entry can only be replaced or removed, not changed
/// in place.
/// </summary>
public struct DelegateAndOwner
{
    public MWOEventDelegate del;
    public object owner;

    public DelegateAndOwner(MWOEventDelegate del, object owner)
    {
        this.del = del;
        this.owner = owner;
    }
}
