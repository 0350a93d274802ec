/*
 * Turns its own component off as soon as it wakes.
 */
using UnityEngine;

//-------------------------------------------------------------------------------------------------
public class IOSNotificationsController : MonoBehaviour
{
	void Awake ()
	{
		enabled = false;
	}
}
