/*
 * Regular stage marker: SetStage labels it with the stage number (empty when there is no stage),
 * SetSprites gives all four button states the available or unavailable icon, SetCurrentStage
 * toggles the current-stage highlight, and SetLastAvailableStage shows the bonus background and
 * starts its spin in FixedUpdate.
 */
using UnityEngine;


public class GUIMapMarkerObject : GUIBaseMapMarkerObject 
{
	/**
	 * Private
	 */
	
	private const string MARKER_AVAILABLE_SPRITE_NAME	  = "map_stage_icon_available";
	private const string MARKER_UNAVAILABLE_SPRITE_NAME	  = "map_stage_icon_unavailable";

	/**
	 * Interface
	 */

	public override void SetStage(GameEntities.StageEntity stage)
	{
		base.SetStage(stage);
		
		label.text = stage != null ? stage.Number.ToString() : string.Empty;
	}
	
	public override void SetSprites()
	{
		string spriteName = markerAvailable ? MARKER_AVAILABLE_SPRITE_NAME : MARKER_UNAVAILABLE_SPRITE_NAME;
		
		button.normalSprite	 = spriteName;
		button.hoverSprite	 = spriteName;
		button.pressedSprite = spriteName;
		button.disabledSprite = spriteName;
	}
	
	public override void SetCurrentStage(bool value)
	{
		backgroundCurrent.gameObject.SetActive(value);
	}
	
	public override void SetLastAvailableStage(bool value)
	{
		backgroundBonus.gameObject.SetActive(value);
		// The same flag gates FixedUpdate, so hiding the background also stops its rotation.
		rotationEnabled = value;
	}
	
	private void FixedUpdate()
	{
		if (backgroundBonus != null && rotationEnabled)
		{	
			backgroundBonus.transform.RotateAround(backgroundBonus.transform.position, Vector3.forward, rotationSpeed * Time.fixedDeltaTime);
		}
	}
}
