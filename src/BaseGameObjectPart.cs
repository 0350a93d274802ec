/*
 * Parts of a game object store their setup values in SetupScript and apply them in ReInit, so
 * SetupScript has to run first. A part with a parent snaps to the parent's origin with no rotation
 * and unit scale. A part without a parent is placed on the stage at its converted position, Z
 * angle and the stage scale.
 */
using UnityEngine;

public class BaseGameObjectPart<T> : BaseColliderObject where T : GameEntities.GameObjectEntity {

    protected T entity;
    protected Vector3 position;
    protected float angle;
    protected BaseGameObject<T> parent;

    public virtual void SetupScript(BaseGameObject<T> parent, T entity, Vector3 position, float angle) {
        this.entity = entity;
        this.position = position;
        this.angle = angle;
        this.parent = parent;
    }

    public override void ReInit() {
        base.ReInit();
        try {
            if (parent != null) {
                transform.parent = parent.transform;
                transform.localPosition = Vector3.zero;
                transform.localEulerAngles = Vector3.zero;
                transform.localScale = Vector3.one;
            } else {
                transform.parent = Stage2DController.StageTransform;
                transform.localPosition = Stage2DController.ConvertPhotoshopToScene(position);
                // The angle is set as a world rotation about Z, while position and scale are set
                // relative to the stage transform.
                transform.eulerAngles = new Vector3(0, 0, angle);
                transform.localScale = Stage2DController.LocalScale;
            }
        } catch(System.Exception e) {
            Debug.LogError(e);
        }
    }

}
