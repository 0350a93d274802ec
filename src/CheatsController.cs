using System;
using UnityEngine;
using System.Collections.Generic;

public class CheatsController : MonoBehaviour
{
	private static CheatsController instance = null;
	private CheatGroup currentGroup;

    private List<BaseCheat> cheatHolder = new List<BaseCheat>();
	/// <summary>
	/// Sized from Screen at construction, so it keeps the resolution seen at that moment.
	/// </summary>
	private Rect cheatListRect = new Rect(Screen.width - 200, 0, 200, Screen.height);
	private Vector2 scrollPos = Vector2.zero;
	
	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
		// Unity's useGUILayout flag doubles as the panel's on switch: false hides the panel and
		// skips the GUILayout layout pass.
		useGUILayout = false;
	}
	
	// Use this for initialization
	void Start () 
	{
		AddCheat(new SetResourcesCheat(CheatGroup.GENERAL));
		AddCheat(new ResetCustomizeCheat(CheatGroup.GENERAL));
		AddCheat(new FullCustomizeCheat(CheatGroup.GENERAL));
		AddCheat(new ResetProgressCheat(CheatGroup.GENERAL));
		AddCheat(new HalfProgressCheat(CheatGroup.GENERAL));
		AddCheat(new FullProgressCheat(CheatGroup.GENERAL));
	}
	
	void OnGUI()
	{
		if (useGUILayout)
		{
			GUILayout.BeginArea(cheatListRect);
			scrollPos = GUILayout.BeginScrollView(scrollPos);
			GUILayout.Label("SELECT TYPE");
			// currentGroup holds the enum's zero value until a group button is pressed.
			foreach (CheatGroup group in Enum.GetValues(typeof(CheatGroup)))
            {
                if (GUILayout.Button(group.ToString()))
                {
                    currentGroup = group;
                }
            }
			
			GUILayout.Label("__________________________");
			GUILayout.Label("SELECT CHEAT");
			foreach (BaseCheat cheat in cheatHolder)
			{
				if(cheat.GroupType == currentGroup)
				{
					cheat.Draw();
				}
			}
			
			GUILayout.EndScrollView();
			GUILayout.EndArea();
		}
	}
	
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.I))
		{
			instance.useGUILayout = (!instance.useGUILayout);
		}
	}
	
	private void AddCheat(BaseCheat cheat)
	{
		if (cheatHolder == null)
			cheatHolder = new List<BaseCheat>();
		
		cheatHolder.Add(cheat);
	}
}
