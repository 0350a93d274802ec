/*
 * Shows an off-screen pointer for the player. Each LateUpdate the object eases toward a point near
 * the top edge of the screen, above the player's clamped horizontal screen position. When the
 * player is above that edge and GamerScript allows it, the arrow turns along the line from the
 * player to this object and the label shows the distance in metres. UpdateVisible hides or shows
 * the arrow by its alpha and toggles the label, acting only when the state changes.
 */
using UnityEngine;

public class GUIOuterspaceObject : MonoBehaviour
{
	public const string	PATH_TO_PREFAB = "Prefabs/Tutorial/TutorialOuterspace";
	
	[SerializeField]
	private EasyFontTextMesh label;
	[SerializeField]
	private SpriteRenderer	arrowSprite;
	
	/**
	 * Private
	 */
	
	private GamerScript	target = null;
	private bool		targetInvisible = false;
	private bool		visible = true;

	/**
	 * Common
	 */
	
	private void Awake()
	{
		// visible starts as true, so this call really hides the arrow and label; if the field
		// started false, the change guard would skip it.
		UpdateVisible(false);
	}
	
	private void LateUpdate()
	{	
		// The target is found lazily in case the player script appears later; its depth is copied
		// once so this object sits in the player's z plane.
		if (target == null && GamerController.gamer.GamerScript != null)
		{
			target = GamerController.gamer.GamerScript;	
			
			Vector3 position = transform.position;
			position.z = target.Position.z;
			transform.position = position;
		}

		if (target != null)
		{	
			Vector3 gamerPosition = target.Position;
			
			Vector3 targetScreenPosition = CameraController.MainCamera.WorldToScreenPoint(gamerPosition);
			
			// x is clamped to the screen width, y sits OffsetY pixels below the top, and z is 10
			// units in front of the camera for ScreenToWorldPoint.
			Vector3 outerspaceTargetScreenPosition = new Vector3(
				Mathf.Clamp(targetScreenPosition.x, 0, Screen.width),
				Screen.height - OuterspaceController.OffsetY, 
				10f);
			
			// Lerp by MovingSpeed times deltaTime closes a fraction of the gap each frame, e.g. a
			// factor of 0.1 covers a tenth of the remaining distance.
			transform.position = Vector3.Lerp(transform.position, 
				CameraController.MainCamera.ScreenToWorldPoint(outerspaceTargetScreenPosition), 
				OuterspaceController.MovingSpeed * Time.deltaTime);
			
			Vector3 outerspacePosition = transform.position;
			
			bool gamerInGame = (GamerController.gamer.GamerScript != null) && GamerController.gamer.GamerScript.CanShowOuterspace();
			
			// Shown only when the player's screen y is greater than Screen.height, i.e. above the
			// top edge.
			targetInvisible = gamerInGame && targetScreenPosition.y > Screen.height;
			
			if (targetInvisible)
			{
				UpdateVisible(true);	
				
				float angle = (Mathf.Atan2(outerspacePosition.y - gamerPosition.y, outerspacePosition.x - gamerPosition.x)) * Mathf.Rad2Deg;
				arrowSprite.transform.eulerAngles = new Vector3(0, 0, angle);
				// "n0" rounds to a whole number with group separators, e.g. 1234.6 becomes "1,235
				// m" under an English culture.
				label.Text = string.Format("{0} m", Vector3.Distance(gamerPosition, outerspacePosition).ToString("n0"));
			}
			else
			{
				UpdateVisible(false);
			}
			
			if (Application.isEditor)
			{
				Debug.DrawLine(gamerPosition, outerspacePosition);
			}
		}
		else
		{
			UpdateVisible(false);
		}
	}
	
	/**
	 * Misc
	 */
	
	private void UpdateVisible(bool value)
	{
		if (visible != value)
		{	
			visible = value;
			
			arrowSprite.color = GetAlphaByVisible(arrowSprite.color, visible);
		
			label.gameObject.SetActive(visible);
		}
	}
	
	private Color GetAlphaByVisible(Color targetColor, bool visible)
	{
		Color newColor = targetColor;
		
		newColor.a = visible ? 1f : 0f;
		
		return newColor;
	}
}
