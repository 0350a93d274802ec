using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using static GameEntities;

/// <summary>
/// GUI метка с кнопкой перехода уровня на карте.
/// </summary>
public class GUIBaseMapMarkerObject : CachedBehaviour
{
	public const string starAnimationName = "starAnimation";

	#region Objects
	
	protected UIBasicSprite owner;
	protected MapMarkerEntity markerEntity;
	protected StageEntity stageEntity;
	protected bool markerAvailable;

	protected UISprite sprite;
	protected UIButton button;
	public UITexture colored; // цветная картинка метки
	public ParticleSystem coloredParticles;
	public UILabel label;

	public AnimationClip starAnimationClip;
	public UISprite[] imageStars = new UISprite[3];

	public UISprite backgroundBonus;
	public UISprite backgroundCurrent;

	public float rotationSpeed;
	protected bool rotationEnabled;

	#endregion
	
	#region CachedBehaviour's Methods

	/// <summary>
	/// Fields left empty in the inspector are looked up by child name here; a missing child leaves
	/// the field null, and later code checks for that.
	/// </summary>
	protected virtual void Awake() 
	{
		if (sprite == null)
			sprite = GetComponent<UISprite>();
		
		if (button == null)
			button = GetComponent<UIButton>();

		if (label == null)
		{
			var labelTransform = transform.FindChild("Label");

			if (labelTransform != null)
				label = labelTransform.GetComponent<UILabel>();
		}

		if (colored == null)
			colored = this.FindChildComponent<UITexture>("colored");

		if (coloredParticles == null)
			coloredParticles = this.FindChildComponent<ParticleSystem>("starParticles");

		if (backgroundBonus == null)
			backgroundBonus = this.FindChildComponent<UISprite>("BackgroundBonus");

		if (backgroundCurrent == null)
			backgroundCurrent = this.FindChildComponent<UISprite>("BackgroundCurrent");

		// The bonus background gets a random tilt of 0 to 89 degrees; the int overload of
		// Random.Range excludes 90, so markers don't all look alike.
		if (backgroundBonus != null)
		{
			float angle = UnityEngine.Random.Range(0, 90);
			backgroundBonus.transform.eulerAngles = new Vector3(0, 0, angle);
		}
	}
    #endregion

    #region Methods

	/// <summary>
	/// Функция, в которую передается ссылка на родителя и markerEntity
	/// </summary>
	/// <param name="owner">родитель, на панели которого будут создаваться маркеры</param>
	/// <param name="markerEntity">ссылка на маркер</param>
	public virtual void SetScript(UIBasicSprite owner, MapMarkerEntity markerEntity)
	{
		this.owner = owner;
		this.markerEntity = markerEntity;

		// Availability is read once here, so OnPress acts on this snapshot until SetScript runs
		// again.
		markerAvailable = GamerController.gamer.GamerStages.CheckAvailable(markerEntity.StageId);

		var stageEntity = markerEntity.GetStage();

		UpdateMarkerColoredTexture(markerEntity);

		// With no stage the marker is only logged and hidden, and ReInit never runs, so its
		// position and stars stay unset.
		if (null != stageEntity)
		{
			SetStage(stageEntity);
			ReInit();
		}
		else
		{
			Debug.LogError("Can't find StageEntity for MapMarkerEntity with id = " + markerEntity.Id);
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Destroys marker
	/// </summary>
	public void DestroyMarker()
	{
		// The colored texture is moved off to another parent before the marker is destroyed, so it
		// outlives this object.
		if(colored != null) NGUIMain.AttachChild(gameObject, colored.gameObject);
		Destroy(this.gameObject);
	}

	/// <summary>
	/// Включает эффект появления цветной метки. Цветная метка становится видимой.
	/// </summary>
	public void ShowColoredEffect(bool immediately)
	{
		if (colored == null)
		{
			Debug.LogError(string.Format("Can't show colored texture for marker id = {0} because his null", markerEntity.Id));
			return;
		}

		if (immediately)
		{
			colored.alpha = 1f;
		}
		else
		{
			// Stops any fade already running so two coroutines never write alpha at once.
			StopAllCoroutines();
			StartCoroutine (ShowColoredEffectCoroutine(GameDictionaries.GlobalSettings.MapMarkerColoredEffectDuration));
			if(coloredParticles != null) coloredParticles.Play();
		}
	}
	
	/// <summary>
	/// Корутина для эффекта плавного появления метки
	/// </summary>
	/// <param name="duration">
	/// A <see cref="System.Single"/>
	/// </param>
	private IEnumerator ShowColoredEffectCoroutine(float duration)
	{
		// The fade always starts from fully transparent, even if the texture was already showing.
		colored.alpha = 0f;
		
		float timer = 0f;
		float startTime = Time.time;

		// Alpha is timer / duration, so a 2 s duration gives 0.5 after one second; a zero or
		// negative duration skips the loop and jumps to 1.
		while ((timer = Time.time - startTime) < duration)
		{
			yield return null;

			// Вычисляем alpha
			float alpha = timer / duration;
			colored.alpha = alpha;
		}

		// The last frame can end just short of 1, so full opacity is set explicitly.
		colored.alpha = 1f;
	}

	private void UpdateMarkerColoredTexture(MapMarkerEntity markerEntity)
	{
		if (markerEntity == null)
		{
			Debug.LogError("UpdateMarkerColoredTexture markerEntity == null");
			return;
		}

		if (string.IsNullOrEmpty(markerEntity.ColoredTextureName))
		{
			Debug.LogError("UpdateMarkerColoredTexture markerEntity has empty path to colored texture");
			return;
		}
	}
    
    /// <summary>
    /// Меняет картинку метки - текущая/не текущая
    /// </summary>
    /// <param name="value"> true - текущая метка, false - не текущая метка </param>
    public virtual void SetCurrentStage(bool value)
    {
    }
    
    /// <summary>
    /// Меняет картинку метки - последняя доступная\не последняя
    /// </summary>
    public virtual void SetLastAvailableStage(bool value)
    {
    }
    
	/// <summary>
	/// Переинициализирует маркер, когда скрипту передается новый markerEntity 
	/// </summary>
	private void ReInit()
	{
		SetSprites();
		SetStarsAndColoredTexture();
		
		// The position is set before scale and rotation are reset, and it uses owner, so owner
		// must be set before ReInit.
		transform.localPosition = GetPositionOnMap(markerEntity.GetPosition());

		// Сбрасываем angle и scale
		transform.eulerAngles = Vector3.zero;
		transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Получаем позицию маркера, расчитанную для карты. 
	/// </summary>
	/// <returns>Позиция маркера</returns>
	/// <param name="positionOnPhotoshop">Позиция маркера в Photoshop</param>
	Vector3 GetPositionOnMap(Vector3 positionOnPhotoshop)
	{
		if(owner != null)
		{
			float ownerWidth = owner.localSize.x;
			float ownerHeight = owner.localSize.y;
			
			Vector3 position = positionOnPhotoshop;
			// Example: in an owner 1001 wide, x = 600 becomes 600 - 501 = 99, because the centre
			// is rounded up.
			position.x -= Mathf.Ceil(ownerWidth / 2); // приводим x к абсолютной системе координат
			// The y axis is flipped: in an owner 800 high, y = 100 becomes 400 - 100 = 300.
			position.y = Mathf.Ceil(ownerHeight / 2) - position.y; // приводим y к абсолютной системе координат
			
			return position;
		}
		else
		{
			// With no owner, the raw position is used unchanged.
			return (markerEntity != null) ? markerEntity.GetPosition() : Vector3.zero;
		}
	}
	
	/// <summary>
	/// Устанавливает уровень, привязанный к маркеру 
	/// </summary>
	/// <param name="stage"> ссылка на уровень </param>
	public virtual void SetStage(StageEntity stage)
	{
		stageEntity = stage;
	}

	/// <summary>
	/// Функция подгрузки спрайтов для маркера
	/// </summary>
	public virtual void SetSprites()
	{
	}

	/// <summary>
	/// Функция подгружает спрайты звёзд и раскрашивет эффект(флаг) 
	/// </summary>
	public void SetStarsAndColoredTexture()
	{
		// deactivate images start
		for (int i = 0; i < imageStars.Length; ++i)
		{
			if (imageStars[i] != null)
				imageStars[i].gameObject.SetActive(false);
		}

		if (markerEntity != null)
		{
			GamerStages.GamerStageValue stage = GamerController.gamer.GamerStages.GetStageById(markerEntity.StageId);
			
			if (stage != null)
			{
				// activate stars
				for (int i = 0; i < stage.BestStars; ++i)
				{
					// BestStars above the array length is ignored, not thrown.
					if (imageStars.Length > i && imageStars[i] != null)
						imageStars[i].gameObject.SetActive(true);
				}

				if (stage.IsCompleted)
				{
					// The fade plays only once per stage; the shown flag is set and saved right
					// away, so later map loads show the texture at once.
					if (!stage.IsShownCompletedAnimation)
					{
						ShowColoredEffect(false);
						
						stage.SetShown();
						GlobalSettingsController.SaveGamerMaps();
					}
					else
					{
						ShowColoredEffect(true);
					}
				}
			}
		}
	}

    
	public virtual void OnPress()
	{
		// Presses are ignored while the briefing or a popup window is open, so only one briefing
		// opens at a time.
		if (MapBriefingWindow.Visible || CommonPopupWindow.Visible)
		{
			return;
		}

		if (markerAvailable)
		{
			// The stage is fetched again here and not null-checked; SetScript only hides the
			// marker when it is missing.
			var stage = markerEntity.GetStage();
			
			var gamerStageValue = GamerController.gamer.GamerStages.GetStageById(stage.Id);
			var starsCount = gamerStageValue == null ? 0 : gamerStageValue.BestStars;

			MapBriefingWindow.ShowWindow(stage, starsCount, null);

			Debug.Log(string.Format("Trying to load stage {0}-{1}", markerEntity.ChapterId, markerEntity.StageId));
			BaseWindowV4.OnPressButtonClose();
		}
		else
		{
			Debug.Log(string.Format("Can't load stage {0}-{1}. Stage unavailable to gamer", markerEntity.ChapterId, markerEntity.StageId));
		}
	}

	#endregion

	#region Properties

	public int Width
	{
		// Both sizes are 0 when the object has no UISprite.
		get { return sprite != null ? sprite.width : 0; }
	}

	public int Height
	{
		get { return sprite != null ? sprite.height : 0; }
	}

	#endregion
}
