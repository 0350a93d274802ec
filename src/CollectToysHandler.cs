/*
 * Progressive achievement comparing the gamer's total of one toy with TargetCount; the description
 * inserts the target into the localized text.
 */
using UnityEngine;

using static GameEntities;

public class CollectToysHandler : AchievementHandler
{
	public CollectToysHandler()
	: base(EAchievementMode.PROGRESSIVE, EAchievementType.COLLECT_TOYS)
	{
	}
	
	public override int GetCurrent(AchievementEntity ach)
	{
		// The toy is selected by the achievement's TargetId.
		return GamerController.gamer.GamerStatistic.GetTotalToys(ach.TargetId);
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
