/*
 * Copies the absolute offsets of a widget's four anchors onto a holder component on the same game
 * object when an editor button is pressed. NGUIAnchor carries one anchor's name, target transform,
 * relative value and absolute value.
 */
using UnityEngine;

public class NGUIAnchorHolder : MonoBehaviour {

	public int Left;
	public int Right;
	public int Bottom;
	public int Top;

	/// <summary>
	/// Expects at least four entries, in the order left, right, bottom, top. A null entry stores 0,
	/// and only the absolute part ends up in the fields.
	/// </summary>
	public void Save(NGUIAnchor[] anchors) {
		for(int i = 0; i < 4; i++) {
			if(anchors[i] != null) {
				float rel = anchors[i].relative;
				int abs = anchors[i].absolute;

				UpdateAnchor(i, rel, abs);
			} else {
				UpdateAnchor(i, 0.0f, 0);
			}
		}
	}

	private void UpdateAnchor(int id, float rel, int abs) {
		switch(id) {
		case 0:

			Left = abs;

			break;

		case 1:

			Right = abs;

			break;

		case 2:

			Bottom = abs;

			break;

		case 3:

			Top = abs;

			break;
		}
	}

	/// <summary>
	/// Draws an immediate-mode button. When it is pressed, the holder is added to the rect's object
	/// if absent and the anchors are saved into it. A null rect does nothing.
	/// </summary>
	public static void DrawControlInEditor(UIRect rect, NGUIAnchor[] anchor) {
		if(GUILayout.Button("Save to Anchor Holder")) {
			if(rect != null) {
				if(rect.cachedGameObject.GetComponent<NGUIAnchorHolder>() == null) {
					rect.cachedGameObject.AddComponent<NGUIAnchorHolder>();
				}

				NGUIAnchorHolder holder = rect.cachedGameObject.GetComponent<NGUIAnchorHolder>();
				holder.Save(anchor);
			}
		}
	}
}


/// <summary>
/// Values are set only by the constructor.
/// </summary>
public class NGUIAnchor {

	public NGUIAnchor(string name, Transform transform, float revative, int absolute) {
		this.name = name;
		this.transform = transform;
		this.relative = revative;
		this.absolute = absolute;
	}

	public string name { get; private set; }

	public Transform transform { get; private set; }

	public float relative { get; private set; }

	public int absolute { get; private set; }
}
