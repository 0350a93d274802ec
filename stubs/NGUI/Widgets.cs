// Stand-in for NGUI (Tasharen) widgets and panels: they hold their state (text, sprite name, fill,
// colour and alpha, size, depth) and draw nothing.
using UnityEngine;

public class UIRect : MonoBehaviour
{
	public GameObject cachedGameObject { get { return gameObject; } }
}

public class UIWidget : UIRect
{
	Color widgetColor = Color.white;
	int widgetWidth = 100, widgetHeight = 100;

	public int depth;

	public Color color { get { return widgetColor; } set { widgetColor = value; } }
	/// <summary>The colour's alpha: setting one sets the other.</summary>
	public float alpha { get { return widgetColor.a; } set { widgetColor.a = value; } }
	public int width { get { return widgetWidth; } set { widgetWidth = value; } }
	public int height { get { return widgetHeight; } set { widgetHeight = value; } }
	/// <summary>Width and height in the widget's own units.</summary>
	public Vector2 localSize { get { return new Vector2(widgetWidth, widgetHeight); } }

	/// <summary>Anchors the four sides to the target with these pixel offsets; nothing is laid out here.</summary>
	public void SetAnchor(GameObject go, int left, int bottom, int right, int top) { }
}

public class UIBasicSprite : UIWidget
{
	public enum Flip { Nothing, Horizontally }

	float fill = 1;

	public Flip flip = Flip.Nothing;
	public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
}

public class UISprite : UIBasicSprite
{
	public string spriteName;

	/// <summary>NGUI sizes the widget to its sprite's pixels; there is no atlas here, so the size stays.</summary>
	public void MakePixelPerfect() { }
}

public class UITexture : UIBasicSprite { }

public class UILabel : UIWidget
{
	string labelText = "";

	public Color gradientTop = Color.white;
	public Color gradientBottom = new Color(0.7f, 0.7f, 0.7f);

	/// <summary>Null reads back as an empty text.</summary>
	public string text { get { return labelText; } set { labelText = value ?? ""; } }
}

public class UIPanel : UIRect { }
