/*
 * Counts jump-outs. When the player's enabled body collider enters the trigger, the jump-out
 * statistic is incremented and the STAGE_JUMP_OUT achievement is checked. isUsed is cleared when
 * the body leaves, so each entry counts only once.
 */
using UnityEngine;

public class JumpOutTriggerObject : CachedBehaviour 
{
	private bool isUsed = false;
	
	private void OnTriggerEnter(Collider other)
	{
		if (!isUsed && CheckCollisionWithGamer(other)) 
		{ 	
			GamerController.gamer.GamerStatistic.IncrementJumpOutCount();
			AchievementController.Check(GameEntities.EAchievementType.STAGE_JUMP_OUT);
			isUsed = true;
		}
	}
	
	private void OnTriggerExit(Collider other)
	{
		if (CheckCollisionWithGamer(other))
		{
			isUsed = false;
		}
	}
	
	protected bool CheckCollisionWithGamer(Collider col)
	{
		// A null collider never counts as the player.
		if (col == null)
		{
			return false;
		}
		
		// Matches by the player's body tag and only while the body is enabled.
		return col.tag == GamerController.gamer.GamerScript.BodyTag && GamerController.gamer.GamerScript.BodyEnabled;
	}
}
