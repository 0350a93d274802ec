/*
 * Drives a customization screen where the player previews customize items of each type on a dummy,
 * buys them and saves the choice. Opening the window copies the saved item id of every customize
 * type into tempCustomize and tempLastValid, then builds a scrolling list of rows for one type,
 * led by a row for wearing nothing. Selecting a row writes its id into tempCustomize and redraws
 * the dummy and the lock, price and buy controls. Switching type first settles an unbought preview
 * by keeping it, offering to buy it or reverting it. Nothing reaches the gamer's saved customize
 * until OK copies tempCustomize over it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using static GameEntities;

public class MainCustomizeWindowV2 : BaseWindowV4
{
    /// <summary>
    /// Key of the "nothing worn" row in itemsByMode and the id stored in tempCustomize for an empty
    /// slot.
    /// </summary>
    private const int ITEM_NONE = -1;
    /// <summary>
    /// Vertical distance between consecutive rows in the item list; each new row is placed this far
    /// below the previous one.
    /// </summary>
    private const float ITEM_SHIFT_Y = 100;
    #region INSPECTOR
    public UIPanel itemsPanel;
    public UIScrollView itemScrollView;
    public Transform itemsMark;

    public UILabel titleLabel;
    public UILabel moneyParamLabel;
    public UILabel moneyValueLabel;

    public UIButton buttonOk;
    public UIButton buttonBuy;
    public Transform dummyRoot;

    public UISprite lockIcon;
    public UILabel lockLabel;

    public UISprite lockedBackgroundIcon;
    public UISprite unlockedBackgroundIcon;

    public UISprite priceIcon;
    public UILabel priceLabel;

    public UIButton headButton;
    public UILabel headButtonLabel;
    public UISprite headNotifyIcon;

    public UIButton eyeButton;
    public UILabel eyeButtonLabel;
    public UISprite eyeNotifyIcon;

    public UIButton bodyButton;
    public UILabel bodyButtonLabel;
    public UISprite bodyNotifyIcon;

    public Color priceAvailableTop;
    public Color priceAvailableBottom;
    public Color priceUnavailableTop;
    public Color priceUnavailableBottom;
    #endregion
    /// <summary>
    /// Preview model, created once by SetDummy and reused on later openings.
    /// </summary>
    private GUIDummyObject dummy;

    /// <summary>
    /// Type whose rows are listed; SetControls reopens this type when no notification is pending.
    /// </summary>
    private ECustomizeType currentMode;
    private List<CustomizeEntity> customizesByMode = new List<CustomizeEntity>();
    /// <summary>
    /// Rows of the current list keyed by customize id, plus the row stored under ITEM_NONE; rebuilt
    /// on every mode change.
    /// </summary>
    private Dictionary<long, GUICustomizeItem> itemsByMode = new Dictionary<long, GUICustomizeItem>();

    /// <summary>
    /// OnSelectItem is raised for every selected row, OnUseItem only for the empty row or a bought
    /// item.
    /// </summary>
    public Action<GUICustomizeItem> OnSelectItem = null;
    public Action<GUICustomizeItem> OnUseItem = null;

    /// <summary>
    /// Previewed id per customize type; holds unsaved choices until OK writes them to the gamer.
    /// </summary>
    private Dictionary<ECustomizeType, long> tempCustomize = new Dictionary<ECustomizeType, long>();
    /// <summary>
    /// Per type, the id to fall back to when a previewed item is left without being bought.
    /// </summary>
    private Dictionary<ECustomizeType, long> tempLastValid = new Dictionary<ECustomizeType, long>();
    #region INITIALIZE
    // STATIC
    private static MainCustomizeWindowV2 _instance = null;
    /// <summary>
    /// Lazily loads the window prefab on first access; Awake also sets _instance when the object
    /// starts.
    /// </summary>
    public static MainCustomizeWindowV2 instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = LoadAndGetPrefab<MainCustomizeWindowV2>();
            }
            return _instance;
        }
    }  

    /// <summary>
    /// Checks _instance first, so asking for visibility never triggers a prefab load.
    /// </summary>
    public static bool Visible
    {
        get { return _instance != null && instance.visible; }
    }
    // AWAKE
    void Awake()
    {
        base.Awake();

        _instance = this;
        // Fields not wired in the inspector are looked up among children by name.
        if (titleLabel == null) titleLabel = FindChildComponent<UILabel>("titleLabel");
        if (moneyParamLabel == null) moneyParamLabel = FindChildComponent<UILabel>("moneyParamLabel");
        if (moneyValueLabel == null) moneyValueLabel = FindChildComponent<UILabel>("moneyValueLabel");

        if (buttonOk == null) buttonOk = FindChildComponent<UIButton>("buttonOk");
        if (buttonBuy == null) buttonBuy = FindChildComponent<UIButton>("buttonBuy");

        if (lockIcon == null) lockIcon = FindChildComponent<UISprite>("lockIcon");
        if (lockLabel == null) lockLabel = FindChildComponent<UILabel>("lockLabel");

        if (priceIcon == null) priceIcon = FindChildComponent<UISprite>("priceIcon");
        if (priceLabel == null) priceLabel = FindChildComponent<UILabel>("priceLabel");

        if (eyeButton == null) eyeButton = FindChildComponent<UIButton>("eyesButton");
        if (headButton == null) headButton = FindChildComponent<UIButton>("headButton");
        if (bodyButton == null) bodyButton = FindChildComponent<UIButton>("bodyButton");
    }
    #endregion
    #region OPEN CLOSE
    public static void ShowWindow()
    {
        instance.Show(null);
        instance.SetLocale();
        instance.SetControls();
        SetMoneyControls();

        // Removing the handler before adding it keeps a single subscription however often the
        // window is shown.
        GamerController.gamer.GamerMoney.OnMoneyChanged -= SetMoneyControls;
        GamerController.gamer.GamerMoney.OnMoneyChanged += SetMoneyControls;
    }

    public static void HideWindow(Action onHide = null)
    {
        if (instance != null)
        {
            // Unsubscribing here stops money changes from updating a hidden window.
            GamerController.gamer.GamerMoney.OnMoneyChanged -= SetMoneyControls;
            instance.Hide(onHide);
        }
    }

    /// <summary>
    /// Static so it can serve as the OnMoneyChanged handler; does nothing when no instance exists.
    /// </summary>
    private static void SetMoneyControls()
    {
        if (_instance != null && instance.moneyValueLabel != null)
        {
            instance.moneyValueLabel.text = Utils.ConvertMoneyToString(GamerController.gamer.GamerMoney.Money);
        }
    }
    #endregion
    #region EVENTS

    #region UI
    protected override void SetLocale()
    {
        this.titleLabel.text = LocaleResources.GetStringByName("main_customize_window_title_label_string");
        this.moneyParamLabel.text = LocaleResources.GetStringByName("main_customize_window_money_param_label_string");
        this.headButtonLabel.text = LocaleResources.GetStringByName("stage_customize_window_head_button_label_string");
        this.eyeButtonLabel.text = LocaleResources.GetStringByName("stage_customize_window_eye_button_label_string");
        this.bodyButtonLabel.text = LocaleResources.GetStringByName("stage_customize_window_body_button_label_string");
    }

    /// <summary>
    /// Resets the preview state from the saved customize, ensures the dummy, then picks the
    /// starting type. With a pending notification whose entity is found, the list jumps to that
    /// entity's type and previews it; otherwise currentMode is shown with the saved ids.
    /// </summary>
    protected override void SetControls()
    {
        SetTempCustomize();
        SetDummy();
        if (GamerController.gamer.GamerCustomize.IsNeedToShowNotify())
        {
            CustomizeEntity entity = GamerController.gamer.GamerCustomize.GetLastNotifyCustomize();
            if (entity != null)
            {
                currentMode = entity.Type;
                // Writing the id into the preview lets SetCustomizeMode, with fromTemp left true,
                // select that entity's row.
                tempCustomize[entity.Type] = entity.Id;
                SetCustomizeMode(currentMode);
            }
            else
            {
                SetCustomizeMode(currentMode, false);
            }
        }
        else
        {
            SetCustomizeMode(currentMode, false);
        }
    }

    private void SetTempCustomize()
    {
        // Clearing first lets Add run on every reopening without a duplicate-key exception; both
        // maps start equal to the saved ids.
        tempCustomize.Clear();
        tempLastValid.Clear();
        foreach (ECustomizeType type in System.Enum.GetValues(typeof(ECustomizeType)))
        {
            long currentItemId = GamerController.gamer.GamerCustomize.GetCurrentItemIdByType(type);
            tempCustomize.Add(type, currentItemId);
            tempLastValid.Add(type, currentItemId);
        }
    }

    private void SetDummy()
    {
        // The dummy is created once; later calls only refresh it.
        if (dummy == null)
        {
            var go = (GameObject)Instantiate(Resources.Load(GUIDummyObject.PATH_TO_PREFAB));
            if (go != null)
            {
                dummy = go.GetComponent<GUIDummyObject>();
                if (dummy != null)
                {
                    dummy.SetGUIDepth(12);
                    // Parented under dummyRoot when set, otherwise under the window, with its
                    // local transform reset.
                    dummy.transform.parent = dummyRoot != null ? dummyRoot.transform : this.transform;
                    dummy.transform.localPosition = Vector3.zero;
                    dummy.transform.localScale = Vector3.one;
                    dummy.transform.localEulerAngles = Vector3.zero;
                }
                else
                {
                    Debug.LogError(string.Format("SetDummy dummy prefab dont contains script = {0}", typeof(GUIDummyObject)));
                    // A prefab without the script is destroyed, leaving dummy null so the next
                    // call tries again.
                    Destroy(go.gameObject);
                }
            }
            else
            {
                Debug.LogError(string.Format("SetDummy dummy gameObject not found in prefabs by path = {0}", GUIDummyObject.PATH_TO_PREFAB));
            }
        }
        if (dummy != null)
        {
            dummy.RefreshItems();
        }
    }

    /// <summary>
    /// Replaces the previewed id for mode and redraws the dummy. Before overwriting, the outgoing
    /// preview becomes the new fallback in tempLastValid if it is bought; an unbought one leaves
    /// the old fallback. Does nothing when mode has no tempCustomize entry.
    /// </summary>
    private void SetSmartCustomize(ECustomizeType mode, long customizeId)
    {
        if (tempCustomize.ContainsKey(mode) == true)
        {
            if (tempLastValid.ContainsKey(mode) == true)
            {               
                long lastValidId = tempCustomize[mode];
                if (GamerController.gamer.GamerCustomize.IsBoughtCustomize(lastValidId))
                {
                    tempLastValid[mode] = lastValidId;
                }
            }
            tempCustomize[mode] = customizeId;
            dummy.UpdateItem(mode, customizeId, GamerController.gamer.GamerCustomize.IsOpenedCustomize(customizeId));
        }
    }

    /// <summary>
    /// Settles the preview of the type being left, then lists nextMode. Example: saved eye id 5,
    /// preview 8. If 8 is bought it stays; if opened and affordable a buy popup decides; if opened
    /// but unaffordable, or not opened, the eye slot reverts to tempLastValid, which is 5 unless a
    /// bought preview replaced it. Pressing the current type's button does nothing.
    /// </summary>
    private void SetSmartCustomizeMode(ECustomizeType nextMode)
    {
        if (currentMode == nextMode) return;

        long currentItemId = GamerController.gamer.GamerCustomize.GetCurrentItemIdByType(currentMode);
        long tempItemId = tempCustomize.ContainsKey(currentMode) ? tempCustomize[currentMode] : ITEM_NONE;

        // An empty slot or the already saved item needs no decision.
        if ((tempItemId == ITEM_NONE) || (tempItemId == currentItemId))
        {
            SetCustomizeMode(nextMode);
        }
        else
        {
            bool isBought = GamerController.gamer.GamerCustomize.IsBoughtCustomize(tempItemId);
            bool isOpened = GamerController.gamer.GamerCustomize.IsOpenedCustomize(tempItemId);
            bool canBuy = GamerController.gamer.GamerCustomize.CanBuyCustomize(tempItemId);
            // Falls back to the saved id when no last-valid entry exists.
            long lastValidId = tempLastValid.ContainsKey(currentMode) ? tempLastValid[currentMode] : currentItemId;

            if (isBought == true)
            {
                SetSmartCustomize(currentMode, tempItemId);
                SetCustomizeMode(nextMode);
            }
            else if (isOpened == true)
            {
                if (canBuy == true)
                {
                    string title = LocaleResources.GetStringByName("common_popup_window_title_buy_customize_string");
                    CustomizeEntity entity = GameDictionaries.GetCustomizeById(tempItemId);
                    // The list switch waits for the popup; each callback finishes it.
                    CommonPopupWindow.ShowWindowBuy(title, entity.GetName(), entity.PriceMoney,
                        (object param) =>
                        {
                            // Affordability is checked again when the confirmation arrives, so
                            // nothing is bought if it no longer holds.
                            if (param is CustomizeEntity && GamerController.gamer.GamerCustomize.CanBuyCustomize(entity))
                            {
                                GamerController.gamer.GamerMoney.DecreaseMoney(entity.PriceMoney);
                                GamerController.gamer.GamerCustomize.BuyCustomizeById(entity);
                                SetSmartCustomize(currentMode, tempItemId);
                                SetCustomizeMode(nextMode);
                            }
                        },
                        entity,
                        (object param) =>
                        {                            
                            // The other callback drops the preview, restoring lastValidId.
                            SetSmartCustomize(currentMode, lastValidId);
                            SetCustomizeMode(nextMode);
                        },
                        null);
                }
                else
                {
                    SetSmartCustomize(currentMode, lastValidId);
                    SetCustomizeMode(nextMode);
                }
            }
            else
            {
                SetSmartCustomize(currentMode, lastValidId);
                SetCustomizeMode(nextMode);
            }
        }        
    }

    /// <summary>
    /// Destroys the previous rows, then builds the empty row first and one row per entity in list
    /// order, stored by id, and returns the itemsByMode field itself. A duplicate entity id would
    /// make Dictionary.Add throw.
    /// </summary>
    private Dictionary<long, GUICustomizeItem> CreateCustomizeItemsByMode(List<CustomizeEntity> customizes)
    {
        itemsByMode.Values.ToList().ForEach(x =>
        {
            Destroy(x.gameObject);
        });

        itemsByMode.Clear();

        // index counts only created rows, so LIGHT and DARK shading keeps alternating when a row
        // fails.
        int index = 0;

        var noneItem = CreateCustomizeItem(index, null);
        if (noneItem != null)
        {
            itemsByMode.Add(ITEM_NONE, noneItem);
            index++;
        }

        foreach (CustomizeEntity entity in customizes)
        {
            var item = CreateCustomizeItem(index, entity);
            if (item != null)
            {
                itemsByMode.Add(entity.Id, item);
                index++;
            }
            else
            {
                Debug.LogError("Failed create GUICustomizeItem for customize id = " + entity.Id);
            }
        }
        return itemsByMode;
    }

    private Vector3 itemsShiftY { get { return new UnityEngine.Vector3(0, MainCustomizeWindowV2.ITEM_SHIFT_Y, 0); } }

    private GUICustomizeItem CreateCustomizeItem(int index, CustomizeEntity entity)
    {
        // Even positions are LIGHT, odd ones DARK.
        GUICustomizeItem.ECustomizeItemType itemType = index % 2 == 0 ? GUICustomizeItem.ECustomizeItemType.LIGHT : GUICustomizeItem.ECustomizeItemType.DARK;
        var item = LoadCustomizeItem();
        if (item != null)
        {
            item.SetupScript(this, itemType, itemScrollView, entity);
        }
        return item;
    }

    private GUICustomizeItem LoadCustomizeItem()
    {
        var go = (GameObject)Instantiate(Resources.Load(GUICustomizeItem.PATH_TO_PREFAB));
        if (go != null)
        {
            var newItem = go.GetComponent<GUICustomizeItem>();
            if (newItem != null)
            {
                newItem.transform.parent = itemsPanel != null ? itemsPanel.transform : this.transform;
                // Rows stack downward from itemsMark in creation order: when the third row loads,
                // Count is 2, so it sits 2 * 100 = 200 units below the mark.
                var itemPosition = itemsMark.transform.localPosition - itemsShiftY * itemsByMode.Count;
                newItem.transform.localPosition = itemPosition;
                newItem.transform.localScale = Vector3.one;
                newItem.transform.localEulerAngles = Vector3.zero;
                return newItem;
            }
            else
            {
                Debug.LogError(string.Format("CreateCustomizeItem prefab dont contains script = {0}", typeof(GUICustomizeItem)));
                Destroy(go.gameObject);
            }
        }
        else
        {
            Debug.LogError(string.Format("SetDummy dummy gameObject not found in prefabs by path = {0}", "Prefabs/Windows/MainCustomizeWindow/GUIDummy"));
        }
        return null;
    }

    /// <summary>
    /// Switches the list to nextMode, rebuilding rows and resetting the scroll before selecting.
    /// </summary>
    private void SetCustomizeMode(ECustomizeType nextMode, bool fromTemp = true)
    {
        currentMode = nextMode;
        customizesByMode = GamerController.gamer.GamerCustomize.GetCustomizesByType(nextMode, GamerCustomize.ECustomizeSort.ALL);
        itemsByMode = CreateCustomizeItemsByMode(customizesByMode);
        itemScrollView.ResetPosition();

        // All three are switched off, then the switch turns on the buttons of the other types, so
        // the current type's button stays off.
        eyeButton.isEnabled = headButton.isEnabled = bodyButton.isEnabled = false;
        switch (nextMode)
        {
            case ECustomizeType.NOSE:
                headButton.isEnabled = eyeButton.isEnabled = true;
                break;
            case ECustomizeType.EYE:
                headButton.isEnabled = bodyButton.isEnabled = true;
                break;
            case ECustomizeType.HEAD:
                eyeButton.isEnabled = bodyButton.isEnabled = true;
                break;
        }
        // fromTemp picks the previewed id; false uses the gamer's saved id. SetTempCustomize adds
        // an entry for every enum value, so the lookup has a key to find.
        long newItemId = fromTemp ? tempCustomize[nextMode] : GamerController.gamer.GamerCustomize.GetCurrentItemIdByType(nextMode);
        // An id with no row in the rebuilt list selects nothing; ITEM_NONE maps to the empty row.
        if (itemsByMode.ContainsKey(newItemId))
        {
            SelectItem(itemsByMode[newItemId]);
        }
        RefreshButtons();
    }

    /// <summary>
    /// Previews the row's item, then raises the callbacks.
    /// </summary>
    public void SelectItem(GUICustomizeItem item)
    {
        if (item == null)
        {
            return;
        }
        instance.ShowCurrentItemInternal(item.Customize);
        if(OnUseItem != null)
        {
            // Empty rows and bought items count as usable; unbought ones are only previewed.
            if(item.Customize == null || GamerController.gamer.GamerCustomize.IsBoughtCustomize(item.Customize))
            {
                OnUseItem(item);
            }
        }
        if (OnSelectItem != null) OnSelectItem(item);
    }

    /// <summary>
    /// A null entity means the empty row.
    /// </summary>
    public void ShowCurrentItemInternal(CustomizeEntity entity)
    {
        if (entity == null)
        {
            SetNone();
            ShowNone();
        }
        else
        {
            SetItem(entity);
            ShowItem(entity);
        }
        RefreshButtons();
    }

    /// <summary>
    /// Clears both the preview and the fallback, so a later revert of this type also lands on the
    /// empty slot.
    /// </summary>
    private void SetNone()
    {
        if (tempCustomize.ContainsKey(currentMode) == true)
        {
            tempCustomize[currentMode] = ITEM_NONE;
        }
        if (tempLastValid.ContainsKey(currentMode) == true)
        {
            tempLastValid[currentMode] = ITEM_NONE;
        }
        if (dummy != null)
        {
            dummy.UpdateNone(currentMode);
        }
        // OK is enabled only if every type's preview passes AllRequirementsDone.
        buttonOk.isEnabled = AllRequirementsDone();
    }

    private void SetItem(CustomizeEntity entity)
    {
        if (entity == null)
        {
            Debug.LogError("SetItem entity is null!");
            return;
        }
        // Unlike SetNone, tempLastValid is left unchanged here.
        if (tempCustomize.ContainsKey(currentMode) == true)
        {
            tempCustomize[currentMode] = entity.Id;
        }
        if (dummy != null)
        {
            dummy.UpdateItem(currentMode, entity.Id, GamerController.gamer.GamerCustomize.IsOpenedCustomize(entity.Id));
        }
        buttonOk.isEnabled = AllRequirementsDone();
    }

    /// <summary>
    /// Counts passing types and compares with the entry count; if one type holds an unbought
    /// preview, the count falls one short and the result is false.
    /// </summary>
    private bool AllRequirementsDone()
    {
        int requirementsCount = 0;
        foreach (var item in tempCustomize)
        {
            long id = item.Value;
            // ITEM_NONE (empty slot) always passes; any other id must be both opened and bought.
            if (id == ITEM_NONE || (GamerController.gamer.GamerCustomize.IsOpenedCustomize(id) && GamerController.gamer.GamerCustomize.IsBoughtCustomize(id)))
            {
                requirementsCount++;
            }
        }
        return requirementsCount == tempCustomize.Count;
    }

    /// <summary>
    /// Sets each type button's notify icon from the gamer's notify flag for that type; the body
    /// icon follows NOSE, matching the body button.
    /// </summary>
    private void RefreshButtons()
    {
        bool showHeadNotify = GamerController.gamer.GamerCustomize.IsNeedToShowNotify(ECustomizeType.HEAD);
        if (headNotifyIcon != null)
        {
            headNotifyIcon.gameObject.SetActive(showHeadNotify);
        }

        bool showEyeNotify = GamerController.gamer.GamerCustomize.IsNeedToShowNotify(ECustomizeType.EYE);
        if (eyeNotifyIcon != null)
        {
            eyeNotifyIcon.gameObject.SetActive(showEyeNotify);
        }

        bool showNoseNotify = GamerController.gamer.GamerCustomize.IsNeedToShowNotify(ECustomizeType.NOSE);
        if (bodyNotifyIcon != null)
        {
            bodyNotifyIcon.gameObject.SetActive(showNoseNotify);
        }
    }

    /// <summary>
    /// Passes the entity to NotifyShownById, then shows one of three layouts: not opened gets the
    /// lock icon and lock text with OK visible; bought gets the plain background; opened but
    /// unbought shows the price, tinted by affordability, and swaps OK for Buy, enabled only when
    /// affordable.
    /// </summary>
    private void ShowItem(CustomizeEntity entity)
    {
        GamerController.gamer.GamerCustomize.NotifyShownById(entity);

        bool isOpened = GamerController.gamer.GamerCustomize.IsOpenedCustomize(entity);
        bool isBought = GamerController.gamer.GamerCustomize.IsBoughtCustomize(entity);
        bool canBuy = GamerController.gamer.GamerCustomize.CanBuyCustomize(entity);

        if (isOpened == false)
        {
            unlockedBackgroundIcon.gameObject.SetActive(false);
            lockedBackgroundIcon.gameObject.SetActive(true);

            lockIcon.gameObject.SetActive(true);
            lockLabel.gameObject.SetActive(true);

            priceIcon.gameObject.SetActive(false);
            priceLabel.gameObject.SetActive(false);

            buttonOk.gameObject.SetActive(true);
            buttonBuy.gameObject.SetActive(false);

            lockLabel.text = LocaleResources.GetStringByName("main_customize_window_lock_label_string");
        }
        else
        {
            if (isBought == true)
            {
                unlockedBackgroundIcon.gameObject.SetActive(true);
                lockedBackgroundIcon.gameObject.SetActive(false);

                lockIcon.gameObject.SetActive(false);
                lockLabel.gameObject.SetActive(false);

                priceIcon.gameObject.SetActive(false);
                priceLabel.gameObject.SetActive(false);

                buttonOk.gameObject.SetActive(true);
                buttonBuy.gameObject.SetActive(false);
            }
            else
            {
                unlockedBackgroundIcon.gameObject.SetActive(false);
                lockedBackgroundIcon.gameObject.SetActive(true);

                lockIcon.gameObject.SetActive(true);
                lockLabel.gameObject.SetActive(false);

                priceLabel.gradientTop = canBuy ? priceAvailableTop : priceUnavailableTop;
                priceLabel.gradientBottom = canBuy ? priceAvailableBottom : priceUnavailableBottom;

                priceIcon.gameObject.SetActive(true);
                priceLabel.gameObject.SetActive(true);

                buttonOk.gameObject.SetActive(false);
                buttonBuy.gameObject.SetActive(true);
                buttonBuy.isEnabled = canBuy;

                priceLabel.text = entity.PriceMoney.ToString();
            }
        }
    }

    /// <summary>
    /// The empty slot uses the same layout as a bought item.
    /// </summary>
    private void ShowNone()
    {
        unlockedBackgroundIcon.gameObject.SetActive(true);
        lockedBackgroundIcon.gameObject.SetActive(false);

        lockIcon.gameObject.SetActive(false);
        lockLabel.gameObject.SetActive(false);

        priceIcon.gameObject.SetActive(false);
        priceLabel.gameObject.SetActive(false);

        buttonOk.gameObject.SetActive(true);
        buttonBuy.gameObject.SetActive(false);
    }

    /// <summary>
    /// Saves every previewed id, then refreshes the in-stage gamer model, then hides.
    /// </summary>
    public void OnPressOkButton()
    {
        SaveGamerCustomize();
        UpdateGamerPrefabIfNeed();
        MainCustomizeWindowV2.HideWindow();
        OnPressButton();
    }

    public void OnPressAchievementButton()
    {
        MainCustomizeWindowV2.HideWindow();
        OnPressButton();
    }

    /// <summary>
    /// Buys the item previewed for the current type. On success money is deducted, the item marked
    /// bought and its row reselected so the panel and OK button refresh. When unaffordable the
    /// window hides and the shortage popup opens after hiding. If no entity matches the id, nothing
    /// is bought.
    /// </summary>
    public void OnPressBuyButton()
    {
        long currentCustomizeId = tempCustomize.ContainsKey(currentMode) ? tempCustomize[currentMode] : ITEM_NONE;
        CustomizeEntity currentCustomizeEntity = GameDictionaries.GetCustomizeById(currentCustomizeId);
        if (currentCustomizeEntity != null)
        {
            if (GamerController.gamer.GamerCustomize.CanBuyCustomize(currentCustomizeEntity))
            {
                GamerController.gamer.GamerMoney.DecreaseMoney(currentCustomizeEntity.PriceMoney);
                GamerController.gamer.GamerCustomize.BuyCustomizeById(currentCustomizeEntity);
                SelectItem(itemsByMode[currentCustomizeEntity.Id]);
            }
            else
            {
                MainCustomizeWindowV2.HideWindow(ShowPopupErrorIfNotEnoughMoney);
            }
        }
        OnPressButton();
    }

    private void ShowPopupErrorIfNotEnoughMoney()
    {
        long currentCustomizeId = tempCustomize.ContainsKey(currentMode) ? tempCustomize[currentMode] : ITEM_NONE;
        CustomizeEntity currenCustomizeEntity = GameDictionaries.GetCustomizeById(currentCustomizeId);
        if (currenCustomizeEntity != null)
        {
            // Absolute difference between price and money, e.g. price 500 with 320 money gives
            // 180.
            int shortageMoney = Math.Abs(currenCustomizeEntity.PriceMoney - GamerController.gamer.GamerMoney.Money);
            string title = LocaleResources.GetStringByName("common_popup_window_title_not_enough_money_string");
            string content = string.Format(LocaleResources.GetStringByName("common_popup_window_description_not_enough_money_string"), shortageMoney, currenCustomizeEntity.GetName());
            // Each callback reopens the window, which rebuilds the preview state from the saved
            // ids.
            CommonPopupWindow.ShowWindowSingle(title, content, (object x) => { ShowWindow(); }, null, (object y) =>
            {
                ShowWindow();
            });
        }
    }

    public void OnPressCloseButton()
    {
        MainCustomizeWindowV2.HideWindow();
        OnPressButtonClose();
    }

    /// <summary>
    /// The body button lists NOSE items.
    /// </summary>
    public void OnPressCustomizeBodyButton()
    {
        SetSmartCustomizeMode(ECustomizeType.NOSE);
        OnPressButtonClose();
    }

    public void OnPressCustomizeHeadButton()
    {
        SetSmartCustomizeMode(ECustomizeType.HEAD);
        OnPressButtonClose();
    }

    public void OnPressCustomizeEyeButton()
    {
        SetSmartCustomizeMode(ECustomizeType.EYE);
        OnPressButtonClose();
    }
    #endregion

    /// <summary>
    /// Writes every type, including ITEM_NONE entries, as the gamer's current item.
    /// </summary>
    private void SaveGamerCustomize()
    {
        foreach (var item in tempCustomize)
        {
            GamerController.gamer.GamerCustomize.SetCurrentItem(item.Key, item.Value);
        }
    }

    /// <summary>
    /// The live gamer model is told to update only during the STAGE global state.
    /// </summary>
    private void UpdateGamerPrefabIfNeed()
    {
        if (GlobalSequenceController.currentState.id == GlobalSequence.GlobalStateIds.STAGE)
        {
            if (GamerController.gamer.GamerScript != null)
            {
                GamerController.gamer.GamerScript.UpdateCustomize();
            }
            else
            {
                Debug.LogError("MainCustomizeWindow.UpdateGamerPrefabIfNeed gamerScript is null!");
            }
        }
    }
    #endregion
}
