// Stand-in for Unity's uGUI (UnityEngine.UI, with Canvas and UIVertex of UnityEngine): the loading
// screen's canvas and texts hold their state, and a vertex effect is handed the vertices it changes.
// Nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Canvas : Behaviour { }

	public struct UIVertex
	{
		public Vector3 position;
		public Color32 color;
	}
}

namespace UnityEngine.UI
{
	public class Text : MonoBehaviour
	{
		public string text = "";
	}

	public abstract class BaseVertexEffect : MonoBehaviour
	{
		public bool IsActive() { return isActiveAndEnabled; }
		public abstract void ModifyVertices(List<UIVertex> verts);
	}
}
