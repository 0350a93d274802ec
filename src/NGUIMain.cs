/*
 * Keeps the UI root and UI camera on an object that survives scene loads and exposes them
 * statically. It also has helpers to pin the root height, convert top-left design coordinates to
 * centered scene coordinates and parent one object under another. Awake sets the static instance,
 * so the static accessors need it to have run.
 */
using UnityEngine;

public class NGUIMain : MonoBehaviour {
	private static NGUIMain instance = null;
	[SerializeField] private UIRoot uiRoot;
	[SerializeField] private UICamera uiCamera;
	[SerializeField] public int height = 1536;

	/// <summary>
	/// Dereferences instance directly, so reading these before Awake throws.
	/// </summary>
	public static UIRoot UIRoot { get { return instance.uiRoot; } }
	public static UICamera UICamera { get { return instance.uiCamera; } }
	public static NGUIMain Instance { get { return instance; } }

	void Awake() {
		instance = this;
		DontDestroyOnLoad(this);

		if(uiRoot == null) uiRoot = Utils.FindChildComponent<UIRoot>(this.transform);
		if(uiCamera == null) uiCamera = Utils.FindChildComponent<UICamera>(this.transform);
	}

	public static void MakePixelPerfect() {
		if(instance != null && instance.uiRoot != null) {
			// Setting manual, minimum and maximum height to the same value pins the root to one
			// height, 1536 unless changed in the inspector.
			instance.uiRoot.manualHeight = instance.height;
			instance.uiRoot.minimumHeight = instance.height;
			instance.uiRoot.maximumHeight = instance.height;

			Debug.Log("NGUIMain.MakePixelPerfect");
		}
	}

	public static Vector3 ConvertPhotoshopToScene(Vector3 photoshopPosition) {
		return instance != null ? instance.ConvertPhotoshopToSceneInternal(photoshopPosition) : photoshopPosition;
	}

	/// <summary>
	/// Example: with manualWidth 2048 and activeHeight 1536, the point (100, 200) becomes
	/// (100-1024, 768-200) = (-924, 568). Z is left unchanged.
	/// </summary>
	private Vector3 ConvertPhotoshopToSceneInternal(Vector3 photoshopPosition) {
		var sceneCoord = photoshopPosition;
		sceneCoord.x -= Mathf.Ceil(uiRoot.manualWidth / 2.0f);
		sceneCoord.y = Mathf.Ceil(uiRoot.activeHeight / 2.0f) - sceneCoord.y;
		return sceneCoord;
	}

	/// <summary>
	/// Resets only the child's rotation and scale and copies the parent's layer onto the child
	/// object itself. If either argument is null, the child is returned untouched.
	/// </summary>
	public static GameObject AttachChild(GameObject parent, GameObject child) {
		if(child != null && parent != null) {
			Transform t = child.transform;
			t.parent = parent.transform;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;

			child.layer = parent.layer;
		}

		return child;
	}
}
