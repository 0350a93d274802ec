/*
 * Groups the solid colliders of an object and its children into one logical collider. SetColliders
 * attaches or reuses a BaseColliderPart on each non-trigger collider and hands it this object.
 * Contacts come in through AddColliderEnter and RemoveColliderEnter, which keep a per-part table
 * so that CollisionEnter fires when the first part is touched and CollisionExit when the table
 * empties. On a first contact with the enabled player body, while the player allows collisions,
 * the player is pushed with half its speed.
 */
using UnityEngine;
using System.Collections.Generic;

public class BaseColliderObject : CachedBehaviour 
{
    public const string WOOD_POOF_PREFAB_NAME = "Prefabs/wooden_poof";

    private List<BaseColliderPart> collidersList = new List<BaseColliderPart>();
    private Dictionary<BaseColliderPart, Collision> colliderEntered = new Dictionary<BaseColliderPart, Collision>();

    protected void SetColliders()
    {
        var allColliders = Utils.GetScriptsInChilds<Collider>(gameObject);

        var filtredColliders = GetOnlyColliders(allColliders);
        
        // Triggers are filtered out above, so only solid colliders become parts.
        foreach (var col in filtredColliders)
        {
            if (col.gameObject.GetComponent<BaseColliderPart>() == null)
            {
                var part = col.gameObject.AddComponent<BaseColliderPart>();
                part.SetupCollider(this);
                collidersList.Add(part);
            }
            else
            {
                var part = col.gameObject.GetComponent<BaseColliderPart>();
                part.SetupCollider(this);
                collidersList.Add(part);
            }
        }        
    }

    public void AddColliderEnter(BaseColliderPart part, Collision collision)
    {
        // The count is checked before the part is recorded, so the first contact runs both
        // CollisionEnter and CollisionOtherEnter, while further parts touched during the same
        // contact run only CollisionOtherEnter.
        if (colliderEntered.Count == 0)
        {
            CollisionEnter(collision);
        }

        if (!colliderEntered.ContainsKey(part))
        {
            colliderEntered.Add(part, collision);
            CollisionOtherEnter(collision);
        }
    }

    public void RemoveColliderEnter(BaseColliderPart part, Collision collision)
    {
        // CollisionExit runs whenever the table is empty after the removal, including when the
        // part was not in it.
        if (colliderEntered.ContainsKey(part)) colliderEntered.Remove(part);

        if (colliderEntered.Count == 0) CollisionExit();
    }

    protected virtual void CollisionEnter(Collision col)
    {
        if (CheckGamer() && CheckCollisionWithGamer(col) && CheckCollisionTime())
        {
            OnCollisionEnterWithGamer(col, GamerController.gamer.GamerScript);
        }
    }

    protected virtual void CollisionOtherEnter(Collision col)
    {

    }

    protected virtual void CollisionOtherStay(Collision col)
    {

    }

    protected virtual void CollisionExit()
    {

    }

    protected virtual void CollisionStay(Collision col)
    {
        if (CheckGamer() && CheckCollisionWithGamer(col) && CheckCollisionTime())
        {
            OnCollisionStayWithGamer(col, GamerController.gamer.GamerScript);
        }
    }

    protected virtual void OnCollisionEnterWithGamer(Collision collision, GamerScript gamerScript)
    {
        // Picks the contact point nearest to the player's position; contacts 999 units or farther
        // are not considered, which leaves the origin as the point.
        float minDistance = 999f;
        Vector3 closestPoint = Vector3.zero;

        foreach (ContactPoint point in collision.contacts)
        {
            float distance = Vector3.Distance(point.point, gamerScript.Position);

            if (distance < minDistance)
            {
                closestPoint = point.point;
                minDistance = distance;
            }
        }

        var force = GetForceVector(gamerScript, closestPoint);

        GamerController.gamer.GamerScript.AddForce(force);
        GamerController.gamer.GamerScript.SetCollision();
    }

    protected virtual void OnCollisionStayWithGamer(Collision collision, GamerScript gamerScript)
    {

    }

    protected Vector3 GetForceVector(GamerScript gamerScript, Vector3 contactPoint)
    {
        // The push length is half the player's speed and never negative; a speed of 8 gives a push
        // of length 4.
        float expectColliderForce = gamerScript.Speed / 2f;

        Vector3 contactToGamer = gamerScript.Position - contactPoint;

        // The push direction is the player's velocity minus the vector from the contact to the
        // player, normalized.
        Vector3 localSpeed = gamerScript.Velocity3D - contactToGamer;
        Vector3 localSpeedForce = localSpeed.normalized;

        return localSpeedForce * Mathf.Max(0f, expectColliderForce);
    }

    protected bool CheckGamer()
    {
        return GamerController.gamer.GamerScript != null;
    }

    protected bool CheckCollisionTime()
    {
        return GamerController.gamer.GamerScript.CanCollision();
    }

    protected bool CheckCollisionWithGamer(Collider col, bool ignoreGamerEnabled = false)
    {
        if (col == null) return false;

        // A collider counts as the player only if its tag matches the body tag and, unless
        // ignoreGamerEnabled is set, the body is enabled.
        return ignoreGamerEnabled ?
            col.tag == GamerController.gamer.GamerScript.BodyTag : 
            (col.tag == GamerController.gamer.GamerScript.BodyTag &&
            GamerController.gamer.GamerScript.BodyEnabled);
    }

    protected bool CheckCollisionWithGamer(Collision col, bool ignoreGamerEnabled = false)
    {
        if (col == null) return false;

        return CheckCollisionWithGamer(col.collider, ignoreGamerEnabled);
    }

    protected List<Collider> GetOnlyColliders(List<Collider> list)
    {
        return list.FindAll(x => !x.isTrigger);
    }

    protected List<Collider> GetOnlyTriggers(List<Collider> list)
    {
        return list.FindAll(x => x.isTrigger);
    }

    public virtual void ReInit()
    {
        // Clears contact tracking, so a reset object no longer counts as touched.
        colliderEntered.Clear();
    }
}
