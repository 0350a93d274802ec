/*
 * Cheat button that resets the gamer's stage progress when stage data is present.
 */
using UnityEngine;

public class ResetProgressCheat : BaseCheat
{
	public ResetProgressCheat(CheatGroup group = CheatGroup.GENERAL) : base(group)
	{
		buttonName = "Reset Progress";
	}
	
	protected override void ExecuteCheat ()
	{
		if (GamerController.gamer.GamerStages != null)
		{
			GamerController.gamer.GamerStages.Reset();
		}
	}
}
