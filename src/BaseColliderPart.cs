/*
 * Forwards collision enter and exit from its collider to the parent set by SetupCollider, which
 * must run before the first collision.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class BaseColliderPart : CachedBehaviour
{
	private BaseColliderObject parent;
	public void SetupCollider(BaseColliderObject parent)
	{
		this.parent = parent;
	}
	
	public void OnCollisionEnter(Collision col)
	{
		parent.AddColliderEnter(this, col);
	}
	
	public void OnCollisionExit(Collision col)
	{
		parent.RemoveColliderEnter(this, col);
	}
}
