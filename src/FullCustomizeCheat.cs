/*
 * Cheat button that opens all customizations on the shared gamer, doing nothing when its customize
 * data is null.
 */
using UnityEngine;

public class FullCustomizeCheat : BaseCheat
{
	public FullCustomizeCheat(CheatGroup group = CheatGroup.GENERAL) : base(group)
	{
		buttonName = "Open All Customizes";
	}

	protected override void ExecuteCheat ()
	{
		if (GamerController.gamer.GamerCustomize != null)
		{
			GamerController.gamer.GamerCustomize.OpenAllCustomizes();
		}
	}
}
