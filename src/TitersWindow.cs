using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GlobalSequence;
using static GameEntities;

/// <summary>
/// Credits window. It shows each titer in order, then the logo, then switches to the main menu.
/// </summary>
public class TitersWindow : BaseWindowV4 {
	#region "Serialize Fields"
	/// <summary>
	/// Метка должности.
	/// </summary>
	public UILabel jobLabel;
	
	/// <summary>
	/// Метка имени.
	/// </summary>
	public UILabel nameLabel;
	
	/// <summary>
	/// Дополнительная метка титра.
	/// </summary>
	public UILabel customLabel;
	
	/// <summary>
	/// Итоговый логотип.
	/// </summary>
	public UITexture logo;
	#endregion

	/// <summary>
	/// Lazily loaded singleton. Awake also assigns it.
	/// </summary>
	private static TitersWindow _instance = null;
	/// <summary>
	/// Доступ к окну печати титров.
	/// </summary>
	public static TitersWindow instance {
		get {
			if (_instance == null) {
				_instance = LoadAndGetPrefab<TitersWindow>();
			}
			return _instance;
		}
	}
	
	/// <summary>
	/// Видимо ли окно печати титров?
	/// </summary>
	public static bool Visible {
		get {
			// This checks the backing field first, so the visibility check never loads the prefab.
			return ((_instance != null) && (instance.visible));
		}
	}

	private void Awake() {
		base.Awake();

		_instance = this;

		// The job label falls back to a child named "label", which is different from its field
		// name.
		if (jobLabel == null) {
			jobLabel = FindChildComponent<UILabel>("label");
		}
		if (nameLabel == null) {
			nameLabel = FindChildComponent<UILabel>("nameLabel");
		}
		if (customLabel == null) {
			customLabel = FindChildComponent<UILabel>("customLabel");
		}
		if (logo == null) {
			logo = FindChildComponent<UITexture>("logo");
		}
	}

	private void Update() {
		base.Update();
	}

	private bool logoShowing = false; // Показан ли логотип

	/// <summary>
	/// Показать окно с титрами.
	/// </summary>
	public static void ShowWindow(System.Action onShowAction = null) {
		// Each call to ShowWindow restarts the sequence: the titers are reloaded and resorted, and
		// the index goes back to 0.
		instance.logoShowing = false; // Показать логотип в первую очередь
		instance.currentIndex = 0; // С первого служащего
		instance.titers = GameDictionaries.GetAllDictionaryObjects<long, TiterEntity>(); // Загружаем список титров
		instance.titers.Sort(TiterEntity.SortByOrderPriority); // Сортируем по приоритету порядка показа
		
		TimeCheckController.RemoveDelayCallback(instance.HideTiterAndShowNext); // Чтобы дважды не вызывалось
		TimeCheckController.RemoveDelayCallback(instance.HideLogoAndLoadMainMenu);//отменяем таймеры
		
		instance.Show(onShowAction);
		instance.SetControls();
		instance.SetLocale();

		// Fades left over from a previous run are stopped. Otherwise their onEnd callbacks would
		// advance the new sequence.
		instance.StopAllCoroutines();
		// ShowNext drives a chain: fade in, pause, fade out, then ShowNext again. No loop is used.
		instance.ShowNext(); // Запускаем показ первого титра
	}

	/// <summary>
	/// Скрыть окно.
	/// </summary>
	public static void HideWindow(System.Action onHideAction = null) {
		instance.Hide(onHideAction);
	}

	private List<TiterEntity> titers = new List<TiterEntity>(); // Список титров
	private int currentIndex = 0; // Текущий номер титра в списке

	/// <summary>
	/// Перевести все текстовые константы окна.
	/// </summary>  
	protected override void SetLocale() {
	}

	/// <summary>
	/// Применить параметры.
	/// </summary>
	protected override void SetControls() {
		// The logo starts fully transparent so it stays hidden until all titers have been shown.
		if(logo != null) {
			logo.alpha = 0;
		}
	}

	/// <summary>
	/// Показ следующего автора, склейки или итогового логотипа.
	/// </summary>
	private void ShowNext() {
		// With an empty titer list, the sequence goes straight to the logo.
		if (currentIndex < titers.Count) {
			ShowTiter(titers[currentIndex]);
			currentIndex++;
		} else if (!logoShowing) { // Если все склейки показаны, нужно показать логотип
			ShowLogo();
			logoShowing = true;
		} else { // Если уже показан и его, значит пора в меню
			GlobalSequenceController.SetNewState(GlobalStateIds.MENU);
		}
	}

	/// <summary>
	/// Показать текущую склейку с титрами.
	/// Метод анимирует появление строк титра. <br/>
	/// После - показ титров задерживается. <br/>
	/// Далее метод скрывает титры.
	/// </summary>
	/// <param name='entity'> Авторские титры - склейка, которую необходимо отобразить</param>
	private void ShowTiter(TiterEntity entity) {
		nameLabel.text = entity.GetPersonName();
		jobLabel.text =  entity.GetJobName();
		customLabel.text = entity.GetCustomName();

		// All three labels fade together. Only the job label's fade carries the continuation, so
		// the next step runs once and not three times.
		StartCoroutine(AnimateWidget(nameLabel, 0, 1));		
		StartCoroutine(AnimateWidget(customLabel, 0, 1));		
		StartCoroutine(AnimateWidget(jobLabel, 0, 1, null, HideTiterAfterPause));
	}
	#region "Hide current checker"
	/// <summary>
	/// Показ текущего титра задерживается по таймеру, после чего скрывается.
	/// </summary>
	private void HideTiterAfterPause() {
		// The pause before hiding the titer uses TitersShowingDuration from the global settings.
		TimeCheckController.RunCallbackWithDelay(HideTiterAndShowNext, GameDictionaries.GlobalSettings.TitersShowingDuration);
	}
	/// <summary>
	/// Скрытие текущего титра анимировано.
	/// После - показ следующей склейки титров.
	/// </summary>
	private void HideTiterAndShowNext() {
		StartCoroutine(AnimateWidget(nameLabel, 1, 0));		
		StartCoroutine(AnimateWidget(customLabel, 1, 0));		
		// The continuation again sits only on the job label's fade, so ShowNext is called once per
		// titer.
		StartCoroutine(AnimateWidget(jobLabel, 1, 0, null, ShowNext));
	}
	#endregion
	#region "Logo checker"
	/// <summary>
	/// Задержка итогового логотипа, после которой его необходимо скрыть.
	/// </summary>
	private void HideLogoAfterPause() {
		// The logo is held for the same duration as each titer.
		TimeCheckController.RunCallbackWithDelay(HideLogoAndLoadMainMenu, GameDictionaries.GlobalSettings.TitersShowingDuration);
	}
	/// <summary>
	/// Анимированное скрытие логотипа, после чего загрузка главного меню.
	/// </summary>
	private void HideLogoAndLoadMainMenu() {
		// When the logo has faded out, the state changes to the main menu.
		StartCoroutine(AnimateWidget(logo, 1, 0, null, () => {
			GlobalSequenceController.SetNewState(GlobalStateIds.MENU);
		}));
	}
	/// <summary>
	/// Анимированное появление итогового логотипа.
	/// После чего - скрытие логотипа.
	/// </summary>
	private void ShowLogo() {
		StartCoroutine(AnimateWidget(logo, 0, 1, null, HideLogoAfterPause));
	}
	#endregion
	/// <summary>
	/// Корутина анимирует появление/скрытие титров и логотипа изменением прозрачности.
	/// </summary>
	/// <returns>
	/// Корутина.
	/// </returns>
	/// <param name='widget'>
	/// Виджет GUI не интерактивной графики (титры/логотип).
	/// </param>
	/// <param name='alphaSrc'>
	/// Стартовое значение прозрачности для анимации изменения прозрачности
	/// </param>
	/// <param name='alphaTarget'>
	/// Конечное состояние
	/// </param>
	/// <param name='onStart'>
	/// Действие к выполнению перед началом анимирования 
	/// </param>
	/// <param name='onEnd'>
	/// по завершении анимирования выполняется onEnd
	/// </param>
	private IEnumerator AnimateWidget(UIWidget widget, float alphaSrc, float alphaTarget, System.Action onStart = null, System.Action onEnd = null) {
		if (onStart != null) {
			onStart();
		}

		var duration = GameDictionaries.GlobalSettings.TitersAnimationDuration;
		// The alpha is set before the first yield, so the widget never shows a stale alpha for one
		// frame.
		widget.alpha = alphaSrc;
		var timer = 0f;
		var startTime = Time.time;
		while ((timer = Time.time - startTime) < duration) {
			yield return null;
			float progress = timer / duration;
			var delta = alphaTarget - alphaSrc;
			widget.alpha = alphaSrc + delta * progress;
		}
		// The loop can stop short of the end, so the exact target alpha is assigned before onEnd
		// runs.
		widget.alpha = alphaTarget;

		if (onEnd != null) {
			onEnd();
		}
	}
}
