using UnityEngine;
using static GameEntities;
using JsonFx.Json;

using System;

/// <summary>
/// Aimed launch. The gamer is frozen, pressing the left button shows the arrow, and dragging sets
/// direction and strength. Release pushes the gamer and removes the skill.
/// </summary>
public class RocketSkillScript : CachedBehaviour, ISkillScript 
{
	#region Fields

	/// <summary>
	/// Sentinel for "no drag yet", compared with Equals before launching.
	/// </summary>
	const float FORCE_NONE = -1;

	/// <summary>
	/// The skill entity.
	/// </summary>
	public SkillEntity skillEntity
	{
		get; 
		private set;
	}
	
	GamerScript gamerScript;
	
	RocketSkillUniqueData uniqueData;
	
	RocketSkillObject rocketSkillObject;
	
	bool arrowEnabled;

	Vector3 mousePositionOnScene;
	Vector3 mousePosition;
	Vector3 gamerPosition;
	
	float mouseAngle;

	float currentForce = FORCE_NONE; // Когда указывать путь еще не начиналось

	#endregion

	#region Methods

	/// <summary>
	/// Start this instance without rules all about it.
	/// </summary>
	void Start()
	{
		gamerScript = GetComponent<GamerScript>();
		
		if (gamerScript == null)
		{
			RemoveScript();
			
			return;
		}
		
		EnableEffect();
	}
	
	/// <summary>
	/// Enables the effect.
	/// </summary>
	public void EnableEffect()
	{
		// Motion is reset and the jelly refreshed before freezing, so the gamer waits still while
		// aiming.
		gamerScript.ResetVelocity();
		gamerScript.LoadLocalPosition();
		gamerScript.jelly.UpdateJoints();
		gamerScript.jelly.UpdateRotationLock();
		gamerScript.jelly.UpdateTextureCoords();
		gamerScript.SetFreeze(true);
	}

	/// <summary>
	/// Disables the effect.
	/// </summary>
	public void DisableEffect()
	{
		gamerScript.SetFreeze(false);
        gamerScript.RemoveSkill(this);
	}

	void DisableEffectWithForce(Vector3 force)
	{
		gamerScript.SetFreeze(false);
		gamerScript.AddForce(force);
        gamerScript.RemoveSkill(this);
	}
		
	/// <summary>
	/// Setups the script.
	/// </summary>
	/// <param name="skillEntity">Skill entity.</param>
	public void SetupScript(SkillEntity skillEntity)
	{
		this.skillEntity = skillEntity;
		// Set here as well as in Start, since a failure below ends the effect on the gamer before Start runs.
		gamerScript = GetComponent<GamerScript>();
		
		try
		{		
			uniqueData = JsonReader.Deserialize<RocketSkillUniqueData>(skillEntity.UniqueData);
			
			GameObject rocketPrefab = AssetController.Load(uniqueData.PrefabName);
			
			GameObject rocketSkillObjectGO = (GameObject)Instantiate(rocketPrefab);
			
			if (rocketSkillObjectGO != null) 
			{
				rocketSkillObject = rocketSkillObjectGO.GetComponent<RocketSkillObject>();
				
				if (rocketSkillObject != null)
				{
                    // Falls back to the global gamer when this object has no gamer script.
                    // arrowEnabled is still false, so the arrow starts hidden.
                    rocketSkillObject.SetupScript(arrowEnabled, (gamerScript != null) ? gamerScript.Position : GamerController.gamer.GamerScript.Position);
				}
				else
				{
					Debug.LogError("RocketSkillScript.SetupScript rso is null on prefab = " + uniqueData.PrefabName);
					
					DisableEffect();
				}
			}
		}
		catch (Exception e)
		{
			Debug.LogError(e.ToString());
			
			DisableEffect();
		}
	}

	/// <summary>
	/// Raises the update event: every rendered frame, so no press or release of the mouse is missed.
	/// </summary>
	void Update()
	{
		mousePositionOnScene = CameraController.MainCamera.ScreenToWorldPoint(Input.mousePosition);
		// z is replaced with the gamer's, so distance and direction are measured in the gamer's
		// plane.
		mousePositionOnScene.z = GamerController.gamer.GamerScript.Position.z;

		gamerPosition = CameraController.MainCamera.WorldToScreenPoint(GamerController.gamer.GamerScript.Position);
		mousePosition = Input.mousePosition;
		mousePosition.z = gamerPosition.z;

		// Подсчёт угла
		mouseAngle = Mathf.Atan2(mousePosition.y - gamerPosition.y, mousePosition.x - gamerPosition.x)*Mathf.Rad2Deg - 90;

		// При нажатии на левую кнопку мыши - активируем скилл
		if (Input.GetKeyDown(KeyCode.Mouse0)) 
		{
			if (!arrowEnabled)
			{
				// Запуск arrow
				arrowEnabled = rocketSkillObject.Activate();
			}
		}
		// Задержали левую клавишу - считаем растяно
		if (Input.GetKey(KeyCode.Mouse0))
		{
			// Если указ. ранее - делаем покажем количество сил
			if (arrowEnabled)
			{		
				float distance = Vector3.Distance(gamerScript.Position, mousePositionOnScene);
				// Drag fraction capped at 1. With Distance 4, a drag of 2 gives 0.5, and any drag
				// past 4 gives 1.
				float percentDistance = Mathf.Clamp01(distance / uniqueData.Distance);
				
				// Linear in the fraction. MinForce 10, MaxForce 30 and fraction 0.5 give 20.
				currentForce = uniqueData.MinForce + (uniqueData.MaxForce - uniqueData.MinForce) * percentDistance;

				// Arrow length scale is half the capped drag: a drag of 2 gives y scale 1.
				rocketSkillObject.arrow.localScale = new Vector2(1, (percentDistance * uniqueData.Distance) / 2);
				rocketSkillObject.arrow.eulerAngles = new Vector3(0, 0, mouseAngle);
			}
		}
		
		if (Input.GetKeyUp(KeyCode.Mouse0))
		{
			if (arrowEnabled)
			{
				arrowEnabled = rocketSkillObject.Deactivate();
				
				// If no drag set a force, release ends aiming without a launch.
				if (!currentForce.Equals(FORCE_NONE))
				{
					// Points from the gamer to the mouse's world point, with length currentForce.
					Vector3 force = (mousePositionOnScene - gamerScript.Position).normalized * currentForce;

					DisableEffectWithForce(force);
				}
			}
		}
	}

	/// <summary>
	/// Removes the script.
	/// </summary>
	public void RemoveScript()
	{	
		if (rocketSkillObject != null)
		{
			Destroy(rocketSkillObject.gameObject);
		}
		
		// Disabled at once, so a script removed before its Start never enables the effect.
		enabled = false;
		Destroy(this);
	}

	/// <summary>
	/// Rocket skill unique data.
	/// </summary>
	public class RocketSkillUniqueData
	{
		public string PrefabName {
			get; private set;
		}

		public float MinForce
		{
			get; private set;
		}

		public float MaxForce
		{
			get; private set;
		}

		public float Distance 
		{
			get; private set;
		}
	} // class RocketSkillUniqueData

	#endregion
} // class RocketSkillScript
