/*
 * Caches the GameObject, Transform and common components on first access, hiding MonoBehaviour's
 * own accessors with new members, and offers a child-component lookup by name.
 */
using UnityEngine;

public class CachedBehaviour : MonoBehaviour {

	private GameObject cachedGameObject;
	private Transform cachedTransform;
	private Renderer cachedRenderer;
	private Collider cachedCollider;
	private Rigidbody cachedRigidbody;
	private Animation cachedAnimation;

	/// <summary>
	/// Mark that rigidbody or animation has been looked up once, so a missing component is not
	/// searched for again and null is returned from then on; the other accessors retry while their
	/// cache is null.
	/// </summary>
	private bool rigidbodySearch;
	private bool animationSearch;

	public new GameObject gameObject { 
		get 
		{
			if (cachedGameObject == null) 
			{
				cachedGameObject = base.gameObject;
			}
			return cachedGameObject;
		} 
	}

	public new Transform transform { 
		get 
		{
			if (cachedTransform == null) 
			{
				cachedTransform = base.transform;
			}
			return cachedTransform;
		} 
	}

	public new Renderer renderer { 
		get 
		{
			if (cachedRenderer == null) 
			{
				cachedRenderer = base.renderer;
			}
			return cachedRenderer;
		} 
	}

	public new Collider collider { 
		get 
		{
			if (cachedCollider == null) 
			{
				cachedCollider = base.collider;
			}
			return cachedCollider;
		} 
	}

	public new Rigidbody rigidbody {
		get 
		{
			if (cachedRigidbody == null && !rigidbodySearch) 
			{
				cachedRigidbody = base.rigidbody;
				rigidbodySearch = true;
			}
			return cachedRigidbody;
		}
	}

	public new Animation animation {
		get
		{
			if (cachedAnimation == null && !animationSearch)
			{
				cachedAnimation = base.animation;
				animationSearch = true;
			}
			return cachedAnimation;
		}
	}

	/// <summary>
	/// Finds the named child with Transform.FindChild and returns its T component, or null when
	/// there is no such child.
	/// </summary>
	protected T FindChildComponent<T>(string name) where T : Component
	{
		Transform child = transform.FindChild(name);
		if (child != null)
		{
			return child.GetComponent<T>();
		}
		return null;
	}
}
