// Stand-in for NGUI (Tasharen) controls, root, camera and helpers: buttons, toggles, sliders and
// scroll views hold their state (a button shows its normal or disabled sprite and colour on its
// own widget), NGUITools finds the camera for a layer. Nothing is drawn and no input is read: the
// start program calls the handlers the prefabs would wire to them.
using System.Linq;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	bool interactive = true;
	bool remembered;
	Color normalColor;
	string normal, disabled;

	public Color hover, pressed, disabledColor = new Color(0.5f, 0.5f, 0.5f);
	public string hoverSprite, pressedSprite;

	/// <summary>False while the button refuses clicks: set so, or the component disabled.</summary>
	public bool isEnabled
	{
		get { return enabled && interactive; }
		set { Remember(); interactive = value; Show(); }
	}
	public string normalSprite { get { Remember(); return normal; } set { Remember(); normal = value; Show(); } }
	public string disabledSprite { get { Remember(); return disabled; } set { Remember(); disabled = value; Show(); } }
	public Color defaultColor { get { Remember(); return normalColor; } set { Remember(); normalColor = value; Show(); } }

	/// <summary>As NGUI, the normal look is what the button's own widget shows when first touched.</summary>
	void Remember()
	{
		if (remembered) return;
		remembered = true;
		UIWidget widget = GetComponent<UIWidget>();
		normalColor = widget != null ? widget.color : Color.white;
		UISprite sprite = GetComponent<UISprite>();
		normal = sprite != null ? sprite.spriteName : null;
	}

	void Show()
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null) widget.color = interactive ? normalColor : disabledColor;
		UISprite sprite = GetComponent<UISprite>();
		string name = interactive ? normal : disabled;
		if (sprite != null && !string.IsNullOrEmpty(name)) sprite.spriteName = name;
	}
}

public class UIToggle : MonoBehaviour
{
	public bool value;
}

public class UISlider : MonoBehaviour
{
	float sliderValue;

	/// <summary>Kept within 0..1.</summary>
	public float value { get { return sliderValue; } set { sliderValue = Mathf.Clamp01(value); } }
}

public class UIScrollView : MonoBehaviour
{
	bool placed;
	Vector3 startPosition;

	/// <summary>Back to where the content stood before it was first scrolled.</summary>
	public void ResetPosition()
	{
		Place();
		transform.localPosition = startPosition;
	}

	/// <summary>Scrolls the content by an offset given in world units.</summary>
	public void MoveAbsolute(Vector3 absolute)
	{
		Place();
		transform.localPosition += transform.InverseTransformPoint(absolute) - transform.InverseTransformPoint(Vector3.zero);
	}

	void Place()
	{
		if (placed) return;
		placed = true;
		startPosition = transform.localPosition;
	}
}

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}

public class UIRoot : MonoBehaviour
{
	public int manualWidth = 1280, manualHeight = 720, minimumHeight = 320, maximumHeight = 1536;

	/// <summary>The virtual screen height: the screen's, kept between the minimum and maximum.</summary>
	public int activeHeight { get { return Mathf.Clamp(Screen.height, minimumHeight, maximumHeight); } }
}

public class UICamera : MonoBehaviour { }

public static class NGUITools
{
	/// <summary>The first active camera on that layer, else the first whose culling mask shows it.</summary>
	public static Camera FindCameraForLayer(int layer)
	{
		Camera[] cameras = Camera.allCameras;
		return cameras.FirstOrDefault(c => c.gameObject.layer == layer) ?? cameras.FirstOrDefault(c => (c.cullingMask & (1 << layer)) != 0);
	}
}

public static class NGUIMath
{
	/// <summary>No DPI scaling here: the height stays as given.</summary>
	public static int AdjustByDPI(float height) { return Mathf.RoundToInt(height); }
}
