/*
 * Holds one stage's data and builds its scene: it wraps a StageEntity, spawns the background and
 * the stage objects from pooled prefabs, and tracks each spawned object per kind in dictionaries
 * keyed by its GameObject. Callers chain LoadGamer, LoadGamerParameters and LoadStageObjects, each
 * of which returns this. LoadStageObjects runs ReInitObjects before ReInitBonusBasket because the
 * bonus pick needs the baskets already loaded. UnInit returns the tracked objects to the pool, and
 * UnInitBackground destroys the background. The read-only properties fall back to defaults (0,
 * empty, null or 1) when the stage entity is null, and the yummy counts come from the tracked
 * usable objects.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using System;

using static GameEntities;

using Object = UnityEngine.Object;

/// <summary>
/// Класс, который хранит в себе все данные по уровню.
/// </summary>
public class StageParameters{

    /// <summary>
    /// Stays null when the constructor gets null; most properties check for that, but ReInitObjects
    /// reads BackgroundId from it without a check.
    /// </summary>
    private StageEntity stageEntity;
    private BaseBackgroundObject background;
    /// <summary>
    /// Filled once in the constructor; ReInitObjects walks this list again on every reload.
    /// </summary>
    private List<StageObjectEntity> stageObjectsEntities = new List<StageObjectEntity>();

    /// <summary>
    /// Each object kind has its own dictionary keyed by the pooled GameObject, so LoadObject can
    /// tell when the pool hands back an instance it already tracks. Barrier ids from three separate
    /// id ranges all land in barrierObjects.
    /// </summary>
    private Dictionary<GameObject, BaseUsableObject> usableObjects = new Dictionary<GameObject, BaseUsableObject>();
    private Dictionary<GameObject, BaseBarrierObject> barrierObjects = new Dictionary<GameObject, BaseBarrierObject>();
    private Dictionary<GameObject, BaseBasketObject> basketObjects = new Dictionary<GameObject, BaseBasketObject>();
    private Dictionary<GameObject, BaseHingeObject> hingeObjects = new Dictionary<GameObject, BaseHingeObject>();
    private Dictionary<GameObject, BasePortalObject> portalObjects = new Dictionary<GameObject, BasePortalObject>();
    private Dictionary<GameObject, BaseUniqueObject> uniqueObjects = new Dictionary<GameObject, BaseUniqueObject>();
    private Dictionary<GameObject, BaseTrampolineObject> trampolineObjects = new Dictionary<GameObject, BaseTrampolineObject>();
    private Dictionary<GameObject, BaseTutorialObject> tutorialTextObjects = new Dictionary<GameObject, BaseTutorialObject>();
    private Dictionary<GameObject, BaseGeneratorObject> generatorObjects = new Dictionary<GameObject, BaseGeneratorObject>();
    private Dictionary<GameObject, BaseBlinkObject> blinkObjects = new Dictionary<GameObject, BaseBlinkObject>();

    /// <summary>
    /// Null entries in StageObjects are dropped here, so ReInitObjects can read GameObjectEntityId
    /// without a null check.
    /// </summary>
    public StageParameters(StageEntity stageEntity){
        if (stageEntity != null){
            this.stageEntity = stageEntity;
            foreach (StageObjectEntity stageObjectEntity in stageEntity.StageObjects){
                if(stageObjectEntity!=null) stageObjectsEntities.Add(stageObjectEntity);
            }
        }
    }

    public BaseBackgroundObject Background{
        get{ return background;}
    }

    public long StageId{
        get { return (stageEntity != null) ? stageEntity.Id : 0; }
    }

    public string StageName{
        get { return (stageEntity != null) ? stageEntity.Name : string.Empty; }
    }

    public int StageNumber{
        get { return (stageEntity != null) ? stageEntity.Number : 0; }
    }

    public long ChapterId{
        get { return (stageEntity != null) ? stageEntity.ChapterId : 0; }
    }

    public List<PhraseObjectEntity> Dialogue{
        get { return (stageEntity != null) ? stageEntity.Dialogue : new List<PhraseObjectEntity>(); }
    }

    public bool HasDialogue {
        get { return (stageEntity != null && stageEntity.HasDialogue); }
    }

    public bool HasCustomizes{
        get{
            // Counts the usable objects that carry a customize and checks them against the gamer's
            // opened customizes. The result is true while at least one is still closed: 3 with
            // customizes and 2 opened gives 3 - 2 = 1 > 0, so true.
            List<BaseUsableObject> withCustomizes = usableObjects.Values.ToList().FindAll(x => x.HasCustomizes);
            int countOpened = withCustomizes.Count(x=>GamerController.gamer.GamerCustomize.IsOpenedCustomize(x));
            return (withCustomizes.Count - countOpened > 0);
        }
    }

    public bool IsBonus {
        get { return (stageEntity != null && stageEntity.IsBonus); }
    }

    public int AttemptsCount {
        get {
            if (stageEntity != null) {
                // Returns -1 when the stage exists but has no goals, and 0 when there is no stage
                // entity at all, so callers can tell the two cases apart.
                return (stageEntity.GetGoals() != null) 
                    ? stageEntity.GetGoals().AttemptsCount
                    : -1;
            }

            return 0;
        }
    }

    public float GamerSize {
        // A zero or negative size from the entity falls back to 1; for example, 0 gives 1 and 1.5
        // stays 1.5.
        get { return (stageEntity != null && 0 < stageEntity.GamerSize) ? stageEntity.GamerSize : 1; }
    }

    public StageGoals Goals {
        get {
            if (stageEntity != null) {
                return stageEntity.GetGoals();
            }

            return null;
        }
    }

    public List<BaseUsableObject> TotalYummies{
        get{
            if (usableObjects != null) {
                // A yummy is a usable object with no skill, no customize and no toy flag. Objects
                // with any of these flags are excluded from all three yummy counters below.
                return usableObjects.Values.ToList().FindAll(x => x.HasSkill == false && x.HasCustomizes == false && x.IsToy == false);
            }

            return new List<BaseUsableObject>();
        }
    }

    public int TotalYummiesCount{
        get { return TotalYummies.Count; }
    }

    public int TotalYummiesLeft {
        // Counts the yummies whose IsUsed is still false, so the value drops as they are
        // collected.
        get { return TotalYummies.Count(x => x.IsUsed == false); }
    }

    public bool TotalYummiesAchievement {
        // Also true on a stage with no yummies, because 0 total leaves 0 left.
        get { return 0 == TotalYummiesLeft; }
    }

    public List<BaseBasketObject> Baskets{
        get { return basketObjects.Values.ToList(); }
    }

    public StageParameters LoadGamer(){
        // The gamer is instantiated directly rather than taken from the pool. The "(Clone)" suffix
        // that Unity appends is stripped so the object keeps the prefab's name.
        GameObject gamerObject = (GameObject) Object.Instantiate(AssetController.Load(StageController.GAMER_PREFAB_NAME));
        if (gamerObject != null) {
            gamerObject.name = gamerObject.name.Replace("(Clone)", string.Empty);
        }


        return this;
    }

    public StageParameters LoadGamerParameters(){
        // Goals is null when there is no stage entity; that null is passed on unchanged.
        GamerController.gamer.GamerParameters.SetStageGoals(Goals);
        GamerController.gamer.GamerStatistic.ClearStageCounters();
        return this;
    }

    public StageParameters LoadStageObjects(){
        // Baskets must exist before ReInitBonusBasket picks one, hence this order.
        ReInitObjects();
        ReInitBonusBasket();
        return this;
    }

    public void UnInit(){
        // Each tracked object is uninitialised and sent to the pool. The dictionaries keep their
        // entries, so a later LoadObject that gets the same GameObject back from the pool finds it
        // as a key.
        usableObjects.Values.ToList().ForEach(ReleaseToPool);
        basketObjects.Values.ToList().ForEach(ReleaseToPool);
        hingeObjects.Values.ToList().ForEach(ReleaseToPool);
        barrierObjects.Values.ToList().ForEach(ReleaseToPool);
        portalObjects.Values.ToList().ForEach(ReleaseToPool);
        uniqueObjects.Values.ToList().ForEach(ReleaseToPool);
        trampolineObjects.Values.ToList().ForEach(ReleaseToPool);
        tutorialTextObjects.Values.ToList().ForEach(ReleaseToPool);
        generatorObjects.Values.ToList().ForEach(ReleaseToPool);
        blinkObjects.Values.ToList().ForEach(ReleaseToPool);
    }

    public void UnInitBackground(){
        if (background != null){
            // The field is not reset. ReInitObjects tests background == null, and Unity's
            // overloaded equality reports a destroyed object as null once Destroy completes at the
            // end of the frame.
            Object.Destroy(background.gameObject);
        }
    }

    public void ReInitObjects(){
        if (background == null) {
            // The background is created only when none exists yet, so repeated ReInitObjects calls
            // keep the same background.
            BackgroundObjectEntity backgroundObjectEntity = GameDictionaries.GetBackgroundById(stageEntity.BackgroundId);
            if (backgroundObjectEntity != null) {
                GameObject backgroundObject = (GameObject)Object.Instantiate(AssetController.Load(backgroundObjectEntity.PrefabName), new Vector3(0f, -7.5f, 0f), Quaternion.identity);
                background = (backgroundObject != null) ? backgroundObject.GetComponent<BaseBackgroundObject>() : null;
            }
        }
        // All previously loaded objects go back to the pool before the stage objects are spawned
        // again.
        UnInit();
        foreach (StageObjectEntity stageObjectEntity in stageObjectsEntities) {
            long id = stageObjectEntity.GameObjectEntityId;
            // Each entity is routed by its id range. Both bounds are exclusive, so ids that are
            // exact multiples of 100000, ids of 0 or less, and ids of 1200000 or more match no
            // branch and are skipped. For example, 250000 satisfies 200000 < id < 300000 and loads
            // as a basket. Ranges never overlap, so at most one branch runs per entity.
            if ((0 < id) && (id < 100000)) {
                UsableObjectEntity entity = GameDictionaries.GetUsableObjectById(id);
                if (entity != null) {
                    Vector3 pos = stageObjectEntity.GetPosition();
                    float angle = stageObjectEntity.Rotation;
                    LoadObject(entity, usableObjects, pos, angle);
                }
            }
            // This range, 300000–400000 and 400000–500000 all resolve through GetBarrierObjectById
            // into barrierObjects.
            if ((100000 < id) && (id < 200000)) {
                BarrierObjectEntity entity = GameDictionaries.GetBarrierObjectById(id);
                if (entity != null) {
                    Vector3 pos = stageObjectEntity.GetPosition();
                    float angle = stageObjectEntity.Rotation;
                    LoadObject(entity, barrierObjects, pos, angle);
                }
            }
            if ((200000 < id) && (id < 300000)) {
                BasketObjectEntity entity = GameDictionaries.GetBasketObjectById(id);
                if (entity != null) {
                    Vector3 pos = stageObjectEntity.GetPosition();
                    float angle = stageObjectEntity.Rotation;
                    LoadObject(entity, basketObjects, pos, angle);
                }
            }
            if ((300000 < id) && (id < 400000)) {
                BarrierObjectEntity entity = GameDictionaries.GetBarrierObjectById(id);
                if (entity != null) {
                    Vector3 pos = stageObjectEntity.GetPosition();
                    float angle = stageObjectEntity.Rotation;
                    LoadObject(entity, barrierObjects, pos, angle);
                }
            }
            if ((400000 < id) && (id < 500000)) {
                BarrierObjectEntity entity = GameDictionaries.GetBarrierObjectById(id);
                if (entity != null) {
                    Vector3 pos = stageObjectEntity.GetPosition();
                    float angle = stageObjectEntity.Rotation;
                    LoadObject(entity, barrierObjects, pos, angle);
                }
            }
            if ((500000 < id) && (id < 600000)) {
                HingeObjectEntity entity = GameDictionaries.GetHingeObjectById(id);
                if (entity != null) {
                    Vector3 pos = stageObjectEntity.GetPosition();
                    float angle = stageObjectEntity.Rotation;
                    LoadObject(entity, hingeObjects, pos, angle);
                }
            }
            if ((600000 < id) && (id < 700000)) {
                PortalObjectEntity entity = GameDictionaries.GetPortalObjectById(id);
                if (entity != null) {
                    Vector3 pos = stageObjectEntity.GetPosition();
                    float angle = stageObjectEntity.Rotation;
                    LoadObject(entity, portalObjects, pos, angle);
                }
            }
            if ((700000 < id) && (id < 800000)) {
                TrampolineObjectEntity entity = GameDictionaries.GetTrampolineObjectById(id);
                if (entity != null) {
                    Vector3 pos = stageObjectEntity.GetPosition();
                    float angle = stageObjectEntity.Rotation;
                    LoadObject(entity, trampolineObjects, pos, angle);
                }
            }
            if ((800000 < id) && (id < 900000)) {
                TutorialObjectEntity entity = GameDictionaries.GetTutorialTextObjectById(id);
                if (entity != null) {
                    Vector3 pos = stageObjectEntity.GetPosition();
                    float angle = stageObjectEntity.Rotation;
                    LoadObject(entity, tutorialTextObjects, pos, angle);
                }
            }
            if ((900000 < id) && (id < 1000000)) {
                UniqueObjectEntity entity = GameDictionaries.GetUniqueObjectEntity(id);
                if (entity != null) {
                    Vector3 pos = stageObjectEntity.GetPosition();
                    float angle = stageObjectEntity.Rotation;
                    LoadObject(entity, uniqueObjects, pos, angle);
                }
            }
            if ((1000000 < id) && (id < 1100000)) {
                GeneratorObjectEntity entity = GameDictionaries.GetGeneratorObjectEntity(id);
                if (entity != null) {
                    Vector3 pos = stageObjectEntity.GetPosition();
                    float angle = stageObjectEntity.Rotation;
                    LoadObject(entity, generatorObjects, pos, angle);
                }
            }
            if ((1100000 < id) && (id < 1200000))
            {
                BlinkObjectEntity entity = GameDictionaries.GetBlinkObjectEntity(id);
                if (entity != null) {
                    Vector3 pos = stageObjectEntity.GetPosition();
                    float angle = stageObjectEntity.Rotation;
                    LoadObject(entity, blinkObjects, pos, angle);
                }
            }
        }
    }

    /// <summary>
    /// Выгрузить объекта в пулл
    /// </summary>
    private void ReleaseToPool<T>(BaseGameObject<T> obj) where T : GameObjectEntity{
        // The script is uninitialised before its GameObject goes back to the pool.
        obj.UnInit();
        PoolController.Release(obj.gameObject);
    }

    public void ReInitBonusBasket(){
        List<BaseBasketObject> baskets = basketObjects.Values.ToList();
        // Index of the first basket currently flagged as bonus, or -1 if none is flagged.
        int lastBonusIndex = -1;
        for (int i = 0; i < baskets.Count; i++){
            if (baskets[i].IsBonus){
                lastBonusIndex = i;
                break;
            }
        }

        // The int overload of Random.Range excludes its upper bound, so the roll lies in
        // 0..Count-1 whenever there is at least one basket.
        int newBonusIndex = Mathf.Clamp(UnityEngine.Random.Range(0, baskets.Count), 0, baskets.Count - 1);
        // With more than one basket, the roll repeats until it differs from the previous bonus
        // index, so the bonus moves on each reload. For example, with 3 baskets and the bonus at
        // 1, only 0 or 2 is accepted. With one basket the same basket stays the bonus, and with -1
        // any roll is accepted.
        if (basketObjects.Count > 1){
            while (newBonusIndex == lastBonusIndex){
                newBonusIndex = Mathf.Clamp(UnityEngine.Random.Range(0, baskets.Count), 0, baskets.Count - 1);
            }
        }

        for (int i = 0; i < baskets.Count; i++){
            if (baskets[i] == null){
                continue;
            }

            // Every basket is set explicitly, which clears the old flag and leaves exactly one
            // bonus.
            baskets[i].SetBonus(i == newBonusIndex);
        }
    }

    /// <summary>
    /// Загружает объект на уровень из Dictinary
    /// </summary>
    /// <param name="dictionary">Словарь в котором будет сохранен загруженный объект</param>
    /// <param name="pos">Позиция</param>
    /// <param name="angle">Угол поворота</param>
    /// <typeparam name="ENTITY_TYPE">GameEntities</typeparam>
    /// <typeparam name="GO_TYPE">Класс объекта сцены</typeparam>
    private void LoadObject<ENTITY_TYPE, GO_TYPE>(ENTITY_TYPE entity, Dictionary<GameObject, GO_TYPE> dictionary, Vector3 pos, float angle) where ENTITY_TYPE : GameObjectEntity where GO_TYPE : BaseGameObject<ENTITY_TYPE>{
        // The prefab is loaded by name, and the instance comes from the pool rather than from
        // Object.Instantiate.
        Object prefab = AssetController.Load(entity.PrefabName);
        GameObject gameObject = PoolController.GetInstance(prefab);
        if (gameObject != null){
            // Only untracked instances get a full SetupScript with this entity, position and
            // angle.
            if (dictionary.ContainsKey(gameObject) == false){
                try{
                    GO_TYPE script = gameObject.GetComponent<GO_TYPE>();
                    script.SetupScript(entity, pos, angle);
                    script.ReInit();
                    // The entry is added only after setup and ReInit succeed, so an instance that
                    // failed setup is not tracked.
                    dictionary.Add(gameObject, script);
                }
                catch (Exception ex){
                    Debug.LogError(string.Format(@"Can't setup script. Maybe script is missing? For GO_TYPE = {0}, ENTITY_TYPE = {1}, ENTITY_ID = {2}, STACK_TRACK = {3}", 
                        typeof(GO_TYPE), entity.GetType(), entity.Id, Environment.NewLine + ex.StackTrace));
                }
                
            }
            else{
                // An instance already tracked is only re-initialised; the entity, pos and angle
                // passed in this call are not applied to it.
                dictionary[gameObject].ReInit();
            }
        }
        else{
            // A null instance from the pool is logged and skipped, and the other objects continue
            // to load.
            Debug.LogError(string.Format(@"Trying to load prefab {0} failed. Prefab is null!", entity.PrefabName));
        }
    }
}
