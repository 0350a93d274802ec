/*
 * Cheat panel with a money field and a button that writes the typed amount to the gamer's money
 * through SetMoney.
 */
using System;
using UnityEngine;

public class SetResourcesCheat : BaseCheat
{
	/// <summary>
	/// Initialised from the gamer's current money when the cheat is constructed, which happens in
	/// CheatsController.Start.
	/// </summary>
	private int money = GamerController.gamer.GamerMoney.Money;
	
	private string shownText = string.Empty;
	private string typedText = string.Empty;
	
	public SetResourcesCheat(CheatGroup group = CheatGroup.GENERAL) : base(group)
	{
		buttonName = "Set Resources";
	}

	protected override void ExecuteCheat ()
	{
		if (GamerController.gamer.GamerMoney != null)
		{
			GamerController.gamer.GamerMoney.SetMoney(money);
		}
	}

	public override void Draw ()
	{
		money = drawIntField("money", money);
		
		if (GUILayout.Button("Set Resources"))
		{
			ExecuteCheat();
		}
	}
	
	/// <summary>
	/// Unlike HalfProgressCheat's version, empty text goes through the same trim path and gives 0;
	/// non-numeric edits keep the previous value.
	/// </summary>
	private int drawIntField(string name, int value)
	{
		shownText = value.ToString();
		GUILayout.Label(name);
		typedText = GUILayout.TextField(shownText);
		
		if (typedText != shownText)
		{
			if (Utils.IsNumeric(typedText) || typedText == string.Empty)
			{
				string digits = typedText.Trim().TrimStart(new char[]{'0'}).TrimStart(new char[]{'+'});
				return digits.Length == 0 ? 0 : int.Parse(digits);
			}
		}
		
		return value;
	}
}
