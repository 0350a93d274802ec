/*
 * Tracks, per player, which customize items are opened and bought, and which item is selected for
 * each customize type, keyed by the item id as a string. The constructor taking a Gamer builds one
 * GamerCustomizeValue for each enabled customize entity in the game dictionaries and a -1 slot for
 * each ECustomizeType. It then merges the saved state from
 * GlobalSettingsController.GamerCustomizeHolder on top of these defaults. Mutating actions end in
 * OnValueChanged, which writes the whole object to prefs as JSON when auto-save is on. Open and
 * NotifyShown on a value raise OnNotifyChanged on the gamer's own GamerCustomize instance.
 */
using static Constants;
using static GameEntities;
using JsonFx.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GamerCustomize : ISettings
{
	/// <summary>
	/// Keyed by the entity id converted with ToString, so every lookup by a long id goes through
	/// id.ToString().
	/// </summary>
	[SerializeField]
	public readonly Dictionary<string, GamerCustomizeValue> customizes = new Dictionary<string, GamerCustomizeValue>();
	/// <summary>
	/// Maps each ECustomizeType name to the selected item id; -1 means nothing is selected for that
	/// type.
	/// </summary>
	[SerializeField]
	public readonly Dictionary<string, long> currentCustomize = new Dictionary<string, long>();

	[JsonIgnore]
	public System.Action OnNotifyChanged;

	/// <summary>
	/// Leaves both dictionaries empty, so an instance built this way holds only what
	/// deserialization fills in.
	/// </summary>
	public GamerCustomize()
	{
		Debug.Log(string.Format("Deserealizing customizes for gamer"));
	}

	public GamerCustomize(Gamer gamer)
	{
		// Type slots are created before saved data is merged, so LoadStatus can restore selections
		// only for types that still exist in the enum.
		foreach (ECustomizeType type in Enum.GetValues(typeof(ECustomizeType)))
		{
			if (!this.currentCustomize.ContainsKey(type.ToString()))
			{
				this.currentCustomize.Add(type.ToString(), -1);
			}
		}

		List<CustomizeEntity> entityItems = GameDictionaries.GetAllDictionaryObjects<long, CustomizeEntity>();
		foreach (CustomizeEntity entity in entityItems)
		{
			// Disabled entities get no entry, so later lookups for them report not opened and not
			// bought.
			if (entity.IsEnabled && !this.customizes.ContainsKey(entity.GetId()))
			{
				this.customizes.Add(entity.GetId(), new GamerCustomizeValue(entity));
			}
		}
		Debug.Log(string.Format("Loading {0} customizes for gamer", this.customizes.Count));

		// Saved state is applied last so that it overrides the defaults computed from the
		// entities.
		if (GlobalSettingsController.GamerCustomizeHolder != null)
		{
			this.LoadStatus(GlobalSettingsController.GamerCustomizeHolder);
		}
	}

	/// <summary>
	/// Saved items whose id has no entry here are dropped, and a saved selection is kept only when
	/// its id still has an entry. For example, a saved slot value of 42 with no entry "42" becomes
	/// -1.
	/// </summary>
	private void LoadStatus(GamerCustomize loaded)
	{
		if (loaded != null)
		{
			foreach (GamerCustomizeValue customize in loaded.customizes.Values)
			{
				if (this.customizes.ContainsKey(customize.GetCustomizeId()))
				{
					this.customizes[customize.GetCustomizeId()].Load(customize);
				}
			}

			foreach (KeyValuePair<string, long> pair in loaded.currentCustomize)
			{
				if (this.currentCustomize.ContainsKey(pair.Key))
				{
					this.currentCustomize[pair.Key] = (this.customizes.ContainsKey(pair.Value.ToString()) ? pair.Value : -1);
				}
			}
			Debug.Log("Loading gamer customize from PlayerPrefs");
		}
	}

	#region ISettings implementation
	/// <summary>
	/// Every change funnels through here; with auto-save off nothing is persisted and Save has to
	/// be called explicitly.
	/// </summary>
	public void OnValueChanged()
	{
		if (GlobalSettingsController.AutoSaveEnabled)
		{
			this.Save();
		}
	}

	/// <summary>
	/// Clears the opened, bought and notify flags on every item but leaves the currentCustomize
	/// selections as they are.
	/// </summary>
	public void Reset()
	{
		this.customizes.Values.ToList().ForEach(x => x.Reset());

		this.OnValueChanged();
	}

	/// <summary>
	/// Does nothing; saved state is merged in the Gamer constructor through LoadStatus.
	/// </summary>
	public void Load()
	{
	}

	/// <summary>
	/// Serialises both dictionaries under the gamer customize prefs key; any exception is logged
	/// and swallowed, so callers never see a failure.
	/// </summary>
	public void Save()
	{
		try
		{
			string json = Utils.GetJSONFromData(this);
			GlobalPrefs.SetString(GlobalSettingsController.PLAYER_PREFS_GAMER_CUSTOMIZE_KEY, json);
		}
		catch (Exception e)
		{
			Debug.LogError("Save Gamer Customize Failed \n" + e);
		}
	}

	#endregion

	#region Notify

	public void NotifyShownById(CustomizeEntity entity)
	{
		if (entity == null)
		{
			return;
		}
		this.NotifyShownById(entity.Id);
	}

	/// <summary>
	/// Clears the item's notify flag if it has an entry; OnValueChanged still runs when the id is
	/// unknown.
	/// </summary>
	public void NotifyShownById(long id)
	{
		GamerCustomizeValue customize = this.customizes.ContainsKey(id.ToString()) ? this.customizes[id.ToString()] : null;
		if (customize != null)
		{
			customize.NotifyShown();
		}

		this.OnValueChanged();
	}

	#endregion

	#region ACTIONS

	public void OpenAllCustomizes()
	{
		this.customizes.Values.ToList().ForEach(x => x.Open());

		this.OnValueChanged();
	}

	public void BuyCustomizeById(CustomizeEntity entity)
	{
		if (entity == null)
		{
			return;
		}
		this.BuyCustomizeById(entity.Id);
	}

	/// <summary>
	/// Only marks the item bought; no price check or money deduction happens here, so those must
	/// happen around this call.
	/// </summary>
	public void BuyCustomizeById(long id)
	{
		if (this.customizes.ContainsKey(id.ToString()))
		{
			GamerCustomizeValue customize = this.customizes[id.ToString()];
			// The analytics text is built before Buy, with the literal "null" used when the entity
			// is missing from the dictionaries.
			String entityGameDesignName = customize.GetEntity() != null ? customize.GetEntity().GameDesignName : "null";
			String entityDeltaMoney = customize.GetEntity() != null ? customize.GetEntity().PriceMoney.ToString() : "null";
			String paramsStr = string.Format("Id = {0}, GameDesign name = {1}, DeltaMoney = {2}", id, entityGameDesignName, entityDeltaMoney);

			customize.Buy();

			GamerController.gamer.GamerStatistic.IncrementTotalCustomizeBoughtCount();

			AnalyticController.logEvent(AnalyticCategory.GAMER, "Customize bought", paramsStr);

			this.OnValueChanged();
		}
	}

	/// <summary>
	/// A null array is ignored; each id is handled on its own, so unknown ids are skipped while the
	/// rest are opened.
	/// </summary>
	public void OpenCustomizeById(long[] ids, bool isReward, string reason = "")
	{
		if (ids == null)
		{
			return;
		}
		foreach (long id in ids)
		{
			this.OpenCustomizeById(id, isReward, reason);
		}
	}

	public void OpenCustomizeById(long id, bool isReward, string reason = "")
	{
		if (this.customizes.ContainsKey(id.ToString()))
		{
			GamerCustomizeValue customize = this.customizes[id.ToString()];
			String entityGameDesignName = customize.GetEntity() != null ? customize.GetEntity().GameDesignName : "null";
			String paramsStr = string.Format("id = {0}, gameDesign name = {1}, reason = ({2})", id, entityGameDesignName, reason);


			// A reward both opens and buys the item, so it is owned without payment; both branches
			// count as an open in the statistics, not as a purchase.
			if (isReward)
			{
				customize.Open();
				customize.Buy();

				GamerController.gamer.GamerStatistic.IncrementTotalCustomizeOpenCount();

				AnalyticController.logEvent(AnalyticCategory.GAMER, "Customize opened as reward", paramsStr);
			}
			else
			{
				customize.Open();

				GamerController.gamer.GamerStatistic.IncrementTotalCustomizeOpenCount();

				AnalyticController.logEvent(AnalyticCategory.GAMER, "Customize opened", paramsStr);
			}

			this.OnValueChanged();
		}
	}

	#endregion

	#region GETTERS

	public bool CanBuyCustomize(long id)
	{
		var entity = GameDictionaries.GetCustomizeById(id);
		return this.CanBuyCustomize(entity);
	}

	public bool CanBuyCustomize(CustomizeEntity entity)
	{
		if (entity == null)
		{
			return false;
		}

		// Compares against the current money only, without looking at whether the item is already
		// bought. Example: money 100 and price 100 gives true.
		return GamerController.gamer.GamerMoney.Money >= entity.PriceMoney;
	}

	public bool IsBoughtCustomize(long id)
	{
		// Demo mode reports every id as bought, even ids with no entry.
		if (GameDictionaries.GlobalSettings.GameDemoEnabled)
		{
			return true;
		}
		return this.customizes.ContainsKey(id.ToString()) ? this.customizes[id.ToString()].IsBought : false;
	}

	public bool IsBoughtCustomize(CustomizeEntity entity)
	{
		if (entity == null)
		{
			return false;
		}

		return this.IsBoughtCustomize(entity.Id);
	}

	public bool IsOpenedCustomize(long id)
	{
		if (GameDictionaries.GlobalSettings.GameDemoEnabled) {
			return true;
		}
		return this.customizes.ContainsKey(id.ToString()) ? this.customizes[id.ToString()].IsOpened : false;
	}

	public bool IsOpenedCustomize(CustomizeEntity entity)
	{
		if (entity == null)
		{
			return false;
		}

		return this.IsOpenedCustomize(entity.Id);
	}

	public bool IsOpenedCustomize(BaseUsableObject usable)
	{
		if (usable == null)
		{
			return false;
		}

		return this.IsOpenedCustomize(usable.GetEntity());
	}

	public bool IsOpenedCustomize(UsableObjectEntity usable)
	{
		if (usable == null)
		{
			return false;
		}

		// Demo mode does not bypass the HasCustomizes check, because that check runs before the id
		// lookup.
		return (usable.HasCustomizes() && this.IsOpenedCustomize(usable.CustomizeId));
	}

	public bool IsNeedToShowNotify(ECustomizeType type)
	{
		// Only opened items of the given type are examined, and the search stops at the first one
		// whose notify flag is set.
		List<CustomizeEntity> openedByType = this.GetCustomizesByType(type, ECustomizeSort.OPENED);
		foreach (var item in openedByType)
		{
			string key = item.Id.ToString();

			if (this.customizes.ContainsKey(key) && this.customizes[key].IsNeedToShowNotify)
			{
				return true;
			}
		}

		return false;
	}

	public bool IsNeedToShowNotify(CustomizeEntity entity)
	{
		if (entity == null)
		{
			return false;
		}

		return this.IsNeedToShowNotify(entity.Id);
	}

	public bool IsNeedToShowNotify(long id)
	{
		return this.customizes.ContainsKey(id.ToString()) ? this.customizes[id.ToString()].IsNeedToShowNotify : false;
	}

	public bool IsNeedToShowNotify()
	{
		foreach (KeyValuePair<string, GamerCustomizeValue> item in this.customizes)
		{
			if (item.Value.IsNeedToShowNotify)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the first flagged item in dictionary enumeration order, which is not guaranteed to
	/// be the most recently opened one.
	/// </summary>
	public CustomizeEntity GetLastNotifyCustomize()
	{
		foreach (KeyValuePair<string, GamerCustomizeValue> item in this.customizes)
		{
			if (item.Value.IsNeedToShowNotify)
			{
				return item.Value.GetEntity();
			}
		}
		return null;
	}

	/// <summary>
	/// Unknown types are ignored; the id is stored as given, without checking that it has an entry
	/// or is opened.
	/// </summary>
	public void SetCurrentItem(ECustomizeType type, long itemId)
	{
		if (this.currentCustomize.ContainsKey(type.ToString()))
		{
			this.currentCustomize[type.ToString()] = itemId;

			this.OnValueChanged();
		}
	}

	public long GetCurrentItemIdByType(ECustomizeType type)
	{
		return (this.currentCustomize.ContainsKey(type.ToString()) ? this.currentCustomize[type.ToString()] : -1);
	}

	/// <summary>
	/// Collects candidates by sort mode, keeps only enabled entities of the requested type, then
	/// sorts with CustomizeEntity.SortByOrderPriority. Because List.Sort is not stable, the
	/// opened-first grouping built for ALL survives only if that comparer keeps it. Any other sort
	/// value leaves values empty and returns an empty list.
	/// </summary>
	public List<CustomizeEntity> GetCustomizesByType(ECustomizeType type, ECustomizeSort sort)
	{
		List<CustomizeEntity> objects = new List<CustomizeEntity>();
		List<GamerCustomizeValue> values = new List<GamerCustomizeValue>();
		switch (sort)
		{
			case ECustomizeSort.OPENED:
				values = this.customizes.Values.ToList().FindAll( x => x.IsOpened );
				break;
			case ECustomizeSort.ALL:
				List<GamerCustomizeValue> openedFirst = this.customizes.Values.ToList().FindAll(x => x.IsOpened);
				List<GamerCustomizeValue> notOpenedLast = this.customizes.Values.ToList().FindAll(x => !x.IsOpened);

				values.AddRange(openedFirst);
				values.AddRange(notOpenedLast);
				break;
		}

		foreach (var value in values)
		{
			var entity = value.GetEntity();
			if (entity != null && entity.Type == type && entity.IsEnabled)
			{
				objects.Add(entity);
			}
		}

		objects.Sort(CustomizeEntity.SortByOrderPriority);

		return objects;
	}

	[JsonIgnore]
	public bool HasCustomize
	{
		get
		{
			// True when at least one item of any type is opened, whether or not it is bought.
			return (customizes.Values.Count(x => x.IsOpened) > 0);
		}
	}

	#endregion


	#region GamerCustomizeValue
	/// <summary>
	/// Per-item state with private setters, so it changes only through Load, Buy, Open, NotifyShown
	/// and Reset.
	/// </summary>
	public class GamerCustomizeValue
	{

		public GamerCustomizeValue()
		{
			this.Id = -1;
			this.IsOpened = false;
			this.IsBought = false;
			this.IsNeedToShowNotify = false;
		}

		public GamerCustomizeValue(CustomizeEntity entity)
		{
			this.Id = entity.Id;
			// A new item starts opened unless it is a gift item, which stays closed until Open is
			// called.
			this.IsOpened = !GameDictionaries.IsCustomizeInGift(entity.Id);
			this.IsBought = false;
			this.IsNeedToShowNotify = false;
		}

		public long Id { get; private set; }
		public bool IsOpened { get; private set; }
		public bool IsBought { get; private set; }
		public bool IsNeedToShowNotify { get; private set; }


		public string GetCustomizeId()
		{
			return this.Id.ToString();
		}

		public CustomizeEntity GetEntity()
		{
			return GameDictionaries.GetCustomizeById(this.Id);
		}

		public string GetSpriteName()
		{
			return (this.GetEntity() != null ? this.GetEntity().DummySpriteName : null);
		}


		/// <summary>
		/// Applies saved flags only when the ids match. Opened and bought sets both flags. Opened
		/// but not bought on a gift item clears both. Otherwise opened is recomputed as not-a-gift
		/// and bought is copied. Example: a gift item saved as opened and unbought comes back
		/// closed.
		/// </summary>
		public void Load(GamerCustomizeValue value)
		{
			if (this.Id == value.Id)
			{
				bool isValueInGift = GameDictionaries.IsCustomizeInGift(value.Id);

				if (value.IsOpened && value.IsBought)
				{
					this.IsBought = true;
					this.IsOpened = true;
				}
				else if (value.IsOpened && !value.IsBought && isValueInGift)
				{
					this.IsBought = false;
					this.IsOpened = false;
				}
				else
				{
					this.IsOpened = !isValueInGift;
					this.IsBought = value.IsBought;
				}
				this.IsNeedToShowNotify = value.IsNeedToShowNotify;
			}
		}

		public void Buy()
		{
			this.IsBought = true;
		}

		/// <summary>
		/// Sets the notify flag and fires the event on GamerController.gamer's customize object, so
		/// GamerController.gamer must already exist when this runs.
		/// </summary>
		public void Open()
		{
			this.IsOpened = true;
			this.IsNeedToShowNotify = true;
			if (GamerController.gamer.GamerCustomize.OnNotifyChanged != null)
			{
				GamerController.gamer.GamerCustomize.OnNotifyChanged();
			}
		}

		public void NotifyShown()
		{
			this.IsNeedToShowNotify = false;

			if (GamerController.gamer.GamerCustomize.OnNotifyChanged != null)
			{
				GamerController.gamer.GamerCustomize.OnNotifyChanged();
			}
		}

		/// <summary>
		/// Unlike the entity constructor, this closes non-gift items too.
		/// </summary>
		public void Reset()
		{
			this.IsOpened = false;
			this.IsBought = false;
			this.IsNeedToShowNotify = false;
		}

	}
	#endregion

	#region ENUMS

	[JsonIgnore]
	public enum ECustomizeSort
	{
		OPENED, //Return opened customizes only
		ALL, //Return opened first, next - not opened
	}
	#endregion
}
