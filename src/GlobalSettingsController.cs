/*
 * Loads the player's saved data at startup and keeps it on one persistent component. GlobalPrefs
 * sends every prefs read and write either to ObscuredPrefs or to plain PlayerPrefs, depending on a
 * flag in the loaded global settings. GlobalSettingsController.Awake builds the game dictionaries
 * first. It then reads each saved record as JSON into a private holder field, and static accessors
 * expose these fields by reading through the single instance. Language and global-enable changes
 * go through static helpers that update state and then notify listeners through static Action
 * fields.
 */
using UnityEngine;
using System;
using static GameEntities;

public static class GlobalPrefs
{
    /// <summary>
    /// Returns false while GameDictionaries.GlobalSettings is null, so any prefs access before the
    /// dictionaries load goes to plain PlayerPrefs.
    /// </summary>
    public static bool IsObscured
    {
        get
        {
            return GameDictionaries.GlobalSettings != null ? GameDictionaries.GlobalSettings.GamePrefsObscured : false;
        }
    }

    public static bool HasKey(string key)
    {
        return IsObscured ? CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey(key) : PlayerPrefs.HasKey(key);
    }

    public static string GetString(string key)
    {
        return IsObscured ? CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString(key) : PlayerPrefs.GetString(key);
    }

    public static void SetString(string key, string value)
    {
        if (IsObscured)
        {
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString(key, value);
        }
        else
        {
            PlayerPrefs.SetString(key, value);
        }
    }
}

//-------------------------------------------------------------------------------------------------
/// <summary>
/// create and storage gamer instance
/// </summary>
public class GlobalSettingsController : MonoBehaviour
{
    /// <summary>
    /// Prefs keys under which each gamer record is stored as a JSON string; the maps key holds the
    /// GamerStages record.
    /// </summary>
    public const string PLAYER_PREFS_GAMER_MAPS_KEY = "GAMER_MAPS_DATA";
    public const string PLAYER_PREFS_GAMER_SETTINGS_KEY = "GAMER_SETTINGS_DATA";
    public const string PLAYER_PREFS_GAMER_CUSTOMIZE_KEY = "GAMER_CUSTOMIZE_DATA";
    public const string PLAYER_PREFS_GAMER_STATISTIC_KEY = "GAMER_STATISTIC_DATA";
    public const string PLAYER_PREFS_GAMER_MONEY_KEY = "GAMER_MONEY_DATA";
    public const string PLAYER_PREFS_GAMER_ACHIEVEMENTS_KEY = "GAMER_ACHIEVEMENTS_DATA";

	/// <summary>
	/// Set in Awake; every static accessor below dereferences it, so none of them may be used
	/// before this component has woken.
	/// </summary>
	private static GlobalSettingsController instance = null;
    /// <summary>
    /// Becomes true only as the last step of Awake, after every record has been loaded;
    /// AutoSaveEnabled exposes it.
    /// </summary>
    private bool initialized = false;

    /// <summary>
    /// Raised once at the end of Awake; handlers added after that point are not called for this
    /// load.
    /// </summary>
    public static Action OnSettingsLoaded;

	void Awake ()
	{
		instance = this;

        DontDestroyOnLoad(this);

        // The dictionaries must be loaded before anything below, because GlobalPrefs.IsObscured
        // and LoadMainSettings both read GameDictionaries.GlobalSettings.
        GameDictionaries.LoadDictionaries();
        GameDictionaries.BuildDictionaries();

        LoadMainSettings();

        // Each holder is null when its key is missing, when its stored string is empty, or when
        // the JSON fails to parse.
        _gamerStatisticHolder = LoadPlayerPrefsObject<GamerStatistic>(PLAYER_PREFS_GAMER_STATISTIC_KEY);
        _gamerAchievementsHolder = LoadPlayerPrefsObject<GamerAchievements>(PLAYER_PREFS_GAMER_ACHIEVEMENTS_KEY);
        _gamerMoneyHolder = LoadPlayerPrefsObject<GamerMoney>(PLAYER_PREFS_GAMER_MONEY_KEY);
        _gamerSettingsHolder = LoadPlayerPrefsObject<GamerSettings>(PLAYER_PREFS_GAMER_SETTINGS_KEY);
        _gamerCustomizeHolder = LoadPlayerPrefsObject<GamerCustomize>(PLAYER_PREFS_GAMER_CUSTOMIZE_KEY);
        // Key presence is recorded separately from the parse result. ExistGamerMaps true with
        // InitializedGamerMaps false means saved map data exists but could not be read, and the
        // menu reports this once through an error popup.
        _existGamerMaps = GlobalPrefs.HasKey(PLAYER_PREFS_GAMER_MAPS_KEY);
        _gamerStagesHolder = LoadPlayerPrefsObject<GamerStages>(PLAYER_PREFS_GAMER_MAPS_KEY);
        _initializedGamerMaps = _gamerStagesHolder != null;

        // Runs after every holder is filled, so anything it reads through these accessors is
        // already set.
        GamerController.gamer.LoadData();

        LocaleResources.Initialization();
        LocaleResources.BuildDictionaries();

        AchievementController.Init();

		// fix iphone pause on sleep issue
		Application.runInBackground = true;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

        initialized = true;

        if (OnSettingsLoaded != null)
        {
            OnSettingsLoaded();
        }
    }

    #region Accessors

    /// <summary>
    /// Reports false until Awake has finished loading every record.
    /// </summary>
    public static bool AutoSaveEnabled
    {
        get { return instance.initialized; }
    }

    private GamerStages _gamerStagesHolder = null;
    public static GamerStages GamerStagesHolder
    {
        get { return instance._gamerStagesHolder; }
    }

    private bool _initializedGamerMaps;
    public static bool InitializedGamerMaps
    {
        get { return instance._initializedGamerMaps; }
    }

    private bool _existGamerMaps;
    public static bool ExistGamerMaps
    {
        get { return instance._existGamerMaps; }
    }

    private GamerSettings _gamerSettingsHolder = null;
	public static GamerSettings GamerSettingsHolder
	{
		get { return instance._gamerSettingsHolder; }
	}

    private GamerCustomize _gamerCustomizeHolder = null;
    public static GamerCustomize GamerCustomizeHolder
    {
        get { return instance._gamerCustomizeHolder; }
    }

    private GamerStatistic _gamerStatisticHolder = null;
    public static GamerStatistic GamerStatisticHolder
    {
        get { return instance._gamerStatisticHolder; }
    }

    private GamerMoney _gamerMoneyHolder = null;
    public static GamerMoney GamerMoneyHolder
    {
        get { return instance._gamerMoneyHolder; }
    }

    private GamerAchievements _gamerAchievementsHolder = null;
    public static GamerAchievements GamerAchievementsHolder
    {
        get { return instance._gamerAchievementsHolder; }
    }

    /// <summary>
    /// Static and never saved, so the maps load-error popup appears at most once per application
    /// run.
    /// </summary>
    public static bool ShownGamerMapsErrorPopup = false;
    
    #endregion

    #region GameSettings helpers

    public static Action OnLanguageChanged;

    /// <summary>
    /// Does nothing when the language is unchanged. Otherwise it stores the language in the gamer
    /// settings, rebuilds locale data and refreshes window text before raising OnLanguageChanged,
    /// so listeners already see the new strings.
    /// </summary>
    public static void ChangeLanguage(ELanguage language)
    {
        Debug.Log("Change global language to " + language);
        if (language == GamerController.gamer.GamerSettings.Language)
        {
            return;
        }
        GamerController.gamer.GamerSettings.Language = language;
        LocaleResources.Rebuild();
        BaseWindowV4.UpdateLocalization();

        if (OnLanguageChanged != null)
        {
            OnLanguageChanged();
        }
    }

    public static Action<bool> OnGlobalEnabledChanged;
    private bool globalEnabled = true;

    /// <summary>
    /// The change event fires before the field is written, so a handler that reads GlobalEnabled
    /// still sees the old value and must use its argument instead. Setting the same value again
    /// raises nothing.
    /// </summary>
    public static bool GlobalEnabled
    {
        set 
        {
            if (instance.globalEnabled != value)
            {
                if (OnGlobalEnabledChanged != null)
                {
                    OnGlobalEnabledChanged(value);
                }
            }
            instance.globalEnabled = value;
        }
        get { return instance.globalEnabled; }
    }

    #endregion

    #region Main Settings Save/Load Logic

    private static void LoadMainSettings()
    {
        // There is no null check here: GlobalSettings must already be built, which Awake ensures
        // by loading the dictionaries first.
        Physics.gravity = GameDictionaries.GlobalSettings.DefaultGravity;

        Input.multiTouchEnabled = GameDictionaries.GlobalSettings.GameMultiTouchEnabled;
    }

    /// <summary>
    /// Returns default(T), which is null for class types, on a missing key, an empty string or a
    /// parse error; the error is logged and not rethrown.
    /// </summary>
    private static T LoadPlayerPrefsObject<T>(string key)
    {
        if (GlobalPrefs.HasKey(key))
        {
            string stringData = GlobalPrefs.GetString(key);
            if (!String.IsNullOrEmpty(stringData))
            {
                try
                {
                    return Utils.GetDataFromJSON<T>(stringData);
                }
                catch (Exception ex)
                {
                    Debug.LogError(ex.ToString());
                }
            }
        }
        return default(T);
    }

    /// <summary>
    /// Serializes value to JSON and stores it under key; a failure is logged with the type name and
    /// swallowed, so callers get no exception.
    /// </summary>
    private static void SavePlayerPrefsObject<T>(string key, T value)
    {
        try
        {
            string stringData = Utils.GetJSONFromData(value);
            GlobalPrefs.SetString(key, stringData);
        }
        catch (Exception e)
        {
            Debug.LogError("SavePlayerPrefsObject failed " + typeof(T) + " \n" + e.ToString());
        }
    }

    public static void SaveGamerMaps()
    {
        // Saves the live GamerStages from GamerController.gamer, not the holder read at startup.
        SavePlayerPrefsObject(PLAYER_PREFS_GAMER_MAPS_KEY, GamerController.gamer.GamerStages);
    }

    /// <summary>
    /// The editor counts as non-desktop here, so it opens MainSettingsWindow just as mobile builds
    /// do.
    /// </summary>
    public static void ShowSettingsWindow()
    {
        // Resolution and fullscreen apply only in desktop players, as ScreenController does.
        if (!Application.isEditor && !Application.isMobilePlatform)
            MainSettingsWindowPC.ShowWindow();
        else
            MainSettingsWindow.ShowWindow();
    }

    #endregion
}
