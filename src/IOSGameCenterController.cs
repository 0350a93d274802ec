/*
 * Disables itself on wake and always reports not authenticated, so Game Center state stays off.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

//-------------------------------------------------------------------------------------------------
public class IOSGameCenterController : MonoBehaviour
{
	private static IOSGameCenterController instance = null;

	void Awake ()
	{
		enabled = false;
	}

    public static ObscuredBool IsAuthenticated
    {
        get { return false; }
    }
}
