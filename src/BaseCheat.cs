/*
 * Base for debug cheat buttons. Draw shows a button labelled buttonName that runs the overridable
 * ExecuteCheat. GroupType files the cheat under a cheat group.
 */
using UnityEngine;

public class BaseCheat 
{

	public BaseCheat()
	{
		GroupType = CheatGroup.GENERAL;
	}

	public BaseCheat(CheatGroup group)
	{
		GroupType = group;
	}
	
	protected virtual void ExecuteCheat()
	{
		Debug.Log("Execute: " + buttonName);
	}
	
	protected string buttonName
	{
		get;
		set;
	}

	public CheatGroup GroupType
	{
		get;
		private set;
	}

	public string Name
	{
		get
		{
			return buttonName;
		}
	}
	
	public virtual void Draw()
	{
		bool enabled = GUI.enabled;
		GUI.enabled = isButtonEnabled;
		if (GUILayout.Button(buttonName))
		{
			ExecuteCheat();
		}
		// Restores the saved GUI.enabled so that later controls keep their own state.
		GUI.enabled = enabled;
	}
	
	protected bool isButtonEnabled
	{
		get
		{
			return true;
		}
	}
}
