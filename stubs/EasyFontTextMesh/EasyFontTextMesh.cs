// Stand-in for Easy Font Text Mesh (EasyFontTextMesh), the text-mesh component the stage labels
// use: it holds its text and builds no mesh; it prints each new text, as the screen would show it.
using UnityEngine;

public class EasyFontTextMesh : MonoBehaviour
{
	string text = string.Empty;

	public string Text
	{
		get { return text; }
		set
		{
			if (text != value) Debug.Log("Text " + name + ": " + value);
			text = value;
		}
	}

	/// <summary>Rebuilds the mesh in the asset; there is nothing to draw here.</summary>
	public void RefreshMesh(bool updateTexureInfo) { }
}
