/*
 * Drives the main-menu interface: on Start it hides every window, opens the main menu, and reports
 * unreadable saved map data once per run. Update maps F1 to F5 to debug actions. These load a
 * fixed stage, toggle several windows with random sample content, or switch to the titers state.
 * ShowGenuinePopupWindow shows a blocking error that quits the application, run as a coroutine on
 * the live instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GlobalSequence;
using static GameEntities;

//-------------------------------------------------------------------------------------------------
public class MenuGUIController : MonoBehaviour
{
	private static MenuGUIController instance = null;

    void Awake()
    {
	    instance = this;
    }

	private void Start()
	{
        ShowWindows();
	}

    private void OnDestroy()
    {
        // Cleared so that ShowGenuinePopupWindow does nothing once the menu object is gone.
        instance = null;
    }

    /// <summary>
    /// Sets the chosen stage before switching the global state to STAGE; a null entity is logged
    /// and nothing changes.
    /// </summary>
    private void LoadStage(StageEntity entity)
    {
        if (entity == null)
        {
            Debug.LogError("MainMenuWindow.LoadStage entity is null");
            return;
        }

        StageController.SetStage(entity);
        GlobalSequenceController.SetNewState(GlobalStateIds.STAGE);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.F1))
        {
            // Loads the stage with id 2001; if GetStageById returns null, LoadStage only logs an
            // error.
            LoadStage(GameDictionaries.GetStageById(2001));
        }

        if (Input.GetKeyDown(KeyCode.F2))
        {
            if (MapReviewAppWindow.Visible)
            {
                MapReviewAppWindow.HideWindow();
            }
            else
            {
                MapReviewAppWindow.ShowWindow();
            }
        }

        if (Input.GetKeyDown(KeyCode.F3))
        {
            if (CommonPopupWindow.Visible)
            {
                CommonPopupWindow.HideWindow();
            }
            else
            {
                string buyTitle = LocaleResources.GetStringByName("common_popup_window_title_buy_customize_string");
                // Random.Range with int bounds excludes the maximum, so the index lies between 0
                // and Count minus 1; this needs at least one customize entity to exist.
                int randomCustomizeIndex = UnityEngine.Random.Range(0, GameDictionaries.GetAllDictionaryObjects<long, CustomizeEntity>().Count);
                CustomizeEntity customize = GameDictionaries.GetAllDictionaryObjects<long, CustomizeEntity>()[randomCustomizeIndex];
                CommonPopupWindow.ShowWindowBuy(buyTitle, customize.GetName(), customize.PriceMoney, null);
            }
        }

        if (Input.GetKeyDown(KeyCode.F4))
        {
            if (TooltipAchievementsWindow.Visible)
            {
                TooltipAchievementsWindow.HideWindow();
            }
            else
            {
                // Uses the same exclusive range, here over the achievements list.
                int randomAchievementIndex = UnityEngine.Random.Range(0, GameDictionaries.achievements.Count);
                AchievementEntity achievement = GameDictionaries.achievements[randomAchievementIndex];
                TooltipAchievementsWindow.ShowWindow(achievement);
            }
        }

        if (Input.GetKeyDown(KeyCode.F5))
        {
            if (MainAchievementsWindow.Visible)
            {
                MainAchievementsWindow.HideWindow();
            }
            else
            {
                MainAchievementsWindow.ShowWindow(false);
            }
        }

        if (Input.GetKeyDown(KeyCode.F4))
        {
            // Switches to the titers state only when the current state allows itself to be
            // deactivated.
            if (GlobalSequenceController.currentState.canBeDeactivated)
            {
                GlobalSequenceController.SetNewState(GlobalStateIds.TITERS);
            }
        }
    }

    public static void ShowWindows()
	{
        BaseWindowV4.HideAll();
        MainMenuWindow.ShowWindow();

		// Shown only when map data was stored but failed to load and the popup has not been shown
		// this run; the flag is set right after, so later calls skip it.
		if (GlobalSettingsController.ExistGamerMaps && !GlobalSettingsController.InitializedGamerMaps && !GlobalSettingsController.ShownGamerMapsErrorPopup)
		{
            string title = LocaleResources.GetStringByName("common_popup_window_title_gamer_maps_load_error_string");
            string description = LocaleResources.GetStringByName("common_popup_window_description_gamer_maps_load_error_string");
            CommonPopupWindow.ShowWindowSingle(title, description, null);
            GlobalSettingsController.ShownGamerMapsErrorPopup = true;
		}
	}

    public static void ShowGenuinePopupWindow(object param = null)
	{
        if (instance != null)
        {
            // The coroutine needs a live MonoBehaviour, so the call is skipped when no menu
            // instance exists.
            instance.StartCoroutine(ShowGenuinePopupCoroutine());
        }
    }

    private static IEnumerator ShowGenuinePopupCoroutine()
    {
        // Waits until the end of the frame, then closes any open popup at once and replaces it.
        yield return new WaitForEndOfFrame();

        CommonPopupWindow.HideWindowNow();

        // Both callbacks quit the application, so the popup cannot be dismissed to continue
        // playing.
        CommonPopupWindow.ShowWindowSingle("Error", "Check genuine failed", o => { Application.Quit(); }, null, o => { Application.Quit(); });
    }
}
