/*
 * Shows a chapter map with one marker per stage and scrolls toward the player's last opened stage.
 * ShowWindow shows the window, rebuilds the markers for the chapter, updates the customize
 * notification icon and then positions the scroll view from the vertical range of the markers just
 * built, so SetMarkers must run before SetScrolls. While the window is shown, SetNotifyControls is
 * subscribed to the customize notify event, and HideWindow removes it.
 */
using UnityEngine;
using System.Collections.Generic;

using static GameEntities;

public class MapStagesWindow : BaseWindowV4 {
	private static MapStagesWindow _instance = null;
	public static MapStagesWindow instance {
		get {
			if(_instance == null) _instance = BaseWindowV4.LoadAndGetPrefab<MapStagesWindow>();
			return _instance;
		}
	}

	public static bool Visible { get { return _instance != null && instance.visible; } }

	public UIScrollView scrollView;
	public UITexture markerContainter;
	public UISprite customizeNotifyIcon;

	private GUIBaseMapMarkerObject lastStageMarker = null;

	private List<MapMarkerEntity> markers = new List<MapMarkerEntity>();
	private List<GUIBaseMapMarkerObject> markerObjects = new List<GUIBaseMapMarkerObject>();
	/// <summary>
	/// The Y range of the spawned markers. It is reset by every SetMarkers call and read by
	/// SetScrolls to turn a marker position into a scroll fraction.
	/// </summary>
	private float markerMinY = float.MaxValue;
	private float markerMaxY = float.MinValue;

	/// <summary>
	/// Upper clamp for the scroll fraction.
	/// </summary>
	private float ABSOLUTE_HEIGHT = 1.05f;

	void Awake() {
		base.Awake();
		_instance = this;
	}

	public static void ShowWindow(long chapterId) {
		instance.Show();

		instance.SetControls();
		instance.SetLocale();
		instance.SetMarkers(chapterId);
		
		SetNotifyControls();
		instance.SetScrolls();

		// Removing before adding keeps repeated ShowWindow calls to a single subscription. Because
		// the handler is a static method, the removal matches the earlier delegate.
		GamerController.gamer.GamerCustomize.OnNotifyChanged -= SetNotifyControls;
		GamerController.gamer.GamerCustomize.OnNotifyChanged += SetNotifyControls;
	}

	public static void HideWindow(System.Action onHideAction = null) {
		instance.Hide(onHideAction);
		
		GamerController.gamer.GamerCustomize.OnNotifyChanged -= SetNotifyControls;
	}

	private void SetScrolls() {
		scrollView.ResetPosition();
		if(lastStageMarker != null) {
			var posY = lastStageMarker.transform.localPosition.y;
			var height = markerMaxY - markerMinY;
			// Example: markers spanning y 0 to 1000 with the current one at 800 give 0.8, which
			// snaps to 1.05. A marker at 200 gives 0.2, which snaps to 0. Fractions from 0.3 to
			// 0.7 are kept as they are.
			var percent = (posY - markerMinY) / height;
			percent = Mathf.Max(0.0f, Mathf.Min(percent, ABSOLUTE_HEIGHT));
			if(percent < 0.3f) percent = 0.0f;
			else if(percent > 0.7f) percent = ABSOLUTE_HEIGHT;
			// The fraction is passed negated as the vertical component.
			scrollView.MoveAbsolute(new Vector3(0.0f, -percent, 0.0f));
		}
	}

	private void SetMarkers(long chapterId) {
		markerMinY = float.MaxValue;
		markerMaxY = float.MinValue;
		lastStageMarker = null;

		// Old markers are destroyed before the list is replaced, so repeated shows do not stack
		// markers.
		markerObjects.ForEach(x => x.DestroyMarker());
		markerObjects.Clear();
		markers.Clear();

		markers = GameDictionaries.GetMapMarkersByChapterId(chapterId);
		var lastOpenedStage = GamerController.gamer.GamerStages.GetLastOpenedStage();

		foreach(var entity in markers) {
			// A marker is current when its stage id equals the last opened stage. It is also
			// flagged as last available and becomes the scroll target, and if several match, the
			// last one wins.
			bool currentStage = entity.GetStage() != null && lastOpenedStage != null && entity.GetStage().Id == lastOpenedStage.Id;

			var markerObj = (GameObject) Instantiate(AssetController.Load(entity.PrefabName));
			markerObj.transform.parent = markerContainter.transform;

			var script = markerObj.GetComponent<GUIBaseMapMarkerObject>();
			if(script != null) {
				script.SetScript(markerContainter, entity);
				script.SetCurrentStage(currentStage);
				script.SetLastAvailableStage(currentStage);

				markerObjects.Add(script);

				if(currentStage) {
					lastStageMarker = script;
				}

				if(script.transform.localPosition.y < markerMinY) markerMinY = script.transform.localPosition.y;
				if(script.transform.localPosition.y > markerMaxY) markerMaxY = script.transform.localPosition.y;
			} else {
				// A prefab without the marker script is discarded and does not count toward the Y
				// range.
				Destroy(markerObj.gameObject);
			}
		}
	}

	/// <summary>
	/// Non-bonus stages count as available, bonus stages ask the gamer's stage record, and a null
	/// stage is unavailable.
	/// </summary>
	private bool CheckAvailableBonusStage(StageEntity stage) {
		if(stage != null) {
			if(stage.IsBonus) return GamerController.gamer.GamerStages.CheckAvailable(stage.Id);
			else return true;
		}
		return false;
	}

	protected override void SetLocale() {
	}

	protected override void SetControls() {
	}

	private static void SetNotifyControls() {
		// This static event handler checks _instance so that raising the event never loads the
		// prefab.
		if(_instance != null && instance.customizeNotifyIcon != null) {
			instance.customizeNotifyIcon.gameObject.SetActive(GamerController.gamer.GamerCustomize.IsNeedToShowNotify());
		}
	}

	public void OnPressExitButton() {
		GlobalSequenceController.SetNewState(GlobalSequence.GlobalStateIds.MENU);
		BaseWindowV4.OnPressButtonClose();
	}

	public void OnPressCustomizeButton() {
		MainCustomizeWindowV2.ShowWindow();
		BaseWindowV4.OnPressButton();
	}

	public void OnPressMapArrowUp() {
		BaseWindowV4.OnPressButton();
	}
}
