/*
 * Progressive achievement comparing the gamer's total bonus basket count with the entity's
 * TargetCount; the description fills the localized text with that target.
 */
using UnityEngine;

using static GameEntities;

public class CollectBonusBasketsHandler : AchievementHandler
{
	public CollectBonusBasketsHandler()
	: base(EAchievementMode.PROGRESSIVE, EAchievementType.COLLECT_BONUS_BASKETS)
	{
	}
	
	public override int GetCurrent(AchievementEntity ach)
	{
		// The count is global and does not depend on the achievement.
		return GamerController.gamer.GamerStatistic.TotalBonusBasketsCount;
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
