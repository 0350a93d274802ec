/*
 * Barrier that adds nothing to the shared entity setup, stage placement and collision push of its
 * base class.
 */
using UnityEngine;

public class BaseBarrierObject : BaseGameObject<GameEntities.BarrierObjectEntity>
{
    public override void SetupScript(GameEntities.BarrierObjectEntity entity, Vector3 position, float angle)
    {
        base.SetupScript(entity, position, angle);
    }
}
