/*
 * Progressive achievement comparing the gamer's total jump count with TargetCount; the description
 * inserts TargetCount and returns empty for a null achievement.
 */
using UnityEngine;

using static GameEntities;

public class StageJumpsHandler : AchievementHandler
{
	public StageJumpsHandler()
	: base(EAchievementMode.PROGRESSIVE, EAchievementType.STAGE_JUMPS)
	{
	}
	
	public override int GetCurrent(AchievementEntity ach)
	{
		return GamerController.gamer.GamerStatistic.TotalJumpCount;
	}
	
	public override int GetTarget(AchievementEntity ach)
	{
		return ach.TargetCount;
	}
	
	public override string GetDescriptionString(AchievementEntity ach)
	{
		if (ach == null) return string.Empty;
		return string.Format(LocaleResources.GetStringByName(ach.LocaleKeyDesc), ach.TargetCount);
	}
}
