/*
 * Shows the in-stage pause menu and sends each button to its target window or game state.
 * ShowWindow fills in the localized texts, enables buttons for the stage type and hooks two
 * events: the stage ending, which hides the menu at once, and customize changes, which refresh the
 * notify icon. HideWindow and HideWindowAfterStageEnded remove both hooks, while the button
 * handlers that open other windows close the menu with HideNow. The exit path asks for
 * confirmation and reopens this menu when the answer is no.
 */
using System;
using UnityEngine;

public class StagePauseWindow : BaseWindowV4
{
    public UILabel title;
    
    public UIButton buttonMap;
    public UILabel buttonMapLabel;

    public UILabel buttonCustomizeLabel;
    public UISprite buttonCustomizeNotifyIcon;
    public UIButton buttonCustomize;

    public UILabel buttonAchievementsLabel;

    public UILabel buttonSettingsLabel;

    public UIButton buttonExit;
    public UILabel buttonExitLabel;
    
    public UILabel stageNumberLabel;

    static StagePauseWindow _instance = null;
    /// <summary>
    /// Lazily loads the prefab on first access; Awake also stores itself here.
    /// </summary>
    public static StagePauseWindow instance
    {
        get 
        {
            if (_instance == null)
            {
                _instance = LoadAndGetPrefab<StagePauseWindow>();
            }
            return _instance; 
        }
    }

    public static void Activate()
    {
        instance.Hide();
    }

    public static bool Visible
    {
        // Reads the field first so that checking visibility never loads the prefab.
        get { return _instance != null && instance.visible; }
    }

    #region - Unility Functions -

    /// <summary>
    /// Only references not set in the inspector are looked up. Each button label is looked up under
    /// the same child name as its button.
    /// </summary>
    private void Awake()
    {
        base.Awake();
        _instance = this;
        // Init UI Objects
        if (title == null)
        {
            title = FindChildComponent<UILabel>("title");
        }
        if (buttonMap == null)
        {
            buttonMap = FindChildComponent<UIButton>("buttonMap");
        }
        if (buttonMapLabel == null)
        {
            buttonMapLabel = FindChildComponent<UILabel>("buttonMap");
        }
        if (buttonCustomizeLabel == null)
        {
            buttonCustomizeLabel = FindChildComponent<UILabel>("buttonCustomize");
        }
        if (buttonCustomize == null)
        {
            buttonCustomize = FindChildComponent<UIButton>("buttonCustomize");
        }
        if (buttonCustomizeNotifyIcon == null)
        {
            buttonCustomizeNotifyIcon = FindChildComponent<UISprite>("buttonCustomizeNotifyIcon");
        }
        if (buttonAchievementsLabel == null)
        {
            buttonAchievementsLabel = FindChildComponent<UILabel>("buttonAchievements");
        }
        if (buttonExit == null)
        {
            buttonExit = FindChildComponent<UIButton>("buttonExit");
        }
        if (buttonExitLabel == null)
        {
            buttonExitLabel = FindChildComponent<UILabel>("buttonExit");
        }
        if (stageNumberLabel == null)
        {
            stageNumberLabel = FindChildComponent<UILabel>("stageNumberLabel");
        }
    }

    /// <summary>
    /// Hides the base Update with new and only forwards to it.
    /// </summary>
    protected new void Update()
    {
        base.Update();
    }

    #endregion

    #region - Window Functions -

    /// <summary>
    /// Show is called before SetLocale and SetControls, so the texts and button states are filled
    /// in on the shown instance.
    /// </summary>
    public static void ShowWindow(Action onShowAction = null)
    {
        instance.Show(onShowAction);
        instance.SetLocale();
        instance.SetControls();
        SetNotifyControls();
        // Closes the menu at once if the stage ends while it is open. Removed before adding, as the
        // one below, since HideNow leaves it attached.
        StageController.OnStageEnded -= HideWindowAfterStageEnded;
        StageController.OnStageEnded += HideWindowAfterStageEnded;
        GamerController.gamer.GamerCustomize.OnNotifyChanged -= SetNotifyControls;
        // Removed first as well, so opening the menu repeatedly keeps a single handler on the
        // customize notify event.
        GamerController.gamer.GamerCustomize.OnNotifyChanged += SetNotifyControls;
    }

    public static void HideWindow(Action onHideAction = null)
    {
        StageController.OnStageEnded -= HideWindowAfterStageEnded;
        GamerController.gamer.GamerCustomize.OnNotifyChanged -= SetNotifyControls;
        instance.Hide(onHideAction);
    }

    /// <summary>
    /// The stage result is not used; the menu is closed at once with HideNow instead of through
    /// Hide.
    /// </summary>
    public static void HideWindowAfterStageEnded(StageResult result)
    {
        StageController.OnStageEnded -= HideWindowAfterStageEnded;
        GamerController.gamer.GamerCustomize.OnNotifyChanged -= SetNotifyControls;
        instance.HideNow();
    }

    protected override void SetLocale()
    {
        title.text = LocaleResources.GetStringByName("stage_pause_window_title_string");
        buttonMapLabel.text = LocaleResources.GetStringByName("stage_pause_window_button_map_string");
        buttonCustomizeLabel.text = LocaleResources.GetStringByName("stage_pause_window_button_customize_string");
        buttonAchievementsLabel.text = LocaleResources.GetStringByName("stage_pause_window_button_achievements_string");
        buttonSettingsLabel.text = LocaleResources.GetStringByName("stage_pause_window_button_settings_string");
        buttonExitLabel.text = LocaleResources.GetStringByName("stage_pause_window_button_exit_string");

        stageNumberLabel.text = GetStageNumberString();
    }

    /// <summary>
    /// Empty when no stage parameters exist. The tutorial check comes first, so a tutorial stage
    /// never gets the bonus text; tutorial and normal stages insert StageNumber into their
    /// localized format, while a bonus stage gets a fixed string.
    /// </summary>
    private string GetStageNumberString()
    {
        if (StageController.StageParameters == null)
        {
            return string.Empty;
        }

        if (TutorialController.IsTutorialStage(StageController.StageParameters.StageId))
        {
            return string.Format(LocaleResources.GetStringByName("stage_pause_window_stage_tutorial_number_label_string"),
                StageController.StageParameters.StageNumber);
        }
        else if (StageController.StageParameters.IsBonus)
        {
            return LocaleResources.GetStringByName("stage_pause_window_stage_bonus_number_label_string");
        }
        else 
        {
            return string.Format(LocaleResources.GetStringByName("stage_pause_window_stage_number_label_string"),
                StageController.StageParameters.StageNumber);
        }
    }

    /// <summary>
    /// A tutorial stage disables customize, map and exit. The map button is also off in demo mode,
    /// and customize also needs the gamer to have customize content.
    /// </summary>
    protected override void SetControls()
    {
        bool isTutorialStage = TutorialController.IsTutorialStage(StageController.StageParameters.StageId);

        buttonCustomize.isEnabled = GamerController.gamer.GamerCustomize.HasCustomize && !isTutorialStage;
        buttonMap.isEnabled = !GameDictionaries.GlobalSettings.GameDemoEnabled && !isTutorialStage;
        buttonExit.isEnabled = !isTutorialStage;
    }

    private static void SetNotifyControls()
    {
        // Checks the field first, so a missing window is not loaded again here.
        if (_instance != null && instance.buttonCustomizeNotifyIcon != null)
        {
            // The icon shows only while the gamer's customize data reports a pending notification.
            instance.buttonCustomizeNotifyIcon.gameObject.SetActive(GamerController.gamer.GamerCustomize.IsNeedToShowNotify());
        }
    }

    #endregion

    #region - Button Functions -

    public void OnPressCancelButton()
    {
        HideWindow();
        OnPressButtonClose();
    }

    public void OnPressRetryButton()
    {
        // HideNow closes the menu at once before the retry popup is opened.
        HideNow();
        OnPressButtonClose();
        StageGUIController.ShowPopupWindow_RetryStage();
    }

    public void OnPressExitButton()
    {
        HideNow();
        OnPressButtonClose();
        string title = LocaleResources.GetStringByName("common_popup_window_title_exit_to_menu_string");
        string description = LocaleResources.GetStringByName("common_popup_window_description_exit_to_menu_string");
        // Both negative callbacks reopen the pause menu through ShowWindow, which also hooks its
        // events again.
        CommonPopupWindow.ShowWindow(title, description, OnAnswerSuccessExitToMenu, null, OnAnswerFailedExitToMenu, OnAnswerFailedExitToMenu);
    }

    private void OnAnswerSuccessExitToMenu(object param)
    {
        // Switches the global state to the main menu after the exit is confirmed.
        GlobalSequenceController.SetNewState(GlobalSequence.GlobalStateIds.MENU);
    }

    private void OnAnswerFailedExitToMenu(object param)
    {
        ShowWindow();
    }

    public void OnPressAchievementButton()
    {
        HideNow();
        MainAchievementsWindow.ShowWindow(true, null);
        OnPressButtonClose();
    }

    public void OnPressCustomizeButton()
    {
        HideNow();
        MainCustomizeWindowV2.ShowWindow();
        OnPressButtonClose();
    }

    public void OnPressSettingsButton()
    {
        HideNow();
        GlobalSettingsController.ShowSettingsWindow();
        OnPressButtonClose();
    }

    public void OnPressMapButton()
    {
        // LoadMap is passed to HideWindow as the hide callback, so the map state is set through
        // the hide path and not straight from the tap.
        HideWindow(LoadMap);
        OnPressButtonClose();
    }

    private void LoadMap()
    {
        GlobalSequenceController.SetNewState(GlobalSequence.GlobalStateIds.MAP);
    }

    #endregion
}
