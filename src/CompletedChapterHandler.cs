using UnityEngine;

using static GameEntities;

/// <summary>
/// Progressive achievement comparing completed stages with all stages of one chapter, both taken
/// from the gamer's stage record using TargetId as the chapter.
/// </summary>
public class CompletedChapterHandler : AchievementHandler
{
	public CompletedChapterHandler()
	: base(EAchievementMode.PROGRESSIVE, EAchievementType.COMPLETED_CHAPTER)
	{
	}
	
	public override int GetCurrent(AchievementEntity ach)
	{
		return GamerController.gamer.GamerStages.GetTotalStageCompletedCount((int)ach.TargetId);
	}
	
	public override int GetTarget(AchievementEntity ach)
	{
		// The target comes from the gamer's stage data, not from a fixed count.
		return GamerController.gamer.GamerStages.GetTotalStageCount((int)ach.TargetId);
	}
	
	public override string GetDescriptionString(AchievementEntity ach)
	{
		// Returns an empty string when the achievement is null or its chapter is not in the
		// dictionaries; otherwise the description shows the chapter's Number, not its id.
		if (ach == null) return string.Empty;
		ChapterEntity chapter = GameDictionaries.GetChapterById(ach.TargetId);
		if (chapter == null) return string.Empty;
		return string.Format(
			LocaleResources.GetStringByName(ach.LocaleKeyDesc), 
			chapter.Number);
	}
}
