/*
 * Base for stage objects built from a game entity. The non-generic class stores the layout
 * position and angle. The generic class also keeps the entity and its id, looks up its movable and
 * rotatable modificator entities, sets up the modificator scripts found on the same object and
 * registers its colliders. ReInit places the object on the stage from the stored layout, resets
 * contacts and modificators, and subscribes to the global enabled switch that turns the component
 * on and off; UnInit and OnDestroy remove that subscription.
 */
using UnityEngine;

public abstract class BaseGameObject : BaseColliderObject
{
    public Vector3 position { get; protected set; }
    public float angle { get; protected set; }

    public void SetupScript(Vector3 position, float angle)
    {
        this.position = position;
        this.angle = angle;

        // Turns off the OnGUI layout pass for this behaviour.
        useGUILayout = false;
    }
}

public abstract class BaseGameObject<T> : BaseGameObject where T : GameEntities.GameObjectEntity 
{
    [SerializeField]
    private string eid;

    public long id { get; protected set; }
    public T entity { get; private set; }

    public GameEntities.MovableModificatorEntity movableModificator { get; private set; }
    public GameEntities.RotatableModificatorEntity rotatableModificator { get; private set; }

    public BaseMovableModificator movableScript { get; private set; }
    public BaseRotatableModificator rotatableScript { get; private set; }

    public virtual void SetupScript(T entity, Vector3 position, float angle)
    {
        SetupScript(position, angle);

        this.id = entity.Id;
        this.entity = entity;
        // Mirrors the id into the serialized field, where it shows in the inspector.
        this.eid = entity.Id.ToString();

        this.movableModificator = GameDictionaries.GetMovableModificatorById(entity.MovableModificatorId);
        this.rotatableModificator = GameDictionaries.GetRotatableModificatorById(entity.RotatableModificatorId);

        movableScript = GetComponent<BaseMovableModificator>();
        rotatableScript = GetComponent<BaseRotatableModificator>();       

        if (movableScript != null)
        {
            movableScript.SetupScript(movableModificator, this);
        }

        if (rotatableScript != null)
        {
            rotatableScript.SetupScript(rotatableModificator, this);
        }

        SetColliders();
    }

    private void OnDestroy()
    {
        UnsubscribeToEvents();
    }

    public virtual void UnInit()
    {
        UnsubscribeToEvents();
    }

    public override void ReInit()
    {
        // The stored position is converted by Stage2DController.ConvertPhotoshopToScene into the
        // stage's local space, and rotation is applied only around z.
        transform.parent = Stage2DController.StageTransform;
        transform.localPosition = Stage2DController.ConvertPhotoshopToScene(position);
        transform.eulerAngles = new Vector3(0f, 0f, angle);
        transform.localScale = Stage2DController.LocalScale;

        // The base ReInit clears collider contacts before the modificators restart.
        base.ReInit();

        if (movableScript != null)
        {
            movableScript.ReInit();
        }

        if (rotatableScript != null)
        {
            rotatableScript.ReInit();
        }

        // Subscribes after placement; SubscribeToEvents unsubscribes first, so repeated ReInit
        // calls keep a single handler.
        SubscribeToEvents();
    }

    protected override void OnCollisionEnterWithGamer(Collision collision, GamerScript gamerScript)
    {
        if (gamerScript == null) return;

        // At low quality, a pooled particle effect is spawned at the colliding object's position
        // and returned to the pool after the particle duration, or after 1 s if it has no particle
        // system.
        if (GamerController.gamer.GamerSettings.Quality == GamerSettings.GraphicQuality.LOW)
        {
            var prefab = AssetController.Load(WOOD_POOF_PREFAB_NAME) as GameObject;
            
            if (prefab != null)
            {
                var poof = PoolController.GetInstance(prefab, collision.transform.position, Quaternion.identity);
                if (poof != null)
                {
                    if (poof.particleSystem != null)
                    {
                        PoolController.ReleaseDelayed(poof, poof.particleSystem.duration);
                    }
                    else
                    {
                        PoolController.ReleaseDelayed(poof, 1f);
                    }
                }
            }
        }

        // The hit animation, sound and collision event follow only impacts faster than the global
        // minimum speed, while the push from the base class applies to every impact.
        if (gamerScript.Velocity3D.magnitude > GameDictionaries.GlobalSettings.StageGamerAnimationHitMinimalSpeed)
        {
            gamerScript.PlayHitAnimation();
            gamerScript.PlayCollisionSound();
            EventRouter.fire(RoutedEvent.StageGamerCollision, id);
        }

        base.OnCollisionEnterWithGamer(collision, gamerScript);
    }

    protected void SubscribeToEvents()
    {
        UnsubscribeToEvents();

        GlobalSettingsController.OnGlobalEnabledChanged += OnGlobalEnabledChanged;
    }

    protected void UnsubscribeToEvents()
    {
        GlobalSettingsController.OnGlobalEnabledChanged -= OnGlobalEnabledChanged;
    }

    protected virtual void OnGlobalEnabledChanged(bool newValue)
    {
        // While the component is disabled, Unity stops calling its update methods, such as
        // FixedUpdate in subclasses.
        enabled = newValue;
    }
}
