/*
 * Drives one carousel cart: SetupScript hangs it under a socket and hinges it there, and
 * TryToOpen, called from the trigger, opens the doors and schedules TryClose through
 * TimeCheckController after the configured open time.
 */
using UnityEngine;

public class CaruselUniqueCart : CachedBehaviour {

    public GameObject triggerCollider;
    public AnimationBehaviour leftDoor;
    public AnimationBehaviour rightDoor;
    public Collider colliderDoor;

    public Rigidbody socketRigidbody;

    private readonly Vector3 socketLocalPosition = new Vector3(0, -0.81f, 0);

    private bool isCartOpened;
    private float cartOpenedTime = 1f;

    private bool isFirstTimeTriggered = true;

    public void SetupScript(CaruselUniqueObject carusel, GameObject socket, float cartOpenedTime)
    {
        // Places the cart 0.81 units below the socket, then connects the hinge on socketRigidbody
        // to the socket's rigidbody and moves that body onto the socket.
        transform.parent = socket.transform;
        transform.localPosition = socketLocalPosition;

        socketRigidbody.hingeJoint.connectedBody = socket.rigidbody;
        socketRigidbody.transform.position = socket.transform.position;
        this.cartOpenedTime = cartOpenedTime;
        isCartOpened = false;

        // Drops any close call still pending from an earlier use.
        TimeCheckController.RemoveDelayCallback(TryClose);
    }

    public void ReInit()
    {
        isFirstTimeTriggered = true;
    }

    public void TryToOpen()
    {
        // The first trigger after creation or ReInit is swallowed; only later ones open the cart.
        if (isFirstTimeTriggered)
        {
            isFirstTimeTriggered = false;
        }
        else
        {
            // Ignored while already open, so only one close call is pending at a time.
            if (!isCartOpened)
            {
                if (colliderDoor != null)
                {
                    colliderDoor.enabled = false;
                }

                if (leftDoor != null)
                {
                    // The open path passes false here; TryClose passes true.
                    leftDoor.StartAnimation(false);
                }

                if (rightDoor != null)
                {
                    rightDoor.StartAnimation(false);
                }

                isCartOpened = true;
                TimeCheckController.RunCallbackWithDelay(TryClose, cartOpenedTime);
            }
        }
    }

    private void TryClose()
    {
        isCartOpened = false;

        if (colliderDoor != null)
        {
            colliderDoor.enabled = true;
        }

        if (leftDoor != null)
        {
            leftDoor.StartAnimation(true);
        }

        if (rightDoor != null)
        {
            rightDoor.StartAnimation(true);
        }
    }
}
