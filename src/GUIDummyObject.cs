using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using static GameEntities;

public class GUIDummyObject : CachedBehaviour {
	
	public const string PATH_TO_PREFAB = "Prefabs/Windows/MainCustomizeWindow/GUIDummy";

	#region Objects

	[SerializeField] private UISprite dummyIcon;
	[SerializeField] private UISprite hatIcon;
	[SerializeField] private UISprite faceIcon;
	[SerializeField] private UISprite handIcon;

	#endregion

	#region Fields

	/// <summary>
	/// The depth of the base sprite; cosmetic layers are drawn starting one above it.
	/// </summary>
	private int depth = 100;

	private Dictionary<ECustomizeType, CustomizeEntity> currentItems = new Dictionary<ECustomizeType, CustomizeEntity>();

	#endregion
	
	#region CachedBehaviour's Methods
	
	void Awake()
	{
		if (dummyIcon == null)
		{
			dummyIcon = this.FindChildComponent<UISprite>("dummyIcon");
		}
		
		if (hatIcon== null)
		{
			hatIcon = this.FindChildComponent<UISprite>("hatIcon");
		}
		
		if (faceIcon == null)
		{
			faceIcon = this.FindChildComponent<UISprite>("faceIcon");
		}
		
		if (handIcon == null)
		{
			handIcon = this.FindChildComponent<UISprite>("handIcon");
		}

		// Every enum value is pre-filled with null, so the ContainsKey checks later always pass.
		foreach (ECustomizeType type in System.Enum.GetValues(typeof( ECustomizeType ) ))
		{
			if(!currentItems.ContainsKey(type))
			{
				currentItems.Add(type,null);
			}
		}
	}
	#endregion

	#region Methods

	public void SetGUIDepth(int depth)
	{
		this.depth = depth;
		this.dummyIcon.depth = depth;
	}

	public void SetDummyAlpha(float alpha)
	{
		this.dummyIcon.alpha = alpha;
	}

	/// <summary>
	/// Метод применения кастомайза на скину без сохранения
	/// </summary>
	/// <param name="entity">Entity.</param>
	public void TryItem(CustomizeEntity entity)
	{
		RemoveItems();
		// Everything else is cleared first so only the tried item shows.
		UpdateItem(entity.Type, entity, true);
	}

	/// <summary>
	/// Метод обновоение итемов на скину, применяет нужные и убирает ненужные
	/// </summary>
	public void RefreshItems()
	{
		UpdateItem(ECustomizeType.NOSE, GamerController.gamer.GamerCustomize.GetCurrentItemIdByType(ECustomizeType.NOSE), true);
		UpdateItem(ECustomizeType.EYE, GamerController.gamer.GamerCustomize.GetCurrentItemIdByType(ECustomizeType.EYE), true);
		UpdateItem(ECustomizeType.HEAD, GamerController.gamer.GamerCustomize.GetCurrentItemIdByType(ECustomizeType.HEAD), true);
	}

	/// <summary>
	/// Обновляет/применяет кастомайз на скину
	/// </summary>
	/// <param name="type">тип кастомайза</param>
	/// <param name="entity">сущность кастомайза</param>
	/// <param name="isColored">true - спрайт кастомайза белого цвета, false - чёрного</param>
	public void UpdateItem(ECustomizeType type, CustomizeEntity entity, bool isColored = true)
	{

		UISprite spriteCustomize = GetSpriteByType (type);
			
		if(spriteCustomize == null)
		{
			Debug.LogError( string.Format("UpdateItem sprite is null!") );
			return;
		}
		
		if(entity == null)
		{
			// A null entity clears the sprite but leaves currentItems and depth as they were.
			spriteCustomize.spriteName = string.Empty;
			return;
		}

		spriteCustomize.spriteName = entity.DummySpriteName;

		// Выравниваем спрайт по центру
		spriteCustomize.MakePixelPerfect ();

		spriteCustomize.transform.localPosition = entity.GetDummyPosition ();

		// isColored only picks white or black, e.g. for a silhouette.
		spriteCustomize.color = isColored ? Color.white : Color.black;

		if (currentItems.ContainsKey (type)) 
		{
			currentItems[type] = entity;
		}




		SortByPriority();
	}

	/// <summary>
	/// Метод оставляет скину без выбранного кастомайза определённого типа
	/// </summary>
	public void UpdateNone(ECustomizeType type)
	{
		UpdateItem(type, null);
	}

	/// <summary>
	/// Обновляет/применяет кастомайз на скину
	/// </summary>
	/// <param name="type">тип кастомайза</param>
	/// <param name="id">id кастомайза</param>
	/// <param name="isColored">true - спрайт кастомайза белого цвета, false - чёрного</param>
	public void UpdateItem(ECustomizeType type, long id, bool isColored = true)
	{
		CustomizeEntity entity = GameDictionaries.GetCustomizeById(id);
		UpdateItem(type, entity, isColored);
	}

	/// <summary>
	/// Устанавливает приоритет глубины для кастомайзов
	/// </summary>
	private void SortByPriority()
	{
		int prevDepth = depth + 1;
		// Example: with depth 100 and priorities HEAD 5, NOSE 2, NOSE gets 101 and HEAD 102; types
		// with no item are skipped.
		List<CustomizeEntity> items = currentItems.Values.ToList().FindAll(x => x != null);

		// Lower DummyPriority is drawn lower; subtraction is fine for small priority values.
		items.Sort((x, y) => { return x.DummyPriority - y.DummyPriority; });

		foreach(CustomizeEntity item in items)
		{
			UISprite sprite = GetSpriteByType(item.Type);
			if(sprite != null)
			{
				sprite.depth = prevDepth++;
			}
		}
	}

	/// <summary>
	/// Получает спрайт кастомайза
	/// </summary>
	/// <returns>спрайт кастомайза</returns>
	/// <param name="type">тип кастомайза</param>
	private UISprite GetSpriteByType(ECustomizeType type)
	{
		// The sprite fields don't match the type names: NOSE uses faceIcon and EYE uses handIcon.
		// Any other type returns null, and callers log an error.
		switch(type)
		{
			case ECustomizeType.NOSE: return faceIcon;

			case ECustomizeType.EYE: return handIcon;

			case ECustomizeType.HEAD: return hatIcon;

			default: return null;
		}
	}
	
	/// <summary>
	/// Метод убирает все кастомайзы со скину
	/// </summary>
	public void RemoveItems()
	{
		foreach (ECustomizeType type in System.Enum.GetValues(typeof( ECustomizeType ) ))
		{
			RemoveItem(type);
		}
	}

	/// <summary>
	/// Метод убирает кастомайз данного типа со скину
	/// </summary>
	/// <param name="type">тип кастомайза</param>
	public void RemoveItem(ECustomizeType type)
	{
		UISprite currentSprite = GetSpriteByType (type);
		if(currentSprite != null)
		{
			currentSprite.spriteName = string.Empty;
			if(currentItems.ContainsKey(type))
			{
				currentItems[type] = null;
			}
		}
		else
		{
			Debug.LogError("RemoveItem sprite is null!");
		}


	}
	
	#endregion
}
