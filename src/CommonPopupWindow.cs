/*
 * Single reusable popup that can show one-button, OK/Cancel or purchase layouts, created from its
 * prefab on first access. Each static ShowWindow method clears the stored callbacks, fills the
 * labels, stores the new callbacks with one shared parameter, shows the window and then switches
 * the elements for its layout. The public button handlers play a click sound and start an animated
 * hide, and the chosen callback receives the stored parameter once the hide clip's length has
 * elapsed.
 */
using System;

using UnityEngine;

public class CommonPopupWindow : BaseWindowV4
{
    public enum CommonPopupWindowType
    {
        SINGLE,
        OK_CANCEL,
        BUY
    }

    /// <summary>
    /// Labels left unassigned are looked up in Awake by child name; the three buttons are not
    /// looked up, and SetVisibilityByMode dereferences them.
    /// </summary>
    public UILabel title;
    public UILabel description;
    public UILabel buyItemName;
    public UILabel buyDescription;
    public UILabel buyPrice;
    public UISprite buyIcon;
    
    public UIButton buttonOk;
    public UIButton buttonCancel;
    public UIButton buttonSingle;

    //----------------------------------------------------------------------------------------------
    // callbacks
    //----------------------------------------------------------------------------------------------

    private Action<object> OnButtonOk;
    private Action<object> OnButtonCancel;
    private Action<object> OnButtonSingle;
    private Action<object> OnButtonClose;
    /// <summary>
    /// The one parameter passed to whichever callback fires, whatever the button.
    /// </summary>
    private object OnButtonObject;

    //----------------------------------------------------------------------------------------------
    // MonoBehaviour
    //----------------------------------------------------------------------------------------------

    static CommonPopupWindow _instance = null;

    /// <summary>
    /// Loads the prefab the first time it is read; the loaded window's Awake also assigns
    /// _instance.
    /// </summary>
    public static CommonPopupWindow instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = LoadAndGetPrefab<CommonPopupWindow>();
            }

            return _instance;
        }
    }

    /// <summary>
    /// impossible to remove Singleton now because code never keep the link on target class
    /// </summary>
    public static bool Visible
    {
        get
        {
            // Testing _instance first means reading Visible never loads the prefab.
            return _instance != null && instance.visible;
        }
    }

    /// <summary>
    /// Hides the non-virtual base Awake, so base.Awake is called explicitly to register the window
    /// and set up its animation.
    /// </summary>
    void Awake()
    {
        base.Awake();

        _instance = this;
        
        if (title == null) { title = this.FindChildComponent<UILabel>("title"); }
        if (description == null) { description = this.FindChildComponent<UILabel>("description"); }

        if (buyItemName == null) { buyItemName = this.FindChildComponent<UILabel>("buyItemName"); }
        if (buyDescription == null) { buyDescription = this.FindChildComponent<UILabel>("buyDescription"); }
        if (buyPrice == null) { buyPrice = this.FindChildComponent<UILabel>("buyPrice"); }
        if (buyIcon == null) { buyIcon = this.FindChildComponent<UISprite>("buyIcon"); }
    }

    //----------------------------------------------------------------------------------------------
    // static base methods
    //----------------------------------------------------------------------------------------------

    public static void ShowWindow(string title, string description, Action<object> onPressOk, object param = null, Action<object> onPressCancel = null, Action<object> onPressClose = null)
    {
        // Clearing first keeps callbacks from an earlier popup from firing now; e.g.
        // ShowWindowSingle after ShowWindow leaves OnButtonOk null.
        instance.Clear();
        instance.SetControls(title, description);
        instance.SetActionsOkCancel(onPressOk, param, onPressCancel, onPressClose);

        instance.Show();
        // The layout is applied after Show because Show activates the window's direct children;
        // this switch turns the unused elements back off.
        instance.SetVisibilityByMode(CommonPopupWindowType.OK_CANCEL);
    }

    public static void ShowWindowSingle(string title, string description, Action<object> onPressSingle, object param = null, Action<object> onPressClose = null)
    {
        instance.Clear();
        instance.SetControls(title, description);
        instance.SetActionsSingle(onPressSingle, param, onPressClose);

        instance.Show();
        instance.SetVisibilityByMode(CommonPopupWindowType.SINGLE);
    }

    public static void ShowWindowBuy(string title, string itemName, int price, Action<object> onPressOk, object param = null, Action<object> onPressCancel = null, Action<object> onPressClose = null)
    {
        instance.Clear();
        // The price is shown as a plain integer string, and the buy description is fetched from
        // the locale resources each time.
        instance.SetControls(title, itemName, price);
        instance.SetActionsOkCancel(onPressOk, param, onPressCancel, onPressClose);
        
        instance.Show();
        instance.SetVisibilityByMode(CommonPopupWindowType.BUY);
    }

    /// <summary>
    /// The callback runs after the hide clip's length; if a hide is already in progress, Hide
    /// ignores the call and the callback is dropped.
    /// </summary>
    public static void HideWindow(Action onHideAction = null)
    {
        instance.Hide(onHideAction);
    }

    /// <summary>
    /// Here the callback runs first and synchronously, and the window then disappears without
    /// animation.
    /// </summary>
    public static void HideWindowNow(Action onHideAction = null)
    {
        if (onHideAction != null)
        {
            onHideAction();
        }

        instance.HideNow();
    }

    // control methods
    private void SetVisibilityByMode(CommonPopupWindowType type)
    {
        // Each layout shows its own button set; OK_CANCEL and BUY share the buttons and differ
        // only in whether the plain description or the purchase elements are shown.
        switch (type)
        {
            case CommonPopupWindowType.SINGLE:
                buttonSingle.gameObject.SetActive(true);
                buttonOk.gameObject.SetActive(false);
                buttonCancel.gameObject.SetActive(false);

                description.gameObject.SetActive(true);
                buyItemName.gameObject.SetActive(false);
                buyDescription.gameObject.SetActive(false);
                buyPrice.gameObject.SetActive(false);
                buyIcon.gameObject.SetActive(false);
                break;

            case CommonPopupWindowType.OK_CANCEL:
                buttonSingle.gameObject.SetActive(false);
                buttonOk.gameObject.SetActive(true);
                buttonCancel.gameObject.SetActive(true);

                description.gameObject.SetActive(true);
                buyItemName.gameObject.SetActive(false);
                buyDescription.gameObject.SetActive(false);
                buyPrice.gameObject.SetActive(false);
                buyIcon.gameObject.SetActive(false);
                break;

            case CommonPopupWindowType.BUY:
                buttonSingle.gameObject.SetActive(false);
                buttonOk.gameObject.SetActive(true);
                buttonCancel.gameObject.SetActive(true);

                description.gameObject.SetActive(false);
                buyItemName.gameObject.SetActive(true);
                buyDescription.gameObject.SetActive(true);
                buyPrice.gameObject.SetActive(true);
                buyIcon.gameObject.SetActive(true);
                break;
        }
    }

    // base methods
    protected override void SetLocale()
    {
    }

    protected override void SetControls()
    {
    }

    /// <summary>
    /// Overloads separate from the parameterless abstract SetControls, which is left empty here.
    /// </summary>
    private void SetControls(string title, string description)
    {
        this.title.text = title;
        this.description.text = description;
    }

    private void SetControls(string title, string itemName, int price)
    {
        this.title.text = title;
        this.buyItemName.text = itemName;
        this.buyDescription.text = LocaleResources.GetStringByName("common_popup_window_description_buy_customize_string");
        this.buyPrice.text = price.ToString();
    }

    /// <summary>
    /// OnButtonSingle is left as Clear set it, so the single button does nothing in these layouts.
    /// </summary>
    private void SetActionsOkCancel(Action<object> onPressOk, object param = null, Action<object> onPressCancel = null, Action<object> onPressClose = null)
    {
        OnButtonOk = onPressOk;
        OnButtonCancel = onPressCancel;
        OnButtonClose = onPressClose;
        OnButtonObject = param;
    }

    private void SetActionsSingle(Action<object> onPressSingle, object param = null, Action<object> onPressClose = null)
    {
        OnButtonSingle = onPressSingle;
        OnButtonObject = param;
        OnButtonClose = onPressClose;
    }

    private void Clear()
    {
        OnButtonSingle = null;
        OnButtonOk = null;
        OnButtonCancel = null;
        OnButtonClose = null;
        OnButtonObject = null;
    }

    //----------------------------------------------------------------------------------------------
    // on press button base methods
    //----------------------------------------------------------------------------------------------

    public void OnPressCancelButton()
    {
        // The sound plays at once, while the cancel callback waits for the hide animation to
        // finish.
        OnPressButton();
        HideWindow(OnCancel);
    }

    private void OnCancel()
    {
        // Every handler passes the same stored parameter, so callers tell buttons apart only by
        // which callback they supplied.
        if (OnButtonCancel != null)
        {
            OnButtonCancel(OnButtonObject);
        }
    }

    public void OnPressSingleButton()
    {
        OnPressButton();
        HideWindow(OnSingle);
    }

    private void OnSingle()
    {
        if (OnButtonSingle != null)
        {
            OnButtonSingle(OnButtonObject);
        }
    }

    public void OnPressOkButton()
    {
        OnPressButton();
        HideWindow(OnOk);
    }

    private void OnOk()
    {
        if (OnButtonOk != null)
        {
            OnButtonOk(OnButtonObject);
        }
    }

    public void OnPressCloseButton()
    {
        OnPressButton();
        HideWindow(OnClose);
    }

    private void OnClose()
    {
        if (OnButtonClose != null)
        {
            OnButtonClose(OnButtonObject);
        }
    }
}
