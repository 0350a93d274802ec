/*
 * Cheat panel whose Draw shows integer fields for chapter, from, to and stars, plus an open/reset
 * toggle. Its button passes these values to ChangeMaps on the gamer's stages.
 */
using System;
using UnityEngine;

public class HalfProgressCheat : BaseCheat
{
	int from;
	int chapterId = 1;
	int to = 30;
	int stars = 3;
	bool open = true;
	
	string shownText = string.Empty;
	string typedText = string.Empty;
	
	public HalfProgressCheat(CheatGroup group = CheatGroup.GENERAL) : base(group)
	{
		buttonName = "Half Progress";
	}
	
	public override void Draw()
	{
		GUILayout.Label("-----------------");
		GUILayout.Label("Half Progress");

		chapterId = drawIntField("Chapter id", chapterId);
		from = drawIntField("from", from);
		to = drawIntField("to", to);
		stars = drawIntField("stars", stars);
		// Clamps stars into 0..3 after each edit, so typing 7 shows 3.
		stars = Math.Max(0, Math.Min(stars, 3));
		
		open = GUILayout.Toggle(open, open ? "switch to Reset" : "switch to Open");
		
		if (GUILayout.Button(open ? "Open Half Progress" : "Reset Half Progress"))
		{
			ExecuteCheat();
		}
		
		GUILayout.Label("-----------------");
	}
	
	protected override void ExecuteCheat ()
	{
		if (GamerController.gamer.GamerStages != null)
		{
			GamerController.gamer.GamerStages.ChangeMaps(chapterId, from, to, open, stars);
		}
	}
	
	/// <summary>
	/// Returns a new number only when the field text changed. Empty text gives 0. Numeric text is
	/// trimmed of spaces, then leading zeros, then a leading plus, so '007' gives 7. Non-numeric
	/// text keeps the old value.
	/// </summary>
	private int drawIntField(string name, int value)
	{
		shownText = value.ToString();
		GUILayout.Label(name);
		typedText = GUILayout.TextField(shownText);
		
		if (typedText != shownText)
		{
			if (string.IsNullOrEmpty(typedText))
			{
				return 0;
			}
			else if (Utils.IsNumeric(typedText))
			{
				string digits = typedText.Trim().TrimStart(new char[]{'0'}).TrimStart(new char[]{'+'});
				return digits.Length == 0 ? 0 : int.Parse(digits);
			}
		}
		
		return value;
	}
}
