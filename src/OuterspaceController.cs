/*
 * Singleton holding two inspector-tuned values and the current tutorial outerspace object, which
 * Show takes from the object pool and Reset forgets. Static accessors read the instance set in
 * Awake.
 */
using UnityEngine;

public class OuterspaceController : MonoBehaviour {

	private GUIOuterspaceObject _outerspace;

	[SerializeField]
	private float offsetY = 20f;
	[SerializeField]
	private float movingSpeed = 60f;

	private static OuterspaceController instance = null;

	public static float OffsetY {
		get {
			// No null guard, unlike MovingSpeed, so this needs Awake to have run.
			return instance.offsetY;
		}
	}

	public GUIOuterspaceObject outerspace {
		get {
			return _outerspace;
		}
		set {
			_outerspace = value;
		}
	}

	public static void Show() {
		instance.outerspace = instance.InstantiateOuterspace();
	}

	public static void Reset() {
		instance.outerspace = null;
	}

	private GUIOuterspaceObject InstantiateOuterspace() {
		GameObject prefab = AssetController.Load("Prefabs/Tutorial/TutorialOuterspace");
		GameObject go = PoolController.GetInstance (prefab);
		// Null when the pool is ignoring requests or the prefab can't be instantiated.
		return (go != null) ? go.GetComponent<GUIOuterspaceObject>() : null;
	}

	public static float MovingSpeed {
		get {
			// Falls back to 1 when no controller exists yet.
			return (instance != null) ? instance.movingSpeed : 1f;
		}
	}
	

	void Awake () {
		instance = this;
		DontDestroyOnLoad (this);
	}

	void SubscribeToEvents() {

	}

	void UnsubscribeFromEvents() {

	}
}
