/// <summary>
/// Adds a typed payload to the owner-guarded event of EventDecoratorBase. RaiseEvent(sender,
/// parameter) checks the sender against Owner and bumps both counters. It then hands the parameter
/// to onCustomEvent, followed by the base onEventHappen handlers and any pending run-once
/// callbacks.
/// </summary>
public class EventDecorator<T> : EventDecoratorBase {
    public delegate void DParameterEvent(T parameter);

    public EventDecorator(object owner) => SetOwner(owner);

    public event DParameterEvent onCustomEvent;

    public override void RaiseEvent(object sender) {
        // The parameterless override still raises, but it logs an error on every call and sends
        // default(T), such as null for reference types or 0 for int.
        UnityEngine.Debug.LogError(
            $"EventDecorator Нежелательное использование метода! ");
        if (CanRaiseEvent(sender)) {
            IncrementCounters();
            RaiseCutomEvent(default);
            RaiseVoidEvent();
        }
    }

    public void RaiseEvent(object sender, T parameter) {
        if (CanRaiseEvent(sender)) {
            IncrementCounters();
            RaiseCutomEvent(parameter);
            RaiseVoidEvent();
        }
    }

    protected void RaiseCutomEvent(T parameter) {
        if (onCustomEvent != null) {
            try {
                onCustomEvent.Invoke(parameter);
            }
            catch (System.Exception ex) {
                // A handler exception is logged with its parameter instead of rethrown, so
                // RaiseVoidEvent still runs after it.
                UnityEngine.Debug.LogError(
                    $"EventDecoratorBase.RaiseVoidEvent onCustomEvent parameter={parameter}, error={ex.Message}, trace={ex.StackTrace}");
            }
        }
    }
}
