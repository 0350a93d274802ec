/*
 * Cheat button that opens all maps on the shared gamer's stages, skipping when stage data is null.
 */
using System;
using UnityEngine;

public class FullProgressCheat : BaseCheat
{
	public FullProgressCheat(CheatGroup group = CheatGroup.GENERAL) : base(group)
	{
		buttonName = "Full Progress";
	}
	
	protected override void ExecuteCheat ()
	{
		if (GamerController.gamer.GamerStages != null)
		{
			GamerController.gamer.GamerStages.OpenAllMaps();
		}
	}
}
