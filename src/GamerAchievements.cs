/*
 * Tracks the player's achievement progress keyed by achievement id as a string. The Gamer
 * constructor makes one entry per dictionary achievement, then overlays saved values from
 * GamerAchievementsHolder and ignores ids that are not in the dictionary. Setters clamp progress
 * and mark completion, with an analytics event on opening, and save JSON to GlobalPrefs when
 * autosave is on. In demo mode every achievement counts as completed.
 */
using UnityEngine;
using System.Collections.Generic;

using static GameEntities;

public class GamerAchievements : ISettings
{
	[SerializeField]
	public readonly Dictionary<string, GamerAchValue> totalAchievements = new Dictionary<string, GamerAchValue>();

	/**
	 * For deserealization only
	 */
	
	public GamerAchievements()
	{
		Debug.Log("Deserealizing achievements for gamer");
	}
	
	public GamerAchievements(Gamer gamer)
	{	
		List<AchievementEntity> achievementList = GameDictionaries.GetAllDictionaryObjects<int, AchievementEntity>();

		foreach (AchievementEntity achievment in achievementList)
		{
			// Dictionary.Add throws on a duplicate key, so two entries with the same id stop
			// construction.
			totalAchievements.Add(achievment.GetId(), new GamerAchValue(achievment.Id));
		}
		
		Debug.Log(string.Format("Loading {0} achievements for gamer", totalAchievements.Count));

		if (GlobalSettingsController.GamerAchievementsHolder != null)
		{
			Load(GlobalSettingsController.GamerAchievementsHolder);
		}
		else
		{
			InitStatus();
		}
	}

	private void Load(GamerAchievements holder)
	{
		if (holder != null && totalAchievements != null)
		{
			foreach (GamerAchValue gav in holder.totalAchievements.Values)
			{
				// Saved entries whose id is not a current key are skipped.
				if (totalAchievements.ContainsKey(gav.GetAchId()))
				{
					totalAchievements[gav.GetAchId()].Update(gav);
				}
			}

			Debug.Log(string.Format("Loading {0} achievements from PlayerPrefs", totalAchievements.Count));
		}
		else
		{
			InitStatus();
		}
	}
	
	private void InitStatus()
	{	
	}

	public void Save()
	{
		try
		{
			// Serialization or storage errors are caught and logged, so a failed save does not
			// throw into the calling code.
			string json = Utils.GetJSONFromData<GamerAchievements>(this);
			GlobalPrefs.SetString(GlobalSettingsController.PLAYER_PREFS_GAMER_ACHIEVEMENTS_KEY, json);
		}
		catch(System.Exception ex)
		{
			Debug.LogError("Save Gamer Achievements Failed \n" + ex.ToString());
		}
	}

	public void OnValueChanged()
	{	
		if (GlobalSettingsController.AutoSaveEnabled)
		{
			Save();
		}
	}
	
	public void SetLastProgress(int id, float value)
	{
		// Unknown ids are ignored and nothing is saved.
		if (totalAchievements.ContainsKey(id.ToString()))
		{
			// Progress is clamped to 0..1, e.g. 1.3 is stored as 1.
			totalAchievements[id.ToString()].SetLastProgressValue(value);
			OnValueChanged();
		}
	}
	
	public float GetLastProgress(int id)
	{
		return totalAchievements.ContainsKey(id.ToString()) ? totalAchievements[id.ToString()].LastProgress : 0; 
	}
	
	public void OpenAchievement(int id)
	{
		if (totalAchievements.ContainsKey(id.ToString()))
		{
			totalAchievements[id.ToString()].SetCompleted();	

			// Seconds since first launch, e.g. an achievement opened two hours after the first
			// launch logs 7200.
			double secondsToOpen = (System.DateTime.Now - GamerController.gamer.GamerStatistic.FirstLaunchTime).TotalSeconds;
			string info = string.Format("achId = {0}, secondsToOpen = {1}", id, secondsToOpen);
			AnalyticController.logEvent(Constants.AnalyticCategory.GAMER, "Achievement opened", info);

			OnValueChanged();
		}
	}

	public bool IsAchievementCompleted(int id)
	{	
		if(GameDictionaries.GlobalSettings.GameDemoEnabled)
			return true;
		else
			return totalAchievements.ContainsKey(id.ToString()) ? totalAchievements[id.ToString()].IsCompleted : false;
	}
	
	public class GamerAchValue : System.IEquatable<GamerAchValue> 
	{
		public GamerAchValue()
		{
		}

		public GamerAchValue(int achId)
		{	
			AchId = achId;
		}

		public int AchId { get; private set; }

		public bool IsCompleted { get; private set; }
		
		public float LastProgress { get; private set; }
		
		public string GetAchId()
		{
			return AchId.ToString();
		}

		public void Update(GamerAchValue gav)
		{
			if (gav != null && gav.AchId == this.AchId) 
			{		
				this.AchId       = gav.AchId;
				// Update copies the completion flag and progress only when the ids match.
				this.IsCompleted = gav.IsCompleted;
				this.LastProgress = gav.LastProgress;
			}
		}

		public void Reset()
		{
			IsCompleted = false;
			LastProgress = 0;
		}

		public void SetCompleted()
		{
			IsCompleted = true;
		}
		
		public void SetLastProgressValue(float value)
		{
			LastProgress = Mathf.Clamp01(value);
		}
		
		public bool Equals(GamerAchValue gav)
		{
			if (gav == null)
			{
				return false;
			}

			// Equality depends only on AchId; boxed ints passed to object.Equals compare by value.
			return Equals(this.AchId, gav.AchId);
		}
	}
}
