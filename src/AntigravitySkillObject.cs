using UnityEngine;

/// <summary>
/// Antigravity labels: a localised name and a countdown that glide toward a fixed screen point
/// every frame.
/// </summary>
public class AntigravitySkillObject : CachedBehaviour
{
	#region Fields

	public const float LERP_SPEED = 50;
	public const float CENTER_PERCENT_WIDTH = 0.5f;
	/// <summary>
	/// Fractions of the screen from the bottom-left. On 1920x1080 the target is (960, 324).
	/// </summary>
	public const float CENTER_PERCENT_HEIGHT = 0.3f;
	
	[SerializeField]
	EasyFontTextMesh nameLabel;

	[SerializeField]
	EasyFontTextMesh durationLabel;

	[SerializeField]
	GameObject centerLabels_GO;

	/// <summary>
	/// The skill script.
	/// </summary>
	AntigravitySkillScript skillScript;

	/// <summary>
	/// Is activated.
	/// </summary>
	bool isActivated = false;

	/// <summary>
	/// The duration.
	/// </summary>
	int duration = -1;

	#endregion

	#region Methods

	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
		if (nameLabel == null)
		{
			// Serialized references win; the child lookup by name is only a fallback.
			nameLabel = this.FindChildComponent<EasyFontTextMesh>("nameLabel");
		}

		if (durationLabel == null)
		{
			durationLabel = this.FindChildComponent<EasyFontTextMesh>("durationLabel");
		}
	}

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	void OnDestroy()
	{
		// The static event holds a reference to this instance. Unsubscribing here stops callbacks
		// into a destroyed object.
		UnsubscribeToEvents();
	}

	/// <summary>
	/// Subscribes to events.
	/// </summary>
	void SubscribeToEvents()
	{
		// Отписываемся, чтобы избежать дублирующих подписок.
		UnsubscribeToEvents();
		
		GlobalSettingsController.OnLanguageChanged += OnLanguageChanged;
	}

	/// <summary>
	/// Unsubscribes to events.
	/// </summary>
	void UnsubscribeToEvents()
	{
		GlobalSettingsController.OnLanguageChanged -= OnLanguageChanged;
	}

	/// <summary>
	/// Handler on OnLanguageChanged event.
	/// </summary>
	void OnLanguageChanged()
	{
		SetLocale();
	}

	/// <summary>
	/// Sets the locale.
	/// </summary>
	void SetLocale()
	{
		nameLabel.Text = LocaleResources.GetStringByName("antigravity_skill_name_label_string");
	}

	/// <summary>
	/// Raises the late update event.
	/// </summary>
	void LateUpdate()
	{
		UpdatePosition();

		UpdateDurationLabel();
	}

	/// <summary>
	/// Setups the script.
	/// </summary>
	/// <param name="skillScript">SkillScript.</param>
	public void SetupScript(AntigravitySkillScript skillScript)
	{
		this.skillScript = skillScript;
		
		SubscribeToEvents();
		
		SetLocale();
		
		UpdateDurationLabel();
		
		if (centerLabels_GO != null)
		{
			// Placed straight on the target at setup, so the first frames do not glide in from the
			// spawn point.
			centerLabels_GO.transform.position = GetActualPosition(CENTER_PERCENT_WIDTH, CENTER_PERCENT_HEIGHT);
		}
	}

	/// <summary>
	/// Activate this instance.
	/// </summary>
	public bool Activate()
	{
		if (!isActivated)
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Deactivate this instance.
	/// </summary>
	public bool Deactivate()
	{
		if (isActivated)
		{
			return false;
		}
		
		return true;
	}

	/// <summary>
	/// Gets the actual position.
	/// </summary>
	/// <returns>The actual position.</returns>
	/// <param name="percentWidth">Percent width.</param>
	/// <param name="percentHeight">Percent height.</param>
	Vector3 GetActualPosition(float percentWidth, float percentHeight)
	{
		Vector3 centerScreenPosition = new Vector3(Screen.width * percentWidth, Screen.height * percentHeight, 0);
		
		Vector3 worldPosition = CameraController.MainCamera.ScreenToWorldPoint(centerScreenPosition);
		
		// The world z is forced to 0, so the labels always sit at z = 0.
		worldPosition.z = 0;
		
		return worldPosition;
	}

	/// <summary>
	/// Updates the position.
	/// </summary>
	void UpdatePosition()
	{
		if (centerLabels_GO != null)
		{
			// Двигаем к середине
			centerLabels_GO.transform.position = Vector3.Lerp(centerLabels_GO.transform.position, GetActualPosition(CENTER_PERCENT_WIDTH, CENTER_PERCENT_HEIGHT), Time.deltaTime * LERP_SPEED);
		}
	}

	/// <summary>
	/// Updates the duration label.
	/// </summary>
	void UpdateDurationLabel()
	{
		if (skillScript == null)
		{
			durationLabel.Text = string.Empty;
			
			return;
		}
		
		// Floored: 3.9 s shows "3". The text is rewritten only when the whole second changes.
		int durationNow = Mathf.FloorToInt(skillScript.Timer);
		
		if (duration != durationNow)
		{
			duration = durationNow;
			
			durationLabel.Text = skillScript != null ? durationNow.ToString() : string.Empty;
		}
	}

	#endregion
}
