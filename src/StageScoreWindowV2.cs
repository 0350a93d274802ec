using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static GameEntities;
using GlobalSequence;


/// <summary>
/// Окно очков уровня.
/// </summary>
public class StageScoreWindowV2 : BaseWindowV4 {
	#region "Serialize fields"
	
	/// <summary>
	/// Графика, отображающая левый верхний тултип.
	/// </summary>
	[SerializeField]
	private Transform topLeftTooltipMark;

	/// <summary>
	/// Графика, отображающая правый верхний тултип.
	/// </summary>
	[SerializeField]
	private Transform topRightTooltipMark;

	/// <summary>
	/// Графика, отображающая большой тултип.
	/// </summary>
	[SerializeField]
	private Transform largeTooltipMark;
	
	/// <summary>
	/// Слайдер управления лайтбоксом для наблюдения.
	/// </summary>
	[SerializeField]
	private UISlider rightSlider;
	
	/// <summary>
	/// Надпись очков уровня.
	/// </summary>
	[SerializeField]
	private UILabel bottomLabelScore;
	
	/// <summary>
	/// Надпись попыток прохождения уровня.
	/// </summary>
	[SerializeField]
	private UILabel leftAttemptsLabel;
	
	/// <summary>
	/// Иконка "нового".
	/// </summary>
	[SerializeField]
	private UISprite customizeNotifyIcon;

	/// <summary>
	/// Прогресс бар сбора звездочек.
	/// </summary>
	[SerializeField]
	private UISprite starsProgressBar;

	/// <summary>
	/// Анимация получения первой звезды.
	/// </summary>
	[SerializeField]
	private Animation stars1;
	
	/// <summary>
	/// Анимация получения второй звезды.
	/// </summary>
	[SerializeField]
	private Animation stars2;
	
	/// <summary>
	/// Анимация получения третьей звезды.
	/// </summary>
	[SerializeField]
	private Animation stars3;
	
	/// <summary>
	/// Анимация лучей вокрут награды за третий танец.
	/// </summary>
	[SerializeField]
	private UISprite stars3rays;

	/// <summary>
	/// Иконка "текущей" игрушки. Отображается под прогресс баром сбора игрушек.
	/// </summary>
	[SerializeField]
	private UISprite toySprite;
	
	[SerializeField]
	// Прогресс бар сбора игрушек.
	private UISprite toyProgressBar;
	
	/// <summary>
	/// Собранная шкала прогресса сбора игрушек.
	/// </summary>
	[SerializeField]
	private UISprite toyProgressDone;

	/// <summary>
	/// Фоновая шкала прогресса сбора игрушек.
	/// </summary>
	[SerializeField]
	private UISprite toyProgressBackground;

	/// <summary>
	/// Красный фоновый круг "алерта" в прогресс баре сбора игрушек. Показывается только когда шкала сбора игрушек полная.
	/// </summary>
	[SerializeField]
	private UISprite toyProgressAlert;

	/// <summary>
	/// Лучи концентрированного света вокруг получаемой игрушки в конце уровня.
	/// </summary>
	[SerializeField]
	private UISprite toyRays;

	/// <summary>
	/// Стрелка гироскопа на верхнем интерфейсе уровня.
	/// </summary>
	[SerializeField]
	private UISprite gyroArrowSprite;

	/// <summary>
	/// Анимация появления убиваемой партикловой звездочки 1 типа.
	/// </summary>
	[SerializeField]
	private Animation animationStar1;
	
	/// <summary>
	/// Анимация появления убиваемой партикловой звездочки 2 типа.
	/// </summary>
	[SerializeField]
	private Animation animationStar2;
	
	/// <summary>
	/// Анимация появления убиваемой партикловой звездочки 3 типа.
	/// </summary>
	[SerializeField]
	private Animation animationStar3;

	/// <summary>
	/// Анимация появления убиваемой партикловой игрушки.
	/// </summary>
	[SerializeField]
	private Animation animationToy;

	/// <summary>
	/// Скорость вращения лучей после получения награды за 3 танец и лучей в окне менюшки об игрушке.
	/// </summary>
	[SerializeField]
	private float RaysRotationSpeed;

	/// <summary>
	/// Анимация открытия и закрытия верхней левой панели.
	/// </summary>
	[SerializeField]
	private Animation topLeftPanelAnimation;
	/// <summary>
	/// Анимация открытия и закрытия верхней правой панели.
	/// </summary>
	[SerializeField]
	private Animation topRightPanelAnimation;
	#endregion

	/// <summary>
	/// Cached singleton. It is filled either lazily by the instance getter or by Awake when the
	/// prefab is instantiated by other means.
	/// </summary>
	private static StageScoreWindowV2 _instance = null;
	/// <summary>
	/// Доступ к окну StageScoreWindow.
	/// </summary>
	public static StageScoreWindowV2 instance {
		get {
			// The first access loads the window prefab. Any static call below can therefore create
			// the window as a side effect.
			if (_instance == null) {
				_instance = LoadAndGetPrefab<StageScoreWindowV2>();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Активация окна StageScoreWindow.
	/// </summary>
	public static void Activate() {
		// Activate hides the window and warms the tooltip pool before the stage starts, so the
		// first tooltip does not pay for loading its prefab.
		instance.Hide();
		instance.PreloadTooltips();
	}
	
	private void Awake() {
		base.Awake();

		// Awake overwrites the cache, so the most recently awoken copy becomes the one every
		// static call talks to.
		_instance = this;
		
		// These fallbacks look children up by name when the serialized reference was left empty.
		// Renaming those children in the prefab breaks the fallback.
		if (toySprite == null) {
			toySprite = FindChildComponent<UISprite>("leftToySprite");
		}
		
		if (leftAttemptsLabel == null) {
			leftAttemptsLabel = FindChildComponent<UILabel>("leftLabelLives");
		}

		if (bottomLabelScore == null) {
			bottomLabelScore = FindChildComponent<UILabel>("bottomLabelScore");
		}
	}

	/// <summary>
	/// Показано ли окно плашки очков на экране?
	/// </summary>
	public static bool Visible {
		get {
			// This checks the backing field first, so asking for visibility never loads the prefab
			// just to answer false.
			return  (_instance != null) && (instance.visible);
		}
	}
	
	/// <summary>
	/// Добавление выбранного элемента в иерархию UI объектов окна StageScoreWindow.
	/// В случае, если действия с объектом производятся в момент подготовки уровня,
	/// объект не переносится в иерархию активного окна StageScoreWindow,
	/// а сохраняется в иерархии UI Camera в качестве основного окна StageScoreWindow.
	/// Ссылка на объект запоминается для последующего переноса в StageScoreWindow.
	/// </summary>
	/// <param name='widget'> Виджет, который надо добавить в иерархию окна </param>
	public static void AttachChild(UIWidget widget) {
		instance.AttachWidget(widget, Vector3.zero, Vector3.zero, Vector3.one);
	}
	
	/// <summary>
	/// Добавление выбранного элемента в иерархию UI объектов окна StageScoreWindow.
	/// В случае, если действия с объектом производятся в момент подготовки уровня,
	/// объект не переносится в иерархию активного окна StageScoreWindow,
	/// а сохраняется в иерархии UI Camera в качестве основного окна StageScoreWindow.
	/// Ссылка на объект запоминается для последующего переноса в StageScoreWindow.
	/// </summary>
	/// <param name='widget'> Виджет, который надо добавить в иерархию окна </param>
	/// <param name='pos'> Позиция, которую надо установить у виджета относительно окна </param>
	/// <param name='rot'> Ориентация, которую надо установить у виджета относительно окна </param>
	/// <param name="scale"> Масштаб, который надо установить у виджета относительно окна </param>
	public static void AttachChild(UIWidget widget, Vector3 pos, Vector3 rot, Vector3 scale) {
		instance.AttachWidget(widget, pos, rot, scale);
	}

	private void Start() {
		SubscribeToEvents();
	}
	
	private void Update() {
		base.Update();
		
		UpdateScoreInternal();
		UpdateGyroInternal();
			
		if (Application.isEditor) {
			if (Input.GetKeyDown(KeyCode.S)) {
				// This editor-only hotkey toggles the top panels. The coroutine is started by name
				// so StopCoroutine with the same string can cancel it; a coroutine started from an
				// IEnumerator would not be stopped that way.
				StopCoroutine("AnimateTopPanelsCoroutine");
				topPanelsShownByKey = !topPanelsShownByKey;
				StartCoroutine("AnimateTopPanelsCoroutine", topPanelsShownByKey);
			}
		}
	}
	
	/// <summary>
	/// Обновление вращения лучей вокруг награды за третью звезду.
	/// </summary>
	private void FixedUpdate() {
		// The rays are rotated here so the angle per step is fixedDeltaTime times
		// RaysRotationSpeed, independent of render frame rate.
		FixedUpdateRaysInternal();
	}
	
	private void OnDestroy() {
		UnsubscribeToEvents();
	}
	
	private void SubscribeToEvents() {
		// Unsubscribing first keeps a repeated Start from registering OnStageRetry twice.
		UnsubscribeToEvents();

		StageController.OnStageRetry += OnStageRetry; 
	}
	
	private void UnsubscribeToEvents() {
		StageController.OnStageRetry -= OnStageRetry;
	}

	private bool topPanelsShownByKey = false;

	private bool isNeedToShowToysPanel = false; // Нужно ли показывать панель игрушек
	
	/// <summary>
	/// Показать окно, обновить данные и состояние.
	/// </summary>
	public static void ShowWindow() {
		// SetVisibility comes first because UpdateScoreInternal only writes labels while the
		// window is visible.
		instance.SetVisibility(true);
		instance.ResetScore();
		instance.ResetStars();
		instance.SetLocale();
		instance.SetControls();
		SetNotifyControls();
		instance.UpdateScoreInternal();
		
		// Removing before adding keeps exactly one subscription even when ShowWindow is called
		// several times without HideWindow.
		GamerController.gamer.GamerCustomize.OnNotifyChanged -= SetNotifyControls;
		GamerController.gamer.GamerCustomize.OnNotifyChanged += SetNotifyControls;
	}

	/// <summary>
	/// Скрыть окно.
	/// </summary>
	public static void HideWindow() {
		instance.HideNow();

		GamerController.gamer.GamerCustomize.OnNotifyChanged -= SetNotifyControls;
	}
	
	/// <summary>
	/// Применить настройки управелния к окну.
	/// </summary>
	protected override void SetControls() {
		// The toy panel is shown only when the gamer owns at least one toy. With an empty list the
		// right panel stays inactive.
		isNeedToShowToysPanel = (GamerController.gamer.GamerParameters.Toys.Count != 0) ? true : false;

		topRightPanelAnimation.gameObject.SetActive(isNeedToShowToysPanel);
	}

	/// <summary>
	/// Перевести все текстовые константы окна.
	/// </summary>
	protected override void SetLocale() {
	}
	
	/// <summary>
	/// Установить состояние "новинка".
	/// </summary>
	private static void SetNotifyControls() {
		// Both checks are needed because this handler can fire from the customize model while the
		// window or its icon is not present.
		if((_instance != null) && (instance.customizeNotifyIcon != null)) {
			instance.customizeNotifyIcon.gameObject.SetActive(GamerController.gamer.GamerCustomize.IsNeedToShowNotify());
		}
	}

	#region "Tooltips"
	/// <summary>
	/// Конвертация позиции с сцены в позицию на экране.
	/// </summary>
	/// <returns>
	/// Позиция на экране, клеящаяся к заданной точке.
	/// </returns>
	/// <param name='positionOnStage'>
	/// Позиция на сцене в мировых координатах.
	/// </param>
	public static Vector3 ConvertPositionToGUI(Vector3 positionOnStage) {
		// Преобразуем точку на уровне в экранные координаты с учётом камеры уровня
		var posScreen = CameraController.MainCamera.WorldToScreenPoint(positionOnStage);
		// Преобразуем точку в точку в 3D-пространстве окружающее UI-камеру 
		var posWorld = CameraController.UICamera.ScreenToWorldPoint(posScreen);
		// Преобразуем точку в координаты камеры. Таким образом получается точка для камеры UI так, чтобы она оказалась спроецированной на эту же точку в наблюдаемом пространстве
		return CameraController.UICamera.transform.InverseTransformPoint(posWorld);
	}
	
	/// <summary>
	/// "Показать следующую" подсказку из стека.
	/// </summary>
	private void TryShowTooltipFromStack() {
		// Clearing both fields before dequeuing lets AddTooltipToStack show the next one
		// immediately if the queue is empty.
		tooltipCurrent = null; // текущей больше не будет
		tooltipShown = false;
		if (tooltipsInStack.Count == 0) {
			return;
		}
		// The list is consumed from the front, so queued tooltips appear in the order they were
		// added.
		var tooltip = tooltipsInStack.First();
		// ShowTooltipInternal sets tooltipShown again only when the tooltip really starts. If the
		// prefab has no matching script, nothing is shown and the rest of the queue waits until
		// the next AddTooltipToStack.
		ShowTooltipInternal(tooltip, TryShowTooltipFromStack);
		tooltipsInStack.RemoveAt(0);
	}

	/// <summary>
	/// Добавление тултипа в стэк.
	/// </summary>
	/// <param name='tooltip'>
	/// Тултип.
	/// </param>
	private void AddTooltipToStack(StageTooltip tooltip) {
		// While a queued tooltip is on screen, new ones wait. Otherwise the tooltip is shown at
		// once and chains to the queue when it is destroyed.
		if (tooltipShown) {
			tooltipsInStack.Add(tooltip);
		} else { 
			ShowTooltipInternal(tooltip, TryShowTooltipFromStack);
		}
	}
	
	/// <summary>
	/// Загрузака префабов тултипов в пуллинг.
	/// </summary>
	private void PreloadTooltips() {
		foreach (var entity in GameDictionaries.tooltips.Values) {
			// Each tooltip prefab is instantiated and returned to the pool right away, so later
			// GetInstance calls reuse an existing object.
			PoolController.GetInstanceAndReleaseNow(AssetController.Load(entity.PrefabName));
		}
	}
	
	/// <summary>
	/// Показать "внутренний" тултип.
	/// </summary>
	/// <param name='tooltip'>
	/// Показываемый тултип.
	/// </param>
	/// <param name="callback">Обратный вызов после показа и скрытия тултипа</param>
	private void ShowTooltipInternal(StageTooltip tooltip, System.Action callback) {
		// Each branch releases the pooled object back if the prefab lacks the script for its type,
		// so a mismatched prefab does not leak an active instance.
		var tooltipObj = PoolController.GetInstance(AssetController.Load(tooltip.prefabName));
		if (tooltipObj != null) {
			switch (tooltip.type) {
			case StageTooltip.StageTooltipType.COMMON: {
					var tooltipScript = tooltipObj.GetComponent<GUITooltipObject>();
					if (tooltipScript != null) {
						tooltipCurrent = tooltipScript;
						// Z is zeroed so the tooltip stays in the UI plane whatever depth the
						// caller computed. The caller's StageTooltip object is modified as well.
						tooltip.position.z = 0; // обнуляем Z координату
						tooltipScript.SetupScript(instance.transform, tooltip.message, tooltip.position);
						tooltipScript.Activate();

						// Without a callback, the tooltip is shown outside the queue. tooltipShown
						// is left untouched so it neither blocks nor advances queued tooltips.
						if (callback != null) {
							tooltipShown = true;
							tooltipScript.OnDestroyTooltip += callback;
						}
					}	
					else {
						PoolController.Release(tooltipObj);
					}
					break;
				}
				
			case StageTooltip.StageTooltipType.IMAGE: {
					var tooltipScript = tooltipObj.GetComponent<GUITooltipImageObject>();
					if (tooltipScript != null) {
						tooltipCurrent = tooltipScript;
						tooltip.position.z = 0; // обнуляем Z координату
						tooltipScript.SetupScript(instance.transform, tooltip.message, tooltip.position, tooltip.imageName);
						tooltipScript.Activate();

						if (callback != null) {
							tooltipShown = true;
							tooltipScript.OnDestroyTooltip += callback;
						}
					}	
					else {
						PoolController.Release(tooltipObj);
					}
					break;
				}

			case StageTooltip.StageTooltipType.TWO_LINES: {
					var tooltipScript = tooltipObj.GetComponent<GUITooltipTwoLinesObject>();
					if (tooltipScript != null) {
						tooltipCurrent = tooltipScript;
						tooltip.position.z = 0; // обнуляем Z координату
						tooltipScript.SetupScript(instance.transform, tooltip.message, tooltip.message2, tooltip.position);
						tooltipScript.Activate();

						if (callback != null) {
							tooltipShown = true;
							tooltipScript.OnDestroyTooltip += callback;
						}
					}	
					else {
						PoolController.Release(tooltipObj);
					}
					break;
				}
			}
		}
	}
	
	private List<StageTooltip> tooltipsInStack = new List<StageTooltip>();

	private GUITooltipObject tooltipCurrent = null;
	private bool tooltipShown = false; // была ли показана подсказка

	/// <summary>
	/// Показать тултип.
	/// </summary>
	/// 
	/// <param name='tooltip'>
	/// Показываемый тултип.
	/// </param>
	/// 
	/// <param name='addToStack'>
	/// Если true, то наш тултип будет добавлен в стэк тултипов для последующего показа
	/// </param>
	public static void ShowTooltip(StageTooltip tooltip, bool addToStack) {
		// Null or invalid tooltips are dropped silently. They are not queued.
		if (tooltip != null) {
			if (tooltip.IsValid) {
				if (addToStack) {
					instance.AddTooltipToStack(tooltip);
				} else {
					instance.ShowTooltipInternal(tooltip, null);
				}
			}
		}
	}
	
	/// <summary>
	/// Удалить текущий тултип.
	/// </summary>
	public static void RemoveTooltips() {
		// The queue is cleared before the current tooltip is destroyed. Its OnDestroyTooltip
		// callback then finds an empty queue and stops the chain.
		if (instance.tooltipsInStack.Count > 0) {
			instance.tooltipsInStack.Clear();
		}
		if (instance.tooltipCurrent != null) {
			instance.tooltipCurrent.DestroyTooltip();
		}
	}
	
	/// <summary>
	/// Левая верхняя позиция тултипа, относительно выбранного объекта
	/// </summary>
	public static Vector3 TopLeftTooltipPosition {
		get {
			// A missing mark gives Vector3.zero, which is the window origin, instead of throwing.
			return ((instance.topLeftTooltipMark != null) ? instance.topLeftTooltipMark.localPosition : Vector3.zero);
		}
	}
	
	/// <summary>
	/// Правая верхняя позиция тултипа, относительно выбранного объекта
	/// </summary>
	public static Vector3 TopRightTooltipPosition {
		get {
			return ((instance.topRightTooltipMark != null) ? instance.topRightTooltipMark.localPosition : Vector3.zero);
		}
	}
	
	/// <summary>
	/// Позиция большого тултипа, относительно выбранного объекта
	/// </summary>
	public static Vector3 LargeTooltipPosition {
		get {
			return ((instance.largeTooltipMark != null) ? instance.largeTooltipMark.localPosition : Vector3.zero);
		}
	}
	#endregion
	
	#region "Handle Button Events"
	/// <summary>
	/// Нажатие кнопки "Пауза".
	/// </summary>
	public void OnPressPauseButton() {
		// Pause is ignored while the result or dialogue window is open, so pause cannot be stacked
		// over them.
		if (!StageResultWindow.Visible && !StageDialogueWindow.Visible) {
			StagePauseWindow.ShowWindow();
			OnPressButtonClose();
		}
	}
	
	/// <summary>
	/// Нажатие кнопки "Рестарт".
	/// </summary>
	public void OnPressRetryButton() {
		// Retry is blocked during camera preview mode.
		if (!CameraController.IsPreviewMode) {			
			StageGUIController.ShowPopupWindow_RetryStage();
			OnPressButtonClose();
		}
	}

	/// <summary>
	/// Обработка события "рестарта уровня". Сброс очков уровня и прогресса в начальное значение.
	/// </summary>
	private void OnStageRetry() {
		ResetScore();
		ResetStars();
		RemoveTooltips();
	}
	
	#endregion
	
	#region "Upper stage progresses"
	/// <summary>
	/// Сброс набранных "звездочек". Их анимация останавливается, все звездочки скрываются.
	/// </summary>
	private void ResetStars() {
		// Stopping by name cancels every running star coroutine started with this string, so a
		// pending star cannot reappear after the reset.
		StopCoroutine("AnimateStarCoroutine");
		
		if(animationStar1 != null) {
			animationStar1.gameObject.SetActive(false);
		}
		
		if(animationStar2 != null) {
			animationStar2.gameObject.SetActive(false);
		}
		
		if(animationStar3 != null) {
			animationStar3.gameObject.SetActive(false);
		}
		
		if(stars1 != null) {
			stars1.gameObject.SetActive(false);
		}
		
		if(stars2 != null) {
			stars2.gameObject.SetActive(false);
		}
		
		if(stars3 != null) {
			stars3.gameObject.SetActive(false);
		}
		
		if(stars3rays != null) {
			stars3rays.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Сброс набранных очков собранные "игрушек или счётчика" в начальное состояние.
	/// </summary>
	private void ResetScore() {
		// Any running bar animation is stopped first. Otherwise it would write a fill amount after
		// the bars were zeroed.
		StopCoroutine("AnimateToyProgressCoroutine");
		StopCoroutine("AnimateToyCoroutine");
		StopCoroutine("AnimateYummiesCoroutine");
		
		starsProgressBar.fillAmount = 0;
		toyProgressBar.fillAmount = 0;

		toyProgressDone.gameObject.SetActive(false);
		toyProgressBackground.gameObject.SetActive(false);
		toyProgressAlert.gameObject.SetActive(false);
		toyRays.gameObject.SetActive(false);
		toySprite.gameObject.SetActive(false);
		animationToy.gameObject.SetActive(false);
	}

	/// <summary>
	/// Обновление информации о прогрессе уровня.
	/// Сбор звездочек обновляется здесь.
	/// Игрушки - в StartAnimateToy.
	/// </summary>
	/// <param name='progress'> Текущий прогресс уровня по сбору очков (счётчик дыма) </param>
	public static void UpdateYummies(float progress) {
		instance.StartAnimateYummies(progress);
	}
	
	/// <summary>
	/// Обновление информации о прогрессе уровня.
	/// Сбор игрушек обновляется здесь.
	/// Сбор звездочек - в StartAnimateYummies.
	/// </summary>
	/// <param name='toy'> Получаемая игрушка на уровне </param>
	/// <param name='progress'> Текущий прогресс уровня по сбору игрушек </param>
	public static void UpdateLastToy(UsableObjectEntity toy, float progress) {
		if(toy != null) {
			instance.toySprite.gameObject.SetActive(true);
			instance.toySprite.spriteName = toy.SpriteName;
			instance.StartAnimateToy(progress);
		}
	}

	/// <summary>
	/// Обновить счёт уровня.
	/// </summary>
	public void UpdateScoreInternal() {
		// This runs every frame from Update. The displayed score counts up by 50 per frame until
		// it reaches the real score. For example, with a real score of 120 the label shows 50,
		// then 100, then 120.
		if (instance.visible) {
			var gameParams = GamerController.gamer.GamerParameters;
			var targetScore = (int)gameParams.Score;
			if (currentScore < targetScore) {
				currentScore = Mathf.Min(currentScore + 50, targetScore);
				bottomLabelScore.text = string.Format(LocaleResources.GetStringByName("stage_score_window_score_string"), currentScore);
			} else {
				// A score that drops, for example after a retry, is shown immediately, with no
				// count-down.
				currentScore = targetScore;
				bottomLabelScore.text = string.Format(LocaleResources.GetStringByName("stage_score_window_score_string"), targetScore);
			}
			// Negative attempt counts are shown as 0.
			leftAttemptsLabel.text = string.Format(LocaleResources.GetStringByName("stage_score_window_left_label_lives_string"), Mathf.Max(0, (int)gameParams.AttemptsLeft));
		}
	}

	/// <summary>
	/// Сброс всех прогрессов на уровне (сбор счетчика, сбор игрушек) в начальное состояние.
	/// Сброс подсказок.
	/// </summary>
	public static void ResetProgress() {
		instance.ResetScore();
		instance.ResetStars();
		RemoveTooltips();
	}
	
	private int currentScore = 0;
	#endregion

	#region "Animation"
	/// <summary>
	/// Запуск анимации шкалы прогресса получения игрушек. 
	/// Анимирует лучи и сам прогресс.
	/// </summary>
	/// <param name='target'> Итоговый прогресс получения игрушек </param>
	private void StartAnimateToy(float target) {
		StopCoroutine("AnimateToyProgressCoroutine");
		StartCoroutine("AnimateToyProgressCoroutine", target);
		
		// для последней игрушки - анимация увеличения
		if (target >= 1.0f) {
			StopCoroutine("AnimateToyCoroutine");
			StartCoroutine("AnimateToyCoroutine", target);
		}
	}
	
	/// <summary>
	/// Корутина ждёт конца фрейма, затем обновляет прогрессбар игрушек. Анимирует его, а также всемогущие лучи.
	/// </summary>
	/// <returns>
	/// Корутина.
	/// </returns>
	/// <param name='target'> Старое значение игрушек </param>
	private IEnumerator AnimateToyProgressCoroutine(float target) {
		// The full-bar decorations are switched on at the start of the animation, before the fill
		// reaches 1.
		if (target >= 1.0f) {
			toyProgressBackground.gameObject.SetActive(true);
			toyProgressDone.gameObject.SetActive(true);
			toyRays.gameObject.SetActive(true);
		}
		
		var duration = GameDictionaries.GlobalSettings.StageToyProgressDuration;
		// The start value is read at launch. A restart in the middle of an animation therefore
		// continues from the current fill instead of jumping back to zero.
		var startFill = toyProgressBar.fillAmount;
		var timer = 0f;
		var startTime = Time.time;
		while ((timer = Time.time - startTime) < duration) {
			// The coroutine yields before the first write, so the first update happens one frame
			// later.
			yield return null;
			float alpha = timer / duration;
			var delta = target - startFill;
			// Linear interpolation. From 0.2 to 0.6 with a duration of 0.5 s, at 0.25 s the fill
			// is 0.2 + 0.4 * 0.5 = 0.4.
			toyProgressBar.fillAmount = startFill + (delta * alpha);
		}
		// The last frame can end short of the target, so the exact target is assigned after the
		// loop.
		toyProgressBar.fillAmount = target;
	}

	/// <summary>
	/// Корутина ждёт конца фрейма, затем включает анимацию получения игрушки.
	/// </summary>
	/// <returns>
	/// Корутина.
	/// </returns>
	/// <param name='target'> Новое значение игрушек </param>
	private IEnumerator AnimateToyCoroutine(float target) {
		yield return null;
		
		if(animationToy != null) {
			animationToy.gameObject.SetActive(true);
			animationToy.Play();
		}
	}
	
	/// <summary>
	/// Запуск анимации "набранных очков" на уровне (прогрессбара).
	/// </summary>
	/// <param name='target'> Заданное значение очков </param>
	public void StartAnimateYummies(float target) {
		StopCoroutine("AnimateYummiesCoroutine");
		StartCoroutine("AnimateYummiesCoroutine", target);
	}

	/// <summary>
	/// Корутина обновляет прогрессбар очков уровня.
	/// Анимирует его.
	/// </summary>
	/// <returns>
	/// Корутина.
	/// </returns>
	/// <param name='target'> Старое значение очков </param>
	private IEnumerator AnimateYummiesCoroutine(float target) {
		var duration = GameDictionaries.GlobalSettings.StageYummiesProgressDuration;
		// The same interpolation as the toy bar is used here. The fill starts from the bar's
		// current value, so rapid updates chain smoothly.
		var startFill = starsProgressBar.fillAmount;
		var timer = 0f;
		var startTime = Time.time;
		while ((timer = Time.time - startTime) < duration) {
			yield return null;
			float alpha = timer / duration;
			var delta = target - startFill;
			
			starsProgressBar.fillAmount = startFill + (delta * alpha);
		}
		starsProgressBar.fillAmount = target;
	}
	#endregion

	#region "Slider"
	/// <summary>
	/// Отображать ли слайдер наблюдения.
	/// </summary>
	/// <param name="value">true - да, иначе - нет</param>
	public static void SetSlider(bool value) {
		if (instance.rightSlider == null) {
			return;
		}
		
		instance.rightSlider.gameObject.SetActive(value);
	}
	
	/// <summary>
	/// Установить значение лайтбокса.
	/// </summary>
	/// <param name="value">Новое значение лайтбокса</param>
	public static void SetSliderValue(float value) {
		if (instance.rightSlider == null) {
			return;
		}
		// The slider value is clamped to 0..1, the range of an NGUI slider.
		instance.rightSlider.value = Mathf.Clamp01(value);
	}
	
	/// <summary>
	/// Обработчик события отпускания нажатия на слайдер. Камера переходит в авто режим.
	/// </summary>
	public void OnSliderPressUp() {
		CameraController.SetControlByHand(false);
	}
	
	/// <summary>
	/// Обработчик события зажатия нажатия на слайдер. Камера переходит в режим ручного управления.
	/// </summary>
	public void OnSliderPressDown() {
		CameraController.SetControlByHand(true);
	}

	/// <summary>
	/// Обработчик событий изменения значения слайдера. Камера сдвигается в точку слайдера с его текущим значением.
	/// </summary>
	public void OnSliderChanged() {
		if (instance.rightSlider == null) {
			return;
		}
		// The camera follows the slider only while the player is holding it and preview mode is
		// off. Value changes made by SetSliderValue therefore do not move the camera.
		if ((!CameraController.IsPreviewMode) && (CameraController.IsControlByHand)) {
			CameraController.SetPositionByHand(rightSlider.value);
		}
	}
	#endregion
	
	#region "Stars experiment dance"
	/// <summary>
	/// Показывает выбранную звездочку по типу.
	/// </summary>
	/// <param name="star">Тип звездочки (int)</param>
	public static void ShowStar(int star) {
		instance.ShowStarInternal(star);
	}

	private void ShowStarInternal(int star) {
		// Only star numbers 1 to 3 are handled. Any other value does nothing.
		switch (star) {
		case 1:
			stars1.gameObject.SetActive(true);
			// The coroutine is started by name so that ResetStars can stop it with the same
			// string.
			StartCoroutine("AnimateStarCoroutine", animationStar1);
			break;
					
		case 2:
			stars2.gameObject.SetActive(true);
			StartCoroutine("AnimateStarCoroutine", animationStar2);
			break;
					
		case 3:
			stars3.gameObject.SetActive(true);
			StartCoroutine("AnimateStarCoroutine", animationStar3);
			break;
					
		default:
			break;
		}
	}
	
	/// <summary>
	/// Корутина ждёт конца фрейма, включает звездочку и проигрывает её анимацию. Выпускает лучи, если получен третйи танец.
	/// </summary>
	/// <returns>
	/// Корутина
	/// </returns>
	/// <param name='starAnimation'> Анимация выпадения звездочек </param>
	private IEnumerator AnimateStarCoroutine(Animation starAnimation) {
		// The coroutine waits for the end of the frame, so the star's frame object is active
		// before the particle animation starts.
		yield return new WaitForEndOfFrame();

		if(starAnimation != null) {
			starAnimation.gameObject.SetActive(true);
			starAnimation.animation.Play();
			
			// The rays are enabled only for the third star. FixedUpdateRaysInternal then keeps
			// them spinning while they are active.
			if(starAnimation == animationStar3) {
				stars3rays.gameObject.SetActive(true);
			}
		}
	}


	/// <summary>
	/// Обновление вращения лучей в насобираемой игрушке или в рамках.
	/// Обновляется не в обычном Update, а в фиксированном.
	/// </summary>
	private void FixedUpdateRaysInternal() {
		if((stars3rays != null) && (stars3rays.gameObject.activeSelf)) {
			stars3rays.transform.RotateAround(stars3rays.transform.position, Vector3.forward, RaysRotationSpeed * Time.fixedDeltaTime);
		}
	}
	#endregion

	#region "TopPanels animations"
	private bool isTopPanelsVisible = true; // Видимы ли элементы сверху
	/// <summary>
	/// The setter restarts the panel animation only on an actual change, so repeated calls with the
	/// same value do not replay it.
	/// </summary>
	private bool IsTopPanelsVisible { // Ставит и скрывает элементы сверху при их изменении
		get {
			return isTopPanelsVisible;
		}
		set {
			if (isTopPanelsVisible != value) {
				StopCoroutine("AnimateTopPanelsCoroutine");
				isTopPanelsVisible = value;
				StartCoroutine("AnimateTopPanelsCoroutine", isTopPanelsVisible);
			}
		}
	}

	/// <summary>
	/// Задаёт видимость верхних панелей.
	/// </summary>
	/// <param name='value'>
	/// Видимость.
	/// </param>
	public static void SetTopPanelVisible(bool value) {
		if (instance != null) {
			instance.IsTopPanelsVisible = value;
		}
	}

	/// <summary>
	/// Корутина ждёт конца фрейма, затем запускает/останавливает анимации верхних прогресс-баров с игрушками и очками и рамками выпадающих игрушек.
	/// </summary>
	/// <returns>
	/// Корутина.
	/// </returns>
	/// <param name='showing'>
	/// Необходимо запустить или остановить анимацию прогрессбаров.
	/// </param>
	private IEnumerator AnimateTopPanelsCoroutine(bool showing) {
		// The coroutine waits for the end of the frame before touching the animations.
		yield return new WaitForEndOfFrame();

		AnimateTopPanel(topLeftPanelAnimation, showing);
		AnimateTopPanel(topRightPanelAnimation, showing);
	}
	
	/// <summary>
	/// Запустить/остановить анимацию.
	/// </summary>
	/// <param name="panelAnimation">Анимируемый компонент</param>
	/// <param name="showing">true - появление. иначе - скрытие</param>
	private void AnimateTopPanel(Animation panelAnimation, bool showing) {
		if (panelAnimation != null) {
			string clipName = panelAnimation.clip.name;
			if (panelAnimation.isPlaying) {
				panelAnimation.Stop();
			}
			// The clip is authored as the hide motion. Hiding plays it forward from 0. Showing
			// plays it backwards from its end, with speed -1, back to the visible pose.
			if(!showing) {
				panelAnimation[clipName].speed = 1f;
				panelAnimation[clipName].time = 0f;
			} else {
				panelAnimation[clipName].speed = -1f;
				panelAnimation[clipName].time = AnimationUtils.GetAnimationClipLenght(panelAnimation.clip);
			}
			panelAnimation.Play();
		} else {
			Debug.LogError("StageScoreWindowV2: topMenuAnimationClip is null!");
		}
	}
	#endregion
	
	#region "Gyro update"
	/// <summary>
	/// Обновление состояния гироскопа.
	/// </summary>
	private void UpdateGyroInternal() {
		// Without a gamer script, the arrow returns to angle 0.
		var tiltAngle = GamerController.gamer.GamerScript != null ? GamerController.gamer.GamerScript.TiltAngle : 0;
		var angles = gyroArrowSprite.transform.eulerAngles;
		// The rotation is written only when the angle differs, to avoid setting the transform
		// every frame.
		if (!angles.z.Equals(tiltAngle)) {
			gyroArrowSprite.transform.eulerAngles = new Vector3(gyroArrowSprite.transform.eulerAngles.x, gyroArrowSprite.transform.eulerAngles.y, tiltAngle);
		}
	}
	#endregion
}
