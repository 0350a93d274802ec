/*
 * On Start, calls BaseWindowV4.HideAll, then shows TitersWindow with null.
 */
using UnityEngine;

public class TitersGUIController : MonoBehaviour 
{
	void Start () 
	{
		ShowWindows ();
	}

	public static void ShowWindows()
	{
		BaseWindowV4.HideAll();
		TitersWindow.ShowWindow(null);
	}
}
