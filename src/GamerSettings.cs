/*
 * Holds the gamer's audio, language, display, tutorial and sharing preferences. Every property
 * setter stores its value and calls OnValueChanged, which writes the whole object as JSON to
 * global prefs when auto-save is enabled. The Gamer constructor either copies a previously loaded
 * holder through those setters or fills in defaults. Both paths finish by pushing sound and music
 * state into their controllers.
 */
using System;
using System.Collections.Generic;
using static GameEntities;
using UnityEngine;

public class GamerSettings : ISettings
{
    public enum GraphicQuality
    {
        HIGH,
        LOW
    }

    private bool isReviewAppRequired = true;
    private List<long> tutorialsPassed = new List<long>();
    private bool isTutorialPassed;
    private ELanguage language = ELanguage.en_US;
    private bool musicEnabled = true;
    private float musicVolume = 1;
    private bool soundEnabled = true;
    private float soundVolume = 1;
    private bool isFullscreen = true;
    private int screenWidth;
    private int screenHeight;
    private GraphicQuality quality = GraphicQuality.HIGH;
    private bool postFacebookStageResultWindow;
    private bool postTwitterStageResultWindow;

    /// <summary>
    /// Only logs; the fields keep their initializer values, such as full volume, HIGH quality and
    /// English.
    /// </summary>
    public GamerSettings()
    {
        Debug.Log(string.Format("Deserealizing settings for gamer"));
    }

    public GamerSettings(Gamer gamer)
    {
        // When no loaded holder exists, InitStatus supplies the defaults instead of the field
        // initializers alone.
        if (GlobalSettingsController.GamerSettingsHolder != null)
            Load(GlobalSettingsController.GamerSettingsHolder);
        else
            InitStatus();
        Debug.Log(string.Format("Loading settings for gamer"));
    }

    public bool IsReviewAppRequired
    {
        get { return isReviewAppRequired; }
        set { isReviewAppRequired = value; OnValueChanged(); }
    }

    public bool IsTutorialPassed
    {
        get { return isTutorialPassed; }
        set { isTutorialPassed = value; OnValueChanged(); }
    }

    public List<long> TutorialsPassed
    {
        get { return tutorialsPassed; }
        set { tutorialsPassed = value; OnValueChanged(); }
    }

    public ELanguage Language
    {
        get { return language; }
        set { language = value; OnValueChanged(); }
    }

    public bool MusicEnabled
    {
        get { return musicEnabled; }
        set { musicEnabled = value; OnValueChanged(); }
    }

    public float MusicVolume
    {
        get { return musicVolume; }
        set { musicVolume = value; OnValueChanged(); }
    }

    public bool SoundEnabled
    {
        get { return soundEnabled; }
        set { soundEnabled = value; OnValueChanged(); }
    }

    public float SoundVolume
    {
        get { return soundVolume; }
        set { soundVolume = value; OnValueChanged(); }
    }

    public bool IsFullscreen
    {
        get { return isFullscreen; }
        set { isFullscreen = value; OnValueChanged(); }
    }

    public int ScreenWidth
    {
        get { return screenWidth; }
        set { screenWidth = value; OnValueChanged(); }
    }

    public int ScreenHeight
    {
        get { return screenHeight; }
        set { screenHeight = value; OnValueChanged(); }
    }

    public bool IsScreenResolutionValid
    {
        // Both dimensions start at 0 and Load does not copy them, so this stays false until
        // SetResolution or the setters give nonzero values.
        get { return screenWidth != 0 && screenHeight != 0; }
    }

    /// <summary>
    /// Writing the fields directly means one OnValueChanged call, and so at most one save, for both
    /// dimensions instead of two.
    /// </summary>
    public void SetResolution(int width, int height)
    {
        screenWidth = width;
        screenHeight = height;
        OnValueChanged();
    }
    public GraphicQuality Quality
    {
        get { return quality; }
        set { quality = value; OnValueChanged(); }
    }

    public bool PostFacebookStageResultWindow
    {
        get { return postFacebookStageResultWindow; }
        set { postFacebookStageResultWindow = value; OnValueChanged(); }
    }

    public bool PostTwitterStageResultWindow
    {
        get { return postTwitterStageResultWindow; }
        set { postTwitterStageResultWindow = value; OnValueChanged(); }
    }

    void Load(GamerSettings loadedSettingsHolder)
    {
        if (loadedSettingsHolder != null)
        {
            // Each assignment goes through a property setter, so with auto-save enabled the object
            // is saved once per property. IsFullscreen is forced to true whatever was stored, the
            // screen size is not copied, and TutorialsPassed takes the loaded list instance itself
            // rather than a copy.
            IsReviewAppRequired = loadedSettingsHolder.IsReviewAppRequired;
            IsTutorialPassed = loadedSettingsHolder.isTutorialPassed;
            TutorialsPassed = loadedSettingsHolder.TutorialsPassed;
            MusicEnabled = loadedSettingsHolder.MusicEnabled;
            SoundEnabled = loadedSettingsHolder.SoundEnabled;
            IsFullscreen = true;
            MusicVolume = loadedSettingsHolder.MusicVolume;
            SoundVolume = loadedSettingsHolder.SoundVolume;
            Quality = loadedSettingsHolder.Quality;
            Language = loadedSettingsHolder.Language;
            PostFacebookStageResultWindow = loadedSettingsHolder.PostFacebookStageResultWindow;
            PostTwitterStageResultWindow = loadedSettingsHolder.PostTwitterStageResultWindow;
            UpdateSettingsInControllers();
            Debug.Log("Loading settings from PlayerPrefs");
        }
        else
            InitStatus();
    }

    public void OnValueChanged()
    {
        // Setters call this even when the value is unchanged; while auto-save is off, changes
        // reach prefs only through an explicit Save.
        if (GlobalSettingsController.AutoSaveEnabled)
            Save();
    }

    public void Save()
    {
        // A serialization or prefs error is logged and not rethrown to the setter that triggered
        // the save.
        try
        {
            var data = Utils.GetJSONFromData(this);
            GlobalPrefs.SetString(GlobalSettingsController.PLAYER_PREFS_GAMER_SETTINGS_KEY, data);
        }
        catch (Exception exc)
        {
            Debug.LogError("Save Gamer Settings Failed \n" + exc.ToString());
        }
    }

    private void InitStatus()
    {
        // Only the fields set here change; IsReviewAppRequired, Quality and the tutorial list keep
        // their initializer values. Language follows the system language when the global setting
        // asks for auto-detection, otherwise the configured default.
        IsTutorialPassed = false;
        Language = GameDictionaries.GlobalSettings.GameAutoDetectLanguage ? GetAutoDetectedLanguage() : GameDictionaries.GlobalSettings.GameDefaultLanguage;
        PostFacebookStageResultWindow = true;
        PostTwitterStageResultWindow = true;
        // This is true outside the editor: sound and music start on with full
        // volume in builds and muted at zero in the editor.
        bool isNotEditor = !Application.isEditor;
        SoundEnabled = isNotEditor;
        MusicEnabled = isNotEditor;
        float defaultVolume = !Application.isEditor ? 1 : 0;
        SoundVolume = defaultVolume;
        MusicVolume = defaultVolume;
        IsFullscreen = true;
        UpdateSettingsInControllers();
    }

    private ELanguage GetAutoDetectedLanguage()
    {
        // Russian, Belarusian and Ukrainian systems map to ru_RU; every other system language,
        // including unknown, falls back to en_US.
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Russian:
            case SystemLanguage.Belarusian:
            case SystemLanguage.Ukrainian:
                {
                    return ELanguage.ru_RU;
                }
            default:
                {
                    return ELanguage.en_US;
                }
        }
    }

    public void UpdateSettingsInControllers()
    {
        // Only sound and music state is pushed; language, quality and fullscreen are not applied
        // by this method.
        SoundController.SetEnabled(SoundEnabled);
        SoundController.SetVolume(SoundVolume);
        MusicController.SetEnabled(MusicEnabled);
        MusicController.SetVolume(MusicVolume);
    }
}
