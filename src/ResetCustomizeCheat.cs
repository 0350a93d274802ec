/*
 * Cheat button that resets the shared gamer's customize data when it is not null.
 */
using UnityEngine;

public class ResetCustomizeCheat : BaseCheat
{
	public ResetCustomizeCheat(CheatGroup group = CheatGroup.GENERAL) : base(group)
	{
		buttonName = "Reset All Customize";
	}
	
	protected override void ExecuteCheat()
	{
		if (GamerController.gamer.GamerCustomize != null)
		{
			GamerController.gamer.GamerCustomize.Reset();
		}
	}
}
