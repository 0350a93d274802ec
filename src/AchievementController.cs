using static GameEntities;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Achievement controller.
/// Provides API to control user achievements without connection to server.
/// Singleton by itself.
/// </summary>
public class AchievementController : MonoBehaviour
{
	static AchievementController instance = null;
	void Awake()
    {
    	// The last Awake wins; every static method uses instance, so one must have awoken before
    	// Init or Check.
    	instance = this;
    	// Kept across scene loads; Init rebuilds the handlers for each scene.
    	DontDestroyOnLoad(this);
    }
    
    // Handler for each achievement type
    Dictionary<EAchievementType, AchievementHandler> handlers = new Dictionary<EAchievementType, AchievementHandler>();
	
    /// <summary>
	/// Init this instance.
	/// Should be called each time when scene initialized.
	/// </summary>
	public static void Init()
    {
    	// Cleared first because Dictionary.Add throws on a duplicate key, so a second Init would
    	// fail.
    	instance.handlers.Clear();
        instance.handlers.Add(EAchievementType.COLLECT_YUMMIES, new CollectYummiesHandler());
        instance.handlers.Add(EAchievementType.COLLECT_TOYS, new CollectToysHandler());
        instance.handlers.Add(EAchievementType.STAGE_JUMPS, new StageJumpsHandler());        
        instance.handlers.Add(EAchievementType.COMPLETED_CHAPTER, new CompletedChapterHandler());
        instance.handlers.Add(EAchievementType.COMPLETED_ALL_STAGES_STARS, new CollectedAllStagesStarsHandler());
        instance.handlers.Add(EAchievementType.COLLECT_BONUS_BASKETS, new CollectBonusBasketsHandler());
        instance.handlers.Add(EAchievementType.STAGE_JUMP_OUT, new StageJumpOut());
    }

    /// <summary>
    /// Checks recently completed achievements
	/// Better to call this method when achievements are completed
	/// Immediatelly checks achievement status and gives prizes if achievement completed
    /// </summary>
	/// <param name="trigger">For what achievement we need to check</param>
    public static void Check(EAchievementType trigger)
    {
    	var achievementsToComplete = GameDictionaries.GetAchievementsByType(trigger);
    	var handler = GetHandlerByType(trigger);
    	// With no handler nothing is checked or awarded.
    	if (handler == null)
    	{
    		Debug.LogError("AchievementController.Check can't find handler for trigger = " + trigger);
    		return;
    	}
    	
		foreach (var achievement in achievementsToComplete)
        {
			bool isCompleted =
    			GamerController.gamer.GamerAchievements.IsAchievementCompleted(achievement.Id);
			// Completed achievements are skipped, so each prize is paid once.
			if (!isCompleted)
			{
				handler.ReportProgressIfNeed(achievement);
				handler.ShowTooltipIfNeed(achievement);
				// On completion the achievement is opened before money is added, and a negative
				// PrizeMoney pays 0.
				if (handler.Check(achievement)) // check is completed
				{
					// open achievement
					GamerController.gamer.GamerAchievements.OpenAchievement(achievement.Id);
					// give prize
					GamerController.gamer.GamerMoney.IncreaseMoney(Mathf.Max(0, achievement.PrizeMoney));
					// send message for question button to show something
					EventRouter.fire(RoutedEvent.StageAchievementCollected);
					
					handler.ShowTooltipAfterComplete(achievement);
				}
			}
		}
    }
    
    /// <summary>
    /// Gets the handler by type.
    /// </summary>
    /// <returns>The handler by type.</returns>
    /// <param name="type">Type.</param>
    public static AchievementHandler GetHandlerByType(EAchievementType type)
    {
    	// An unknown type returns null instead of throwing KeyNotFoundException.
    	return instance.handlers.ContainsKey(type) ? instance.handlers[type] : null;
    }
}
