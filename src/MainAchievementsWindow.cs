/*
 * Shows a singleton window that splits the achievement list from GameDictionaries into pages, one
 * achievement per fixed slot position, with wrap-around paging and optional highlighting of one
 * achievement. ShowWindow first makes one GUIAchievement slot per entry of achievementPositions,
 * then builds the page map once, then shows the window and fills the slots from the current page.
 * The page map, slot map and current page live on the instance and are kept between openings. The
 * overload taking an achievement id runs the normal show, then jumps to the page holding that id
 * and selects its slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MainAchievementsWindow : BaseWindowV4
{
    /// <summary>
    /// Page index to the run of achievements shown on that page, in GameDictionaries order; built
    /// by FillAchievementsIfNeed on its first call and reused as is afterwards.
    /// </summary>
    private Dictionary<Int32, List<GameEntities.AchievementEntity>> achsByPage = new Dictionary<Int32, List<GameEntities.AchievementEntity>>();
    /// <summary>
    /// Slot index to its GUIAchievement; the key is the index into achievementPositions and also
    /// the index within a page that SetAchievementSelected expects.
    /// </summary>
    private Dictionary<Int32, GUIAchievement> achievementList = new Dictionary<Int32, GUIAchievement>();

    public UILabel title;

    /// <summary>
    /// Local slot positions; the array length sets both how many slots exist and how many
    /// achievements fit on one page.
    /// </summary>
    [SerializeField]
    private Vector3[] achievementPositions;

    /// <summary>
    /// Not reset on show, so reopening the window returns to the page last viewed.
    /// </summary>
    private int currentPageId;
    private int pageCount;
    private bool initialized;

    #region MainAchievementsWindow_Singleton
    
    private static MainAchievementsWindow _instance = null;
    
    /// <summary>
    /// Loads the window prefab on first access when no instance has registered itself yet.
    /// </summary>
    public static MainAchievementsWindow instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = LoadAndGetPrefab<MainAchievementsWindow>();
            }
            
            return _instance;
        }
    }

    public static bool Visible
    {
        get
        {
            // Testing _instance first means a visibility check never loads the prefab.
            return (_instance != null && instance.visible);
        }
    }

    #endregion

    private void Awake()
    {
        base.Awake();
        // Registers an instance that was created without going through the getter.
        _instance = this;

        if (title == null)
        {
            title = FindChildComponent<UILabel>("title");
        }
    }

    /// <summary>
    /// Slots must exist and pages must be built before SetAchievementsByPage runs, since it fills
    /// existing slots from the page map.
    /// </summary>
    public static void ShowWindow(bool stopPlayingIfShown, Action onShowAction = null)
    {
        instance.StopPlayingIfShown = stopPlayingIfShown;
        instance.CreateAchievementsIfNeed();
        instance.FillAchievementsIfNeed();
        instance.SetLocale();
        instance.Show(onShowAction);
        instance.SetControls();

        instance.SetAchievementsByPage(instance.currentPageId);
    }

    public static void ShowWindow(long achievementId, Action onShowAction = null)
    {
        ShowWindow(false, onShowAction);

        // An id found on no page yields page 0 and index -1, so the first page is shown with
        // nothing selected.
        int pageId = instance.GetPageByAchievement(achievementId);
        instance.SetAchievementsByPage(pageId);

        int achIndex = instance.GetAchIndexByAchievement(achievementId);
        instance.SetAchievementSelected(achIndex);
    }

    public static void HideWindow(Action onHideAction = null)
    {
        instance.Hide(onHideAction);
    }

    protected override void SetLocale()
    {
        title.text = LocaleResources.GetStringByName("main_achievements_window_title_label_string");
    }

    protected override void SetControls()
    {

    }

    private void FillAchievementsIfNeed()
    {
        if (!initialized)
        {
            achsByPage.Clear();
            int lengthPerPage = achievementPositions.Length;
            // Example: 23 achievements with 6 positions gives ceil(3.83) = 4 pages; with no
            // achievements the count is 0 and no pages are added.
            pageCount = Mathf.CeilToInt((float)GameDictionaries.achievements.Count / lengthPerPage);
            for (int i = 0; i < pageCount; i++)
            {
                int indexMin = (i * lengthPerPage);
                // Last index of a full page, e.g. page 3 with 6 per page gives 18..23.
                int indexMax = Math.Max(0, (i * lengthPerPage) + lengthPerPage - 1);
                // Clamps the last page to the list end: with 23 achievements page 3 becomes
                // 18..22, so GetRange takes 5 items.
                if (GameDictionaries.achievements.Count <= indexMax)
                {
                    indexMax = GameDictionaries.achievements.Count - 1;
                }
                List<GameEntities.AchievementEntity> pageList = GameDictionaries.achievements.GetRange(indexMin, indexMax - indexMin + 1);
                achsByPage.Add(i, pageList);
            }

            initialized = true;
        }
    }

    /// <summary>
    /// Linear scan over every page; returns the first page holding the id, or 0 when none does.
    /// </summary>
    private int GetPageByAchievement(long achId)
    {
        foreach (KeyValuePair<Int32, List<GameEntities.AchievementEntity>> kvp in achsByPage)
        {
            foreach (GameEntities.AchievementEntity ach in kvp.Value)
            {
                if (ach.Id == achId)
                {
                    return kvp.Key;
                }
            }
        }

        return 0;
    }

    private int GetAchIndexByAchievement(long achId)
    {
        int page = GetPageByAchievement(achId);
        if (achsByPage.ContainsKey(page))
        {
            for (int i = 0; i < achsByPage[page].Count; i++)
            {
                if (achsByPage[page][i].Id == achId)
                {
                    return i;
                }
            }
        }

        // -1 has no slot key, so SetAchievementSelected then leaves every slot deselected.
        return -1;
    }

    private void SetAchievementsByPage(int pageId)
    {
        currentPageId = pageId;
        if (achsByPage.ContainsKey(pageId))
        {
            List<GameEntities.AchievementEntity> achievements = achsByPage[pageId];
            // Slots past the page's length get null, e.g. the last page of 5 items leaves slot 5
            // empty in a 6-slot layout.
            for (int i = 0; i < achievementList.Count; i++)
            {
                if (achievements.Count > i)
                {
                    achievementList[i].SetupScript(achievements[i]);
                }
                else
                {
                    achievementList[i].SetupScript(null);
                }
            }
        }
        else
        {
            // A page id with no entry, such as -1 or any id when there are no achievements,
            // empties every slot.
            foreach (GUIAchievement ach in achievementList.Values)
            {
                ach.SetupScript(null);
            }
        }

        // A page change always clears the highlight, so the selection from the previous page never
        // stays on screen.
        DeselectAll();
    }

    public void DeselectAll()
    {
        achievementList.Values.ToList().ForEach(x => x.Deselect());
    }

    public void SetAchievementSelected(int idx)
    {
        DeselectAll();
        if (achievementList.ContainsKey(idx))
        {
            achievementList[idx].Select();
        }
    }

    private void CreateAchievementsIfNeed()
    {
        // Slots are rebuilt only when their count differs from the position count; otherwise the
        // existing ones are reused.
        if (achievementList.Count != achievementPositions.Length)
        {
            achievementList.Values.ToList().ForEach(x => Destroy(x.gameObject));

            achievementList.Clear();
            for (int i = 0; i < achievementPositions.Length; i++)
            {
                GameObject go = (GameObject)Instantiate(AssetController.Load(GUIAchievement.PATH_TO_PREFAB));
                if (go != null)
                {
                    GUIAchievement script = go.GetComponent<GUIAchievement>();
                    if (go != script)
                    {
                        // Parents the slot under the container when set, else the window, then
                        // resets its local transform so only the configured position applies.
                        script.transform.parent = (containter != null) ? containter.transform : transform;
                        script.transform.localPosition = achievementPositions[i];
                        script.transform.localScale = Vector3.one;
                        script.transform.localEulerAngles = Vector3.zero;
                        achievementList.Add(i, script);
                    }
                    else
                    {
                        Destroy(go);
                    }
                }
            }
        }
    }

    public void OnPressCloseButton()
    {
        HideWindow();
        OnPressButtonClose();
    }

    public void OnPressLeftScroll()
    {
        // Wraps from the first page to the last; with zero pages this gives -1, which
        // SetAchievementsByPage shows as all slots empty.
        if (currentPageId > 0)
        {
            currentPageId--;
        }
        else
        {
            currentPageId = pageCount - 1;
        }

        SetAchievementsByPage(currentPageId);
        DeselectAll();
        OnPressButton();
    }

    public void OnPressRightScroll()
    {
        // Wraps from the last page back to page 0.
        if (currentPageId < (pageCount - 1))
        {
            currentPageId++;
        }
        else
        {
            currentPageId = 0;
        }

        SetAchievementsByPage(currentPageId);
        DeselectAll();
        OnPressButton();
    }
}
