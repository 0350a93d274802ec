/*
 * The hinge part applies the entity's mass to its rigidbody and clears both its velocities each
 * time it is placed again.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(Rigidbody))]
public class BaseHingePart : BaseGameObjectPart<GameEntities.HingeObjectEntity> {

    public override void SetupScript(BaseGameObject<GameEntities.HingeObjectEntity> parent, GameEntities.HingeObjectEntity entity, Vector3 position, float angle) {
        base.SetupScript(parent, entity, position, angle);
        
        // A zero or negative mass falls back to 1.
        rigidbody.mass = entity.Mass > 0 ? entity.Mass : 1;
    }

    public override void ReInit() {
        base.ReInit();

        rigidbody.angularVelocity = Vector3.zero;
        rigidbody.velocity = Vector3.zero;
    }

}
