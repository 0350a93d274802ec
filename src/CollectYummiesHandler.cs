/*
 * Progressive achievement comparing the gamer's total of one usable item with TargetCount; the
 * description inserts the target into the localized text.
 */
using UnityEngine;

using static GameEntities;

public class CollectYummiesHandler : AchievementHandler
{
	public CollectYummiesHandler()
	: base(EAchievementMode.PROGRESSIVE, EAchievementType.COLLECT_YUMMIES)
	{
	}
	
	public override int GetCurrent(AchievementEntity ach)
	{
		// The item is selected by the achievement's TargetId.
		return GamerController.gamer.GamerStatistic.GetTotalUsable(ach.TargetId);

	}
	

	public override int GetTarget(AchievementEntity ach)
	{
		return ach.TargetCount;
	}
	
	public override string GetDescriptionString(AchievementEntity ach)
	{
		return string.Format(LocaleResources.GetStringByName(ach.LocaleKeyDesc), GetTarget(ach));
	}
}
