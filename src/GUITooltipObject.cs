/*
 * Pooled tooltip. SetupScript attaches it under an owner and sets its text. Activate plays the
 * attached Animation and schedules DestroyTooltip after the clip's length, or after 1 second when
 * there is no clip. DestroyTooltip runs the one-shot callback and releases the object to
 * PoolController.
 */
using System;

using UnityEngine;


/// <summary>
/// RequireComponent keeps an Animation on the object for Activate to use.
/// </summary>
[RequireComponent(typeof(Animation))]
public class GUITooltipObject : CachedBehaviour 
{
	public Action		OnDestroyTooltip = null;
	public UILabel		label;

	protected void Awake()
	{
		if (label == null)
		{
			label = FindChildComponent<UILabel>("Label");
		}
	}
	
	public int Width
	{
		get
		{
			// Width and Height report the label's size, or 0 when there is no label.
			return label != null ? label.width : 0;
		}
	}
	
	public int Height
	{
		get
		{
			return label != null ? label.height : 0;
		}
	}
	
	public void SetPosition(Vector3 position, bool immediately = false)
	{
		if (immediately)
		{
			label.transform.localPosition = position; 
		}
		else
		{
			label.transform.localPosition = position;
		}
	}

	public void SetupScript(Transform owner, string text, Vector3 localPositionInOwner)
	{
		label.text = text;
		
		transform.parent = owner;
		transform.localPosition = localPositionInOwner;
		transform.localEulerAngles = Vector3.zero;
		transform.localScale = Vector3.one;
	}
	
	public void Activate()
	{		
		if (animation.clip != null)
		{	
			float animTime = animation.clip.length;
			animation.Play();
			// The pending DestroyTooltip is removed before scheduling again, so repeated Activate
			// calls restart the timer.
			TimeCheckController.RemoveDelayCallback(DestroyTooltip);
			TimeCheckController.RunCallbackWithDelay(DestroyTooltip, animTime);
		}
		else
		{
			float animTime = 1f;
			
			TimeCheckController.RemoveDelayCallback(DestroyTooltip);
			TimeCheckController.RunCallbackWithDelay(DestroyTooltip, animTime);
		}
	}

	public void DestroyTooltip()
	{
		if (OnDestroyTooltip != null)
		{
			OnDestroyTooltip();
			// The callback is cleared after it runs so a pooled instance used again does not call
			// the previous owner's handler.
			OnDestroyTooltip = null;
		}

		PoolController.Release(gameObject);
	}
}
