/*
 * Progressive achievement in which TargetCount sets the star requirement passed to the stage
 * statistics, while the target is the number of non-tutorial stages.
 */
using UnityEngine;

using static GameEntities;

public class CollectedAllStagesStarsHandler : AchievementHandler
{
	public CollectedAllStagesStarsHandler()
	: base(EAchievementMode.PROGRESSIVE, EAchievementType.COMPLETED_ALL_STAGES_STARS)
	{
	}
	
	public override int GetCurrent(AchievementEntity ach)
	{
		return GamerController.gamer.GamerStages.GetTotalStageWithStarsCount(ach.TargetCount);
	}
	
	public override int GetTarget(AchievementEntity ach)
	{
		// For example, 40 stage entries and 3 tutorials give a target of 37.
		return GameDictionaries.GetAllDictionaryObjects<long, StageEntity>().Count - TutorialController.TutorialCount;
	}
	
	public override string GetDescriptionString(AchievementEntity ach)
	{
		// The description shows TargetCount, not the stage target.
		return string.Format(LocaleResources.GetStringByName(ach.LocaleKeyDesc), ach.TargetCount);
	}
}
