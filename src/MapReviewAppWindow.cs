/*
 * Asks the player to review the app and offers three choices. ShowWindow makes the lazily loaded
 * singleton visible, fills its four labels from localized strings and shows it. Each button hides
 * the window and does its work in the hide callback. Review opens the store link and clears the
 * review-required flag, never-ask only clears the flag, and ask-later only logs. Every choice logs
 * an analytics event under the store category.
 */
using UnityEngine;

public class MapReviewAppWindow : BaseWindowV4 {
	private static MapReviewAppWindow _instance = null;
	public static MapReviewAppWindow instance {
		get {
			if(_instance == null) _instance = BaseWindowV4.LoadAndGetPrefab<MapReviewAppWindow>();
			return _instance;
		}
	}

	public static bool Visible { get { return _instance != null && instance.visible; } }

	[SerializeField] private UILabel titleLabel;
	[SerializeField] private UILabel reviewButtonLabel;
	[SerializeField] private UILabel askLaterButtonLabel;
	[SerializeField] private UILabel neverAskButtonLabel;

	void Awake() {
		base.Awake();
		_instance = this;
	}

	public static void ShowWindow() {
		instance.SetVisibility(true);

		instance.SetLocale();
		instance.SetControls();

		instance.Show();
	}

	public static void HideWindow(System.Action onHide = null) {
		// The instance getter loads the prefab when it is missing, so this check fails only if
		// loading returned null.
		if(instance != null) {
			instance.Hide(onHide);
		}
	}

	protected override void SetLocale() {
		titleLabel.text = LocaleResources.GetStringByName("map_review_app_window_title_string");
		reviewButtonLabel.text = LocaleResources.GetStringByName("map_review_app_window_review_button_label_string");
		askLaterButtonLabel.text = LocaleResources.GetStringByName("map_review_app_window_ask_later_button_label_string");
		neverAskButtonLabel.text = LocaleResources.GetStringByName("map_review_app_window_never_ask_button_label_string");
	}

	/// <summary>
	/// This window has no controls to set beyond its labels.
	/// </summary>
	protected override void SetControls() {
	}

	public void OnPressReviewButton() {
		HideWindow(() => {
			// The link opened is the iOS download link from global settings. No platform check is
			// made here.
			Utils.OpenLinkInDefaultBrowser(GameDictionaries.GlobalSettings.DownloadIOSLink);
			GamerController.gamer.GamerSettings.IsReviewAppRequired = false;

			AnalyticController.logEvent(Constants.AnalyticCategory.STORE, "Store review", "ReviewApp");
		});

		BaseWindowV4.OnPressButtonClose();
	}

	public void OnPressAskLaterButton() {
		HideWindow(() => {
			AnalyticController.logEvent(Constants.AnalyticCategory.STORE, "Store review", "AskLater");
		});
		BaseWindowV4.OnPressButtonClose();
	}

	public void OnPressNeverAskButton() {
		HideWindow(() => {
			GamerController.gamer.GamerSettings.IsReviewAppRequired = false;
			AnalyticController.logEvent(Constants.AnalyticCategory.STORE, "Store review", "NeverAsk");
		});
		BaseWindowV4.OnPressButtonClose();
	}
}
