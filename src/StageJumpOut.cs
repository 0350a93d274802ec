/*
 * Progressive achievement comparing the gamer's total jump-out count with TargetCount, whose value
 * also fills the localized description.
 */
using UnityEngine;

using static GameEntities;

public class StageJumpOut : AchievementHandler
{
	public StageJumpOut()
	: base(EAchievementMode.PROGRESSIVE, EAchievementType.STAGE_JUMP_OUT)
	{
	}
	
	public override int GetCurrent(AchievementEntity ach)
	{
		return GamerController.gamer.GamerStatistic.TotalJumpOutCount;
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
