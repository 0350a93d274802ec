/*
 * Base for behaviours attached to a game object that follow the global enable flag. SetupScript
 * stores the entity and target, ReInit subscribes to the global enable event, OnDestroy
 * unsubscribes, and isEnabled tracks the last value received.
 */
using UnityEngine;

public class BaseModificatorObject<T> : CachedBehaviour where T : GameEntities.ModificatorEntity {

    protected bool isEnabled = true;

    public T entity { get; private set; }
    public BaseGameObject attached { get; private set; }
    
    public virtual void SetupScript(T entity, BaseGameObject attached) {
        isEnabled = true;

        this.entity = entity;
        this.attached = attached;
        // A null entity is still stored; it is only logged here.
        if(entity == null) {
            Debug.LogError(string.Format("BaseModificatorObject.SetupScript entity is null for modificator = {0} prefabName = {1}", GetType(), transform.name));
        }
    }

    protected void SubscribeToEvents() {
        // Unsubscribing first leaves a single handler even when ReInit runs repeatedly, because
        // removing a delegate that isn't subscribed does nothing.
        UnsubscribeToEvents();
        GlobalSettingsController.OnGlobalEnabledChanged += OnGlobalEnabledChanged;
    }

    protected void UnsubscribeToEvents() {
        GlobalSettingsController.OnGlobalEnabledChanged -= OnGlobalEnabledChanged;
    }

    public virtual void ReInit() {
        SubscribeToEvents();
    }

    void OnDestroy() {
        UnsubscribeToEvents();
    }

    protected virtual void OnGlobalEnabledChanged(bool newValue) {
        isEnabled = newValue;
    }
}
