/*
 * Keeps a hinged child part fixed in place and pauses its physics along with the global enable
 * flag. SetupScript sets up the child and caches its local position, and FixedUpdate restores that
 * position whenever physics moves it, so the part can rotate but not drift. A global disable saves
 * the part's spin and makes it kinematic; enabling again restores both.
 */
using UnityEngine;

public class BaseHingeObject : BaseGameObject<GameEntities.HingeObjectEntity> {
    public BaseHingePart hinge_GO;
    Vector3 prevAngularVelocity = new Vector3();
    Vector3 cachedLocalPosition = Vector3.zero;

    public override void SetupScript(GameEntities.HingeObjectEntity entity, Vector3 position, float angle) {
        // Without the part, the base setup is skipped as well, so the object stays unconfigured.
        if(hinge_GO == null) {
            Debug.LogError(string.Format("BaseHingeObject id = {0} don't have hinge_GO script!!!", entity.Id));
            return;
        }

        base.SetupScript(entity, position, angle);
        hinge_GO.SetupScript(this, entity, position, angle);

        cachedLocalPosition = hinge_GO.transform.localPosition;
    }

    void FixedUpdate() {
        if(hinge_GO != null) {
            // Vector3.Equals compares exactly, so any drift at all triggers a reset.
            if(!hinge_GO.transform.localPosition.Equals(cachedLocalPosition)) {
                hinge_GO.transform.localPosition = cachedLocalPosition;
            }
        }
    }

    public override void ReInit() {
        base.ReInit();

        hinge_GO.ReInit();
    }

    protected override void OnGlobalEnabledChanged(bool newValue) {
        base.OnGlobalEnabledChanged(newValue);

        if(!hinge_GO) {
            return;
        }

        hinge_GO.enabled = newValue;
        if(newValue) {
            hinge_GO.rigidbody.isKinematic = false;
            hinge_GO.rigidbody.angularVelocity = prevAngularVelocity;
        } else {
            // The spin is saved before the body turns kinematic so that it can be written back
            // when physics resumes.
            prevAngularVelocity = hinge_GO.rigidbody.angularVelocity;
            hinge_GO.rigidbody.isKinematic = true;
        }
    }
}
