/*
 * Placeholder component whose Awake and OnDestroy are both empty.
 */
using UnityEngine;

//-------------------------------------------------------------------------------------------------
public class MenuController : MonoBehaviour {
    
	void Awake ()
	{
    }

    void OnDestroy()
    {
    }
}
