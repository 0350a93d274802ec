/*
 * Empty sealed component with no fields or behaviour.
 */
using UnityEngine;
public sealed class FacebookController : MonoBehaviour {
}
