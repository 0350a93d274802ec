/*
 * Keeps the player's lifetime counters, written as JSON into GlobalPrefs, next to per-stage
 * counters that live only in this object. The GamerStatistic(Gamer) constructor copies the totals
 * from GlobalSettingsController.GamerStatisticHolder when there is one. Otherwise it stamps the
 * first-launch time and flags the instance, so that OnSettingsLoaded saves it and reports it once.
 * Each Increment or Increase method bumps a total, mostly along with its stage twin, and then goes
 * through OnValueChanged. StartSession and EndSession bracket a session with
 * Time.realtimeSinceStartup. EndSession then sends the session time and a snapshot of the totals
 * to AnalyticController.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lifetime counters of the player, saved under GAMER_STATISTIC_DATA, and the counters of the
/// current stage, which are kept in memory only and cleared at each stage start and retry.
/// Every change autosaves when autosave is enabled.
/// </summary>
public class GamerStatistic : ISettings
{
	/// <summary>
	/// Raised from OnSettingsLoaded when no saved statistic existed, that is on the first launch.
	/// </summary>
	public static Action OnFirstLaunch;

	// Not serialized: true when the constructor found no saved statistic.
	private bool isFirstLaunch = false;

	// Session state, not serialized.
	private bool isSessionStarted = false;
	/// <summary>
	/// Set from Time.realtimeSinceStartup, which is real time, so a changed Time.timeScale doesn't
	/// shorten the measured session.
	/// </summary>
	private float sessionStartTime = 0f;

	// Counters of the current stage, not serialized.
	private int stageJumpCount = 0;
	private int stageJumpOutCount = 0;
	private int stageBasketsCount = 0;
	private int stageBonusBasketsCount = 0;
	private int stageStarsCount = 0;
	private int stageYummiesCount = 0;
	private int stageToysCount = 0;
	private int stageScore = 0;
	private int stageComboCount = 0;
	private int stageCustomizeBoxCount = 0;
	private int stageMoney = 0;

	/// <summary>
	/// Leaves every total at its default and FirstLaunchTime at DateTime.MinValue. It never sets
	/// isFirstLaunch, so OnSettingsLoaded does nothing for an instance built this way.
	/// </summary>
	public GamerStatistic()
	{
		Debug.Log("Deserealizing statistic from PlayerPrefs");
	}

	/// <summary>
	/// A loaded holder makes this a copy of it. Without one, InitStatus flags a first launch, which
	/// OnSettingsLoaded later saves and reports.
	/// </summary>
	public GamerStatistic(Gamer gamer)
	{
		if (GlobalSettingsController.GamerStatisticHolder != null)
		{
			this.Load(GlobalSettingsController.GamerStatisticHolder);
		}
		else
		{
			// No saved statistic: this is the first launch.
			this.InitStatus();
		}
	}

	#region CORE

	/// <summary>
	/// Local time from DateTime.Now, set only by InitStatus and afterwards carried over by Load.
	/// </summary>
	public DateTime FirstLaunchTime { get; private set; }

	public int SessionsCount { get; private set; }

	/// <summary>
	/// Seconds, summed unrounded from each EndSession that closed a started session.
	/// </summary>
	public double TotalSessionsTime { get; private set; }

	public int TotalJumpCount { get; private set; }

	public int TotalJumpOutCount { get; private set; }

	public int TotalBasketsCount { get; private set; }

	public int TotalBonusBasketsCount { get; private set; }

	public int TotalStarsCount { get; private set; }

	/// <summary>
	/// A long, while IncrementTotalScore adds an int, so the total has more room than stageScore.
	/// </summary>
	public long TotalScore { get; private set; }

	public int TotalComboCount { get; private set; }

	public int TotalCustomizeBoxCount { get; private set; }

	public int TotalCustomizeOpenCount { get; private set; }

	public int TotalCustomizeBoughtCount { get; private set; }

	public long TotalMoney { get; private set; }

	public long TotalMoneySpent { get; private set; }

	/// <summary>
	/// Yummies collected, by usable object id as a string.
	/// </summary>
	public Dictionary<string, int> TotalYummies { get; private set; } = new Dictionary<string, int>();

	/// <summary>
	/// Toys collected, by usable object id as a string.
	/// </summary>
	public Dictionary<string, int> TotalToys { get; private set; } = new Dictionary<string, int>();

	/// <summary>
	/// Stage counters and session state are not copied, so they start at zero. The two dictionaries
	/// are copied entry by entry into this object's own instances, so later increments leave the
	/// holder's dictionaries as they were.
	/// </summary>
	private void Load(GamerStatistic holder)
	{
		if (holder != null)
		{
			this.FirstLaunchTime = holder.FirstLaunchTime;
			this.SessionsCount = holder.SessionsCount;
			this.TotalSessionsTime = holder.TotalSessionsTime;
			this.TotalJumpCount = holder.TotalJumpCount;
			this.TotalJumpOutCount = holder.TotalJumpOutCount;
			this.TotalBasketsCount = holder.TotalBasketsCount;
			this.TotalBonusBasketsCount = holder.TotalBonusBasketsCount;
			this.TotalStarsCount = holder.TotalStarsCount;
			this.TotalScore = holder.TotalScore;
			this.TotalComboCount = holder.TotalComboCount;
			this.TotalCustomizeBoxCount = holder.TotalCustomizeBoxCount;
			this.TotalCustomizeOpenCount = holder.TotalCustomizeOpenCount;
			this.TotalCustomizeBoughtCount = holder.TotalCustomizeBoughtCount;
			this.TotalMoney = holder.TotalMoney;
			this.TotalMoneySpent = holder.TotalMoneySpent;
			this.CopyCounters(holder.TotalYummies, this.TotalYummies);
			this.CopyCounters(holder.TotalToys, this.TotalToys);
			Debug.Log("Loading statistic from PlayerPrefs");
		}
		else
		{
			// A null holder is treated like no saved statistic: a first launch.
			this.InitStatus();
		}
	}

	/// <summary>
	/// The only place that sets isFirstLaunch. OnSettingsLoaded clears it again.
	/// </summary>
	private void InitStatus()
	{
		this.isFirstLaunch = true;
		this.FirstLaunchTime = DateTime.Now;
	}

	/// <summary>
	/// Replaces the content of to with that of from. A null from leaves to empty instead of
	/// throwing.
	/// </summary>
	private void CopyCounters(Dictionary<string, int> from, Dictionary<string, int> to)
	{
		to.Clear();
		if (from == null)
		{
			return;
		}
		foreach (KeyValuePair<string, int> pair in from)
		{
			to[pair.Key] = pair.Value;
		}
	}

	/// <summary>
	/// Keys are the id's decimal string. A missing key reads as 0 through TryGetValue, so the first
	/// pickup of id 12 stores "12" = 1 and the next stores "12" = 2.
	/// </summary>
	private static void IncrementCounter(Dictionary<string, int> counters, long id)
	{
		string key = id.ToString();
		int count;
		counters.TryGetValue(key, out count);
		counters[key] = count + 1;
	}

	/// <summary>
	/// An id never counted gives 0.
	/// </summary>
	private static int GetCounter(Dictionary<string, int> counters, long id)
	{
		int count;
		return counters.TryGetValue(id.ToString(), out count) ? count : 0;
	}

	/// <summary>
	/// Total across all ids, e.g. {"3": 2, "7": 5} gives 7.
	/// </summary>
	private static int SumCounters(Dictionary<string, int> counters)
	{
		int sum = 0;
		foreach (int count in counters.Values)
		{
			sum += count;
		}
		return sum;
	}

	#endregion

	#region Session

	/// <summary>
	/// On the first launch, saves the new statistic at once (so the next launch is not a first
	/// one), reports it and raises OnFirstLaunch.
	/// </summary>
	public void OnSettingsLoaded()
	{
		if (!this.isFirstLaunch)
		{
			return;
		}
		// Cleared before anything else, so a repeated call, including one from an OnFirstLaunch
		// handler, reports nothing again.
		this.isFirstLaunch = false;

		// Saves even when autosave is off, so the next launch finds a holder and is not taken for
		// a first launch.
		this.Save();

		Dictionary<string, string> parameters = new Dictionary<string, string>();
		// Gives an empty string while GamerSettings is not loaded, but GamerController.gamer
		// itself must already exist.
		parameters.Add("Language", GamerController.gamer.GamerSettings != null ? GamerController.gamer.GamerSettings.Language.ToString() : string.Empty);
		parameters.Add("System language", Application.systemLanguage.ToString());
		AnalyticController.logEvent(Constants.AnalyticCategory.GLOBAL, Constants.Analytic.GLOBAL_FIRST_LAUNCH_STATISTIC, parameters);

		if (OnFirstLaunch != null)
		{
			OnFirstLaunch();
		}
	}

	/// <summary>
	/// A second call before EndSession is ignored.
	/// </summary>
	public void StartSession()
	{
		if (this.isSessionStarted)
		{
			return;
		}
		this.isSessionStarted = true;
		this.sessionStartTime = Time.realtimeSinceStartup;
		// Counts started sessions, not ended ones.
		this.SessionsCount++;

		this.OnValueChanged();
	}

	/// <summary>
	/// Reports the session time and the lifetime totals. Without a started session only the totals
	/// are reported.
	/// </summary>
	public void EndSession()
	{
		if (this.isSessionStarted)
		{
			this.isSessionStarted = false;
			// Clamped to 0. E.g. a start at 10.0 s and an end at 75.6 s adds 65.6 to the total and
			// reports "66".
			float sessionTime = Math.Max(0f, Time.realtimeSinceStartup - this.sessionStartTime);
			this.TotalSessionsTime += sessionTime;
			AnalyticController.logEvent(Constants.AnalyticCategory.GLOBAL, Constants.Analytic.GLOBAL_SESSION_TIME, Math.Round(sessionTime).ToString());
		}

		// The totals are reported even when no session was started.
		AnalyticController.logEvent(Constants.AnalyticCategory.GLOBAL, Constants.Analytic.GLOBAL_TOTAL_STATISTIC, this.GetTotalStatistic());

		this.OnValueChanged();
	}

	/// <summary>
	/// All values go out as strings. TotalSessionsTime is rounded to whole seconds, and yummies and
	/// toys are summed over all ids.
	/// </summary>
	private Dictionary<string, string> GetTotalStatistic()
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("Sessions count", this.SessionsCount.ToString());
		parameters.Add("Sessions time in seconds", Math.Round(this.TotalSessionsTime).ToString());
		parameters.Add("Jumps", this.TotalJumpCount.ToString());
		parameters.Add("Jump outs", this.TotalJumpOutCount.ToString());
		parameters.Add("Baskets", this.TotalBasketsCount.ToString());
		parameters.Add("Bonus baskets", this.TotalBonusBasketsCount.ToString());
		parameters.Add("Stars", this.TotalStarsCount.ToString());
		parameters.Add("Yummies", SumCounters(this.TotalYummies).ToString());
		parameters.Add("Toys", SumCounters(this.TotalToys).ToString());
		parameters.Add("Score", this.TotalScore.ToString());
		parameters.Add("Combos", this.TotalComboCount.ToString());
		parameters.Add("Customize boxes", this.TotalCustomizeBoxCount.ToString());
		parameters.Add("Customizes opened", this.TotalCustomizeOpenCount.ToString());
		parameters.Add("Customizes bought", this.TotalCustomizeBoughtCount.ToString());
		parameters.Add("Money earned", this.TotalMoney.ToString());
		parameters.Add("Money spent", this.TotalMoneySpent.ToString());
		return parameters;
	}

	#endregion

	#region Stage

	/// <summary>
	/// Touches neither the totals nor the session, and doesn't save. Nothing in this class calls
	/// it, so the stage counters only reset when a caller does.
	/// </summary>
	public void ClearStageCounters()
	{
		this.stageJumpCount = 0;
		this.stageJumpOutCount = 0;
		this.stageBasketsCount = 0;
		this.stageBonusBasketsCount = 0;
		this.stageStarsCount = 0;
		this.stageYummiesCount = 0;
		this.stageToysCount = 0;
		this.stageScore = 0;
		this.stageComboCount = 0;
		this.stageCustomizeBoxCount = 0;
		this.stageMoney = 0;
	}

	/// <summary>
	/// The counters of the current stage since its last start or retry.
	/// </summary>
	public Dictionary<string, string> GetStageStatistic(long stageId)
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("Stage id", stageId.ToString());
		parameters.Add("Jumps", this.stageJumpCount.ToString());
		parameters.Add("Jump outs", this.stageJumpOutCount.ToString());
		parameters.Add("Baskets", this.stageBasketsCount.ToString());
		parameters.Add("Bonus baskets", this.stageBonusBasketsCount.ToString());
		parameters.Add("Stars", this.stageStarsCount.ToString());
		parameters.Add("Yummies", this.stageYummiesCount.ToString());
		parameters.Add("Toys", this.stageToysCount.ToString());
		parameters.Add("Score", this.stageScore.ToString());
		parameters.Add("Combos", this.stageComboCount.ToString());
		parameters.Add("Customize boxes", this.stageCustomizeBoxCount.ToString());
		parameters.Add("Money", this.stageMoney.ToString());
		return parameters;
	}

	#endregion

	#region Getters

	/// <summary>
	/// Every usable object of this id collected: yummies and toys.
	/// </summary>
	public int GetTotalUsable(long id)
	{
		// E.g. yummies {"5": 3} and toys {"5": 1} give 4 for id 5.
		return GetCounter(this.TotalYummies, id) + GetCounter(this.TotalToys, id);
	}

	public int GetTotalToys(long id)
	{
		return GetCounter(this.TotalToys, id);
	}

	#endregion

	#region Counters

	public void IncrementJumpCount()
	{
		this.TotalJumpCount++;
		this.stageJumpCount++;
		this.OnValueChanged();
	}

	public void IncrementJumpOutCount()
	{
		this.TotalJumpOutCount++;
		this.stageJumpOutCount++;
		this.OnValueChanged();
	}

	public void IncrementTotalBasketsCount()
	{
		this.TotalBasketsCount++;
		this.stageBasketsCount++;
		this.OnValueChanged();
	}

	public void IncrementTotalBonusBasketsCount()
	{
		this.TotalBonusBasketsCount++;
		this.stageBonusBasketsCount++;
		this.OnValueChanged();
	}

	public void IncrementTotalStarsCount()
	{
		this.TotalStarsCount++;
		this.stageStarsCount++;
		this.OnValueChanged();
	}

	/// <summary>
	/// The total is kept per id, but the stage counter is one sum over all ids.
	/// </summary>
	public void IncrementTotalYummiesCount(long id)
	{
		IncrementCounter(this.TotalYummies, id);
		this.stageYummiesCount++;
		this.OnValueChanged();
	}

	public void IncrementTotalToysCount(long id)
	{
		IncrementCounter(this.TotalToys, id);
		this.stageToysCount++;
		this.OnValueChanged();
	}

	/// <summary>
	/// Adds value as given, negatives included.
	/// </summary>
	public void IncrementTotalScore(int value)
	{
		this.TotalScore += value;
		this.stageScore += value;
		this.OnValueChanged();
	}

	public void IncrementTotalComboCount()
	{
		this.TotalComboCount++;
		this.stageComboCount++;
		this.OnValueChanged();
	}

	public void IncrementTotalCustomizeBoxCount()
	{
		this.TotalCustomizeBoxCount++;
		this.stageCustomizeBoxCount++;
		this.OnValueChanged();
	}

	/// <summary>
	/// Has no stage counterpart, so GetStageStatistic has no entry for it. The same holds for
	/// bought customizes and money spent.
	/// </summary>
	public void IncrementTotalCustomizeOpenCount()
	{
		this.TotalCustomizeOpenCount++;
		this.OnValueChanged();
	}

	public void IncrementTotalCustomizeBoughtCount()
	{
		this.TotalCustomizeBoughtCount++;
		this.OnValueChanged();
	}

	public void IncreaseTotalMoney(int value)
	{
		this.TotalMoney += value;
		this.stageMoney += value;
		this.OnValueChanged();
	}

	public void IncreaseTotalMoneySpent(int value)
	{
		this.TotalMoneySpent += value;
		this.OnValueChanged();
	}

	#endregion

	#region ISettings implementation

	/// <summary>
	/// A failure is logged and not thrown, so a counter change never fails because of saving.
	/// </summary>
	public void Save()
	{
		try
		{
			string json = Utils.GetJSONFromData(this);
			GlobalPrefs.SetString(GlobalSettingsController.PLAYER_PREFS_GAMER_STATISTIC_KEY, json);
		}
		catch (Exception e)
		{
			Debug.LogError("Save Gamer Statistic Failed \n" + e);
		}
	}

	/// <summary>
	/// With autosave off, changes stay in memory until some caller runs Save, such as
	/// OnSettingsLoaded.
	/// </summary>
	public void OnValueChanged()
	{
		if (GlobalSettingsController.AutoSaveEnabled)
		{
			this.Save();
		}
	}

	#endregion
}
