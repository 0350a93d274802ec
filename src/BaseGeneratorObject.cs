/*
 * Spawns pooled items at the object's stage position on a repeating timer and retires them after a
 * lifetime. CreateNewItem reschedules itself, picks a random prefab, tilts the item randomly
 * within plus or minus scatterAngle and records its creation time. FixedUpdate compares those
 * times with lifeTime and sends expired items to the fade-out path. SetupScript, ReInit and global
 * enable changes cancel and restart the timer, and UnInit cancels it. A global disable freezes
 * each live item's rigidbody and saves its spin so that enabling again can restore it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class BaseGeneratorObject : BaseGameObject<GameEntities.GeneratorObjectEntity> {
    
    /// <summary>
    /// Maps each live item to the Time.time when it was created; once an item is removed from this
    /// map, FixedUpdate no longer checks its lifetime.
    /// </summary>
    private Dictionary<BaseGeneratorPart, float> instantiatedItems = new Dictionary<BaseGeneratorPart, float>();
    private float scatterAngle = 0;
    private float scatterInterval = 0;
    private float lifeTime = 0;
    private string[] prefabsName = null;

    public override void SetupScript(GameEntities.GeneratorObjectEntity entity, Vector3 position, float angle) {
        base.SetupScript(entity, position, angle);
        this.scatterAngle = entity.ScatterAngle;
        this.scatterInterval = entity.ScatterInterval;
        this.lifeTime = entity.LifeTime;
        this.prefabsName = entity.Prefabs;

        // Clearing drops tracked items without releasing them to the pool; DestroyAllItems, called
        // from ReInit, is the path that releases them.
        instantiatedItems.Clear();

        // The first item appears after one scatterInterval, not at once.
        TimeCheckController.RunCallbackWithDelay(CreateNewItem, scatterInterval);
    }

    void FixedUpdate() {
        // Keys are copied to a list because DestroyItemWithAnimation removes entries from the
        // dictionary while this loop runs.
        List<BaseGeneratorPart> parts = instantiatedItems.Keys.ToList();
        for(int index = 0; index < instantiatedItems.Count; ++index) {
            if(parts[index] != null) {
                BaseGeneratorPart part = parts[index];
                float timeCreated = instantiatedItems[part];
                // Example: with lifeTime 5, an item created at 10 s starts fading on the first
                // physics step after 15 s.
                if(Time.time - timeCreated > lifeTime) {
                    DestroyItemWithAnimation(part);
                }
            }
        }
    }

    void DestroyAllItems() {
        List<BaseGeneratorPart> parts = instantiatedItems.Keys.ToList();
        for(int index = 0; index < parts.Count; ++index) {
            DestroyItem(parts[index]);
        }
    }

    /// <summary>
    /// Releases the item to the pool at once, with no fade.
    /// </summary>
    void DestroyItem(BaseGeneratorPart item) {
        if(item == null) {
            return;
        }

        // The membership check stops an item that is no longer tracked, such as one already
        // fading, from being released again.
        if(instantiatedItems.ContainsKey(item)) {
            PoolController.Release(item.gameObject);
            instantiatedItems.Remove(item);
        }
    }

    protected override void OnGlobalEnabledChanged(bool newValue) {
        base.OnGlobalEnabledChanged(newValue);

        // The pending timer is removed before any new one is scheduled, so repeated toggles never
        // stack timers, and after a disable none is left.
        TimeCheckController.RemoveDelayCallback(CreateNewItem);

        if(newValue) {
            TimeCheckController.RunCallbackWithDelay(CreateNewItem, scatterInterval);
        }

        List<BaseGeneratorPart> parts = instantiatedItems.Keys.ToList();
        for(int index = 0; index < parts.Count; ++index) {
            BaseGeneratorPart part = parts[index];

            if(part != null) {
                if(newValue) {
                    // Angular velocity is read before the body turns kinematic and is written back
                    // after it turns dynamic, so a spinning item resumes its spin after a pause.
                    part.rigidbody.isKinematic = false;
                    part.rigidbody.angularVelocity = part.prevAngularVelocity;
                } else {
                    part.prevAngularVelocity = part.rigidbody.angularVelocity;
                    part.rigidbody.isKinematic = true;
                }
            }
        }
    }

    void DestroyItemWithAnimation(BaseGeneratorPart item) {
        if(item == null) {
            return;
        }

        // The item leaves the map at once while it runs its own fade and pool release, so
        // FixedUpdate cannot trigger its fade a second time.
        if(instantiatedItems.ContainsKey(item)) {
            item.DestroyWithAnimation();
            instantiatedItems.Remove(item);
        }
    }

    public override void UnInit() {
        base.UnInit();

        TimeCheckController.RemoveDelayCallback(CreateNewItem);
    }

    public override void ReInit() {
        base.ReInit();

        // Every current item is released at once, and the timer restarts from zero.
        DestroyAllItems();
        TimeCheckController.RemoveDelayCallback(CreateNewItem);
        TimeCheckController.RunCallbackWithDelay(CreateNewItem, scatterInterval);
    }

    void CreateNewItem() {
        // Rescheduling comes before every early return, so a skipped spawn (inactive stage, empty
        // prefab list, empty name or failed load) still keeps the generator ticking.
        TimeCheckController.RemoveDelayCallback(CreateNewItem);
        TimeCheckController.RunCallbackWithDelay(CreateNewItem, scatterInterval);

        if(!StageController.IsActivated) {
            return;
        }

        if(prefabsName.Length == 0) {
            return;
        }
        //getting random prebafName
        int prefabIndex = Random.Range(0, prefabsName.Length);
        // Random.Range with int bounds excludes the maximum, so with three names the index is 0, 1
        // or 2.
        string prefabName = prefabsName[prefabIndex];

        if(string.IsNullOrEmpty(prefabName)) {
            return;
        }

        GameObject prefab = AssetController.Load(prefabName);
        if(prefab == null) {
            Debug.LogError(string.Format("BaseGeneratorObject.CreateNewItem newItem is null in prefabName = {0} for GameEntities.GeneratorObjectEntity id = {1}", prefabName, entity.Id));
            return;
        }

        GameObject itemGO = PoolController.GetInstance(prefab);
        // The item is parented to the generator's parent, not to the generator, and placed from
        // the stored position rather than from the generator's transform.
        itemGO.transform.parent = transform.parent;
        itemGO.transform.localPosition = Stage2DController.ConvertPhotoshopToScene(position);
        // The float Random.Range includes both ends: a scatterAngle of 30 gives a Z angle anywhere
        // from -30 to 30 degrees.
        itemGO.transform.eulerAngles = new Vector3(0, 0, Random.Range(-scatterAngle, scatterAngle));
        itemGO.transform.localScale = Stage2DController.LocalScale;

        BaseGeneratorPart part = itemGO.GetComponent<BaseGeneratorPart>();
        if(part == null) {
            // A prefab without this script gets one added; its RequireComponent attribute also
            // adds a SpriteRenderer if the prefab has none.
            part = itemGO.AddComponent<BaseGeneratorPart>();
        }

        if(part == null) {
            PoolController.Release(itemGO);

            Debug.LogError("BaseGeneratorObject.CreateNewItem item instantiated by prefabName = " + prefabName + ", but prefab don't contains SpriteRenderer or other needed scripts");
            return;
        }
        // Passing the entity gives the part the fade length it uses when it is retired.
        part.SetupScript(entity);

        instantiatedItems.Add(part, Time.time);

        Debug.LogWarning("BaseGeneratorObject.CreateNewItem new item instantiated by prefabName = " + prefabName);
    }
}
