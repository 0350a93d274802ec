/*
 * Builds a portal from two pooled copies of one part prefab, an entrance and an exit. Each copy
 * gets a reference back to the portal, its role, the push offset, and its own position and angle
 * from the entity. Parts are created once and kept on later setups, UnInit and ReInit are
 * forwarded to both, and the template is hidden afterwards.
 */
using UnityEngine;

public class BasePortalObject : BaseGameObject<GameEntities.PortalObjectEntity> {

    public enum EPortalPartType { ENTRANCE, EXIT }

    public GameObject portalPart_GO;
    /// <summary>
    /// Distance along the far part's up direction at which the gamer is placed; both parts receive
    /// it.
    /// </summary>
    public float forceOffset = 0.0f;

    BasePortalPart entrance;
    BasePortalPart exit;

    public BasePortalPart GetEnterance()
    {
        return entrance;
    }
    public BasePortalPart GetExit()
    {
        return exit;
    }

    public override void UnInit() {
        base.UnInit();

        if(entrance != null) {
            entrance.UnInit();
        }
        if(exit != null) {
            exit.UnInit();
        }
    }

    public override void SetupScript(GameEntities.PortalObjectEntity entity, Vector3 position, float angle) {
        base.SetupScript(entity, position, angle);
        
        SetupParts(entity);
    }

    void SetupParts(GameEntities.PortalObjectEntity entity) {
        if(portalPart_GO == null) {
            Debug.LogError(string.Format("portalPart_GO == null! Portal with id = {0} can't be created!", entity.Id));
            return;
        }

        // Existing parts are kept as they are, so a repeated SetupScript does not move them or
        // reapply their entity data.
        if(entrance == null) {
            GameObject enterance_GO = PoolController.GetInstance(portalPart_GO.gameObject);
            if(enterance_GO != null) {
                entrance = enterance_GO.GetComponent<BasePortalPart>();
                entrance.SetupPortal(this, EPortalPartType.ENTRANCE, forceOffset);
                entrance.SetupScript(entity, entity.EntrancePosition.GetPosition(), entity.EntranceAngle);
            } else {
                Debug.LogError("Can't create ENTERENCE of portal id = " + entity.Id);
            }
        }

        if(exit == null) {
            GameObject exit_GO = PoolController.GetInstance(portalPart_GO.gameObject);
            if(exit_GO != null) {
                exit = exit_GO.GetComponent<BasePortalPart>();
                exit.SetupPortal(this, EPortalPartType.EXIT, forceOffset);
                exit.SetupScript(entity, entity.ExitPosition.GetPosition(), entity.ExitAngle);
            } else {
                Debug.LogError("Can't create EXIT of portal id = " + entity.Id);
            }
        }

        // The template is hidden after both copies are taken, even when a copy could not be made.
        portalPart_GO.SetActive(false);
    }

    public override void ReInit() {
        base.ReInit();

        ReInitParts();
    }

    void ReInitParts() {
        if(entrance != null) {
            entrance.ReInit();
        }
        if(exit != null) {
            exit.ReInit();
        }
    }

}
