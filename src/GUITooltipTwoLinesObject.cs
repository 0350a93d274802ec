/*
 * Tooltip with a second line: Awake finds "labelSecond" after the base label lookup, and
 * SetupScript sets both texts, then attaches the tooltip under the owner with zero local rotation
 * and unit scale.
 */
using UnityEngine;

public class GUITooltipTwoLinesObject : GUITooltipObject
{
	public UILabel		labelSecond;
	
	protected void Awake()
	{
		base.Awake();
		
		if (labelSecond == null)
		{
			labelSecond = FindChildComponent<UILabel>("labelSecond");
		}
	}
	
	public void SetupScript(Transform owner, string text, string secondText, Vector3 localPositionInOwner)
	{
		label.text = text;
		labelSecond.text = secondText;
		
		transform.parent = owner;
		transform.localPosition = localPositionInOwner;
		transform.localEulerAngles = Vector3.zero;
		transform.localScale = Vector3.one;
	}
}
