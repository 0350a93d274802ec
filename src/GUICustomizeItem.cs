using UnityEngine;
using static GameEntities;

/// <summary>
/// Класс отвечающий за отображение одного итема в меню кастомизации Light/Dark
/// </summary>
public class GUICustomizeItem : CachedBehaviour 
{
	public static string PATH_TO_PREFAB = "Prefabs/Windows/MainCustomizeWindowV2/GUICustomizeItem";

	//текст для окончательного состояния (выбрал кастомайз)
	private const string SELECTED_TEXT_COLOR = "3ec59a";
	//текст для более нейтрального (доступен для покупки)
	private const string AVAILABLE_TEXT_COLOR = "ffffff";
	//текст для состояния не доступно для покупки
	private const string UNAVAILABLE_TEXT_COLOR = "174233";

	#region Objects
	[SerializeField] private UILabel label; //лэйбл с текстом
	[SerializeField] private UISprite notifyIcon;// иконка-уведомление
	[SerializeField] private UISprite usedIcon;// иконка "надето"
	[SerializeField] private UISprite lockedIcon;// иконка если заблокировал покупку на текущем уровне
	[SerializeField] private UIButton button; //кнопка
	[SerializeField] private UIDragScrollView dragScrollView; //utility-скрипт для перетаскивания скроллвью. Для перетаскивания кнопок с помощью нажатия

	[SerializeField] private ECustomizeItemType itemType; // ТОЛЬКО ДЛЯ ЛАЙТ/ДАРК
	#endregion

	#region Fields
	private MainCustomizeWindowV2 parent = null;
	private bool isSelected; // выбрана вкладка
	private bool isUsed; //надет

	[SerializeField] private Color lightColor; // цвет вкладки при отображении Light
	[SerializeField] private Color darkColor; // цвет вкладки при отображении Dark
	/// <summary>
	/// readonly fields are not serialized by Unity, so these two always stay white whatever the
	/// inspector shows.
	/// </summary>
	[SerializeField] private readonly Color selectedColor = Color.white; // цвет нажатой вкладки
	[SerializeField] private readonly Color usedColor = Color.white; // цвет иконки "надето", если вкладка не выбрана
	[SerializeField] private Color usedSelectedColor; // цвет иконки "надето", если вкладка выбрана (одинаково для лайта и дарка)
	[SerializeField] private Color lightLockedIconColor; // цвет заблокированной иконки для вкладки Light
	[SerializeField] private Color selectedLockedIconColor = Color.white; // цвет заблокированной иконки для выбранной вкладки
	[SerializeField] private Color darkLockedIconColor; // цвет заблокированной иконки  для вкладки Dark
	#endregion

	private CustomizeEntity entity;
	private string localeName;

	#region Enum
	public enum ECustomizeItemType
	{
		LIGHT,
		DARK,
	}
	#endregion

	#region Properties
	public CustomizeEntity Customize
	{
		get
		{
			return entity;
		}
	}
	#endregion

	#region CachedBehaviour's Methods
	void Awake()
	{
		if(label == null)
		{
			label = this.FindChildComponent<UILabel>("label");
		}

		if(notifyIcon == null)
		{
			notifyIcon = this.FindChildComponent<UISprite>("customizeLabelNotifyIcon");
		}

		if(usedIcon == null)
		{
			usedIcon = this.FindChildComponent<UISprite>("customizeLabelUsedIcon");
		}

		if(button == null)
		{
			button = this.FindChildComponent<UIButton>("button");
		}

		if (dragScrollView == null)
		{
			dragScrollView = GetComponent<UIDragScrollView>();
		}
	}

	void OnDestroy()
	{
		if(parent == null) return;

		// The events are unsubscribed so the parent window doesn't call into a destroyed item.
		parent.OnSelectItem -= OnSelectItem;
		parent.OnUseItem -= OnUseItem;
	}

	public void SetupScript(MainCustomizeWindowV2 parent, ECustomizeItemType itemType, UIScrollView scrollView, CustomizeEntity entity) 
	{
		this.parent = parent;
		this.itemType = itemType;
		this.entity = entity;
		// A null entity stands for the "empty" slot and gets a fixed locale key.
		this.localeName = entity != null ? entity.LocaleNameKey : "entity_customize_empty_name_string";

		this.dragScrollView.scrollView = scrollView;

		// Refresh runs before the events are subscribed, so the first draw uses the default state:
		// not selected and not used.
		Refresh();

		// SetupScript subscribes every time it is called, so calling it twice on one item makes
		// each event fire twice for it.
		parent.OnSelectItem += this.OnSelectItem;
		parent.OnUseItem += this.OnUseItem;
	}

	public void OnSelectItem(GUICustomizeItem item)
	{
		// Every item gets each broadcast, so selecting one deselects all the others.
		if(item == this)
		{
			isSelected = true;
			Refresh();
		}
		else
		{
			isSelected = false;
			Refresh();
		}
	}

	public void OnUseItem(GUICustomizeItem item)
	{
		if(item == this)
		{
			isUsed = true;
			Refresh();
		}
		else
		{
			isUsed = false;
			Refresh();
		}
	}

	/// <summary>
	/// Локализует название кастомайза
	/// </summary>
	private void SetLocale()
	{
		string text = LocaleResources.GetStringByName(localeName);
		// Selected wins over bought; the empty entry counts as available.
		if(isSelected)
		{
			label.text = Utils.GetColoredNGUIText(SELECTED_TEXT_COLOR, text);
		}
		else if((entity != null && GamerController.gamer.GamerCustomize.IsBoughtCustomize(entity.Id)) || entity == null)
		{
			label.text = Utils.GetColoredNGUIText(AVAILABLE_TEXT_COLOR, text);
		}
		else
		{
			label.text = Utils.GetColoredNGUIText(UNAVAILABLE_TEXT_COLOR, text);
		}
	}

	/// <summary>
	/// Обновляет все иконки и цвет вкладки
	/// </summary>
	private void Refresh()
	{
		SetLocale();

		notifyIcon.gameObject.SetActive(false);
		usedIcon.gameObject.SetActive(false);
		lockedIcon.gameObject.SetActive(false);

		if(entity != null)
		{
			long id = entity.Id;
			bool isNeedToShowNotify = GamerController.gamer.GamerCustomize.IsNeedToShowNotify(id);
			if(isNeedToShowNotify)
			{
				notifyIcon.gameObject.SetActive(true);
			}
			else if(!GamerController.gamer.GamerCustomize.IsOpenedCustomize(id))
			{
				lockedIcon.gameObject.SetActive(true);
				if(isSelected)
				{
					lockedIcon.color = selectedLockedIconColor;
				}
				else
				{
					lockedIcon.color = itemType == ECustomizeItemType.DARK ? darkLockedIconColor : lightLockedIconColor;
				}
			}
		}

		usedIcon.gameObject.SetActive(isUsed);
		if(isUsed)
		{
			// цвет иконки "надето" тоже меняется при selected
			usedIcon.color = isSelected ? usedSelectedColor : usedColor;
		}

		if(isSelected)
		{
			UpdateButtonColors(selectedColor);
		}
		else
		{
			UpdateButtonColors(itemType == ECustomizeItemType.DARK ? darkColor : lightColor);
		}
	}

	/// <summary>
	/// Обновляет цвет вкладки, что бы не было расхождений при всяческих наведениях и нажатиях
	/// </summary>
	/// <param name="color">цвет вкладки</param>
	private void UpdateButtonColors(Color color)
	{
		// All four button states get one colour, so hover or press never changes the tab's colour.
		button.defaultColor = button.hover = button.disabledColor = button.pressed = color;
	}

	public ECustomizeType Type
	{
		get
		{
			// Throws for the empty entry, whose entity is null.
			return entity.Type;
		}
	}

	/// <summary>
	/// Обработка нажатия кнопки
	/// </summary>
	public void OnPressButton()
	{
		if(parent == null) return;

		parent.SelectItem(this);
	}
	#endregion
}
