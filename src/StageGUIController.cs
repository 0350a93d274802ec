/*
 * Drives the in-stage HUD (heads-up display). Each frame, Update turns left-mouse input into the
 * static mouse actions, but only while CanInteract allows it. ShowWindows subscribes handlers to
 * routed stage events, and HideWindows removes them; most handlers build a StageTooltip, pass it
 * to StageScoreWindowV2.ShowTooltip, and play the event's sound. The static members reach instance
 * fields through the one component stored in Awake, so that component must exist before
 * ShowWindows or the scroll-position accessors are used. The file also holds the move and jump
 * position rules, the retry popup, an editor-only debug overlay with test keys, and StageTooltip,
 * whose constructor chosen sets its type.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class StageGUIController: MonoBehaviour {

	/// <summary>
	/// A move longer than this distance passes ValidPosition with no border test; shorter moves
	/// must land inside the stage's horizontal bounds.
	/// </summary>
	private const float VALID_MIN_DISTANCE_FROM_LAST_POS_TO_BORDER	= 0.15f;
	/// <summary>
	/// Seconds after a yummy tooltip during which collision tooltips are skipped, so the two do not
	/// appear together.
	/// </summary>
	private const float lastYummiesCollectedDelay					= 0.35f;

	/// <summary>
	/// Set in Awake. ShowWindows passes it to EventRouter, and the scroll and yummy-time accessors
	/// dereference it, so it must be set first.
	/// </summary>
	private static StageGUIController instance			= null;
	/// <summary>
	/// Raised from Update only while CanInteract is true; a null action is skipped.
	/// </summary>
	public static Action OnMouseDown;
	public static Action OnMouseUp;
	public static Action OnMousePress;
	public static Action OnInteractAlarmStart;
	public static Action OnInteractAlarmStop;

	private static bool showDebugInfo	= false;

	/// <summary>
	/// Time.time of the last yummy tooltip shown; OnEventStageGamerCollision compares against it.
	/// </summary>
	private float lastYummiesCollectedTime	= 0;
	private Vector3 lastScrollPos			= Vector3.zero;

	//=======<PUBLIC METHODS>======
	void Awake() {
		instance = this;
	}

	/// <summary>
	/// Activates the stage windows ahead of use. ShowWindows then shows only the score window; the
	/// others are shown later by handlers or debug keys.
	/// </summary>
	public static void PreloadWindows() {
		StageDialogueWindow.Activate();
		StageScoreWindowV2.Activate();
		StagePauseWindow.Activate();
		StageResultWindow.Activate();
	}

	/// <summary>
	/// HideAll runs first so the score window is the only one visible, which is the state CanMove
	/// treats as movable. Each call adds OnStageEnded again with +=, so pair every call with
	/// HideWindows.
	/// </summary>
	public static void ShowWindows() {
		BaseWindowV4.HideAll();
		StageScoreWindowV2.ShowWindow();
		StageController.OnStageEnded += OnStageEnded;

		EventRouter.addListener(RoutedEvent.StageStarted, OnEventStageStarted, instance);
		EventRouter.addListener(RoutedEvent.StageRetried, OnEventStageRetried, instance);
		EventRouter.addListener(RoutedEvent.StageYummyCollected, OnEventStageYummiesCollected, instance);
		EventRouter.addListener(RoutedEvent.StageGamerCollision, OnEventStageGamerCollision, instance);
		EventRouter.addListener(RoutedEvent.StageToysLeft, OnEventStageToysLeft, instance);
		EventRouter.addListener(RoutedEvent.StageToysCollected, OnEventStageToysCollected, instance);
		EventRouter.addListener(RoutedEvent.StageStarsCollectedOne, OnEventStageStarsCollectedOne, instance);
		EventRouter.addListener(RoutedEvent.StageStarsCollectedTwo, OnEventStageStarsCollectedTwo, instance);
		EventRouter.addListener(RoutedEvent.StageStarsCollectedThree, OnEventStageStarsCollectedThree, instance);
		EventRouter.addListener(RoutedEvent.StageJump, OnEventStageJump, instance);
		EventRouter.addListener(RoutedEvent.StageComboScoreCollected, OnEventStageComboScoreCollected, instance);
		EventRouter.addListener(RoutedEvent.StageCustomizeCollected, OnEventStageCustomizeCollected, instance);
		EventRouter.addListener(RoutedEvent.StageAchievementCollected, OnEventStageAchievementCollected, instance);
	}

	/// <summary>
	/// Undoes ShowWindows. Listeners are removed by handler alone, with no owner argument.
	/// </summary>
	public static void HideWindows() {
		StageScoreWindowV2.HideWindow();
		StageController.OnStageEnded -= OnStageEnded;

		EventRouter.removeListener( OnEventStageStarted);
		EventRouter.removeListener( OnEventStageRetried);
		EventRouter.removeListener( OnEventStageToysLeft);
		EventRouter.removeListener( OnEventStageYummiesCollected);
		EventRouter.removeListener( OnEventStageGamerCollision);
		EventRouter.removeListener( OnEventStageToysCollected);
		EventRouter.removeListener( OnEventStageStarsCollectedOne);
		EventRouter.removeListener( OnEventStageStarsCollectedTwo);
		EventRouter.removeListener( OnEventStageStarsCollectedThree);
		EventRouter.removeListener( OnEventStageJump);
		EventRouter.removeListener( OnEventStageComboScoreCollected);
		EventRouter.removeListener( OnEventStageCustomizeCollected);
		EventRouter.removeListener( OnEventStageAchievementCollected);
	}

	/// <summary>
	/// All three conditions must hold; Update reads this every frame before raising any mouse
	/// action.
	/// </summary>
	public static bool CanInteract() {
		return StageController.IsActivated && !CameraController.IsPreviewMode && GlobalSettingsController.GlobalEnabled;
	}
	//=======<PUBLIC METHODS/>======

	//=======<DEBUG INFO>=======
	private void OnGUI() {
		if(Application.isEditor && showDebugInfo) {
			// The gamer script, the STAGE global state and an activated stage are required before
			// any stage data is read.
			if(GamerController.gamer.GamerScript != null && GlobalSequenceController.currentState.id == GlobalSequence.GlobalStateIds.STAGE && StageController.IsActivated) {
				if(StageController.StageParameters != null && StageController.StageParameters.Goals != null) {
					GUILayout.Label(string.Format("Stage Id: {0} / Number {1}", StageController.StageParameters.StageId, StageController.StageParameters.StageNumber));
					// Each target row compares current yummies with the threshold for that star
					// count, from 1 to 3.
					GUILayout.Label(string.Format("Target №1: {0} / {1}", GamerController.gamer.GamerParameters.YummiesCurrent, StageController.StageParameters.Goals.GetYummiesForStar(1)));
					GUILayout.Label(string.Format("Target №2: {0} / {1}", GamerController.gamer.GamerParameters.YummiesCurrent, StageController.StageParameters.Goals.GetYummiesForStar(2)));
					GUILayout.Label(string.Format("Target №3: {0} / {1}", GamerController.gamer.GamerParameters.YummiesCurrent, StageController.StageParameters.Goals.GetYummiesForStar(3)));
					GUILayout.Label(string.Format("Total: {0} / {1}", GamerController.gamer.GamerParameters.YummiesCurrent, StageController.StageParameters.TotalYummiesCount));

					GUILayout.Label(string.Format("Gravity: {0}", Physics.gravity));	
					GUILayout.Label(string.Format("Accelerometer: {0}", Input.acceleration));	
					GUILayout.Label(string.Format("Tilt angle: {0}", GamerController.gamer.GamerScript.AccelerometerAngleString));	
					GUILayout.Label(string.Format("MouseInteract: {0}", GamerController.gamer.GamerScript.MouseInteract));	
				}
			}
		}
	}
	//=======<DEBUG INFO/>=======

	//=======<EVENTS>=======
	public static Vector3 LastScrollPos {
		// Reads through instance, so this throws a NullReferenceException if no component has run
		// Awake yet.
		get { return instance.lastScrollPos; }
	}

	public static void UpdateLastScrollPos(Vector3 lastScrollPos) {
		instance.lastScrollPos = lastScrollPos;
	}

	/// <summary>
	/// OnMousePress fires on every frame the button is held; OnMouseDown and OnMouseUp fire only on
	/// the frames where the state changes. On the first frame of a click, press fires before down.
	/// </summary>
	private void Update() {
		if(CanInteract()) {
			if(Input.GetMouseButton(0)) {
				if(OnMousePress != null) {
					OnMousePress();
				}
			}

			if(Input.GetMouseButtonDown(0)) {
				if(OnMouseDown != null) {
					OnMouseDown();
				}
			}

			if(Input.GetMouseButtonUp(0)) {
				if(OnMouseUp != null) {
					OnMouseUp();
				}
			}
		}
		// The editor shortcuts below run whether or not CanInteract allows it.
		if (Application.isEditor) { 
			if(Input.GetKeyDown(KeyCode.I)) {
				showDebugInfo = !showDebugInfo;
			}
			if(Input.GetKeyDown(KeyCode.F7)) {
				List<long> customizeTest = new List<long>();
				customizeTest.Add(GameDictionaries.GetRandomUsableWithCustomize());
				
				List<long> toysTest = new List<long>();
				toysTest.Add(GameDictionaries.GetRandomUsableWithToy());
				
				// Integer Random.Range excludes its upper bound, so it returns 0 or 1 and WIN or
				// LOSE each come up half the time.
				StageResult.StageResultType resultType = (0 == UnityEngine.Random.Range(0,2)) ? StageResult.StageResultType.WIN : StageResult.StageResultType.LOSE;
				// Builds a test result for the current stage id, so StageParameters must already
				// be set.
				StageResult testResult = new StageResult(resultType, StageResult.StageResultFail.NONE, StageController.StageParameters.StageId, 1000, 1000, 1000, toysTest, 200, customizeTest);
				StageResultWindow.ShowWindow(testResult);
			}
			if(Input.GetKeyDown(KeyCode.F6)) {
				StageScoreWindowV2.RemoveTooltips();
				// F6 toggles the result window and clears score tooltips first.
				if(false == StageResultWindow.Visible) {
					StageResult testResult = new StageResult(StageResult.StageResultType.WIN, StageResult.StageResultFail.NONE, StageController.StageParameters.StageId, 1000, 1000, 1000, new List<long>(), 200, new List<long>());
					StageResultWindow.ShowWindow(testResult);
				} else {
					StageResultWindow.HideWindow();
				}
			}
			if(Input.GetKeyDown(KeyCode.F5)) {
				EventRouter.fire(RoutedEvent.StageStarted);
			}
			if(Input.GetKeyDown(KeyCode.F4)) {
				if(false == MainCustomizeWindowV2.Visible) {
					MainCustomizeWindowV2.ShowWindow();
				} else {
					MainCustomizeWindowV2.HideWindow();
				}
			}
			if(Input.GetKeyDown(KeyCode.F3)) {
				if(false == StageDialogueWindow.Visible) {
					StageDialogueWindow.ShowWindow(StageController.StageParameters.Dialogue, true);
				} else {
					StageDialogueWindow.HideWindow();
				}
			}
			if(Input.GetKeyDown(KeyCode.F2)) {
				if(TooltipAchievementsWindow.Visible) {
					TooltipAchievementsWindow.HideWindow();
				} else {
					// The upper bound is excluded, so the index is valid whenever the achievements
					// list is not empty.
					int index = UnityEngine.Random.Range(0, GameDictionaries.achievements.Count);
					GameEntities.AchievementEntity testAchieve = GameDictionaries.achievements[index];
					TooltipAchievementsWindow.ShowWindow(testAchieve);
				}
			}
			if(Input.GetKeyDown(KeyCode.F1)) {
				GamerController.gamer.GamerScript.PlayHitAnimation();
			}
		}
	}
	//=======<EVENTS/>=======

	//=======<VALIDATORS>=======
	public static bool ValidPosition(Vector3 lastPos, Vector3 targetPos) {
		// Example: lastPos (0,0,0) and targetPos (0.1,0,0) are 0.1 apart, which is not above 0.15.
		// The result then depends on whether x = 0.1 lies strictly between TopLeftMark.x and
		// BottomRightMark.x.
		float distance = Vector3.Distance(lastPos, targetPos);
		if(distance > VALID_MIN_DISTANCE_FROM_LAST_POS_TO_BORDER) {
			return true;
		} 

		return Stage2DController.TopLeftMark.x < targetPos.x && targetPos.x < Stage2DController.BottomRightMark.x;
	}

	/// <summary>
	/// Movement is allowed only in the STAGE global state.
	/// </summary>
	public static bool CanMove() {
		if(GlobalSequenceController.currentState.id != GlobalSequence.GlobalStateIds.STAGE) {
			return false;
		}

		// Movement is blocked only when the score window is shown together with at least one other
		// window. If the score window is absent, the window count does not matter.
		if(BaseWindowV4.ShowedWindowsType.Contains(typeof(StageScoreWindowV2)) && BaseWindowV4.ShowedWindowsType.Count > 1) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// Clamps to the stage rectangle, reading left and top from TopLeftMark and right and bottom
	/// from BottomRightMark. The top y is expected to be above the bottom y. z is always reset to
	/// 0. Example: with left -5, right 5, top 3 and bottom -3, the position (7,-4,2) becomes
	/// (5,-3,0).
	/// </summary>
	public static Vector3 GetJumpPosition(Vector3 position) {
		float borderLeft	= Stage2DController.TopLeftMark.x;
		float borderRight	= Stage2DController.BottomRightMark.x;
		float borderTop		= Stage2DController.TopLeftMark.y;
		float borderBottom	= Stage2DController.BottomRightMark.y;

		float x = Math.Max(borderLeft, Math.Min(position.x, borderRight));
		float y = Math.Max(borderBottom, Math.Min(position.y, borderTop));

		return new Vector3(x, y, 0);
	}
	//=======<VALIDATORS/>=======

	//=======<POPUP WINDOWS>======
	public static void ShowPopupWindow_RetryStage() {
		// If the current stage id has no dictionary entry, no popup is shown.
		GameEntities.StageEntity currentStage = GameDictionaries.GetStageById(StageController.StageParameters.StageId);
		if(currentStage != null) {
			string title = string.Empty;
			// Bonus stages get a title with no number; other stages put the formatted stage number
			// into the title template.
			if(!currentStage.IsBonus) {
				string stageNumber = Utils.ConvertIntToXXFormatString(currentStage.Number);
				title = string.Format(LocaleResources.GetStringByName("common_popup_window_title_retry_level_string"), stageNumber);
			} else {
				title = LocaleResources.GetStringByName("common_popup_window_title_retry_bonus_level_string");
			}
			string description = LocaleResources.GetStringByName("common_popup_window_description_retry_level_string");
			// OnAnswerSuccessRetryStage is the popup's callback and ignores its parameter.
			CommonPopupWindow.ShowWindow(title, description, OnAnswerSuccessRetryStage);
		}
	}

	private static void OnAnswerSuccessRetryStage(object param) {
		StageController.Retry();
	}
	//=======<POPUP WINDOWS/>======
	//*************************************************************************************


	//*************************EVENT HANDLER METHODS****************************************
	//=======<DELEGATE HANDLERS>=======
	private static void OnStageEnded(StageResult result) {
		// Clears any score tooltips still on screen when the stage ends.
		StageScoreWindowV2.RemoveTooltips();
	}
	//=======<DELEGATE HANDLERS/>=======

	//=======<FIRE HANDLERS>=======
	private static void OnEventStageStarted(RoutedEvent ev, object[] paramValues) {
		// Tutorial stages always get the tutorial text with the stage number, even if they are
		// bonus stages. Other stages pick the bonus or numbered text.
		string message = string.Empty;
		if(!TutorialController.IsTutorialStage(StageController.StageParameters.StageId)) {
			if(!StageController.StageParameters.IsBonus) {
				message = string.Format(LocaleResources.GetStringByName("stage_gui_window_event_stage_started_string"), StageController.StageParameters.StageNumber);
			} else {
				message = LocaleResources.GetStringByName("stage_gui_window_event_bonus_stage_started_string");
			}
		} else {
			message = string.Format(LocaleResources.GetStringByName("stage_gui_window_event_tutorial_stage_started_string"), StageController.StageParameters.StageNumber);
		}

		// Stage-wide messages use the large tooltip spot and pass true to ShowTooltip. Tooltips
		// anchored to the gamer pass false.
		Vector3 pos			= StageScoreWindowV2.LargeTooltipPosition;
		string tooltipType	= GetTooltipPrefabByRoutedEvent(ev);
		StageTooltip tooltip = new StageTooltip(message, pos, tooltipType);
		StageScoreWindowV2.ShowTooltip(tooltip, true);

		SoundController.PlaySoundByRoutedEvent(ev, null);
	}

	/// <summary>
	/// Picks the message the same way as OnEventStageStarted, using the retried text keys.
	/// </summary>
	private static void OnEventStageRetried(RoutedEvent ev, object[] paramValues) {
		string message = string.Empty;
		if(!TutorialController.IsTutorialStage(StageController.StageParameters.StageId)) {
			if(!StageController.StageParameters.IsBonus) {
				message = string.Format(LocaleResources.GetStringByName("stage_gui_window_event_stage_retried_string"), StageController.StageParameters.StageNumber);
			} else {
				message = LocaleResources.GetStringByName("stage_gui_window_event_bonus_stage_retried_string");
			}
		} else {
			message = string.Format(LocaleResources.GetStringByName("stage_gui_window_event_tutorial_stage_retried_string"), StageController.StageParameters.StageNumber);
		}

		Vector3 pos			= StageScoreWindowV2.LargeTooltipPosition;
		string tooltipType	= GetTooltipPrefabByRoutedEvent(ev);
		StageTooltip tooltip = new StageTooltip(message, pos, tooltipType);
		StageScoreWindowV2.ShowTooltip(tooltip, true);

		SoundController.PlaySoundByRoutedEvent(ev, null);
	}

	private static void OnEventStageToysLeft(RoutedEvent ev, object[] paramValues) {
	}

	/// <summary>
	/// Expects a usable object id in slot 0, as long or ObscuredLong. Any other payload, or an id
	/// with no usable entry, shows nothing and leaves the yummy time unchanged.
	/// </summary>
	private static void OnEventStageYummiesCollected(RoutedEvent ev, object[] paramValues) {
		if(paramValues.Length > 0) {
			if(paramValues[0] is long || paramValues[0] is CodeStage.AntiCheat.ObscuredTypes.ObscuredLong) {
				long usableObjectId = paramValues[0] is CodeStage.AntiCheat.ObscuredTypes.ObscuredLong ? (int)((CodeStage.AntiCheat.ObscuredTypes.ObscuredLong)paramValues[0]) : (long)paramValues[0];
				GameEntities.UsableObjectEntity usable = GameDictionaries.GetUsableObjectById(usableObjectId);
				if(usable != null) {
					string message		= string.Format("+{0}", usable.Score);
					// Puts the tooltip one world unit above the gamer, then converts that point to
					// GUI coordinates.
					Vector3 pos			= GamerController.gamer.GamerScript.Position + Vector3.up;
					pos					= StageScoreWindowV2.ConvertPositionToGUI(pos);
					string tooltipType	= GetTooltipPrefabByRoutedEvent(ev);
					StageTooltip tooltip = new StageTooltip(message, pos , tooltipType);
					StageScoreWindowV2.ShowTooltip(tooltip, false);

					SoundController.PlaySoundByRoutedEvent(ev, null);
					// Starts the window in which OnEventStageGamerCollision skips its tooltip.
					instance.lastYummiesCollectedTime = Time.time;
				}
			}
		}
	}

	private static void OnEventStageGamerCollision(RoutedEvent ev, object[] paramValues) {
		// Example: a yummy tooltip at 10.0s and a collision at 10.2s give 0.2 < 0.35, so nothing
		// is shown. A collision at 10.4s shows a tooltip.
		if(Time.time - instance.lastYummiesCollectedTime < lastYummiesCollectedDelay) {
			return;
		}
		if(paramValues.Length > 0) {
			if(paramValues[0] is long || paramValues[0] is CodeStage.AntiCheat.ObscuredTypes.ObscuredLong) {
				// A random key from the collision list is localized; the payload value itself is
				// only type-checked and not used.
				string message		= GetRandomText(LocaleResources.localizationCollisions);
				Vector3 pos			= GamerController.gamer.GamerScript.Position;
				pos					= StageScoreWindowV2.ConvertPositionToGUI(pos);
				string tooltipType	= GetTooltipPrefabByRoutedEvent(ev);
				StageTooltip tooltip = new StageTooltip(message, pos , tooltipType);
				StageScoreWindowV2.ShowTooltip(tooltip, false);

				SoundController.PlaySoundByRoutedEvent(ev, null);
			}
		}
	}

	private static void OnEventStageToysCollected(RoutedEvent ev, object[] paramValues) {
		SoundController.PlaySoundByRoutedEvent(ev, null);
	}

	private static void OnEventStageStarsCollectedOne(RoutedEvent ev, object[] paramValues) {
		// The star number passed to ShowStar matches the routed event: one, two or three.
		StageScoreWindowV2.ShowStar(1);
		SoundController.PlaySoundByRoutedEvent(ev, null);
	}

	private static void OnEventStageStarsCollectedTwo(RoutedEvent ev, object[] paramValues) {
		StageScoreWindowV2.ShowStar(2);
		SoundController.PlaySoundByRoutedEvent(ev, null);
	}

	private static void OnEventStageStarsCollectedThree(RoutedEvent ev, object[] paramValues) {
		StageScoreWindowV2.ShowStar(3);
		SoundController.PlaySoundByRoutedEvent(ev, null);
	}

	private static void OnEventStageCustomizeCollected(RoutedEvent ev, object[] paramValues) {
		string message		= LocaleResources.GetStringByName("stage_score_window_tooltip_customize_collected_string");
		Vector3 pos			= StageScoreWindowV2.LargeTooltipPosition;
		string tooltipType	= GetTooltipPrefabByRoutedEvent(ev);
		StageTooltip tooltip = new StageTooltip(message, pos , tooltipType);
		StageScoreWindowV2.ShowTooltip(tooltip, true);

		SoundController.PlaySoundByRoutedEvent(ev, null);
	}

	private static void OnEventStageAchievementCollected(RoutedEvent ev, object[] paramValues) {
		SoundController.PlaySoundByRoutedEvent(ev, null);
	}

	/// <summary>
	/// Slot 0 holds the current attempt as int or ObscuredInt; GetJumpTooltipText turns it into the
	/// message.
	/// </summary>
	private static void OnEventStageJump(RoutedEvent ev, object[] paramValues) {
		if(paramValues.Length > 0) {
			if(paramValues[0] is int || paramValues[0] is CodeStage.AntiCheat.ObscuredTypes.ObscuredInt) {
				int currentAttempt = paramValues[0] is CodeStage.AntiCheat.ObscuredTypes.ObscuredInt ? (int)((CodeStage.AntiCheat.ObscuredTypes.ObscuredInt)paramValues[0]) : (int)paramValues[0];
				string message		= GetJumpTooltipText(currentAttempt);
				Vector3 pos			= StageScoreWindowV2.LargeTooltipPosition;
				string tooltipType	= GetTooltipPrefabByRoutedEvent(ev);
				StageTooltip tooltip = new StageTooltip(message, pos , tooltipType);
				StageScoreWindowV2.ShowTooltip(tooltip, true);

				SoundController.PlaySoundByRoutedEvent(ev, null);
			}
		}
	}

	/// <summary>
	/// Needs two int or ObscuredInt values, score then combo. They fill {0} and {1} of a random
	/// combo template.
	/// </summary>
	private static void OnEventStageComboScoreCollected(RoutedEvent ev, object[] paramValues) {
		if(paramValues.Length > 1) {
			if(paramValues[0] is int || paramValues[0] is CodeStage.AntiCheat.ObscuredTypes.ObscuredInt) {
				if(paramValues[1] is int || paramValues[1] is CodeStage.AntiCheat.ObscuredTypes.ObscuredInt) {
					int score = paramValues[0] is CodeStage.AntiCheat.ObscuredTypes.ObscuredInt ? (int)((CodeStage.AntiCheat.ObscuredTypes.ObscuredInt)paramValues[0]) : (int)paramValues[0];
					int combo = paramValues[1] is CodeStage.AntiCheat.ObscuredTypes.ObscuredInt ? (int)((CodeStage.AntiCheat.ObscuredTypes.ObscuredInt)paramValues[1]) : (int)paramValues[1];
					string message		= string.Format(GetRandomText(LocaleResources.localizationComboScore), score, combo);
					Vector3 pos			= StageScoreWindowV2.LargeTooltipPosition;
					string tooltipType	= GetTooltipPrefabByRoutedEvent(ev);
					StageTooltip tooltip = new StageTooltip(message, pos , tooltipType);
					StageScoreWindowV2.ShowTooltip(tooltip, true);

					SoundController.PlaySoundByRoutedEvent(ev, null);
				}
			}
		}
	}
	//=======<FIRE HANDLERS/>=======
	//*************************EVENT HANDLER METHODS/****************************************
	//*************************************************************************************

	//=======<HELPERS>=======
	private static string GetTooltipPrefabByRoutedEvent(RoutedEvent ev) {
		// When no entry matches, it logs an error and returns an empty name, and the resulting
		// tooltip reports IsValid as false.
		GameEntities.TooltipEntity tooltipEntity = GameDictionaries.GetTooltipEntityByRoutedEvent(ev);
		if(tooltipEntity != null) {
			return tooltipEntity.PrefabName;
		}
		Debug.LogError("Not found tooltip prefab for event " + ev);
		return string.Empty;
	}

	private static string GetJumpTooltipText(int currentAttempt) {
		// When no attempts are left, the last-time text is always returned, whatever the attempt
		// number.
		if(((int)GamerController.gamer.GamerParameters.AttemptsLeft) == 0) {
			return LocaleResources.GetStringByName("stage_score_window_tooltip_jump_last_time_string");
		}
		// The attempt is zero-based and the text keys start at 1. Example: currentAttempt 2 gives
		// key 3. Attempts below 0 or above 4 return an empty string, which makes the tooltip
		// invalid.
		int attempNumber = currentAttempt + 1;
		// The map is rebuilt and re-localized on every call.
		Dictionary<int, string> jumpTexts = new Dictionary<int, string>();
		jumpTexts.Add(1, LocaleResources.GetStringByName("stage_score_window_tooltip_jump_1_time_string"));
		jumpTexts.Add(2, LocaleResources.GetStringByName("stage_score_window_tooltip_jump_2_time_string"));
		jumpTexts.Add(3, LocaleResources.GetStringByName("stage_score_window_tooltip_jump_3_time_string"));
		jumpTexts.Add(4, LocaleResources.GetStringByName("stage_score_window_tooltip_jump_4_time_string"));
		jumpTexts.Add(5, LocaleResources.GetStringByName("stage_score_window_tooltip_jump_5_time_string"));
		if(jumpTexts.ContainsKey(attempNumber)) {
			return jumpTexts[attempNumber];
		}
		return string.Empty;
	}

	private static string GetRandomText(List<string> list) {
		// The list must not be empty: with no entries, Random.Range(0,0) gives 0 and the list
		// indexer throws.
		int index = UnityEngine.Random.Range(0, list.Count);
		return LocaleResources.GetStringByName(list[index]);
	}
	//=======<HELPERS/>=======

}

/// <summary>
/// Data handed to StageScoreWindowV2.ShowTooltip. The image and two-line constructors first run the
/// basic one, which sets COMMON, and then overwrite type with their own value.
/// </summary>
public class StageTooltip
{
	public enum StageTooltipType
	{
		COMMON,
		IMAGE,
		TWO_LINES
	}

	// message
	public string message;
	/// <summary>
	/// Set only by the two-line constructor; otherwise it stays null.
	/// </summary>
	public string message2;

	// position
	public Vector3 position;

	// tooltip prefab name
	public string prefabName;
	/// <summary>
	/// Set only by the image constructor; otherwise it stays null.
	/// </summary>
	public string imageName { get; private set; }

	// type
	public StageTooltipType type { get; private set; }

	// Initialization
	public StageTooltip(string message, Vector3 position, string prefabName)
	{
		type				= StageTooltipType.COMMON;
		this.position		= position;
		this.prefabName		= prefabName;
		this.message		= message;
	}

	public StageTooltip(string message, Vector3 position, string prefabName, string spritePath) : this(message, position, prefabName)
	{
		type				= StageTooltipType.IMAGE;
		imageName			= spritePath;
	}

	public StageTooltip(string message, string message2, Vector3 position, string prefabName) : this(message, position, prefabName)
	{
		type				= StageTooltipType.TWO_LINES;
		this.message2		= message2;
	}

	/// <summary>
	/// Checks only message and prefabName; message2 and imageName are not checked.
	/// </summary>
	public bool IsValid {
		get{ return (false == string.IsNullOrEmpty(message) && false == string.IsNullOrEmpty(prefabName)); }
	}

}
