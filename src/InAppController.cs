using UnityEngine;

//-------------------------------------------------------------------------------------------------
public class InAppController : MonoBehaviour
{
}
