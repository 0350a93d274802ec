/*
 * Base class for achievement rules: each subclass supplies the current count, the target and the
 * description, and this class turns them into a completion check, a clamped progress fraction,
 * "current/target" text and progress tooltips. The constructor precomputes the tooltip thresholds
 * from the global settings. Completion state and the last tooltip progress are read from the
 * gamer's achievement record, so a completed achievement reports full progress and never checks
 * true again.
 */
using UnityEngine;

using System.Collections.Generic;

using static GameEntities;

public abstract class AchievementHandler
{
	/// <summary>
	/// Tooltip thresholds in ascending order, each below 1, filled once by the constructor.
	/// </summary>
	private List<float> progressList = new List<float>();
	
	public AchievementHandler(EAchievementMode mode, EAchievementType triggers)
	{
		achMode = mode;
		this.triggers = triggers;
		
		UpdateTooltipShowingTimes();
	}
	
	public EAchievementMode achMode { get; private set; }
	public EAchievementType triggers { get; private set; }
	
	public abstract string GetDescriptionString(AchievementEntity ach);
	public abstract int GetCurrent(AchievementEntity ach);
	public abstract int GetTarget(AchievementEntity ach);
	
	private void UpdateTooltipShowingTimes()
	{
		progressList.Clear();
		
		float current = 0f;
		
		while (current < 1f)
		{
			current = Mathf.Min(current + GameDictionaries.GlobalSettings.TooltipAchievementShowingProgressPart, 1f);
			progressList.Add(current);
		}
		
		// With a step of 0.25 the loop adds 0.25, 0.5, 0.75 and 1, and the final 1 is dropped here
		// so that reaching completion does not count as a threshold.
		progressList.RemoveAt(progressList.Count - 1);
	}
	
	public bool Check(AchievementEntity ach)
	{
		if (ach == null) return false;
		if (GamerController.gamer.GamerAchievements.IsAchievementCompleted(ach.Id)) return false;
		// True only while the achievement is not yet recorded as completed and the count has
		// reached the target.
		return GetCurrent(ach) >= GetTarget(ach);
	}
	
	public float GetProgressPercent(AchievementEntity ach)
	{
		if (ach == null) return 0f;
		if (GamerController.gamer.GamerAchievements.IsAchievementCompleted(ach.Id)) return 1f;
		float progress = (float)GetCurrent(ach) / GetTarget(ach);
		return Mathf.Clamp01(progress);
	}
	
	public string GetProgressString(AchievementEntity ach)
	{
		if (ach == null) return string.Empty;
		// The current count is capped at the target, so 12 of 10 shows "10/10".
		return string.Format("{0}/{1}", Mathf.Min(GetCurrent(ach), GetTarget(ach)), GetTarget(ach));
	}
	
	public string GetNameString(AchievementEntity ach)
	{
		if (ach == null) return string.Empty;
		return LocaleResources.GetStringByName(ach.LocaleKeyName);
	}
	
	public void PrintDebug(AchievementEntity ach)
	{
		Debug.LogError(string.Format("Ach Id = {0}, trigger = {1}, progress = {2}, isCompleted = {3}", 
				ach.Id,
				ach.AchType,
				GetProgressString(ach),
				GamerController.gamer.GamerAchievements.IsAchievementCompleted(ach.Id)));
	}
	
	public void ReportProgressIfNeed(AchievementEntity ach)
	{
		if (ach == null) return;
	}
	
	public void ShowTooltipIfNeed(AchievementEntity ach)
	{
		if (ach == null) return;
		int current = GetCurrent(ach);
		// The previous progress assumes the count has just risen by one. For example, with target
		// 10 and current 5 it is 0.4 and the new progress is 0.5, which crosses the 0.5 threshold.
		int befCurrent = current - 1;
		int target = GetTarget(ach);
		float befProgress = (float)befCurrent / target;
		float curProgress = (float)current / target;
		float lastProgress = GamerController.gamer.GamerAchievements.GetLastProgress(ach.Id);
		for (int i = 0; i < progressList.Count; i++)
		{
			float progress = progressList[i];
			// The stored last progress keeps the same value from showing the tooltip twice. The
			// loop breaks after the first crossed threshold, so at most one tooltip is shown per
			// call.
			if (befProgress < progress && curProgress >= progress && !lastProgress.Equals(curProgress))
			{
				GamerController.gamer.GamerAchievements.SetLastProgress(ach.Id, curProgress);
				TooltipAchievementsWindow.ShowWindow(ach);
				break;
			}
		}
	}
	
	public void ShowTooltipAfterComplete(AchievementEntity ach)
	{
		if (ach == null) return;
		TooltipAchievementsWindow.ShowWindow(ach);
	}
}
