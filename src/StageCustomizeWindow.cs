/*
 * Lets the player pick one of two customize items after a stage, showing them on two dummy
 * figures, and then shows the stage result. ShowWindow proceeds only when exactly two entries are
 * non-null. It stores the list and result, fills the labels, resets both buttons to the inactive
 * sprite, dresses the dummies and then preselects the first item through OnPressDummyMale.
 * Pressing OK opens the chosen item with true and the other with false, hides the window and shows
 * the result window from the hide callback.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

using static GameEntities;

public class StageCustomizeWindow : BaseWindowV4 {
	private static StageCustomizeWindow _instance = null;
	public static StageCustomizeWindow instance {
		get {
			if(_instance == null) _instance = BaseWindowV4.LoadAndGetPrefab<StageCustomizeWindow>();
			return _instance;
		}
	}

	public static bool Visible { get { return _instance != null && instance.visible; } }

	//	Spirites
	private const string spriteActive = "select_bkg_used";
	private const string spriteInactive = "select_bkg_unused";

	//  GUI
	public UILabel titleLabel;
	public UILabel selectLabel;
	public UIButton buttonOk;

	public Transform dummyMaleMark;
	public Transform dummyFemaleMark;
	public UIButton dummyMaleButton;
	public UIButton dummyFemaleButton;

	public UILabel nameLabel;
	public UILabel tipLabel;

	//  Entities
	private GUIDummyObject dummyMale = null;
	private GUIDummyObject dummyFemale = null;
	private CustomizeEntity selectedCustomize = null;
	private CustomizeEntity unselectedCustomize = null;
	private List<CustomizeEntity> customizes = null;
	private StageResult result = null;

	/// <summary>
	/// The list index decides the role: entry 0 goes to the male dummy and entry 1 to the female
	/// dummy.
	/// </summary>
	private CustomizeEntity MaleCustomize { get { return customizes[0]; } }
	private CustomizeEntity FemaleCustomize { get { return customizes[1]; } }

	void Awake() {
		base.Awake();
		_instance = this;

		if(titleLabel == null) titleLabel = FindChildComponent<UILabel>("titleLabel");
		if(nameLabel == null) nameLabel = FindChildComponent<UILabel>("nameLabel");
		if(tipLabel == null) tipLabel = FindChildComponent<UILabel>("tipLabel");
		if(selectLabel == null) selectLabel = FindChildComponent<UILabel>("selectLabel");
		if(buttonOk == null) buttonOk = FindChildComponent<UIButton>("buttonOk");
		if(dummyMaleButton == null) dummyMaleButton = FindChildComponent<UIButton>("dummyMaleButton");
		if(dummyFemaleButton == null) dummyFemaleButton = FindChildComponent<UIButton>("dummyFemaleButton");
	}

	public static void ShowWindow(List<CustomizeEntity> customizes, StageResult result) {
		// Any other count leaves the window untouched, so no result window follows.
		var customizesCount = customizes.Count(x => x != null);
		if(customizesCount == 2) {
			instance.Show();

			instance.SetRewardAndResult(customizes, result);

			instance.SetLocale();
			instance.SetControls();

			// The preselection re-enables the OK button that SetControls had just disabled.
			instance.OnPressDummyMale();
		}
	}

	public static void HideWindow(System.Action onHide) {
		if(instance != null) {
			instance.Hide(onHide);
		}
	}

	private void SetRewardAndResult(List<CustomizeEntity> customizes, StageResult result) {
		// The selection is cleared before SetControls, so SetLabels first shows the select prompt.
		instance.selectedCustomize = null;
		instance.unselectedCustomize = null;
		instance.customizes = customizes;

		instance.result = result;
	}

	protected override void SetLocale() {
		// Label
		titleLabel.text = LocaleResources.GetStringByName("stage_customize_window_title_label_string");
		selectLabel.text = LocaleResources.GetStringByName("stage_customize_window_select_label_string");
	}

	protected override void SetControls() {
		SetLabels(selectedCustomize);

		SetDummyButton(dummyMaleButton, spriteInactive);
		SetDummyButton(dummyFemaleButton, spriteInactive);

		SetDummy(ref dummyMale, dummyMaleMark, MaleCustomize);
		SetDummy(ref dummyFemale, dummyFemaleMark, FemaleCustomize);

		buttonOk.isEnabled = false;
	}

	/// <summary>
	/// All four states use the same sprite, so the button looks the same on hover and press and
	/// only a selection change alters it.
	/// </summary>
	private void SetDummyButton(UIButton button, string spriteName) {
		button.normalSprite = spriteName;
		button.hoverSprite = spriteName;
		button.pressedSprite = spriteName;
		button.disabledSprite = spriteName;
	}

	/// <summary>
	/// Each dummy is created once, parented to the container when set (otherwise to this window)
	/// and placed at its mark. Later shows reuse it and only apply the new item.
	/// </summary>
	private void SetDummy(ref GUIDummyObject dummy, Transform mark, CustomizeEntity item) {
		if(dummy == null) {
			var dummyObj = Instantiate(AssetController.Load("Prefabs/Windows/MainCustomizeWindow/GUIDummy"));
			if(dummyObj != null) {
				dummy = dummyObj.GetComponent<GUIDummyObject>();
				if(dummy != null) {
					dummy.transform.parent = containter != null ? containter.transform : transform;
					dummy.transform.localPosition = mark.localPosition;
					dummy.transform.localScale = Vector3.one;
					dummy.transform.localEulerAngles = Vector3.zero;
				} else {
					Debug.LogError(string.Format("SetDummy dummy prefab dont contains script = {0}", typeof(GUIDummyObject)));
					Destroy(dummyObj.gameObject);
				}
			} else {
				Debug.LogError(string.Format("SetDummy dummy gameObject not found in prefabs by path = {0}", "Prefabs/Windows/MainCustomizeWindow/GUIDummy"));
			}
		}

		// If creation failed, an error has been logged and the item is not applied.
		if(dummy != null)
			dummy.TryItem(item);
	}

	public void OnPressOkButton() {
		var label = "StageCustomizeWindow.OnPressOk";

		if(selectedCustomize != null) {
			// Both items are opened, and the boolean separates the chosen one from the other. The
			// label tags the call's source.
			GamerController.gamer.GamerCustomize.OpenCustomizeById(selectedCustomize.Id, true, label);
		}

		if(unselectedCustomize != null) {
			GamerController.gamer.GamerCustomize.OpenCustomizeById(unselectedCustomize.Id, false, label);
		}

		HideWindow(ShowResultWindowAfterCustomize);
		OnPressButtonClose();
	}

	private void ShowResultWindowAfterCustomize() {
		// A null result means the window closes with nothing shown after it.
		if(result != null) StageResultWindow.ShowWindow(result);
	}

	public void OnPressDummyMale() {
		buttonOk.isEnabled = true;

		SetDummyButton(dummyMaleButton, spriteActive);
		SetDummyButton(dummyFemaleButton, spriteInactive);

		selectedCustomize = MaleCustomize;
		unselectedCustomize = FemaleCustomize;

		SetLabels(selectedCustomize);
	}

	public void OnPressDummyFemale() {
		buttonOk.isEnabled = true;

		SetDummyButton(dummyMaleButton, spriteInactive);
		SetDummyButton(dummyFemaleButton, spriteActive);

		selectedCustomize = FemaleCustomize;
		unselectedCustomize = MaleCustomize;

		SetLabels(selectedCustomize);
	}

	/// <summary>
	/// With no entity, the name is hidden and the select prompt is shown. Otherwise the item's name
	/// and the regular tip are shown.
	/// </summary>
	private void SetLabels(CustomizeEntity entity) {
		if(entity != null) {
			nameLabel.gameObject.SetActive(true);
			nameLabel.text = entity.GetName();
			tipLabel.text = LocaleResources.GetStringByName("stage_customize_window_tip_label_string");
			tipLabel.gameObject.SetActive(true);
		} else {
			nameLabel.gameObject.SetActive(false);
			tipLabel.text = LocaleResources.GetStringByName("stage_customize_window_tip_select_label_string");
			tipLabel.gameObject.SetActive(true);
		}
	}
}
