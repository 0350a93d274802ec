/*
 * Holds the player's coin balance and persists it as JSON in prefs. The Gamer constructor copies
 * the balance from GlobalSettingsController.GamerMoneyHolder or starts at 0. Each write through
 * the Money setter calls OnValueChanged, which saves when auto-save is on.
 */
using JsonFx.Json;
using System;
using UnityEngine;

public class GamerMoney : ISettings
{
	[SerializeField]
	private int money;

	[JsonIgnore]
	public System.Action OnMoneyChanged;

	public GamerMoney()
	{
		Debug.Log("Deserealizing money from PlayerPrefs");
	}

	public GamerMoney(Gamer gamer)
	{
		if (GlobalSettingsController.GamerMoneyHolder != null)
		{
			this.Load(GlobalSettingsController.GamerMoneyHolder);
		}
		else
		{
			this.InitStatus();
		}
	}

	#region CORE

	public int Money
	{
		get
		{
			return this.money;
		}

		// Every write, including the one during loading, can save immediately when auto-save is
		// on.
		private set
		{
			this.money = value;

			this.OnValueChanged();
		}
	}

	private void Load(GamerMoney holder)
	{
		if (holder != null)
		{
			this.Money = holder.Money;
			Debug.Log("Loading money from PlayerPrefs");
		}
		else
		{
			this.InitStatus();
		}
	}

	private void InitStatus()
	{
		this.Money = 0;
	}

	/// <summary>
	/// Notifies listeners but, unlike IncreaseMoney and DecreaseMoney, does not update the
	/// statistics.
	/// </summary>
	public void SetMoney(int value)
	{
		this.Money = value;
		if (this.OnMoneyChanged != null)
		{
			this.OnMoneyChanged();
		}
	}

	/// <summary>
	/// Zero is a no-op and the sign is not checked; the setter saves before OnMoneyChanged fires
	/// and the statistics are updated.
	/// </summary>
	public void IncreaseMoney(int value)
	{
		if (value == 0)
		{
			return;
		}
		this.Money += value;
		if (this.OnMoneyChanged != null)
		{
			this.OnMoneyChanged();
		}

		GamerController.gamer.GamerStatistic.IncreaseTotalMoney(value);
	}

	/// <summary>
	/// There is no lower bound: with 30 money, DecreaseMoney(50) leaves -20.
	/// </summary>
	public void DecreaseMoney(int value)
	{
		if (value == 0)
		{
			return;
		}
		this.Money -= value;
		if (this.OnMoneyChanged != null)
		{
			this.OnMoneyChanged();
		}

		GamerController.gamer.GamerStatistic.IncreaseTotalMoneySpent(value);
	}

	#endregion

	#region ISettings implementation

	public void Save()
	{
		try
		{
			string json = Utils.GetJSONFromData(this);
			GlobalPrefs.SetString(GlobalSettingsController.PLAYER_PREFS_GAMER_MONEY_KEY, json);
		}
		catch (Exception e)
		{
			Debug.LogError("Save Gamer Money Failed \n" + e);
		}
	}

	public void OnValueChanged()
	{
		if (GlobalSettingsController.AutoSaveEnabled)
		{
			this.Save();
		}
	}

	#endregion
}
