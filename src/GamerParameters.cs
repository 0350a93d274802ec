/*
 * Tracks one player's progress through the current stage: attempts, score, stars, yummies, combo,
 * and which toys and gift boxes were picked up. SetStageGoals stores the goals and calls Reset,
 * which zeroes the counters and rebuilds the Toys and Gifts maps with every entry false. Pickup
 * methods flip map entries or bump counters, restart the combo timer and forward totals to the
 * gamer's statistics. DecrementAttempts settles any pending combo before asking the stage
 * controller to check results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using static GameEntities;
using UnityEngine;

public class GamerParameters
{
	/// <summary>
	/// Both maps are created once and only cleared later, so the other methods can assume they are
	/// non-null.
	/// </summary>
	public GamerParameters()
	{
		Gifts = new Dictionary<ObscuredLong, ObscuredBool>();
		Toys = new Dictionary<ObscuredLong, ObscuredBool>();
	}

	#region stage goals
	public DateTime TimeStarted { get; private set; }
	public DateTime TimeEnded { get; private set; }
	public ObscuredInt AttemptsCount { get; private set; }
	/// <summary>
	/// Counts attempts beyond the current one: a goal of 3 with AttemptsCount 0 gives 3 - 0 - 1 =
	/// 2.
	/// </summary>
	public ObscuredInt AttemptsLeft { get { return StageController.StageParameters.Goals.AttemptsCount - AttemptsCount - 1; } }
	public ObscuredBool IsFirstAttempt { get { return AttemptsCount == 0; } }
	public ObscuredInt Score { get; private set; }
	public ObscuredInt Stars { get; private set; }
	public ObscuredInt YummiesCurrent { get; private set; }
	public ObscuredInt YummiesInLastAttempt { get; private set; }
	public ObscuredInt YummiesLeft { get { return Mathf.Max(0, StageController.StageParameters.Goals.GetYummiesForComplete() - YummiesCurrent); } }
	public ObscuredBool YummiesAchievement { get { return YummiesLeft == 0; } }
	public ObscuredInt ComboCount { get; private set; }
	public Dictionary<ObscuredLong, ObscuredBool> Toys { get; private set; }
	public ObscuredInt ToysCurrent { get { return Toys != null ? Toys.Count(x => x.Value) : 0; } }
	public ObscuredInt ToysLeft { get { return Toys != null ? Toys.Count(x => !x.Value) : 0; } }
	/// <summary>
	/// An empty map has no false entries, so a stage without toys counts as achieved; GiftCollected
	/// below behaves the same way for an empty Gifts map.
	/// </summary>
	public ObscuredBool ToysAchievement { get { return ToysLeft == 0; } }
	/// <summary>
	/// Zero when the stage has no toys.
	/// </summary>
	public float ToyProgress { get { return Toys != null && Toys.Count > 0 ? ((float)ToysCurrent) / Toys.Count : 0f; } }
	public Dictionary<ObscuredLong, ObscuredBool> Gifts { get; private set; }
	public ObscuredBool GiftCollected { get { return Gifts != null && Gifts.Count(x => x.Value) == Gifts.Count; } }

	public ObscuredBool IsStageContainsCustomizes { get { return StageController.StageParameters.HasCustomizes; } }

	private StageGoals goals { get; set; }

	/// <summary>
	/// The goals are stored before Reset because Reset rebuilds the maps from this field.
	/// </summary>
	public void SetStageGoals(StageGoals goals)
	{
		this.goals = goals;
		Reset();
	}

	private void ApplyStageCustomizes(StageGoals goals)
	{
		if (goals == null)
		{
			Debug.LogError("GamerParameters.ApplyStageCustomizes: goals is null for stageId " + StageController.StageParameters.StageId);
			return;
		}
		// A box gets an entry only if at least one of its customizes is not yet opened by the
		// gamer; boxes whose customizes are all opened are left out.
		var customizeBoxIds = GameDictionaries.GetUsablesWithCustomizeIdsByStageId(goals.StageId);
		foreach (var customizeBoxId in customizeBoxIds)
		{
			var customizes = GameDictionaries.GetCustomizesByUsable(customizeBoxId);
			foreach (var customize in customizes)
			{
				if (!GamerController.gamer.GamerCustomize.IsOpenedCustomize(customize.Id))
				{
					if (!Gifts.ContainsKey(customizeBoxId))
						Gifts.Add(customizeBoxId, false);
					else
						Gifts[customizeBoxId] = false;
				}
			}
		}
	}

	private void ApplyStageGoals(StageGoals goals)
	{
		if (goals == null)
		{
			Debug.LogError("GamerParameters.ApplyStageGoals: goals is null for stageId " + StageController.StageParameters.StageId);
			return;
		}

		foreach (var toyId in goals.Toys)
		{
			if (!Toys.ContainsKey(toyId))
				Toys.Add(toyId, false);
			else
				Toys[toyId] = false;
		}
	}

	/// <summary>
	/// Only a box already listed in Gifts is marked, but the statistic and the event are issued for
	/// any id.
	/// </summary>
	public void AddGift(long giftId)
	{
		if (Gifts.ContainsKey(giftId))
		{
			Gifts[giftId] = true;
		}

		GamerController.gamer.GamerStatistic.IncrementTotalCustomizeBoxCount();

		EventRouter.fire(RoutedEvent.StageCustomizeCollected);
	}

	public List<long> GetCollectedGiftsIds()
	{
		var ids = new List<long>();
		foreach (var item in Gifts)
		{
			if (item.Value)
				ids.Add(item.Key);
		}
		return ids;
	}

	public List<long> GetCollectedToysIds()
	{
		var ids = new List<long>();
		foreach (var item in Toys)
		{
			if (item.Value)
				ids.Add(item.Key);
		}
		return ids;
	}

	public void IncrementYummies(long id)
	{
		YummiesInLastAttempt++;
		IncrementComboCount();
		IncrementNormalYummies(id);
		// Thresholds are matched by equality right after the increment, so each star fires once,
		// as YummiesCurrent reaches its exact value, and at most one per call. With thresholds 5,
		// 10 and 15, the fifth, tenth and fifteenth yummy each award a star.
		if (YummiesCurrent == StageController.StageParameters.Goals.GetYummiesForStar(1))
		{
			Stars++;
			GamerController.gamer.GamerStatistic.IncrementTotalStarsCount();
			EventRouter.fire(RoutedEvent.StageStarsCollectedOne);
		}
		else if (YummiesCurrent == StageController.StageParameters.Goals.GetYummiesForStar(2))
		{
			Stars++;
			GamerController.gamer.GamerStatistic.IncrementTotalStarsCount();
			EventRouter.fire(RoutedEvent.StageStarsCollectedTwo);
		}
		else if (YummiesCurrent == StageController.StageParameters.Goals.GetYummiesForStar(3))
		{
			Stars++;
			GamerController.gamer.GamerStatistic.IncrementTotalStarsCount();
			EventRouter.fire(RoutedEvent.StageStarsCollectedThree);
		}
		GamerController.gamer.GamerStatistic.IncrementTotalYummiesCount(id);
		AchievementController.Check(EAchievementType.COLLECT_YUMMIES);
	}

	private void IncrementNormalYummies(long id)
	{
		YummiesCurrent++;
		EventRouter.fire(RoutedEvent.StageYummyCollected, id);
	}

	public void IncrementToys(long id)
	{
		// StageToysLeft fires only the first time a listed toy is collected; the steps below run
		// on every call, even for unknown or repeated ids.
		if (Toys.ContainsKey(id))
		{
			if (!Toys[id])
			{
				Toys[id] = true;
				EventRouter.fire(RoutedEvent.StageToysLeft);
			}
		}
		else
			Debug.LogWarning(string.Format("toysState for id={0} not found. Please check StageEntity and StageGoalsEntity dictionaries", id));

		EventRouter.fire(RoutedEvent.StageToysCollected, id);
		IncrementComboCount();
		GamerController.gamer.GamerStatistic.IncrementTotalToysCount(id);
		AchievementController.Check(EAchievementType.COLLECT_TOYS);
	}

	public void IncrementScore(int value)
	{
		// Combo bonuses also arrive here through CheckCombo, so they count toward both the stage
		// score and the lifetime total.
		Score += value;
		GamerController.gamer.GamerStatistic.IncrementTotalScore(value);
	}

	private void IncrementComboCount()
	{
		ComboCount++;
		// Cancelling before rescheduling restarts the timer on each pickup, so CheckCombo runs
		// only after the configured seconds pass with no further pickup.
		TimeCheckController.RemoveDelayCallback(CheckCombo);
		TimeCheckController.RunCallbackWithDelay(CheckCombo, GameDictionaries.GlobalSettings.ComboScoreTimeInSeconds);
	}

	private void CheckCombo()
	{
		// With a minimum of 3 and a multiplier of 10, a streak of 5 scores 5 * 10 = 50; shorter
		// streaks score nothing, and the count is zeroed either way.
		if ((int)ComboCount >= GameDictionaries.GlobalSettings.ComboScoreMinimumValue)
		{
			int score = ((int)ComboCount) * GameDictionaries.GlobalSettings.ComboScoreMultiplier;
			IncrementScore(score);

			GamerController.gamer.GamerStatistic.IncrementTotalComboCount();

			EventRouter.fire(RoutedEvent.StageComboScoreCollected, score, ComboCount);
		}
		ComboCount = 0;
	}

	public void DecrementAttempts()
	{
		if (StageController.IsActivated)
		{
			// The pending combo is scored first so it is included in the results checked below;
			// raising AttemptsCount lowers AttemptsLeft.
			CheckCombo();
			YummiesInLastAttempt = 0;
			AttemptsCount++;
			EventRouter.fire(RoutedEvent.StageJump, AttemptsCount);
			StageController.CheckResults();
		}
	}

	public void SetEndTime()
	{
		TimeEnded = DateTime.Now;
	}

	public void Reset()
	{
		Toys.Clear();
		Gifts.Clear();
		TimeStarted = DateTime.Now;
		AttemptsCount = 0;
		Score = 0;
		Stars = 0;
		YummiesCurrent = 0;
		YummiesInLastAttempt = 0;
		ComboCount = 0;
		// The maps were cleared rather than replaced and are refilled here; a null goals field
		// leaves them empty and logs errors.
		ApplyStageGoals(goals);
		ApplyStageCustomizes(goals);
	}
	#endregion
}
