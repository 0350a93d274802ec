/*
 * Shows a singleton window that splits the toys list from GameDictionaries.toysInCollections into
 * pages, one toy per fixed slot position, with wrap-around paging. ShowWindow makes one
 * GUICollectionItem slot per entry of itemPositions, builds the page map once, sets the scroll
 * buttons from the page count, shows the window and fills the slots from the current page. The
 * page map, slot map and current page live on the instance and persist between openings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MainCollectionsWindow : BaseWindowV4
{
    /// <summary>
    /// Page index to the run of toys shown on that page; built by FillCollectionsIfNeed on its
    /// first call and reused afterwards.
    /// </summary>
    private Dictionary<Int32, List<GameEntities.UsableObjectEntity>> itemByPage = new Dictionary<Int32, List<GameEntities.UsableObjectEntity>>();
    /// <summary>
    /// Slot index to its GUICollectionItem, keyed by the index into itemPositions.
    /// </summary>
    private Dictionary<Int32, GUICollectionItem> itemList = new Dictionary<Int32, GUICollectionItem>();

    public UILabel title;
    public UIButton leftScroll;
    public UIButton rightScroll;

    [SerializeField]
    private Vector3[] itemPositions;

    /// <summary>
    /// Kept between openings, so the window reopens on the page last viewed.
    /// </summary>
    private int currentPageId;
    private int pageCount;
    private bool initialized;

    #region MainCollectionsWindow_Singleton
    
    private static MainCollectionsWindow _instance = null;
    
    public static MainCollectionsWindow instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = LoadAndGetPrefab<MainCollectionsWindow>();
            }
            
            return _instance;
        }
    }

    public static bool Visible
    {
        get
        {
            // Testing _instance first keeps a visibility check from loading the prefab.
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
    /// FillCollectionsIfNeed must run before SetControls, because SetControls reads pageCount,
    /// which is only set when the pages are built.
    /// </summary>
    public static void ShowWindow(bool stopPlayingIfShown, Action onShowAction = null)
    {
        instance.StopPlayingIfShown = stopPlayingIfShown;
        instance.CreateItemsIfNeed();
        instance.FillCollectionsIfNeed();
        instance.SetLocale();
        instance.Show(onShowAction);
        instance.SetControls();

        instance.SetItemsByPage(instance.currentPageId);
    }

    public static void HideWindow(Action onHideAction = null)
    {
        instance.Hide(onHideAction);
    }

    protected override void SetLocale()
    {
        title.text = LocaleResources.GetStringByName("main_collections_window_title_label_string");
    }

    protected override void SetControls()
    {
        // With one page or none, both scroll buttons are disabled, since paging would only
        // redisplay the same page.
        bool isScrollEnabled = (pageCount > 1);
        leftScroll.isEnabled = isScrollEnabled;
        rightScroll.isEnabled = isScrollEnabled;
    }

    private void FillCollectionsIfNeed()
    {
        if (!initialized)
        {
            itemByPage.Clear();
            int lengthPerPage = itemPositions.Length;
            // Example: 10 toys with 4 positions gives ceil(2.5) = 3 pages; an empty list gives 0
            // pages.
            pageCount = Mathf.CeilToInt((float)GameDictionaries.toysInCollections.Count / lengthPerPage);
            for (int i = 0; i < pageCount; i++)
            {
                int indexMin = (i * lengthPerPage);
                int indexMax = Math.Max(0, (i * lengthPerPage) + lengthPerPage - 1);
                if (GameDictionaries.toysInCollections.Count <= indexMax)
                {
                    // Clamps the last page to the list end: with 10 toys page 2 spans 8..9, so
                    // GetRange takes 2 items.
                    indexMax = GameDictionaries.toysInCollections.Count - 1;
                }
                List<GameEntities.UsableObjectEntity> pageList = GameDictionaries.toysInCollections.GetRange(indexMin, indexMax - indexMin + 1);
                itemByPage.Add(i, pageList);
            }

            initialized = true;
        }
    }

    /// <summary>
    /// Returns the first page whose list holds the id, or 0 when none does.
    /// </summary>
    private int GetPageByItem(long itemId)
    {
        foreach (KeyValuePair<Int32, List<GameEntities.UsableObjectEntity>> kvp in itemByPage)
        {
            foreach (GameEntities.UsableObjectEntity item in kvp.Value)
            {
                if (item.Id == itemId)
                {
                    return kvp.Key;
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// Returns the id's index within its page, or -1 when it is not found.
    /// </summary>
    private int GetItemIndexByItem(long itemId)
    {
        int page = GetPageByItem(itemId);
        if (itemByPage.ContainsKey(page))
        {
            for (int i = 0; i < itemByPage[page].Count; i++)
            {
                if (itemByPage[page][i].Id == itemId)
                {
                    return i;
                }
            }
        }

        return -1;
    }

    private void SetItemsByPage(int pageId)
    {
        currentPageId = pageId;
        if (itemByPage.ContainsKey(pageId))
        {
            List<GameEntities.UsableObjectEntity> items = itemByPage[pageId];
            // Slots beyond the page's length get null, leaving them empty on a short last page.
            for (int i = 0; i < itemList.Count; i++)
            {
                if (items.Count > i)
                {
                    itemList[i].SetupScript(items[i]);
                }
                else
                {
                    itemList[i].SetupScript(null);
                }
            }
        }
        else
        {
            // A missing page id, e.g. any id when there are no toys, empties every slot.
            foreach (GUICollectionItem item in itemList.Values)
            {
                item.SetupScript(null);
            }
        }
    }

    private void CreateItemsIfNeed()
    {
        // Slots are rebuilt only when their count differs from the position count.
        if (itemList.Count != itemPositions.Length)
        {
            itemList.Values.ToList().ForEach(x => Destroy(x.gameObject));

            itemList.Clear();
            for (int i = 0; i < itemPositions.Length; i++)
            {
                GameObject go = (GameObject)Instantiate(AssetController.Load(GUICollectionItem.PATH_TO_PREFAB));
                if (go != null)
                {
                    GUICollectionItem script = go.GetComponent<GUICollectionItem>();
                    if (go != script)
                    {
                        // Parents under the container when set, else under the window, and resets
                        // scale and rotation so only the configured position applies.
                        script.transform.parent = (containter != null) ? containter.transform : transform;
                        script.transform.localPosition = itemPositions[i];
                        script.transform.localScale = Vector3.one;
                        script.transform.localEulerAngles = Vector3.zero;
                        itemList.Add(i, script);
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
        // Wraps from the first page to the last; with zero pages the id becomes -1 and every slot
        // is emptied.
        if (currentPageId > 0)
        {
            currentPageId--;
        }
        else
        {
            currentPageId = pageCount - 1;
        }

        SetItemsByPage(currentPageId);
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

        SetItemsByPage(currentPageId);
        OnPressButton();
    }
}
