/*
 * One end of a portal. When the gamer enters this trigger and the part is not in use, a coroutine
 * freezes and hides the gamer, moves it to the opposite part offset along that part's up
 * direction, and marks both ends used. After the global waiting delay it restores the gamer and
 * pushes it out along the opposite part's up direction at no less than the minimum speed. The used
 * flags block a bounce straight back until the gamer leaves a trigger or a delayed callback clears
 * both flags.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class BasePortalPart : BaseGameObject<GameEntities.PortalObjectEntity> {

    /// <summary>
    /// Extra seconds beyond the waiting delay before both flags are cleared; with a 1 s waiting
    /// delay that is 4 s after entry.
    /// </summary>
    public const float PORTAL_REMOVE_USING_DELAY = 3.0f;

    private bool isUsed = false;

    [SerializeField]
    Animation partAnimation;

    BasePortalObject.EPortalPartType partType;
    BasePortalObject parentPortal;
    float forceOffset;
    
    public void SetupPortal(BasePortalObject parentPortal, BasePortalObject.EPortalPartType partType, float forceOffset) {
        this.parentPortal = parentPortal;
        // Parts are parented to the portal's parent, making them siblings of the portal rather
        // than its children.
        this.transform.parent = parentPortal.transform.parent;
        this.partType = partType;
        this.forceOffset = forceOffset;
    }

    void OnTriggerEnter(Collider col) {
        if(CheckCollisionWithGamer(col, false)) {
            if(!isUsed) {
                StartCoroutine(PortalCoroutine());

                // One callback is scheduled per entry, and it clears both ends whichever one was
                // entered.
                TimeCheckController.RunCallbackWithDelay(RemoveUsing, PORTAL_REMOVE_USING_DELAY + GameDictionaries.GlobalSettings.StagePortalWaitingDelay);
            }
        }
    }

    IEnumerator PortalCoroutine() {
        float minSpeed = GameDictionaries.GlobalSettings.StagePortalMinimumSpeed;
        float curSpeed = GamerController.gamer.GamerScript.Speed;
        // Speed is read before ResetVelocity clears it: a current speed of 3 with a minimum of 5
        // gives 5.
        float speed = System.Math.Max(curSpeed, minSpeed);
        GamerController.gamer.GamerScript.ResetVelocity();
        GamerController.gamer.GamerScript.SetCollidersEnabled(false);
        GamerController.gamer.GamerScript.SetFreeze(true);
        GamerController.gamer.GamerScript.SetVisibility(false);
        switch(partType) {
            case BasePortalObject.EPortalPartType.ENTRANCE:
                Transform exitTransform = parentPortal.GetExit().transform;
                GamerController.gamer.GamerScript.SetPosition(exitTransform.position + exitTransform.up * forceOffset);
                // Chained assignment marks this part and the far part as used, so the far trigger
                // ignores the gamer appearing in it.
                isUsed = parentPortal.GetExit().isUsed = true;
                break;
            case BasePortalObject.EPortalPartType.EXIT:
                Transform enteranceTransform = parentPortal.GetEnterance().transform;
                GamerController.gamer.GamerScript.SetPosition(enteranceTransform.position + enteranceTransform.up * forceOffset);
                isUsed = parentPortal.GetEnterance().isUsed = true;
                break;
        }

        PlayAnimation();

        SoundController.PlaySoundSingle("portal_in");

        yield return new WaitForSeconds(GameDictionaries.GlobalSettings.StagePortalWaitingDelay);
        //put character to portal exit and let it go
        GamerController.gamer.GamerScript.SetFreeze(false);
        GamerController.gamer.GamerScript.SetVisibility(true);
        GamerController.gamer.GamerScript.SetCollidersEnabled(true);

        switch(partType) {
            case BasePortalObject.EPortalPartType.ENTRANCE:
                Transform exitTransform = parentPortal.GetExit().transform;
                // The force has the captured speed as its magnitude and points along the exit's up
                // direction.
                GamerController.gamer.GamerScript.AddForce(exitTransform.up * speed);
                parentPortal.GetExit().PlayAnimation();
                break;
            case BasePortalObject.EPortalPartType.EXIT:
                Transform enteranceTransform = parentPortal.GetEnterance().transform;
                GamerController.gamer.GamerScript.AddForce(enteranceTransform.up * speed);
                parentPortal.GetEnterance().PlayAnimation();
                break;
        }

        SoundController.PlaySoundSingle("portal_out");

    }

    void RemoveUsing() {
        parentPortal.GetEnterance().isUsed = false;
        parentPortal.GetExit().isUsed = false;
    }

    void OnTriggerExit(Collider col) {
        if(CheckCollisionWithGamer(col, false)) {
            // Leaving this part's trigger clears only this part's flag.
            isUsed = false;
        }
    }

    public override void ReInit() {
        base.ReInit();

        // Stops any teleport coroutine that is running.
        isUsed = false;
        StopAllCoroutines();
    }

    public void PlayAnimation() {
        if(partAnimation != null) {
            partAnimation.Play();
        }
    }

    
}
