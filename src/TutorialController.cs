/*
 * Tracks tutorial stages: OnSettingsLoaded fills the stage list and enabled flag from global
 * settings, OnFirstLaunch arms the popup flag, and passed stage ids are read from and saved to the
 * gamer's settings. GetNextTutorial returns the first unpassed stage in list order, and
 * ProcessNotPassedTutorials opens every unpassed stage and marks it passed. Static members other
 * than TutorialCount need Awake to have set instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialController : MonoBehaviour
{
	public const int					UNPROCESSED_STAGE_STARS_COUNT = 3;

	private bool						needShowTutorialPopup = false;
	private bool						isEnabled = false;
	private List<long>					tutorials = new List<long>();

	static TutorialController instance = null;
	public static int TutorialCount { get { return (instance != null) ? instance.tutorials.Count : 0; } }
	/// <summary>
	/// Both the first-launch flag and a non-empty stage list are needed.
	/// </summary>
	public static bool IsNeedShowTutorialPopup { get { return instance.needShowTutorialPopup && (instance.tutorials.Count > 0); } }
	public static bool IsEnabled { get { return instance.isEnabled; } }
	
	private void Awake()
	{
		instance = this;
		DontDestroyOnLoad(this);
		SubscribeToEvents ();
	}
	
	private void Update()
	{

	}

	void SubscribeToEvents()
	{
		// Unsubscribing first keeps a repeated call from adding the handlers twice.
		UnsubscribeToEvents ();
		GlobalSettingsController.OnSettingsLoaded += OnSettingsLoaded;
		GamerStatistic.OnFirstLaunch += OnFirstLaunch;
	}

	void UnsubscribeToEvents()
	{
		GlobalSettingsController.OnSettingsLoaded -= OnSettingsLoaded;
		GamerStatistic.OnFirstLaunch -= OnFirstLaunch;
	}

	void OnFirstLaunch()
	{
		needShowTutorialPopup = true;
	}

	public static void ResetTutorialPopup()
	{
		/// закрыли попап, теперь его крутить не надо
		instance.needShowTutorialPopup = false;
	}
	
	void OnSettingsLoaded()
	{
		tutorials.Clear ();
		tutorials.AddRange (GameDictionaries.GlobalSettings.GameTutorialStages);
		isEnabled = GameDictionaries.GlobalSettings.GameTutorialEnabled;
	}

	public static bool IsTutorialPassed(long stageId)
	{
		return GamerController.gamer.GamerSettings.TutorialsPassed.Contains (stageId);
	}

	public static bool IsTutorialStage(long stageId)
	{
		return instance.tutorials.Contains (stageId);
	}

	public static void AddTutorialPassed(long stageId)
	{
		// Adding only when absent avoids a duplicate entry and an unneeded Save.
		if (!GamerController.gamer.GamerSettings.TutorialsPassed.Contains(stageId))
		{
			GamerController.gamer.GamerSettings.TutorialsPassed.Add(stageId);
			GamerController.gamer.GamerSettings.Save();
		}
	}

	/// <summary>
	/// Returns true when every listed stage is passed, and also for an empty list; a repeated id is
	/// counted each time it appears.
	/// </summary>
	public bool CheckNotPassedTutorials()
	{
		int passedCount = 0;
		foreach (var tutorialStageId in tutorials)
		{
			if (GamerController.gamer.GamerSettings.TutorialsPassed.Contains (tutorialStageId))
				passedCount++;
		}

		return passedCount == tutorials.Count; /// не осталось непройденных туториалов
	}
	
	public static void ProcessNotPassedTutorials()
	{
		if (instance.CheckNotPassedTutorials ()) /// не осталось непройденных туториалов
			return;
	
		Debug.LogWarning("Process not passed tutorials: Start");
		int modifiedCounter = 0;
		foreach (var tutorialStageId in instance.tutorials)
		{
			// Each unpassed stage gets its customizes opened, is opened with
			// UNPROCESSED_STAGE_STARS_COUNT stars, may open the next stage and is marked passed;
			// Save runs once after the loop and only if something changed.
			if (!GamerController.gamer.GamerSettings.TutorialsPassed.Contains(tutorialStageId))
			{
				var customizesIds = GameDictionaries.GetCustomizesIdsByStageId(tutorialStageId);
				GamerController.gamer.GamerCustomize.OpenCustomizeById(customizesIds.ToArray(), true, "not passed tutorial = " + tutorialStageId);
				GamerController.gamer.GamerStages.OpenStage(tutorialStageId, UNPROCESSED_STAGE_STARS_COUNT);
				GamerController.gamer.GamerStages.OpenNextStageIfNeed();
				GamerController.gamer.GamerSettings.TutorialsPassed.Add(tutorialStageId);
				modifiedCounter++;
				Debug.LogWarning(string.Format("Proccess not passed tutorials: stageId={0}, customizes={1}",
				                               tutorialStageId, customizesIds.Count));
			}
		}
		if (modifiedCounter != 0)
			GamerController.gamer.GamerSettings.Save ();
		Debug.LogWarning("Process not passed tutorials: End");
	}

	public static bool HasNextTutorial { get { return GetNextTutorial () != -1; } }

	/// <summary>
	/// Returns -1 when all stages are passed or the list is empty; HasNextTutorial tests for this
	/// value.
	/// </summary>
	public static long GetNextTutorial()
	{
		for (int i = 0; i < instance.tutorials.Count; i++)
		{
			var tutorialStageId = instance.tutorials[i];
			if (!IsTutorialPassed(tutorialStageId))
			{
				return tutorialStageId;
			}
		}

		return -1;
	}
}
