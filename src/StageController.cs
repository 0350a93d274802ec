/*
 * Drives one stage's lifecycle through a persistent singleton. SetStage chooses the StageEntity,
 * and LoadStage builds its StageParameters, loads gamer and objects, shows the stage windows and
 * calls back after a delay. OnLoadStageComplete plays any dialogue, then the stage starts and
 * becomes ACTIVE. CheckResults turns the gamer's counters into a StageResult once, moving the
 * status to RESULTS, and ProcessResults announces it. Retry and LoadLevelFast reset or swap the
 * stage in place, while Update keeps physics gravity matched to the gamer's during the global
 * STAGE state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static GameEntities;

public class StageController : MonoBehaviour
{
	private static StageController instance = null;
    public const string GAMER_PREFAB_NAME = "Prefabs/Gamer/Gamer";
    /// <summary>
    /// Seconds, in scaled game time, that LoadStageCoroutine waits after loading before calling its
    /// callback.
    /// </summary>
    private const float SAFE_SECONDS_AFTER_LOADING = 2.0f;
    
    private StageEntity currentStage;
    private StageParameters stageParameters;
    
    public static System.Action<StageResult> OnStageEnded;
    public static System.Action OnStageRetry;

    /// <summary>
    /// Arg1: Previous status
    /// Arg2: New current status
    /// </summary>
    public static System.Action<EStageStatus,EStageStatus> OnStageStatusChanged;
    private EStageStatus prevStatus;
    private EStageStatus currentStatus;


    public static StageParameters StageParameters
    {
        get
        {
            return instance.stageParameters;
        }
    }

	/// <summary>
	/// Survives scene loads and also raises Stage2DController.OnStageLoaded. OnPreviewEnd is a
	/// static event, so OnDestroy removes the subscription again.
	/// </summary>
	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(this);

        if(Stage2DController.OnStageLoaded != null)
            Stage2DController.OnStageLoaded();

        CameraController.OnPreviewEnd += OnCameraPreviewEnd;
	}

    void Update()
    {
        UpdateGravity();
    }

    /// <summary>
    /// Assigns Physics.gravity only when it differs exactly from the gamer's gravity, so gravity
    /// follows the gamer frame by frame without needless writes.
    /// </summary>
    void UpdateGravity ()
    {
        if (GlobalSequenceController.IsActive(GlobalSequence.GlobalStateIds.STAGE))
        {
            if (!Physics.gravity.Equals(GamerController.gamer.GamerScript.GetGravity()))
                Physics.gravity = GamerController.gamer.GamerScript.GetGravity();
        }
    }

    void OnDestroy()
    {
        CameraController.OnPreviewEnd -= OnCameraPreviewEnd;
    }
	
	public static void SetStage(StageEntity stageEntity)
	{
		instance.currentStage = stageEntity;
	}

	public static void LoadStage(System.Action onLoadStageEnd = null)
	{
		instance.LoadStageInternal(onLoadStageEnd);
	}
	
	/// <summary>
	/// StopAllCoroutines cancels any load or stage start still pending on this object. With no
	/// stage set, the callback runs at once, synchronously.
	/// </summary>
	void LoadStageInternal(System.Action onLoadStageEnd = null)
	{
		if(currentStage != null)
		{
			StopAllCoroutines();
			StartCoroutine(LoadStageCoroutine(currentStage, onLoadStageEnd));
		}
        else if(onLoadStageEnd != null)
    		onLoadStageEnd();
	}
	/// <summary>
	/// The camera is reset before StageParameters is built, and SetQuality runs after the chained
	/// loads so the background exists. The slider is switched off here and back on by
	/// OnCameraPreviewEnd. If the coroutine is stopped during the wait, the callback never runs.
	/// </summary>
	IEnumerator LoadStageCoroutine(StageEntity currentStage, System.Action onLoadStageEnd = null)
	{
		Debug.LogWarning(string.Format("Loading stage {0}-{1}", instance.currentStage.ChapterId, instance.currentStage.Id));

        CameraController.StageCameraReInit();

        stageParameters = new StageParameters(instance.currentStage);
        stageParameters
            .LoadGamer()
            .LoadGamerParameters()
            .LoadStageObjects();

        PreloadObjects();

		StageGUIController.PreloadWindows();
		StageGUIController.ShowWindows();

		CameraController.StageCameraUpdate();
        StageScoreWindowV2.SetSlider(false);

        SetQuality(GamerController.gamer.GamerSettings.Quality);
        
        yield return new WaitForSeconds(SAFE_SECONDS_AFTER_LOADING);

        if(onLoadStageEnd != null)
    		onLoadStageEnd();
	}

    private static void OnCameraPreviewEnd()
    {
        StageScoreWindowV2.SetSlider(true);
    }

    /// <summary>
    /// With a dialogue, OnStartStage is passed as its completion callback, so the stage starts only
    /// after the dialogue.
    /// </summary>
    public static void OnLoadStageComplete()
    {
        if (instance.stageParameters.HasDialogue)
        {
            DialogueController.ShowDialogue(instance.stageParameters.Dialogue, true, null, OnStartStage);
        }
        else
        {
            OnStartStage();
        }
    }

    public static void OnStartStage()
    {
        instance.StartCoroutine(instance.StartStageCoroutine());
    }

    /// <summary>
    /// Waits until the end of the frame, then sets ACTIVE before the camera preview and
    /// StageStarted, so CheckResults is accepted from the start of play.
    /// </summary>
    IEnumerator StartStageCoroutine()
    {
        yield return new WaitForEndOfFrame();

        SetStatus(EStageStatus.ACTIVE);
        CameraController.StartPreview();
        EventRouter.fire(RoutedEvent.StageStarted);
    }

    /// <summary>
    /// Forgets the stage and its parameters and resets the gamer's per-stage state. StageParameters
    /// reads null until the next load.
    /// </summary>
    public static void ClearStage()
    {
        if(instance.currentStage != null)
            Debug.LogWarning(string.Format("Unloading stage {0}-{1}", instance.currentStage.ChapterId, instance.currentStage.Id));
        instance.currentStage = null;
        instance.stageParameters = null;
        GamerController.gamer.GamerParameters.Reset();
        GamerController.gamer.GamerStatistic.ClearStageCounters();
    }

    public static void LoadLevelFast(StageEntity stageEntity)
    {
        instance.LoadLevelFastInternal(stageEntity);
    }

    /// <summary>
    /// Swaps stages without the coroutine, dialogue or camera preview. The old parameters are
    /// uninitialised and the pool released before new ones are built, and the gamer itself is not
    /// reloaded. It fires StageStarted rather than StageRetried.
    /// </summary>
    void LoadLevelFastInternal(StageEntity stageEntity)
    {
        StageParameters.UnInit();
        StageParameters.UnInitBackground();
        PoolController.ReleaseAll();

        SetStage(stageEntity);

        stageParameters = new StageParameters(instance.currentStage);
        stageParameters
            .LoadGamerParameters()
            .LoadStageObjects();

        CameraController.StageCameraReInit();

        GamerController.gamer.GamerScript.RetryStage();
        GamerController.gamer.GamerParameters.Reset();
        GamerController.gamer.GamerStatistic.ClearStageCounters();
        
        StageScoreWindowV2.ResetProgress();
        
        StageParameters.ReInitObjects();
        StageParameters.ReInitBonusBasket();

        CameraController.StageCameraUpdate();

        SetStatus(EStageStatus.ACTIVE);
        EventRouter.fire(RoutedEvent.StageStarted);
    }

    public static void Retry()
    {
        instance.RetryLevelInternal();
    }

    /// <summary>
    /// Logs analytics first, while the statistics still hold the abandoned attempt; stageId is -1
    /// without parameters. The current stage's objects are reinitialised, not rebuilt.
    /// </summary>
    void RetryLevelInternal()
    {
        long stageId = stageParameters != null ? stageParameters.StageId : -1;

        AnalyticController.logEvent(Constants.AnalyticCategory.STAGE, "Stage retried", GamerController.gamer.GamerStatistic.GetStageStatistic(stageId));
        
        CameraController.StageCameraReInit();
        
        GamerController.gamer.GamerParameters.Reset();
        GamerController.gamer.GamerScript.RetryStage();
        GamerController.gamer.GamerStatistic.ClearStageCounters();
        
        StageParameters.ReInitObjects();
        StageParameters.ReInitBonusBasket();
        
        CameraController.StageCameraUpdate();

        SetStatus(EStageStatus.ACTIVE);
        
        if(OnStageRetry != null)
            OnStageRetry();

        EventRouter.fire(RoutedEvent.StageRetried);
    }

    /// <summary>
    /// Runs only while ACTIVE, and GetStageResults switches to RESULTS, so a result is produced
    /// once. With 0 or more attempts left, only all three achievements give WIN; otherwise result
    /// stays null and play continues. Out of attempts, a tutorial stage with uncollected customizes
    /// loses for that reason, and any other case wins or loses on ToysAchievement. Example:
    /// AttemptsLeft -1, not a tutorial, toys collected gives WIN.
    /// </summary>
    public static void CheckResults()
    {
        if (!IsActivated)
        {
            return;
        }

        GamerParameters gamerParams = GamerController.gamer.GamerParameters;
        StageResult result = null;

        if (gamerParams.AttemptsLeft >= 0)
        {
            if (StageParameters.TotalYummiesAchievement && gamerParams.YummiesAchievement && gamerParams.ToysAchievement)
                result = instance.GetStageResults(StageResult.StageResultType.WIN, StageResult.StageResultFail.NONE);
        }
        else
        {
            bool bIsTutorial = TutorialController.IsTutorialStage(StageParameters.StageId);
            bool bFailed = false;
            if (bIsTutorial && !gamerParams.GiftCollected && gamerParams.IsStageContainsCustomizes)
            {
                result = instance.GetStageResults(StageResult.StageResultType.LOSE, StageResult.StageResultFail.CUSTOMIZES_NOT_COLLECTED);
                bFailed = true;
            }

            if (!bFailed)
            {
                if (gamerParams.ToysAchievement)
                    result = instance.GetStageResults(StageResult.StageResultType.WIN, StageResult.StageResultFail.NONE);
                else
                    result = instance.GetStageResults(StageResult.StageResultType.LOSE, StageResult.StageResultFail.TOYS_NOT_COLLECTED);
            }
        }

        if (result != null)
        {
			if(CommonPopupWindow.Visible)
				CommonPopupWindow.HideWindowNow(null);

			ProcessResults(result);
        }
    }

	/// <summary>
	/// Fires StageCompleted or StageFailed first, then shows the result window and raises
	/// OnStageEnded, logging the counters last.
	/// </summary>
	static void ProcessResults(StageResult result)
	{
		GamerParameters gamerParams = GamerController.gamer.GamerParameters;
		
		switch (result.Type)
		{
			case StageResult.StageResultType.WIN:
				EventRouter.fire(RoutedEvent.StageCompleted);
				break;
				
			case StageResult.StageResultType.LOSE:
				EventRouter.fire(RoutedEvent.StageFailed);
				break;
		}

		StageResultWindow.ShowWindow(result);

		if (OnStageEnded != null)
			OnStageEnded(result);

		Debug.LogWarning(string.Format("StageResult: type = {0}, Attempts Left = {1}, All usables done = {2}, Yummies done = {3}, Toys done = {4}",	
		                               result.Type,
		                               gamerParams.AttemptsLeft,
		                               StageParameters.TotalYummiesAchievement,
		                               gamerParams.YummiesAchievement,
		                               gamerParams.ToysAchievement));
	}

    /// <summary>
    /// Stamps the end time before reading it; 90.9 seconds yields 90. Score, attempts and yummies
    /// are cast to int. Returns null when not ACTIVE.
    /// </summary>
    StageResult GetStageResults(StageResult.StageResultType type, StageResult.StageResultFail failReason)
    {
        if(IsActivated)
        {
			SetStatus(EStageStatus.RESULTS);
            
            GamerParameters gamerParams = GamerController.gamer.GamerParameters;
            gamerParams.SetEndTime();
            
            long stageId = StageParameters.StageId;
            // The elapsed time from start to end, truncated to whole seconds.
            int elapsedSeconds = (int)gamerParams.TimeEnded.Subtract(gamerParams.TimeStarted).TotalSeconds;
            List<long> collectedGiftsIds = gamerParams.GetCollectedGiftsIds();
            List<long> collectedToysIds = gamerParams.GetCollectedToysIds();
            
            return new StageResult(type, failReason, stageId, (int)gamerParams.Score, (int)gamerParams.AttemptsLeft, (int)gamerParams.YummiesCurrent, collectedToysIds, elapsedSeconds, collectedGiftsIds);
        }
        
        return null;
    }

    #region Status

    public static EStageStatus CurrentStatus
    {
        get
        {
            return instance.currentStatus;
        }
    }

    public static bool IsActivated
    {
        get
        {
            return instance.currentStatus == EStageStatus.ACTIVE;
        }
    }
    
    public static void SetStatus(EStageStatus status)
    {
        instance.SetStatusInternal(status);
    }

    /// <summary>
    /// Raises OnStageStatusChanged on every call, even when the new status equals the current one.
    /// </summary>
    void SetStatusInternal(EStageStatus newStatus)
    {
        prevStatus = currentStatus;
        currentStatus = newStatus;
        
        if(OnStageStatusChanged != null)
            OnStageStatusChanged(prevStatus, currentStatus);
        
        Debug.LogWarning("StageController.SetStatus newStatus=" + currentStatus + ", prevStatus=" + prevStatus);
    }

    #endregion

    /// <summary>
    /// Does nothing outside the global STAGE state or without a loaded background. Each non-null
    /// high-quality object is active only for HIGH, and any other quality deactivates them.
    /// </summary>
    public static void SetQuality(GamerSettings.GraphicQuality quality)
    {
        if (GlobalSequenceController.currentState.id != GlobalSequence.GlobalStateIds.STAGE)
            return;

        if(instance.stageParameters == null || instance.stageParameters.Background == null)
            return;

        GameObject[] objectsToSwitch = instance.stageParameters.Background.highQualityObjects;
        foreach(GameObject obj in objectsToSwitch)
        {
            if(obj != null)
                obj.SetActive(quality == GamerSettings.GraphicQuality.HIGH);
        }    
    }

    /// <summary>
    /// Takes one instance from PoolController and releases it at once, for the wooden_poof prefab
    /// and each tooltip's prefab.
    /// </summary>
    static void PreloadObjects()
    {
		PoolController.GetInstanceAndReleaseNow(AssetController.Load("Prefabs/wooden_poof"));

        foreach(TooltipEntity entity in GameDictionaries.tooltips.Values)
        {
			PoolController.GetInstanceAndReleaseNow(AssetController.Load(entity.PrefabName));
        }
    }
}
