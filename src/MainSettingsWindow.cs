/*
 * Implements the settings window as a lazily loaded singleton whose controls edit sound, music,
 * graphics quality and language. Changes are committed to the player settings only in
 * OnPressOkButton. ShowWindow runs SetLocale before SetControls, and that order is required:
 * SetLocale builds the language name table that SetControls uses to find the current language and
 * its label. The volume sliders and the sound or music toggles apply changes live to the sound and
 * music controllers as a preview. Close and Revert reapply the stored values to undo that preview.
 * Language is chosen by cycling an index over the keys of the language name table.
 */
using System.Collections.Generic;
using System.Linq;
using static GameEntities;
using UnityEngine;

public class MainSettingsWindow : BaseWindowV4
{
    #region Serialized
    /// <summary>
    /// Public fields are serialized by Unity. Awake fills in most of them by child name when they
    /// are null, but the on/off and quality option labels are not looked up there, so SetLocale
    /// null-checks them.
    /// </summary>
    public UILabel titleLabel;
    public UILabel soundLabel;
    public UILabel musicLabel;
    public UISlider musicVolumeSlider;
    public UISlider soundVolumeSlider;
    public UIToggle soundOnToggle;
    public UILabel soundOnLabel;
    public UIToggle soundOffToggle;
    public UILabel soundOffLabel;
    public UIToggle musicOnToggle;
    public UILabel musicOnLabel;
    public UIToggle musicOffToggle;
    public UILabel musicOffLabel;
    public UILabel qualityLabel;
    public UIToggle qualityHighToggle;
    public UILabel qualityHighLabel;
    public UIToggle qualityLowToggle;
    public UILabel qualityLowLabel;
    public UILabel languageLabel;
    #endregion

    #region Local variables
    /// <summary>
    /// Position of the chosen language in the key enumeration of _stringsByLanguage. The scroll
    /// handlers, the search in SetControlsByCurrentSettings and GetLanguageByIndex all rely on that
    /// same ordering.
    /// </summary>
    private int languageIndex;
    /// <summary>
    /// Language picked in the window; it only reaches GlobalSettingsController on OK, so scrolling
    /// alone changes nothing outside the window.
    /// </summary>
    private ELanguage currentLanguage = ELanguage.en_US;
    /// <summary>
    /// Maps each offered language to its localized display name; it is rebuilt on every SetLocale
    /// and stays empty until the first call.
    /// </summary>
    private Dictionary<ELanguage, string> _stringsByLanguage = new Dictionary<ELanguage, string>();
    #endregion
    #region Prefab
    private static MainSettingsWindow _instance = null;
    public static MainSettingsWindow instance
    {
        get
        {
            if(_instance == null)
                _instance = LoadAndGetPrefab<MainSettingsWindow>();
            return _instance;
        }
    }

    public static bool Visible
    {
        get
        {
            // Tests _instance first so that asking for visibility does not load the prefab.
            return (_instance != null) && (instance.visible);
        }
    }
    #endregion

    #region UNITY_METHODS
    void Awake()
    {
        base.Awake();

        // Registers the woken object as the singleton, so the instance getter does not load
        // another copy.
        MainSettingsWindow._instance = this;

        if(titleLabel == null)
            titleLabel = this.FindChildComponent<UILabel>("titleLabel");

        if(soundLabel == null)
            soundLabel = this.FindChildComponent<UILabel>("soundLabel");

        if(musicLabel == null)
            musicLabel = this.FindChildComponent<UILabel>("musicLabel");

        if(qualityLabel == null)
            qualityLabel = this.FindChildComponent<UILabel>("qualityLabel");

        if(musicVolumeSlider == null)
            musicVolumeSlider = this.FindChildComponent<UISlider>("musicVolumeSlider");

        if(soundVolumeSlider == null)
            soundVolumeSlider = this.FindChildComponent<UISlider>("soundVolumeSlider");

        if(soundOnToggle == null)
            soundOnToggle = this.FindChildComponent<UIToggle>("soundOnToggle");

        if(soundOffToggle == null)
            soundOffToggle = this.FindChildComponent<UIToggle>("soundOffToggle");

        if(musicOnToggle == null)
            musicOnToggle = this.FindChildComponent<UIToggle>("musicOnToggle");

        if(musicOffToggle == null)
            musicOffToggle = this.FindChildComponent<UIToggle>("musicOffToggle");

        if(qualityHighToggle == null)
            qualityHighToggle = this.FindChildComponent<UIToggle>("qualityHighToggle");

        if(qualityLowToggle == null)
            qualityLowToggle = this.FindChildComponent<UIToggle>("qualityLowToggle");

        if(languageLabel == null)
            languageLabel = this.FindChildComponent<UILabel>("languageLabel");
    }
    #endregion
    #region PUBLIC_METHODS
    /// <summary>
    /// Labels and the language table are filled before the controls read the stored settings;
    /// reversing the two calls would leave the language label empty on first show.
    /// </summary>
    public static void ShowWindow()
    {
        instance.Show();
        instance.SetLocale();
        instance.SetControls();
    }
        
    public static void HideWindow()
    {
        if(instance == null) return;
        	instance.Hide();
    }
    #endregion
    #region Local methods
    /// <summary>
    /// Virtual so a subclass can hide its own singleton; the close and OK handlers hide through
    /// this method rather than calling HideWindow directly.
    /// </summary>
    virtual protected void HideWindowInternal()
    {
        HideWindow();
    }
    #endregion


    #region STRINGS & LOCALE
    protected override void SetLocale()
    {
        if(titleLabel != null)
            titleLabel.text = LocaleResources.GetStringByName("main_settings_window_title_label_string");

        if(soundLabel != null)
            soundLabel.text = LocaleResources.GetStringByName("main_settings_window_sound_label_string");

        if(musicLabel != null)
            musicLabel.text = LocaleResources.GetStringByName("main_settings_window_music_label_string");

        if(qualityLabel != null)
            qualityLabel.text = LocaleResources.GetStringByName("main_settings_window_quality_label_string");

        if(soundOnLabel != null)
            soundOnLabel.text = LocaleResources.GetStringByName("main_settings_window_toggle_on_string");

        if(soundOffLabel != null)
            soundOffLabel.text = LocaleResources.GetStringByName("main_settings_window_toggle_off_string");

        if(musicOnLabel != null)
            musicOnLabel.text = LocaleResources.GetStringByName("main_settings_window_toggle_on_string");

        if(musicOffLabel != null)
            musicOffLabel.text = LocaleResources.GetStringByName("main_settings_window_toggle_off_string");

        if(qualityHighLabel != null)
            qualityHighLabel.text = LocaleResources.GetStringByName("main_settings_window_quality_high_label_string");

        if(qualityLowLabel != null)
            qualityLowLabel.text = LocaleResources.GetStringByName("main_settings_window_quality_low_label_string");

        // Cleared first because SetLocale runs on every show, and Dictionary.Add throws on a key
        // that is already present.
        _stringsByLanguage.Clear();
        _stringsByLanguage.Add(ELanguage.en_US, LocaleResources.GetStringByName("main_settings_window_language_list_english"));
        _stringsByLanguage.Add(ELanguage.ru_RU, LocaleResources.GetStringByName("main_settings_window_language_list_russian"));
		_stringsByLanguage.Add(ELanguage.fr_FR, LocaleResources.GetStringByName("main_settings_window_language_list_french"));
		_stringsByLanguage.Add(ELanguage.de_DE, LocaleResources.GetStringByName("main_settings_window_language_list_deutsch"));
		_stringsByLanguage.Add(ELanguage.es_ES, LocaleResources.GetStringByName("main_settings_window_language_list_spanish"));
		_stringsByLanguage.Add(ELanguage.ko_KR, LocaleResources.GetStringByName("main_settings_window_language_list_korean"));
		_stringsByLanguage.Add(ELanguage.zh_CN, LocaleResources.GetStringByName("main_settings_window_language_list_chinese"));
		_stringsByLanguage.Add(ELanguage.th_TH, LocaleResources.GetStringByName("main_settings_window_language_list_thai"));
    }

    /// <summary>
    /// Returns an empty string for a language missing from the table, for example any language
    /// before SetLocale has run.
    /// </summary>
    private string GetLocaleForLanguage(ELanguage language)
    {
        return _stringsByLanguage.ContainsKey(language) ? _stringsByLanguage[language] : string.Empty;
    }
    #endregion
    #region CONTROLS
    protected override void SetControls()
    {
        SetControlsByCurrentSettings();
    }

    /// <summary>
    /// Each on/off pair mirrors one boolean. The option matching the stored setting is checked and
    /// disabled so it cannot be pressed again, and its opposite is unchecked and enabled. With
    /// sound on, soundOnToggle gets value true and enabled false, and soundOffToggle gets value
    /// false and enabled true.
    /// </summary>
    protected virtual void SetControlsByCurrentSettings()
    {
        #region SOUND
        bool isSoundOn = GamerController.gamer.GamerSettings.SoundEnabled;
        if(soundOnToggle != null)
        {
            soundOnToggle.value = isSoundOn;
            soundOnToggle.enabled = !isSoundOn;
        }

        if(soundOffToggle != null)
        {
            soundOffToggle.value = !isSoundOn;
            soundOffToggle.enabled = isSoundOn;
        }
        #endregion
        #region MUSIC
        bool isMusicOn = GamerController.gamer.GamerSettings.MusicEnabled;
        if(musicOnToggle != null)
        {
            musicOnToggle.value = isMusicOn;
            musicOnToggle.enabled = !isMusicOn;
        }

        if(musicOffToggle != null)
        {
            musicOffToggle.value = !isMusicOn;
            musicOffToggle.enabled = isMusicOn;
        }
        #endregion
        #region GRAPHIC
        // Any quality other than HIGH is shown as low.
        bool isHighQuality = GamerController.gamer.GamerSettings.Quality == GamerSettings.GraphicQuality.HIGH;
        if(qualityHighToggle != null)
        {
            qualityHighToggle.value = isHighQuality;
            qualityHighToggle.enabled = !isHighQuality;
        }

        if(qualityLowToggle != null)
        {
            qualityLowToggle.value = !isHighQuality;
            qualityLowToggle.enabled = isHighQuality;
        }
        #endregion

        // The sliders and the language label are used without null checks here, so they must be
        // assigned by the prefab or found by Awake before this runs.
        musicVolumeSlider.value = GamerController.gamer.GamerSettings.MusicVolume;
        soundVolumeSlider.value = GamerController.gamer.GamerSettings.SoundVolume;

        currentLanguage = GamerController.gamer.GamerSettings.Language;
        languageLabel.text = GetLocaleForLanguage(currentLanguage);
        // Finds the stored language's position among the table's keys. If it is absent,
        // languageIndex keeps its previous value while the label shows an empty string.
        for(int i = 0; i < _stringsByLanguage.Keys.ToList().Count; i++)
        {
            if(currentLanguage == _stringsByLanguage.Keys.ToList()[i])
            {
                languageIndex = i;
                break;
            }
        }
    }

    /// <summary>
    /// Returns the key at position idx in the table's key enumeration, or en_US when idx lies
    /// outside 0 to Count - 1, including when the table is empty.
    /// </summary>
    public ELanguage GetLanguageByIndex(int idx)
    {
        for(int i = 0; i < _stringsByLanguage.Keys.ToList().Count; i++)
        {
            if(i == idx)
            {
                return _stringsByLanguage.Keys.ToList()[i];
            }
        }
        return ELanguage.en_US;
    }
    #endregion
    #region PRESS
    /// <summary>
    /// Wraps around: with the eight languages added in SetLocale, pressing left at index 0 moves to
    /// index 7. With an empty table the index becomes -1, which resolves to en_US with an empty
    /// label.
    /// </summary>
    public void OnLanguageScrollLeft()
    {
        if(languageIndex > 0)
            languageIndex--;
        else
            languageIndex = _stringsByLanguage.Keys.Count - 1;

        ELanguage language = GetLanguageByIndex(languageIndex);
        languageLabel.text = GetLocaleForLanguage(language);

        currentLanguage = language;

        BaseWindowV4.OnPressButton();
    }

    /// <summary>
    /// Wraps the other way: with eight languages, pressing right at index 7 returns to index 0.
    /// </summary>
    public void OnLanguageScrollRight()
    {
        if(languageIndex < _stringsByLanguage.Keys.Count - 1)
            languageIndex++;
        else
            languageIndex = 0;

        ELanguage language = GetLanguageByIndex(languageIndex);
        languageLabel.text = GetLocaleForLanguage(language);

        currentLanguage = language;
        BaseWindowV4.OnPressButton();
    }

    /// <summary>
    /// Resets the controls to the stored settings and reapplies fullscreen and the sound and music
    /// state to their controllers, discarding any live preview. The window stays open.
    /// </summary>
    virtual public void OnPressRevertButton()
    {
        SetControlsByCurrentSettings();

        ScreenController.SetFullscreen(GamerController.gamer.GamerSettings.IsFullscreen);
        SoundController.SetEnabled(GamerController.gamer.GamerSettings.SoundEnabled);
        SoundController.SetVolume(GamerController.gamer.GamerSettings.SoundVolume);
        MusicController.SetEnabled(GamerController.gamer.GamerSettings.MusicEnabled);
        MusicController.SetVolume(GamerController.gamer.GamerSettings.MusicVolume);

        BaseWindowV4.OnPressButtonClose();
    }

    /// <summary>
    /// Discards the preview the same way Revert does, then hides through HideWindowInternal. The
    /// controls are not reset here; SetControls reloads them on the next ShowWindow.
    /// </summary>
    virtual public void OnPressCloseButton()
    {
        ScreenController.SetFullscreen(GamerController.gamer.GamerSettings.IsFullscreen);
        SoundController.SetEnabled(GamerController.gamer.GamerSettings.SoundEnabled);
        SoundController.SetVolume(GamerController.gamer.GamerSettings.SoundVolume);
        MusicController.SetEnabled(GamerController.gamer.GamerSettings.MusicEnabled);
        MusicController.SetVolume(GamerController.gamer.GamerSettings.MusicVolume);

        BaseWindowV4.OnPressButtonClose();
        HideWindowInternal();
    }

    /// <summary>
    /// Commits only the controls that exist. Music and sound enabled come from the "on" toggles,
    /// and quality comes from the high toggle, with unchecked meaning LOW. The new quality is also
    /// passed to StageController. Language is applied last through ChangeLanguage with
    /// currentLanguage, and then the window hides.
    /// </summary>
    virtual protected void OnPressOkButton()
    {
        if(musicOnToggle != null)
            GamerController.gamer.GamerSettings.MusicEnabled = musicOnToggle.value;
        
        if(musicVolumeSlider != null)
            GamerController.gamer.GamerSettings.MusicVolume = musicVolumeSlider.value;

        if(soundOnToggle != null)
            GamerController.gamer.GamerSettings.SoundEnabled = soundOnToggle.value;

        if(soundVolumeSlider != null)
            GamerController.gamer.GamerSettings.SoundVolume = soundVolumeSlider.value;

        if(qualityHighToggle != null)
        {
            GamerController.gamer.GamerSettings.Quality = qualityHighToggle.value ?
                GamerSettings.GraphicQuality.HIGH : GamerSettings.GraphicQuality.LOW;
            StageController.SetQuality(GamerController.gamer.GamerSettings.Quality);
        }

        GlobalSettingsController.ChangeLanguage(currentLanguage);

        BaseWindowV4.OnPressButtonClose();
        HideWindowInternal();
    }

    /// <summary>
    /// Live preview only; the stored MusicVolume changes on OK, and Close or Revert restore the
    /// stored volume.
    /// </summary>
    public void OnSlideMusicVolume()
    {
        if(musicVolumeSlider == null) return;
        MusicController.SetVolume(musicVolumeSlider.value);
    }

    public void OnSlideSoundVolume()
    {
        if(soundVolumeSlider == null) return;
        SoundController.SetVolume(soundVolumeSlider.value);
    }

    /// <summary>
    /// Acts only when the press left the toggle checked. The off toggle is then cleared and the
    /// pair's enabled flags swap, so only the off option can be pressed next. Music follows
    /// immediately as a preview.
    /// </summary>
    public void OnPressMusicOnButton()
    {
        if(musicOnToggle == null) return;

        if(musicOnToggle.value)
        {
            MusicController.SetEnabled(true);
            
            musicOffToggle.value = !musicOnToggle.value;
            musicOnToggle.enabled = false;
            musicOffToggle.enabled = true;
            
            BaseWindowV4.OnPressButton();
        }
    }

    /// <summary>
    /// Mirror of OnPressMusicOnButton: it acts only if the off toggle ended up checked, then
    /// disables music for the preview and re-enables the on option.
    /// </summary>
    public void OnPressMusicOffButton()
    {
        if(musicOffToggle == null) return;

        if(musicOffToggle.value)
        {
            MusicController.SetEnabled(false);
            
            musicOnToggle.value = !musicOffToggle.value;
            musicOffToggle.enabled = false;
            musicOnToggle.enabled = true;
            
            BaseWindowV4.OnPressButton();
        }
    }

    /// <summary>
    /// Same pattern for sound: the preview takes effect at once, and the stored SoundEnabled
    /// changes only on OK.
    /// </summary>
    public void OnPressSoundOnButton()
    {
        if(soundOnToggle == null) return;

        if(soundOnToggle.value)
        {
            SoundController.SetEnabled(true);
            
            soundOffToggle.value = !soundOnToggle.value;
            soundOffToggle.enabled = true;
            soundOnToggle.enabled = false;
            
            BaseWindowV4.OnPressButton();
        }
    }

    public void OnPressSoundOffButton()
    {
        if(soundOffToggle == null) return;
        
        if(soundOffToggle.value)
        {
            SoundController.SetEnabled(false);
            
            soundOnToggle.value = !soundOffToggle.value;
            soundOffToggle.enabled = false;
            soundOnToggle.enabled = true;
            
            BaseWindowV4.OnPressButton();
        }
    }

    /// <summary>
    /// The quality toggles change no setting until OK; they only swap the pair's checked and
    /// enabled state.
    /// </summary>
    public void OnPressQualityHighButton()
    {
        if(qualityHighToggle == null) return;

        if(qualityHighToggle.value)
        {
            qualityLowToggle.value = !qualityHighToggle.value;
            qualityHighToggle.enabled = false;
            qualityLowToggle.enabled = true;

            BaseWindowV4.OnPressButton();
        }
    }

    public void OnPressQualityLowButton()
    {
        if(qualityLowToggle == null) return;

        if(qualityLowToggle.value)
        {
            qualityHighToggle.value = !qualityLowToggle.value;
            qualityLowToggle.enabled = false;
            qualityHighToggle.enabled = true;
            
            BaseWindowV4.OnPressButton();
        }
    }
    #endregion
}
