/*
 * Drives the main menu window. It is a lazily loaded singleton that fills its labels with
 * localized text, shows the player's money and a customize notification badge, and routes button
 * presses to other windows or to a global state change. ShowWindow subscribes the static refresh
 * handlers to the player's money and customization events, and HideWindow removes them again, so
 * the menu only follows those changes between the two calls. The continue button, the tutorial
 * buttons and the tutorial popup all load stages through LoadStage. When tutorials are enabled,
 * showing the menu either offers the tutorial popup or hands over to the tutorial controller.
 */
using static GameEntities;
using UnityEngine;

/**
 * @ingroup MyGroup
 */
public class MainMenuWindow: BaseWindowV4
{
    #region Serialized
    /// <summary>
    /// Serialized references may be left empty in the prefab; Awake fills in any that are null by
    /// searching child objects by name.
    /// </summary>
    [SerializeField]
    private UILabel buttonContinueLabel;
    [SerializeField]
    private UILabel buttonMapLabel;
    [SerializeField]
    private UILabel buttonCustomizeLabel;
    [SerializeField]
    private UIButton buttonCustomize;
    [SerializeField]
    private UISprite buttonCustomizeNotifyIcon;
    [SerializeField]
    private UILabel buttonSettingsLabel;
    [SerializeField]
    private UILabel buttonAchievementsLabel;
    [SerializeField]
    private UILabel buttonCollectionsLabel;
    [SerializeField]
    private UIButton buttonGameCenter;
    [SerializeField]
    private UIButton buttonExit;

    [SerializeField]
    private UILabel moneyLabel;

    [SerializeField]
    private MainMenuCustomization customization;
    #endregion
    #region Prefab
    /// <summary>
    /// Holds the live window; it is set either by Awake when the object wakes or by the instance
    /// getter after a prefab load.
    /// </summary>
    private static MainMenuWindow _instance = null;
    /// <summary>
    /// Loads the prefab on first access when no instance exists yet; later reads return the cached
    /// object.
    /// </summary>
    public static MainMenuWindow instance
    {
        get
        {
            if(_instance == null)
                _instance = LoadAndGetPrefab<MainMenuWindow>();
            return _instance;
        }
    }

    public static bool Visible
    {
        get
        {
            // Tests _instance first so querying visibility never triggers a prefab load; only a
            // window that already exists can report itself visible.
            return (_instance != null) && (instance.visible);
        }
    }
    #endregion

    #region UNITY_METHODS
    void Awake()
    {
        base.Awake();

        // Registers itself, so a window that wakes before anyone reads instance becomes the
        // singleton and the getter does not load a second copy.
        MainMenuWindow._instance = this;

        if(buttonContinueLabel == null)
            buttonContinueLabel = this.FindChildComponent<UILabel>("buttonContinue");

        if(buttonMapLabel == null)
            buttonMapLabel = this.FindChildComponent<UILabel>("buttonMap");

        if(buttonCustomizeLabel == null)
            buttonCustomizeLabel = this.FindChildComponent<UILabel>("buttonCustomize");

        if(buttonCustomizeNotifyIcon == null)
            buttonCustomizeNotifyIcon = this.FindChildComponent<UISprite>("buttonCustomizeNotifyIcon");

        // Looked up under the same child name as the customize label, but for a UIButton component
        // instead of a UILabel.
        if(buttonCustomize == null)
            buttonCustomize = this.FindChildComponent<UIButton>("buttonCustomize");

        if(buttonSettingsLabel == null)
            buttonSettingsLabel = this.FindChildComponent<UILabel>("buttonSettings");

        if(buttonAchievementsLabel == null)
            buttonAchievementsLabel = this.FindChildComponent<UILabel>("buttonAchievements");

        if(buttonCollectionsLabel == null)
            buttonCollectionsLabel = this.FindChildComponent<UILabel>("buttonCollections");

        if(buttonExit == null)
            buttonExit = this.FindChildComponent<UIButton>("buttonExit");

        if(buttonGameCenter == null)
            buttonGameCenter = this.FindChildComponent<UIButton>("buttonGameCenter");

        if(moneyLabel == null)
            moneyLabel = this.FindChildComponent<UILabel>("moneyLabel");

        // Searched on this object rather than on a child; it stays null if absent, which
        // SetControls tolerates.
        if(customization == null)
            customization = GetComponent<MainMenuCustomization>();
    }
    #endregion
    #region PUBLIC_METHODS
    public static void ShowWindow()
    {
        // Visibility comes first, then text, then controls, then the money and badge values; the
        // tutorial check runs only after the window is filled.
        instance.SetVisibility(true);
        instance.SetLocale();
        instance.SetControls();

        SetMoneyControls();
        SetNotifyControls();

        // Removing before adding keeps a single subscription even when ShowWindow is called again
        // while the menu is already shown; the handlers are static methods, so the removed
        // delegate matches the added one.
        GamerController.gamer.GamerMoney.OnMoneyChanged -= SetMoneyControls;
        GamerController.gamer.GamerMoney.OnMoneyChanged += SetMoneyControls;

        GamerController.gamer.GamerCustomize.OnNotifyChanged -= SetNotifyControls;
        GamerController.gamer.GamerCustomize.OnNotifyChanged += SetNotifyControls;

        // With tutorials enabled, a pending popup is shown; otherwise the tutorial controller
        // processes tutorials not yet passed.
        if(TutorialController.IsEnabled)
        {
            if(TutorialController.IsNeedShowTutorialPopup)
                instance.ShowTutorialPopup();
            else
                TutorialController.ProcessNotPassedTutorials();
        }
    }
        
    /// <summary>
    /// Unsubscribes both handlers, so money or customization changes made while the menu is hidden
    /// no longer touch its widgets.
    /// </summary>
    public static void HideWindow()
    {
        if(instance != null)
            instance.SetVisibility(false);

        GamerController.gamer.GamerMoney.OnMoneyChanged -= SetMoneyControls;
        GamerController.gamer.GamerCustomize.OnNotifyChanged -= SetNotifyControls;
    }
    #endregion
    #region OVERRIDE_METHODS
    protected override void SetLocale()
    {
        buttonContinueLabel.text = LocaleResources.GetStringByName("main_menu_window_button_continue_string");
        buttonMapLabel.text = LocaleResources.GetStringByName("main_menu_window_button_map_string");
        buttonCustomizeLabel.text = LocaleResources.GetStringByName("main_menu_window_button_customize_string");
        buttonSettingsLabel.text = LocaleResources.GetStringByName("main_menu_window_button_settings_string");
        buttonAchievementsLabel.text = LocaleResources.GetStringByName("main_menu_window_button_achievements_string");
        buttonCollectionsLabel.text = LocaleResources.GetStringByName("main_menu_window_button_collections_string");
    }

    /// <summary>
    /// Runs on every show: the game center button is deactivated each time, and the customization
    /// component, if present, has RollingCustomize called.
    /// </summary>
    protected override void SetControls()
    {
        buttonGameCenter.gameObject.SetActive(false);

        if(customization != null)
        {
            customization.RollingCustomize();
        }
    }

    /// <summary>
    /// Static so it can serve as the event handler that ShowWindow adds and HideWindow removes; it
    /// does nothing when the window or the badge is missing.
    /// </summary>
    private static void SetNotifyControls()
    {
        if(instance != null && instance.buttonCustomizeNotifyIcon != null)
        {
            instance.buttonCustomizeNotifyIcon.gameObject.SetActive(GamerController.gamer.GamerCustomize.IsNeedToShowNotify());
        }
    }

    /// <summary>
    /// Same guard as SetNotifyControls; the label shows the player's money in the short form
    /// produced by Utils.ConvertMoneyToShortString.
    /// </summary>
    private static void SetMoneyControls()
    {
        if(instance != null && instance.moneyLabel != null)
        {
            instance.moneyLabel.text = Utils.ConvertMoneyToShortString(GamerController.gamer.GamerMoney.Money);
        }
    }
    #endregion
    #region PRESS
    /// <summary>
    /// Resumes at the last opened stage; if that lookup yields null, LoadStage only logs an error
    /// and the menu stays as it is.
    /// </summary>
    public void OnPressContinueButton()
    {
        LoadStage(GamerController.gamer.GamerStages.GetLastOpenedStage());
        BaseWindowV4.OnPressButton();
    }

    public void OnPressExitButton()
    {
        ShowExitDialog();
        BaseWindowV4.OnPressButton();
    }

    private void ShowExitDialog()
    {
        string title               = LocaleResources.GetStringByName("common_popup_window_title_game_exit_string");
        string localizationMessage = LocaleResources.GetStringByName("common_popup_window_description_game_exit_string");

        // The lambda quits the application on confirmation; the other three callbacks are passed
        // as null, so no other choice has a handler here.
        CommonPopupWindow.ShowWindow(title, localizationMessage, o => {
            Application.Quit();
        }, null, null, null);
    }

    /// <summary>
    /// Only forwards to the shared press handler; no rating action is taken.
    /// </summary>
    public void OnPressRateUsButton()
    {
        BaseWindowV4.OnPressButton();
    }

    public void OnPressCustomizeButton()
    {
        MainCustomizeWindowV2.ShowWindow();
        BaseWindowV4.OnPressButton();
    }

    public void OnPressSettingsButton()
    {
        GlobalSettingsController.ShowSettingsWindow();
        BaseWindowV4.OnPressButton();
    }

    public void OnPressAchievementsButton()
    {
        MainAchievementsWindow.ShowWindow(false);
        BaseWindowV4.OnPressButton();
    }

    public void OnPressCollectionsButton()
    {
        MainCollectionsWindow.ShowWindow(false);
        BaseWindowV4.OnPressButton();
    }

    public void OnPressMapButton()
    {
        
        // Switches the global sequence to the MAP state without loading a stage.
        GlobalSequenceController.SetNewState(GlobalSequence.GlobalStateIds.MAP);
        BaseWindowV4.OnPressButton();
    }

    public void OnPressFacebookButton()
    {
        Utils.OpenLinkInDefaultBrowser(GameDictionaries.GlobalSettings.SiteFacebookLink);
    }

    public void OnPressTwitterButton()
    {
        Utils.OpenLinkInDefaultBrowser(GameDictionaries.GlobalSettings.SiteTwitterLink);
    }

    public void OnPressVellerexButton()
    {
        Utils.OpenLinkInDefaultBrowser(GameDictionaries.GlobalSettings.SiteVellerexLink);
    }

    public void OnPressGameCenterButton()
    {
    }

    /// <summary>
    /// Loads the stage with a fixed id; if the dictionary returns null for it, LoadStage logs an
    /// error and no state change happens.
    /// </summary>
    public void OnPressTutorial1Button()
    {
        LoadStage(GameDictionaries.GetStageById(1001));
        BaseWindowV4.OnPressButton();
    }

    public void OnPressTutorial2Button()
    {
        LoadStage(GameDictionaries.GetStageById(1002));
        BaseWindowV4.OnPressButton();
    }

    public void OnPressTutorial3Button()
    {
        LoadStage(GameDictionaries.GetStageById(1003));
        BaseWindowV4.OnPressButton();
    }
    #endregion
    #region Load Stage
    /// <summary>
    /// Sets the stage on StageController before switching the global state to STAGE. A null entity
    /// logs an error and leaves both untouched.
    /// </summary>
    private void LoadStage(StageEntity entity)
    {
        if(entity == null)
        {
            Debug.LogError("MainMenuWindow.LoadStage entity is null");
            return;
        }

        StageController.SetStage(entity);
        GlobalSequenceController.SetNewState(GlobalSequence.GlobalStateIds.STAGE);
    }
    #endregion

    #region Tutorials
    private void ShowTutorialPopup()
    {
        // Skipped while a common popup is already visible, so repeated shows of the menu do not
        // stack popups. TutorialPopupFailed is passed in two callback positions, so both of those
        // outcomes lead to the same decline handling.
        if(!CommonPopupWindow.Visible)
            CommonPopupWindow.ShowWindow(LocaleResources.GetStringByName("common_popup_window_title_start_tutorial_string"),
                                         LocaleResources.GetStringByName("common_popup_window_description_start_tutorial_string"),
                                         TutorialPopupSuccess, null, TutorialPopupFailed, TutorialPopupFailed);
    }

    /// <summary>
    /// Clears the pending popup flag, then loads the stage whose id the controller names as the
    /// next tutorial.
    /// </summary>
    private void TutorialPopupSuccess(object param)
    {
        TutorialController.ResetTutorialPopup();
        long tutorial = TutorialController.GetNextTutorial();
        LoadStage(GameDictionaries.GetStageById(tutorial));
    }

    /// <summary>
    /// Declining sets IsTutorialPassed in the player settings even if no tutorial stage was played.
    /// It then processes remaining tutorials, as the non-popup branch of ShowWindow does.
    /// </summary>
    private void TutorialPopupFailed(object param)
    {
        TutorialController.ResetTutorialPopup();
        GamerController.gamer.GamerSettings.IsTutorialPassed = true;
        TutorialController.ProcessNotPassedTutorials();
    }
    #endregion
}
