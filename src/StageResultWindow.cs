/*
 * Shows the end-of-stage result window for a win or a loss. ShowWindow stores the StageResult,
 * then sets social posting availability, the win/lose controls, the star animation, the localized
 * texts and the animated score count, in that order. The result field is shared by every later
 * step. Buttons hide the window with a follow-up action that saves progress and changes the global
 * game state. It can update the best score, update the stage, open the next stage, load the next
 * tutorial stage or post to social networks first.
 */
using static GameEntities;
using System.Collections;
using UnityEngine;
using System;

/// <summary>
/// Окно результата уровня.
/// </summary>

public class StageResultWindow : BaseWindowV4
{
	/// <summary>
	/// Clip name under which imageStarAnimation is added to each star's Animation component and
	/// later played.
	/// </summary>
	private const string imageStarAnimationName = "StarAnimation";

	/// <summary>
	/// Set by ShowWindow before any other step. SetControls, ShowRewardIfNeed and
	/// ShowCollectedToyIfNeed read it without a null check.
	/// </summary>
	private StageResult result;
	
	// DO NOT RENAME THIS FIELDS (SEE TUTORIAL PREFAB)
	[SerializeField] private GameObject backgroundWin;
	[SerializeField] private GameObject backgroundLose;
	[SerializeField] private UISprite backgroundLight;
	[SerializeField] private UIButton buttonRetryWin;
	[SerializeField] private UIButton buttonRetryLose;
	[SerializeField] private UIButton buttonMenu;
	[SerializeField] private UIButton buttonPlay;
	[SerializeField] private UIButton buttonFacebook;
	[SerializeField] private UISprite buttonFacebookChecker; 
	[SerializeField] private UIButton buttonTwitter;
	[SerializeField] private UISprite buttonTwitterChecker;
	[SerializeField] private UILabel titleWin;
	[SerializeField] private UILabel titleLose;
	[SerializeField] private UILabel messageWin;
	[SerializeField] private UILabel messageLose;
	[SerializeField] private UISprite gamerImageWin;
	[SerializeField] private UISprite gamerImageLose;
	/// <summary>
	/// Star sprites by position: index 0 is the first star. A win shows as many as result.Stars,
	/// capped by the array length.
	/// </summary>
	[SerializeField] private UISprite[] imageStars = new UISprite[3];
	[SerializeField] private UILabel labelScore;
	[SerializeField] private UILabel labelBestScore;
	[SerializeField] private UILabel labelBonusScore;
	[SerializeField] private ParticleSystem[] particlesWin;
	[SerializeField] private GameObject losePanel;
	[SerializeField] private UILabel loseLabel;
	/// <summary>
	/// Its length sets the spacing between star appearances and when the controls unlock.
	/// </summary>
	[SerializeField] private AnimationClip imageStarAnimation;

	[SerializeField] private GameObject customizeSubPanel;
	[SerializeField] private UILabel customizeSubTitle;
	[SerializeField] private UILabel customizeSubDescription;
	[SerializeField] private Animation customizeSubAnimation;

	[SerializeField] private GameObject collectToySubPanel;
	[SerializeField] private UISprite collectToySprite;
	[SerializeField] private UILabel collectToySpriteName;
	[SerializeField] private UILabel collectToySubTitle;
	[SerializeField] private UILabel collectToySubDescription;
	[SerializeField] private Animation collectToySubAnimation;

	/// <summary>
	/// Checkbox sprite names used for the Facebook and Twitter toggles, in both SetControls and the
	/// button handlers.
	/// </summary>
	private string CHECK_BOX_ON_SPRITE_NAME = "btn_checkbox_on";
	private string CHECK_BOX_OFF_SPRITE_NAME = "btn_checkbox_off";

	/// <summary>
	/// Computed once per ShowWindow by SetSocialNetworks. It decides whether the social buttons
	/// appear on a win and whether pressing Play queues posts.
	/// </summary>
	private bool socialNetworksAvailable = false;

	[SerializeField] private Transform dummyRoot;
	/// <summary>
	/// Created once by SetDummy and then reused. ShowRewardIfNeed shows no reward panel while it is
	/// null.
	/// </summary>
	private GUIDummyObject dummy;


	/// <summary>
	/// Lazily loads the window prefab on first access; Awake also assigns the field, so a window
	/// already in the scene is reused.
	/// </summary>
	public static StageResultWindow instance
	{
		get 
		{ 
			if (_instance == null)
			{
				_instance = LoadAndGetPrefab<StageResultWindow>();
			}

			return _instance; 
		}
	}

	private static StageResultWindow _instance = null;

	/// <summary>
	/// Goes through the instance getter, so the prefab is loaded if needed before Hide runs with no
	/// follow-up action.
	/// </summary>
	public static void Activate()
	{
		instance.Hide(null);
	}

	/// <summary>
	/// Checks the backing field first so that asking for visibility never loads the prefab.
	/// </summary>
	public static bool Visible
	{
			get { return _instance != null && instance.visible; }
	}

	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
		base.Awake();
		
		// Registers this object as the singleton even when it was created by the scene rather than
		// through the getter.
		_instance = this;

		// DO NOT RENAME THIS FIELDS (SEE TUTORIAL PREFAB)
		if (backgroundLight == null)
		{
			// Each lookup below fills a reference only when the inspector left it empty, finding
			// the child component by that exact name. Fields not listed here have no fallback.
			backgroundLight = FindChildComponent<UISprite>("backgroundLight");
		}

		if (buttonMenu == null)
		{
			buttonMenu = FindChildComponent<UIButton>("buttonMenu");
		}
		
		if (buttonPlay == null)
		{
			buttonPlay = FindChildComponent<UIButton>("buttonPlay");
		}
		
		if (buttonRetryWin == null)
		{
			buttonRetryWin = FindChildComponent<UIButton>("buttonRetryWin");
		}

		if (buttonRetryLose == null)
		{
			buttonRetryLose = FindChildComponent<UIButton>("buttonRetryLose");
		}

		if (buttonFacebook == null)
		{
			buttonFacebook = FindChildComponent<UIButton>("buttonFacebook");
		}
		
		if (buttonTwitter == null)
		{
			buttonTwitter = FindChildComponent<UIButton>("buttonTwitter");
		}
		
		if (titleWin == null)
		{
			titleWin = FindChildComponent<UILabel>("titleWin");
		}
		
		if (titleLose == null)
		{
			titleLose = FindChildComponent<UILabel>("titleLose");
		}

		if (messageWin == null)
		{
			messageWin = FindChildComponent<UILabel>("messageWin");
		}
		
		if (messageLose == null)
		{
			messageLose = FindChildComponent<UILabel>("messageLose");
		}
		
		if (gamerImageWin == null)
		{
			gamerImageWin = FindChildComponent<UISprite>("gamerImageWin");
		}

		if (gamerImageLose == null)
		{
			gamerImageLose = FindChildComponent<UISprite>("gamerImageLose");
		}
				
		if (labelScore == null)
		{
			labelScore = FindChildComponent<UILabel>("labelScore");
		}
		
		if (labelBestScore == null)
		{
			labelBestScore = FindChildComponent<UILabel>("labelBestScore");
		}
		
		if (labelBonusScore == null)
		{
			labelBonusScore = FindChildComponent<UILabel>("labelBonusScore");
		}
	}

	/// <summary>
	/// The call order matters. SetAndAnimateStars calls StopAllCoroutines, so the score coroutine
	/// must start after it or it would be cancelled. SetLocale clears the score labels, and the
	/// counter then fills them.
	/// </summary>
	public static void ShowWindow(StageResult result)
	{
		instance.result = result;
		
		instance.Show();

		instance.SetSocialNetworks();
		instance.SetControls();
		instance.SetAndAnimateStars();
		instance.SetLocale();
		
		// The bonus label counts up ScoreAttemptsLeft, while SetControls decides its visibility
		// from AttemptsLeft.
		instance.ShowCalculatingScore(result.Score, result.ScoreAttemptsLeft);
	}

	private void ShowCalculatingScore(int score, int bonusScore)
	{
		StartCoroutine(CalculateScore(score, bonusScore));
	}
	
	/// <summary>
	/// Counts both labels up from zero with a sine ease-out over the configured duration. Example:
	/// duration 2 s, 1 s passed, score 1000 gives sin(π/4) ≈ 0.707, Lerp ≈ 707.1, shown as 708.
	/// </summary>
	private IEnumerator CalculateScore(int score, int bonusScore)
	{
		float duration = GameDictionaries.GlobalSettings.StageResultScoreDuration;
		float passedTime = 0;
		float moveStartTime = Time.time;
		
		// If the duration is zero or negative the loop is skipped and only the exact final values
		// are written.
		while ((passedTime = Time.time - moveStartTime) < duration)
		{
			// Yields before drawing, so each frame's value uses a fresh Time.time.
			yield return null;

			var sinePart = Mathf.Sin(Mathf.PI * 0.5f * passedTime / duration);
			var nextScore = Mathf.CeilToInt(Mathf.Lerp(0, score, sinePart));
			var nextBonusScore = Mathf.CeilToInt(Mathf.Lerp(0, bonusScore, sinePart));

			labelScore.text = string.Format(LocaleResources.GetStringByName("stage_result_window_score_string"), nextScore);
			labelBonusScore.text = string.Format(LocaleResources.GetStringByName("stage_result_window_bonus_score_string"), nextBonusScore);
		}
		
		// Writes the exact targets after the loop, because the last eased frame usually stops
		// short of them.
		labelScore.text = string.Format(LocaleResources.GetStringByName("stage_result_window_score_string"), score);
		labelBonusScore.text = string.Format(LocaleResources.GetStringByName("stage_result_window_bonus_score_string"), bonusScore);
	}

	private void SetSocialNetworks()
	{
		// All four conditions are needed: the global switch, an internet connection, a stage that
		// is not a tutorial, and a stage at or beyond the configured minimum.
		socialNetworksAvailable = GameDictionaries.GlobalSettings.SocialNetworksEnabled 
			&& SocialNetworkController.IsInternetAvailable
			&& !TutorialController.IsTutorialStage(result.StageId)
			&& GameDictionaries.IsStageMoreOrEqualsThen(result.StageId, GameDictionaries.GlobalSettings.SocialNetworksMinStage);
	}

	/// <summary>
	/// Sets controls.
	/// </summary>
	protected override void SetControls()
	{
		// The dummy must exist before ShowRewardIfNeed, which skips the reward panel without it.
		SetDummy();
		
		ShowRewardIfNeed();
		ShowCollectedToyIfNeed();

		// Each branch sets every toggled object explicitly, because the same window instance is
		// reused between wins and losses. Result types other than WIN and LOSE change nothing.
		switch (result.Type)
		{
			case StageResult.StageResultType.WIN:

				backgroundWin.gameObject.SetActive(true);
				backgroundLose.gameObject.SetActive(false);
				
				backgroundLight.gameObject.SetActive(true);

				buttonPlay.gameObject.SetActive(true);
				buttonRetryWin.gameObject.SetActive(true);
				buttonRetryLose.gameObject.SetActive(false);
				buttonMenu.gameObject.SetActive(false);

				buttonFacebook.gameObject.SetActive(socialNetworksAvailable);
				buttonTwitter.gameObject.SetActive(socialNetworksAvailable);
				buttonFacebookChecker.gameObject.SetActive(true);
				buttonTwitterChecker.gameObject.SetActive(true);
				buttonFacebookChecker.spriteName = GamerController.gamer.GamerSettings.PostFacebookStageResultWindow ? CHECK_BOX_ON_SPRITE_NAME : CHECK_BOX_OFF_SPRITE_NAME;
				buttonTwitterChecker.spriteName = GamerController.gamer.GamerSettings.PostTwitterStageResultWindow ? CHECK_BOX_ON_SPRITE_NAME : CHECK_BOX_OFF_SPRITE_NAME;

				losePanel.gameObject.SetActive(false);

				foreach (var particle in particlesWin)
				{
					if (particle != null)
					{
						particle.gameObject.SetActive(true);

						// Stopping first makes a particle system that is still running restart
						// from the beginning.
						if (particle.isPlaying)
						{
							particle.Stop();
						}

						particle.Play();
					}
				}

				var gamerStage = GamerController.gamer.GamerStages.GetStageById(result.StageId);

				if (gamerStage != null)
				{
					if (gamerStage.CanFacebookPost)
					{
						Debug.Log("CanFacebookPost");
					}
					
					if (gamerStage.CanTwitterPost)
					{
						Debug.Log("CanTwitterPost");
					}
				}

				titleWin.gameObject.SetActive(true);
				messageWin.gameObject.SetActive(true);
				gamerImageWin.gameObject.SetActive(true);
				
				titleLose.gameObject.SetActive(false);
				messageLose.gameObject.SetActive(false);
				gamerImageLose.gameObject.SetActive(false);
				
				// The bonus label shows on a win only while attempts remain.
				labelBonusScore.gameObject.SetActive(result != null && result.AttemptsLeft > 0);

				break;
				
			case StageResult.StageResultType.LOSE:
				
				backgroundWin.gameObject.SetActive(false);
				backgroundLose.gameObject.SetActive(true);
				
				backgroundLight.gameObject.SetActive(false);
				
				buttonPlay.gameObject.SetActive(false);
				buttonRetryWin.gameObject.SetActive(false);
				buttonRetryLose.gameObject.SetActive(true);
				buttonMenu.gameObject.SetActive(true);

				buttonFacebook.gameObject.SetActive(false);
				buttonTwitter.gameObject.SetActive(false);

				losePanel.gameObject.SetActive(true);

				// Particles are stopped and deactivated so a loss shown after a win shows none.
				foreach (var particle in particlesWin)
				{
					if (particle != null)
					{
						particle.Stop();
						particle.gameObject.SetActive(false);
					}
				}
				
				titleWin.gameObject.SetActive(false);
				messageWin.gameObject.SetActive(false);
				gamerImageWin.gameObject.SetActive(false);
								
				titleLose.gameObject.SetActive(true);
				messageLose.gameObject.SetActive(true);
				gamerImageLose.gameObject.SetActive(true);
				
				labelBonusScore.gameObject.SetActive(false);

				break;
		}
	}

	/// <summary>
	/// Sets the locale.
	/// </summary>
	protected override void SetLocale()
	{
		// Without stage parameters, none of the texts below are set and the previous values stay.
		if (StageController.StageParameters == null)
		{
			return;
		}

		// Regular stages show their number in the title; bonus stages use a separate fixed title.
		if (!StageController.StageParameters.IsBonus)
		{
			titleWin.text = string.Format(
				LocaleResources.GetStringByName("stage_result_window_title_win_string"),
				StageController.StageParameters.StageNumber);
		}
		else
		{
			titleWin.text = LocaleResources.GetStringByName("stage_result_window_title_win_bonus_string");
		}

		messageWin.text = LocaleResources.GetStringByName("stage_result_window_message_win_string");
		titleLose.text = LocaleResources.GetStringByName("stage_result_window_title_lose_string");
		messageLose.text = LocaleResources.GetStringByName("stage_result_window_message_lose_string");
		
		if (result != null)
		{
			var stage = GamerController.gamer.GamerStages.GetStageById(result.StageId);
			// A stage the player has no record for shows a best score of 0.
			var bestScore = stage != null ? stage.BestScore : 0;

			labelBestScore.text = string.Format(LocaleResources.GetStringByName("stage_result_window_best_score_string"), bestScore);

			// Cleared here so that CalculateScore, started after this method, is the only thing
			// that fills them.
			labelScore.text = labelBonusScore.text = string.Empty;

			var loseReason = string.Empty;

			// Fail reasons not listed keep the empty string.
			switch (result.FailReason)
			{
				case StageResult.StageResultFail.TOYS_NOT_COLLECTED:
					loseReason = LocaleResources.GetStringByName("stage_result_window_lose_label_reason_toy_string");
					break;

				case StageResult.StageResultFail.YUMMIES_NOT_COLLECTED:
					loseReason = LocaleResources.GetStringByName("stage_result_window_lose_label_reason_yummies_string");
					break;

				case StageResult.StageResultFail.CUSTOMIZES_NOT_COLLECTED:
					loseReason = LocaleResources.GetStringByName("stage_result_window_lose_label_reason_customizes_string");
					break;
				
				case StageResult.StageResultFail.NONE:
					loseReason = "UNKNOWN REASON";
					break;
			}

			// The reason label is blank on a win, whatever FailReason holds.
			loseLabel.text = result.Type == StageResult.StageResultType.WIN ? string.Empty : loseReason;
		}
		else
		{
			labelBestScore.text = labelScore.text = loseLabel.text = string.Empty;
		}

		customizeSubTitle.text = LocaleResources.GetStringByName("stage_result_window_customize_sub_panel_title");
		customizeSubDescription.text = LocaleResources.GetStringByName("stage_result_window_customize_sub_panel_description");

		collectToySubTitle.text = LocaleResources.GetStringByName("stage_result_window_collect_toy_sub_panel_title");
		collectToySubDescription.text = LocaleResources.GetStringByName("stage_result_window_collect_toy_sub_panel_description");

		// Uses the first collected toy only, the same one ShowCollectedToyIfNeed shows.
		var toy = GetToyFromResult(result);
		collectToySpriteName.text = toy != null ? toy.GetName() : string.Empty;
	}

	private void SetAndAnimateStars()
	{
		// Stops every coroutine on this window, including earlier star, unlock and score
		// coroutines from a previous showing.
		StopAllCoroutines();

		for (int i = 0; i < imageStars.Length; i++)
		{
			if (imageStars[i] != null)
			{
				imageStars[i].gameObject.SetActive(false);
			}
		}

		// All stars stay hidden when there is no result or the stage was lost.
		if (result == null)
		{
			return;
		}

		if (result.Type == StageResult.StageResultType.WIN)
		{
			// Buttons stay disabled until the last star's delay has passed.
			LockControls();
			
			// The delay grows before each star, so even the first waits one clip length. Example:
			// a 0.5 s clip and 3 stars give delays 0.5, 1.0 and 1.5 s, and the unlock at 1.5 s.
			float delayInSeconds = 0f;
			for (int i = 0; i < result.Stars; i++)
			{
				if (imageStars.Length > i && imageStars[i] != null)
				{
					delayInSeconds += this.imageStarAnimation != null ? this.imageStarAnimation.length : 0f;
					string starSoundName = GetStarSoundName(i);
					StartCoroutine(AnimateStar(imageStars[i], starSoundName, delayInSeconds));
				}
			}

			// With zero stars the delay is 0 and the buttons re-enable after a zero-length wait.
			StartCoroutine(UnlockControls(delayInSeconds));
		}
	}

	/// <summary>
	/// The Animation component and clip are added only the first time a star is shown, then reused
	/// on later showings.
	/// </summary>
	public IEnumerator AnimateStar(UISprite star, string soundName, float delayInSeconds = 0)
	{
		yield return new WaitForSeconds(delayInSeconds);

		star.gameObject.SetActive(true);
		
		if (star.gameObject.GetComponent<Animation>() == null)
		{
			star.gameObject.AddComponent<Animation>();
			star.animation.AddClip(this.imageStarAnimation, imageStarAnimationName);
		}

		star.animation.Play(imageStarAnimationName);
		
		SoundController.PlaySound(soundName);
	}

	/// <summary>
	/// Maps star index 0–2 to its sound. Any other index gives an empty name.
	/// </summary>
	private string GetStarSoundName(int idx)
	{
		var starNumber = idx + 1;

		switch (starNumber)
		{
			case 1: return "stage_result_window_star_one";
			case 2: return "stage_result_window_star_two";
			case 3: return "stage_result_window_star_three";
		}

		return string.Empty;
	}

	/// <summary>
	/// Hides the window.
	/// </summary>
	/// <param name="onHideAction">On hide action.</param>
	public static void HideWindow(Action onHideAction = null)
	{
		instance.Hide(onHideAction);
	}

	/// <summary>
	/// Tutorial stages continue to the next tutorial stage; other stages go to the stage-completion
	/// flow. The chosen action runs when hiding finishes.
	/// </summary>
	private void ProcessPlayButton()
	{
		if (TutorialController.IsTutorialStage(result.StageId))
		{
			HideWindow(LoadNextTutorialStage);
		}
		else
		{
			HideWindow(LoadMapAndCompleteStage);
		}
		
		OnPressButtonClose();
	}

	public void OnPressPlayButton()
	{
		// Posting runs only when the social buttons were available for this result.
		var needProcessTasks = socialNetworksAvailable;

		if (needProcessTasks)
		{
			// если идет процессинг, то прерываем эту функцию, иначе игра может потеряться
			if (SocialNetworkController.TaskQueueEnabled)
			{
				return;
			}

			// The queue is emptied before this window's posts are added, so only the checked
			// networks are posted.
			SocialNetworkController.TaskQueue.Clear();

			var msg = GetSocialMessage();

			if (GamerController.gamer.GamerSettings.PostFacebookStageResultWindow)
			{
				var task =
					new SocialNetworkController.SocialNetworkTask(
						SocialNetworkController.ESocialNetwork.FACEBOOK, msg);

				SocialNetworkController.AddTaskToQueue(task);
			}

			if (GamerController.gamer.GamerSettings.PostTwitterStageResultWindow)
			{
				var task =
					new SocialNetworkController.SocialNetworkTask(
						SocialNetworkController.ESocialNetwork.TWITTER, msg);

				SocialNetworkController.AddTaskToQueue(task);
			}

			// When posts are queued, ProcessPlayButton runs as the completion callback; with none
			// checked it runs at once.
			if (SocialNetworkController.TaskQueue.Count > 0)
			{
				SocialNetworkController.ProcessTasks(ProcessPlayButton);
			}
			else
			{
				ProcessPlayButton();
			}
		}
		else
		{
			ProcessPlayButton();
		}
	}

	public void OnPressFacebookButton()
	{
		// Flips the saved preference and refreshes the checkbox. The post itself is only queued
		// when Play is pressed.
		GamerController.gamer.GamerSettings.PostFacebookStageResultWindow = !GamerController.gamer.GamerSettings.PostFacebookStageResultWindow;

		buttonFacebookChecker.spriteName = GamerController.gamer.GamerSettings.PostFacebookStageResultWindow
			? CHECK_BOX_ON_SPRITE_NAME
			: CHECK_BOX_OFF_SPRITE_NAME;

		OnPressButton();
	}

	public void OnPressTwitterButton()
	{
		GamerController.gamer.GamerSettings.PostTwitterStageResultWindow = !GamerController.gamer.GamerSettings.PostTwitterStageResultWindow;

		buttonTwitterChecker.spriteName = GamerController.gamer.GamerSettings.PostTwitterStageResultWindow
			? CHECK_BOX_ON_SPRITE_NAME
			: CHECK_BOX_OFF_SPRITE_NAME;

		OnPressButton();
	}

	public void OnPressRetryButton()
	{
		HideWindow(RetryCurrentStage);
		
		OnPressButtonClose();
	}

	/// <summary>
	/// Chooses the message in priority order: all three stars, then collected yummies plus toys at
	/// least the three-star yummies goal, else the normal message. Example: 2 stars, 8 yummies and
	/// 2 toys against a goal of 10 gives the usables message. Each message takes the stage number.
	/// </summary>
	private string GetSocialMessage()
	{
		if (result == null)
		{
			return string.Empty;
		}

		var stage = GameDictionaries.GetStageById(result.StageId);

		if (stage == null)
		{
			return string.Empty;
		}

		// собраны все звезды
		var allStarsStringKey = "social_post_stage_completed_all_stars_collected_message_string";

		// если количество собранных игрушек и гамми больше нужного для 3-х звезд
		var allUsablesStringKey = "social_post_stage_completed_all_usables_collected_message_string";

		// игрок просто прошел игру
		var normalStringKey = "social_post_stage_completed_normal_message_string";

		const int allStarsCollected = 3;

		if (result.Stars == allStarsCollected)
		{
			return string.Format(LocaleResources.GetStringByName(allStarsStringKey), stage.Number);
		}

		var usable = result.YummiesCount + result.Toys.Count;
		var allUsablesForAllStars = stage.GetGoals().GetYummiesForStar(allStarsCollected);

		if (usable >= allUsablesForAllStars)
		{
			return string.Format(LocaleResources.GetStringByName(allUsablesStringKey), stage.Number);
		}

		return string.Format(LocaleResources.GetStringByName(normalStringKey), stage.Number);
	}

	/// <summary>
	/// Saves only the best score from the gamer's current score before restarting; the stage result
	/// itself is not recorded.
	/// </summary>
	private void RetryCurrentStage()
	{
		var stageId = StageController.StageParameters.StageId;
		var score = (int)GamerController.gamer.GamerParameters.Score;
		GamerController.gamer.GamerStages.UpdateBestScoreOnly(stageId, score);
		
		StageController.Retry();
	}

	/// <summary>
	/// In demo mode the menu button leads to the main menu instead of the map.
	/// </summary>
	public void OnPressMenuButton()
	{
		if (!GameDictionaries.GlobalSettings.GameDemoEnabled)
		{
			HideWindow(LoadMap);
		}
		else
		{
			HideWindow(LoadMainMenu);
		}
	}

	/// <summary>
	/// Загружает карту.
	/// </summary>
	private void LoadMap()
	{
		// As on retry, only the best score is saved before going to the map.
		var stageId = StageController.StageParameters.StageId;
		var score = (int)GamerController.gamer.GamerParameters.Score;
		GamerController.gamer.GamerStages.UpdateBestScoreOnly(stageId, score);
		
		GlobalSequenceController.SetNewState(GlobalSequence.GlobalStateIds.MAP);
	}

	/// <summary>
	/// Загружает главное меню.
	/// </summary>
	private void LoadMainMenu()
	{
		GlobalSequenceController.SetNewState(GlobalSequence.GlobalStateIds.MENU);
	}

	/// <summary>
	/// Marks this tutorial passed before checking for another. The stage is updated and the next
	/// stage opened only when another tutorial follows; otherwise LoadMapAndCompleteStage does
	/// this.
	/// </summary>
	private void LoadNextTutorialStage()
	{
		StageController.SetStatus(EStageStatus.INACTIVE);
		TutorialController.AddTutorialPassed(result.StageId);
		
		if (TutorialController.HasNextTutorial)
		{
			GamerController.gamer.GamerStages.UpdateStage(result);
			GamerController.gamer.GamerStages.OpenNextStageIfNeed();

			// Nested transitions: fade in, load the next tutorial stage, fade out, and only then
			// finish loading and show the outer space view.
			TransientController.TransientIn(TransientController.TRANSIENT_TIME, false, () =>
			{
				var stageEntity = GameDictionaries.GetStageById(TutorialController.GetNextTutorial());

				StageController.LoadLevelFast(stageEntity);
				
				TransientController.TransientOut(TransientController.TRANSIENT_TIME, () =>
				{
					StageController.OnLoadStageComplete();
					OuterspaceController.Show();
				});
			});
		}
		else
		{
			LoadMapAndCompleteStage();
		}
	}

	/// <summary>
	/// Загружает карту и завершает этап.
	/// </summary>
	private void LoadMapAndCompleteStage()
	{
		// Records the full result and opens the next stage before choosing the destination state.
		StageController.SetStatus(EStageStatus.INACTIVE);
		GamerController.gamer.GamerStages.UpdateStage(result);
		GamerController.gamer.GamerStages.OpenNextStageIfNeed();

		// The credits state is chosen only when every stage is completed and the finished stage is
		// the last one; otherwise the demo setting chooses between map and menu.
		if (GamerController.gamer.GamerStages.AllStagesCompleted && GamerController.gamer.GamerStages.IsLastStage(result.StageId))
		{
			GlobalSequenceController.SetNewState(GlobalSequence.GlobalStateIds.TITERS);
		}
		else if (!GameDictionaries.GlobalSettings.GameDemoEnabled)
		{
			GlobalSequenceController.SetNewState(GlobalSequence.GlobalStateIds.MAP);
		}
		else
		{
			GlobalSequenceController.SetNewState(GlobalSequence.GlobalStateIds.MENU);
		}
	}

	private void LockControls()
	{
		SetControlsEnabled(false);
	}

	/// <summary>
	/// Waits as long as the star sequence takes, then re-enables the buttons.
	/// </summary>
	private	IEnumerator UnlockControls(float delayInSeconds)
	{
		yield return new WaitForSeconds(delayInSeconds);

		SetControlsEnabled(true);
	}

	/// <summary>
	/// Toggles the UIButton components only; the objects stay visible.
	/// </summary>
	private void SetControlsEnabled(bool value)
	{
		buttonFacebook.enabled = value;
		buttonMenu.enabled = value;
		buttonPlay.enabled = value;
		buttonRetryWin.enabled = value;
		buttonRetryLose.enabled = value;
		buttonTwitter.enabled = value;
	}
	
	/// <summary>
	/// Loads, instantiates and places the dummy once. It is parented under dummyRoot when one is
	/// set, else under this window, with a reset local transform.
	/// </summary>
	private void SetDummy()
	{
		if (dummy == null)
		{
			GameObject dummyObject = (GameObject) Instantiate(Resources.Load("Prefabs/Windows/MainCustomizeWindow/GUIDummy"));
			if (dummyObject != null)
			{
				dummy = dummyObject.GetComponent<GUIDummyObject>();
				if (dummy != null)
				{
					dummy.SetGUIDepth(-2);
					dummy.SetDummyAlpha(0.6f);
					dummy.transform.parent = (dummyRoot != null) ? dummyRoot.transform : this.transform;
					dummy.transform.localPosition = Vector3.zero;
					dummy.transform.localScale = Vector3.one;
					dummy.transform.localEulerAngles = Vector3.zero;
				}
				else
				{
					Debug.LogError(string.Format("SetDummy dummy prefab dont contains script = {0}", typeof (GUIDummyObject)));
					// A prefab without GUIDummyObject is destroyed, leaving dummy null so the next
					// call tries again.
					Destroy(dummyObject.gameObject);
				}
			}
			else
			{
				Debug.LogError(string.Format("SetDummy dummy gameObject not found in prefabs by path = {0}", "Prefabs/Windows/MainCustomizeWindow/GUIDummy"));
			}
		}
	}
	
	/// <summary>
	/// Shows the customize reward panel only when the result has customizes and the dummy exists,
	/// restarting its animation each time.
	/// </summary>
	private void ShowRewardIfNeed()
	{
		if (!result.HasCustomizes)
		{
			customizeSubPanel.SetActive(false);
			return;
		}

		if (dummy == null)
		{
			return;
		}

		customizeSubPanel.SetActive(true);

		if (customizeSubAnimation.isPlaying)
		{
			customizeSubAnimation.Stop();
		}

		customizeSubAnimation.Play();

		// Old items are removed first so that only this result's customizes are shown; unknown ids
		// are skipped.
		dummy.RemoveItems();
		foreach (var customizeId in result.Customizes)
		{
			CustomizeEntity customize = GameDictionaries.GetCustomizeById(customizeId);
			if (customize == null)
			{
				continue;
			}

			dummy.UpdateItem(customize.Type, customize);
		}
	}
	
	/// <summary>
	/// The toy panel is shown only on a win with at least one toy, restarting its animation and
	/// using the first toy's sprite.
	/// </summary>
	private void ShowCollectedToyIfNeed()
	{
		if (result.Type == StageResult.StageResultType.LOSE || result.Toys.Count == 0)
		{
			collectToySubPanel.SetActive(false);
			return;
		}
		
		collectToySubPanel.SetActive(true);

		if (collectToySubAnimation.isPlaying)
		{
			collectToySubAnimation.Stop();
		}

		collectToySubAnimation.Play();

		var toy = GetToyFromResult(result);

		collectToySprite.spriteName = toy != null ? toy.SpriteName : string.Empty;
	}

	/// <summary>
	/// Returns the first toy's entity, or null when the result, its toy list or the list's first
	/// entry is missing.
	/// </summary>
	private UsableObjectEntity GetToyFromResult(StageResult result)
	{
		if (result == null)
		{
			return null;
		}
		
		if (result.Toys == null)
		{
			return null;
		}

		if (result.Toys.Count == 0)
		{
			return null;
		}

		return GameDictionaries.GetUsableObjectById(result.Toys[0]);
	}
}
