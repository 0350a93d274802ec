/// <summary>
/// Wraps an event so that only its owner can raise it, counts the raises, and lets callers wait for
/// the first one. RaiseEvent compares sender to Owner and increments Count and AllTimeCount first,
/// so handlers already see EventWasRaised as true. It then invokes onCustomEvent, onEventHappen and
/// the pending run-once callbacks in that order, logging any handler exception instead of
/// rethrowing it. RunOnceAfterEvent either runs a callback at once or queues it until the next
/// raise, and after ResetEventCount it queues again.
/// </summary>
public class EventDecoratorBase {
    public delegate void VoidEventDelegate();

    protected VoidEventDelegate callbacksToRunOnce;

    public EventDecoratorBase() { }

    public EventDecoratorBase(object owner) => SetOwner(owner);

    public event VoidEventDelegate onCustomEvent;
    public event VoidEventDelegate onEventHappen;

    public int Count { get; protected set; }

    public int AllTimeCount { get; protected set; }

    public bool EventWasRaised => Count > 0;

    public object Owner { get; protected set; }

    public void ResetEventCount() => Count = 0;

    public void SetOwner(object owner) => Owner = owner;

    public virtual void RaiseEvent(object sender) {
        if (CanRaiseEvent(sender)) {
            IncrementCounters();
            RaiseCutomEvent();
            RaiseVoidEvent();
        }
    }

    protected void IncrementCounters() {
        Count++;
        AllTimeCount++;
    }

    protected virtual void RaiseCutomEvent() {
        if (onCustomEvent != null) {
            try {
                onCustomEvent.Invoke();
            }
            catch (System.Exception ex) {
                UnityEngine.Debug.LogError(
                    $"EventDecoratorBase.RaiseVoidEvent onCustomEvent error={ex.Message}, trace={ex.StackTrace}");
            }
        }
    }

    /// <summary>
    /// This is a reference comparison on object, so with no owner set only a null sender passes.
    /// </summary>
    protected bool CanRaiseEvent(object sender) => sender == Owner;

    protected void RaiseVoidEvent() {
        if (onEventHappen != null) {
            try {
                onEventHappen.Invoke();
            }
            catch (System.Exception ex) {
                UnityEngine.Debug.LogError(
                    $"EventDecoratorBase.RaiseVoidEvent onEventHappen error={ex.Message}, trace={ex.StackTrace}");
            }
        }

        if (callbacksToRunOnce != null) {
            try {
                callbacksToRunOnce.Invoke();
            }
            catch (System.Exception ex) {
                UnityEngine.Debug.LogError(
                    $"EventDecoratorBase.RaiseVoidEvent callbacksToRunOnce error={ex.Message}, trace={ex.StackTrace}");
            }

            // The list is cleared even after an exception, and a callback that throws skips the
            // callbacks chained after it.
            callbacksToRunOnce = null;
        }
    }

    public void ClearEvents(object ownerToCheck) {
        // Pending run-once callbacks are not cleared here, only the two public events.
        if (Owner == null || ownerToCheck == Owner) {
            onCustomEvent = null;
            onEventHappen = null;
        }
    }

    public void RunOnceAfterEvent(VoidEventDelegate callback) {
        if (EventWasRaised) {
            // This runs synchronously and outside any try, so an exception from the callback
            // reaches the caller.
            callback.Invoke();
        }
        else {
            callbacksToRunOnce += callback;
        }
    }
}
