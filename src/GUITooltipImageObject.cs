/*
 * Tooltip with an extra image: Awake finds the "Image" sprite after the base finds the label, and
 * SetupScript sets the text and sprite name, then attaches the tooltip under the owner with zero
 * local rotation and unit scale.
 */
using UnityEngine;


public class GUITooltipImageObject : GUITooltipObject
{
	public UISprite image;
	
	protected void Awake()
	{
		base.Awake();
		
		if (image == null)
		{
			image = FindChildComponent<UISprite>("Image");
		}
	}
	
	public void SetupScript(Transform owner, string text, Vector3 localPositionInOwner, string imageName)
	{
		label.text = text;
		image.spriteName = imageName;
		
		transform.parent = owner;
		transform.localPosition = localPositionInOwner;
		transform.localEulerAngles = Vector3.zero;
		transform.localScale = Vector3.one;
	}
}
