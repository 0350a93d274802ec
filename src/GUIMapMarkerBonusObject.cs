/*
 * Drives a bonus stage marker on the map. SetStage compares the player's total stars with the
 * stage's requirement to decide whether the bonus is reachable, and fills a "have/need" star
 * label. SetSprites then shows the prize, bonus or locked icon and hides the others, and OnPress
 * either passes the press to the base marker or shows a popup with the missing star count.
 * SetSprites and OnPress read bonusAvailable, so SetStage must run before them for the icons and
 * press handling to match the current stage. FixedUpdate spins the bonus background while the
 * marker is available.
 */
using UnityEngine;

public class GUIMapMarkerBonusObject : GUIBaseMapMarkerObject
{
	/**
	 * Public
	 */
	
	public UISprite		bonusSprite;
	public UISprite		prizeSprite;
	public UISprite		lockedSprite;
	public UILabel		lockedLabel;
	public UISprite		currentStageSprite;
	
	/**
	 * Private
	 */
	
	private const string MARKER_AVAILABLE_SPRITE_NAME = "map_stage_icon_bonus";
	private const string MARKER_UNAVAILABLE_SPRITE_NAME = "map_stage_icon_unavailable";

	private bool bonusAvailable;
	
	/**
	 * Common
	 */

	private void Awake()
	{
		// Awake is private and hides the base one, so base setup is called explicitly before the
		// child lookups; references already assigned in the inspector are kept and only empty ones
		// are found by child name.
		base.Awake();
		
		if (bonusSprite == null)
		{
			bonusSprite = FindChildComponent<UISprite>("bonusSprite");
		}

		if (prizeSprite == null)
		{
			prizeSprite = FindChildComponent<UISprite>("prizeSprite");
		}
		
		if (lockedSprite == null)
		{
			lockedSprite = FindChildComponent<UISprite>("lockedSprite");
		}

		if (lockedLabel == null)
		{
			lockedLabel = FindChildComponent<UILabel>("lockedLabel");
		}
		
		if (currentStageSprite == null)
		{
			currentStageSprite = FindChildComponent<UISprite>("currentStageSprite");
		}
	}

	private void FixedUpdate()
	{
		// Rotates only while the background is enabled and the marker is available; the angle per
		// fixed step is rotationSpeed times the fixed time step.
		if (backgroundBonus != null && backgroundBonus.enabled && markerAvailable)
		{	
			backgroundBonus.transform.RotateAround(backgroundBonus.transform.position, Vector3.forward, rotationSpeed * Time.fixedDeltaTime);
		}
	}

	public override void SetStage(GameEntities.StageEntity stage)
	{
		base.SetStage(stage);

		// Written as "not fewer than", so the bonus is reachable when total stars are at least the
		// requirement: 12 stars against 15 needed gives false and a "12/15" label, while 15
		// against 15 gives true.
		bonusAvailable =
			markerAvailable &&
			stageEntity != null &&
			!(GamerController.gamer.GamerStages.GetTotalStarsCount() < stageEntity.StarsCountToOpen);

		// Both labels are cleared and hidden first so a marker given a new stage keeps no text
		// from the previous one.
		lockedLabel.text = label.text = string.Empty;
		label.gameObject.SetActive(false);
		lockedLabel.gameObject.SetActive(false);
		
		if (markerAvailable)
		{
			// An available marker without enough stars shows the count on the normal label, a
			// locked marker shows it on lockedLabel, and a reachable bonus shows no count.
			if (!bonusAvailable)
			{
				label.gameObject.SetActive(true);
				label.text = string.Format("{0}/{1}", GamerController.gamer.GamerStages.GetTotalStarsCount(), stage.StarsCountToOpen);
			}
		}
		else
		{
			lockedLabel.gameObject.SetActive(true);
			lockedLabel.text = string.Format("{0}/{1}", GamerController.gamer.GamerStages.GetTotalStarsCount(), stage.StarsCountToOpen);
		}
	}

	public override void SetSprites()
	{
		// The same sprite goes to all four button states, so the icon does not change on hover,
		// press or disable.
		string spriteName = markerAvailable ? MARKER_AVAILABLE_SPRITE_NAME : MARKER_UNAVAILABLE_SPRITE_NAME;
		
		button.normalSprite	 = spriteName;
		button.hoverSprite	 = spriteName;
		button.pressedSprite = spriteName;
		button.disabledSprite = spriteName;
		
		// Everything is hidden first, then the icon for the current state is enabled.
		bonusSprite.gameObject.SetActive(false);
		lockedSprite.gameObject.SetActive(false);
		backgroundBonus.gameObject.SetActive(false);
		prizeSprite.gameObject.SetActive(false);
		
		if (markerAvailable)
		{	
			// The spinning background is shown only while the player's record for this stage is
			// not completed.
			backgroundBonus.gameObject.SetActive(!GamerController.gamer.GamerStages.GetStageById(stageEntity.Id).IsCompleted);	
			
			if (bonusAvailable)
			{
				prizeSprite.gameObject.SetActive(true);
			}
			else
			{
				bonusSprite.gameObject.SetActive(true);
			}
		}
		else
		{
			lockedSprite.gameObject.SetActive(true);
		}
	}
	
	public override void OnPress()
	{	
		// Presses are ignored while the briefing or a common popup is open, so windows do not
		// stack.
		if (MapBriefingWindow.Visible || CommonPopupWindow.Visible)
		{
			return;
		}
		
		if (markerAvailable)
		{
			if (bonusAvailable)
			{	
				base.OnPress();
			}
			else
			{	
				string title = LocaleResources.GetStringByName("common_popup_window_title_not_enough_stars_string");
				// Missing stars are the requirement minus the player's total, e.g. 15 needed with
				// 12 owned gives 3 in the popup text; a locked marker does nothing on press.
				int needStarsCount = stageEntity.StarsCountToOpen - GamerController.gamer.GamerStages.GetTotalStarsCount();
				string description = string.Format(LocaleResources.GetStringByName("common_popup_window_description_not_enough_stars_string"), needStarsCount);
				CommonPopupWindow.ShowWindowSingle(title, description, null, null, null);
			}
		}
	}
	
	public override void SetCurrentStage(bool value)
	{	
		if (currentStageSprite != null)
		{
			currentStageSprite.gameObject.SetActive(value);
		}
	}
}
