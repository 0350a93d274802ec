/*
 * Extends the settings window with fullscreen and screen resolution controls. It keeps its own
 * singleton field and uses new to hide the base ShowWindow and HideWindow. The resolution is
 * chosen by cycling resolutionIndex over ScreenController.Resolutions. Both resolution and
 * fullscreen are applied only in OnPressOkButton, after the base commit. HideWindowInternal is
 * overridden so that the base close and OK handlers hide this window's instance.
 */
using UnityEngine;

public class MainSettingsWindowPC : MainSettingsWindow
{
    #region Serialized
    [SerializeField]
    private UILabel resolutionLabel;
    [SerializeField]
    private UILabel fullscreenLabel;
    [SerializeField]
    private UIToggle fullscreenToggle;
    #endregion

    #region Local variables
    /// <summary>
    /// Index into ScreenController.Resolutions; it is set from the current screen size on each
    /// SetControls and applied on OK.
    /// </summary>
    private int resolutionIndex;
    #endregion
    #region Prefab
    private static MainSettingsWindowPC _instance = null;
    public static MainSettingsWindowPC instance
    {
        get
        {
            if(_instance == null)
                _instance = LoadAndGetPrefab<MainSettingsWindowPC>();
            return _instance;
        }
    }

    public static bool Visible
    {
        get
        {
            return (_instance != null) && (instance.visible);
        }
    }
    #endregion

    #region UNITY_METHODS
    void Awake()
    {
        base.Awake();

        // Sets only this subclass's _instance; MainSettingsWindow._instance is a separate static
        // field.
        MainSettingsWindowPC._instance = this;
    }
    #endregion
    #region PUBLIC_METHODS
    /// <summary>
    /// Declared with new, so a call made through the MainSettingsWindow type still reaches the base
    /// version and its singleton.
    /// </summary>
    new public static void ShowWindow()
    {
        instance.Show();
        instance.SetLocale();
        instance.SetControls();

    }

    new public static void HideWindow()
    {
        if(instance != null)
            instance.Hide();
    }
    #endregion


    #region STRINGS & LOCALE
    protected override void SetLocale()
    {
        base.SetLocale();

        if(fullscreenLabel != null)
            fullscreenLabel.text = LocaleResources.GetStringByName("main_settings_window_fullscreen_label_string");
    }
    #endregion
    #region CONTROLS
    protected override void SetControlsByCurrentSettings()
    {
        base.SetControlsByCurrentSettings();

        // Starts the resolution cycle at the current screen size, so each reopening discards an
        // unconfirmed choice.
        resolutionIndex = ScreenController.GetCurrentScreenSizeIndex();
        ScreenSize size = ScreenController.GetScreenSizeByIndex(resolutionIndex);
        resolutionLabel.text = GetScreenSizeString(size);

        if(fullscreenToggle != null)
            fullscreenToggle.value = GamerController.gamer.GamerSettings.IsFullscreen;
    }

    override protected void HideWindowInternal()
    {
        HideWindow();
    }

    /// <summary>
    /// The base commit runs first and already calls HideWindowInternal, so fullscreen and
    /// resolution are applied after the window is hidden.
    /// </summary>
    override protected void OnPressOkButton()
    {
        base.OnPressOkButton();

        if(fullscreenToggle != null)
            ScreenController.SetFullscreen(fullscreenToggle.value);

        ScreenController.SetResolution(ScreenController.GetScreenSizeByIndex(resolutionIndex));
    }

    override public void OnPressRevertButton()
    {
        base.OnPressRevertButton();
    }

    override public void OnPressCloseButton()
    {
        base.OnPressCloseButton();
    }
    #endregion
    #region PRESS
    /// <summary>
    /// Changes nothing by itself: the toggle's value is read and applied on OK, and Close or Revert
    /// restore the stored fullscreen state.
    /// </summary>
    public void OnPressFullscreenButton()
    {
        if(fullscreenToggle == null) return;

        if(Application.isEditor)
            Debug.LogWarning(fullscreenToggle.value ? "Fullscreen switch to ON" : "Fullscreen switch to OFF");

        BaseWindowV4.OnPressButton();
    }

    /// <summary>
    /// Wraps like the language list: at index 0, pressing left moves to Resolutions.Count - 1.
    /// </summary>
    public void OnResolutionScrollLeft()
    {
        if(resolutionIndex > 0)
            resolutionIndex--;
        else
            resolutionIndex = ScreenController.Resolutions.Count - 1;
        
        ScreenSize size = ScreenController.GetScreenSizeByIndex(resolutionIndex);
        resolutionLabel.text = GetScreenSizeString(size);

        BaseWindowV4.OnPressButton();
    }

    public void OnResolutionScrollRight()
    {
        if(resolutionIndex < ScreenController.Resolutions.Count - 1)
            resolutionIndex++;
        else
            resolutionIndex = 0;
        
        ScreenSize size = ScreenController.GetScreenSizeByIndex(resolutionIndex);
        resolutionLabel.text = GetScreenSizeString(size);
        BaseWindowV4.OnPressButton();
    }
    #endregion

    /// <summary>
    /// Formats a size as width, spaced x, height; for example width 1280 and height 720 give "1280
    /// x 720". A null size yields "1x1".
    /// </summary>
    private string GetScreenSizeString(ScreenSize screenSize)
    {
        if(screenSize == null)
            return "1x1";
        
        return screenSize.width + " x " + screenSize.height;
    }
}
