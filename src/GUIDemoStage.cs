/*
 * Shows one demo stage in a list and starts it when pressed. SetupScript resolves the demo entity
 * to its stage and fills the name, goal description and preview button sprite. A null demo entity
 * hides the object; a demo entity without a stage gets placeholder text and a hidden button. On
 * press, the stage stored by SetupScript is passed to StageController and the global sequence
 * switches to the STAGE state.
 */
using UnityEngine;
using static GameEntities;

/// <summary>
/// Класс вызывается из MainDemoStagesWindow и отвечает за отображние одного демо уровня
/// </summary>
public class GUIDemoStage : CachedBehaviour
{
	public static string PATH_TO_PREFAB = "Prefabs/Windows/DemoStagesWindow/GUIDemoStage";

	#region Objects
	public UIPanel panel;
	public UILabel nameLabel;
	public UILabel descriptionLabel;
	public UIButton previewButton;
	#endregion

	#region Fields
	private StageEntity stageEntity;
	#endregion

	#region CachedBehaviour's Methods
	void Awake()
	{
		if (panel == null)
		{
			panel = GetComponent<UIPanel>();
		}

		if(descriptionLabel == null)
		{
			descriptionLabel = this.FindChildComponent<UILabel>("descriptionLabel");
		}

		if(nameLabel == null)
		{
			nameLabel = this.FindChildComponent<UILabel>("nameLabel");
		}

		if(previewButton == null)
		{
			previewButton = this.FindChildComponent<UIButton>("previewButton");
		}
	}

	/// <summary>
	/// Подгружает в скрипт нужые данные
	/// Картинка изменяется только для кнопки
	/// Задняя подложка находится в MainDemoStageWindow
	/// </summary>
	/// <param name="demoStageEntity">Demo stage entity.</param>
	public void SetupScript(DemoStageEntity demoStageEntity)
	{
		if(demoStageEntity != null)
		{
			this.gameObject.SetActive(true);
			this.stageEntity = demoStageEntity.GetStage();
			if(this.stageEntity != null)
			{
				// Regular stages put their number into a localized template, while bonus stages
				// use one fixed string without a number.
				nameLabel.text = !this.stageEntity.IsBonus ? string.Format(LocaleResources.GetStringByName("demo_stages_window_name_label_string"), stageEntity.Number) : LocaleResources.GetStringByName("map_briefing_window_bonus_stage_string");
				descriptionLabel.text = Utils.GetGoalsDescription(this.stageEntity);

				previewButton.gameObject.SetActive (true);
				// All four button states get the same sprite, so the preview image stays the same
				// on hover, press or when disabled.
				previewButton.normalSprite = 
				previewButton.disabledSprite =
				previewButton.hoverSprite =
				previewButton.pressedSprite =  demoStageEntity.SpriteName;
			}
			else
			{
				nameLabel.text = "STAGE IS NULL";
				descriptionLabel.text = "GOALS IS NULL";
				previewButton.gameObject.SetActive (false);
			}
		}
		else
		{
			this.gameObject.SetActive(false);
			this.stageEntity = null;
		}
	}

	/// <summary>
	/// Обработчик нажатия кнопки
	/// </summary>
	public void OnPressDemoButton()
	{
		// With no stage set, the press does nothing at all, not even the click sound.
		if(stageEntity != null)
		{
			LoadSelectedStage();
			SoundController.PlaySound("gui_button_click_01", null, null);
		}

	}

	/// <summary>
	/// Загружает уровень
	/// </summary>
	private void LoadSelectedStage()
	{
		if (stageEntity != null)
		{
			// The stage is handed over before the state change, so the STAGE state is entered with
			// this stage already set.
			StageController.SetStage(stageEntity);
			GlobalSequenceController.SetNewState(GlobalSequence.GlobalStateIds.STAGE);
		}
	}
	#endregion
}
