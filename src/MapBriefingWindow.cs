/*
 * Shows a pre-stage briefing panel for one stage, with its title, goals, attempt count and the
 * player's best score, and starts that stage when play is pressed. ShowWindow stores the stage and
 * star count on the lazily loaded singleton, fills the texts through SetLocale, shows the window
 * and then lays out the goal panels through SetControls. Closing clears the stored stage. Playing
 * hides the window and passes the stage-loading step as the hide callback, so the stage controller
 * and global state change run from there.
 */
using UnityEngine;

using static GameEntities;

public class MapBriefingWindow : BaseWindowV4 {
	private static MapBriefingWindow _instance = null;
	public static MapBriefingWindow instance {
		get {
			// The prefab is loaded on first access. Awake also assigns _instance, so either path
			// sets it.
			if(_instance == null) _instance = BaseWindowV4.LoadAndGetPrefab<MapBriefingWindow>();
			return _instance;
		}
	}

	/// <summary>
	/// Checks _instance first, so asking for visibility never loads the prefab.
	/// </summary>
	public static bool Visible { get { return _instance != null && instance.visible; } }

	private StageEntity stageEntity = null;
	private int stars = 0;

	public UILabel labelStage;
	public UILabel labelGoals;

	public Transform leftGoalPanel;
	public UILabel leftGoalLabel;
	public UISprite leftGoalSprite;

	public Transform rightGoalPanel;
	public UILabel rightGoalLabel;
	public UISprite rightGoalSprite;

	public UILabel attemptsLabel;
	public UILabel labelBestScore;

	private Vector3 leftPanelOriginPos = Vector3.zero;

	public static void Activate() {
		instance.HideNow();
	}

	void Awake() {
		base.Awake();
		_instance = this;

		// References set in the inspector are kept. The lookups by child name only fill fields
		// that are still empty.
		if(labelStage == null) labelStage = FindChildComponent<UILabel>("labelStage");
		if(labelGoals == null) labelGoals = FindChildComponent<UILabel>("labelGoals");
		if(leftGoalLabel == null) leftGoalLabel = FindChildComponent<UILabel>("leftGoalLabel");
		if(leftGoalSprite == null) leftGoalSprite = FindChildComponent<UISprite>("leftGoalSprite");
		if(rightGoalLabel == null) rightGoalLabel = FindChildComponent<UILabel>("rightGoalLabel");
		if(rightGoalSprite == null) rightGoalSprite = FindChildComponent<UISprite>("rightGoalSprite");
		if(attemptsLabel == null) attemptsLabel = FindChildComponent<UILabel>("attemptsLabel");
		if(labelBestScore == null) labelBestScore = FindChildComponent<UILabel>("labelBestScore");

		// Remembers the designed position of the left goal panel so SetControls can restore it
		// after centering it for a stage without toy goals.
		if(leftGoalPanel != null) leftPanelOriginPos = leftGoalPanel.localPosition;
	}

	// Update is called once per frame
	void Update() {
		base.Update();
	}

	/// <summary>
	/// A null stage is ignored and the window is left as it was. SetControls runs after Show, and
	/// SetLocale runs before it.
	/// </summary>
	public static void ShowWindow(StageEntity stageEntity, int stars, System.Action onShowAction = null) {
		if(stageEntity != null) {
			instance.stageEntity = stageEntity;
			instance.stars = stars;

			instance.SetLocale();
			instance.Show(onShowAction);

			instance.SetControls();
		}
	}

	public static void HideWindow(System.Action onHideAction) {
		instance.Hide(onHideAction);
	}

	protected override void SetLocale() {
		if(stageEntity != null) {
			if(!stageEntity.IsBonus) {
				// The stage number is formatted by the utility and substituted into the localized
				// stage template. Bonus stages use a fixed title instead.
				string zerosNumber = Utils.ConvertIntToXXFormatString(instance.stageEntity.Number);
				string stageString = LocaleResources.GetStringByName("map_briefing_window_stage_string");
				labelStage.text = string.Format(stageString, zerosNumber);
			} else {
				labelStage.text = LocaleResources.GetStringByName("map_briefing_window_bonus_stage_string");
			}

			labelGoals.text = LocaleResources.GetStringByName("map_briefing_window_goals_label_string");
			leftGoalLabel.text = LocaleResources.GetStringByName("map_briefing_window_goal_yummies_label_string");
			rightGoalLabel.text = LocaleResources.GetStringByName("map_briefing_window_goal_toy_label_string");

			GamerStages.GamerStageValue gamerStage = GamerController.gamer.GamerStages.GetStageById(instance.stageEntity.Id);
			// A stage with no saved record shows a best score of 0.
			labelBestScore.text = LocaleResources.GetStringByName("map_briefing_window_best_score_string", new object[] { gamerStage != null ? gamerStage.BestScore : 0 });
		}
	}

	protected override void SetControls() {
		// Relies on stageEntity being set, which ShowWindow guarantees by calling this only after
		// its null check.
		var goals = stageEntity.GetGoals();
		if(goals != null) {
			// With at least one toy goal, both panels are shown and the right one displays only
			// the first toy. With none, the left panel moves to local zero and the right panel is
			// hidden.
			if(goals.Toys.Length > 0) {
				leftGoalPanel.transform.localPosition = leftPanelOriginPos;
				rightGoalPanel.gameObject.SetActive(true);

				var toyId = goals.Toys[0];
				var toyEntity = GameDictionaries.GetUsableObjectById(toyId);
				// A toy id that is not in the dictionary gives an empty sprite name.
				rightGoalSprite.spriteName = toyEntity != null ? toyEntity.SpriteName : string.Empty;
			} else {
				leftGoalPanel.transform.localPosition = Vector3.zero;
				rightGoalPanel.gameObject.SetActive(false);
			}

			attemptsLabel.text = string.Format("x{0}", goals.AttemptsCount);
		} else {
			attemptsLabel.text = "goals is null";
		}
	}

	public void OnPressCloseButton() {
		// Clearing the stage makes a later SetLocale call do nothing until a new stage is shown.
		instance.stageEntity = null;
		HideWindow(null);
		BaseWindowV4.OnPressButtonClose();
	}

	public void OnPressPlayButton() {
		// Loading is passed as the hide callback. LoadSelectedStage reads stageEntity, which the
		// play path leaves set.
		HideWindow(new System.Action(LoadSelectedStage));
		BaseWindowV4.OnPressButton();
	}

	private void LoadSelectedStage() {
		StageController.SetStage(stageEntity);
		GlobalSequenceController.SetNewState(GlobalSequence.GlobalStateIds.STAGE);
	}
}
