using UnityEngine;
using System;
using static GameEntities;
using JsonFx.Json;

/// <summary>
/// Temporary antigravity skill. It sets the gamer's gravity from unique data for Duration seconds
/// and ends on timeout or on any mouse-up in the stage GUI.
/// </summary>
public class AntigravitySkillScript : CachedBehaviour, ISkillScript 
{
	#region Fields

	/// <summary>
	/// The skill entity.
	/// </summary>
	public SkillEntity skillEntity
	{
		get; 
		private set;
	}
	
	GamerScript gamerScript;

	AntigravitySkillUniqueData uniqueData;

	AntigravitySkillObject antigravitySkillObject;

	AntigravitySkillBaloon antigravitySkillBaloon;

	float timer;
	public float Timer 
	{
		get { return timer; } 
	}

	#endregion

	#region Methods

	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
		// Subscribed in Awake, so any mouse-up ends the effect.
		StageGUIController.OnMouseUp += OnClick;
	}

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	void OnDestroy()
	{
		StageGUIController.OnMouseUp -= OnClick;
	}

	/// <summary>
	/// Raises the click event.
	/// </summary>
	void OnClick()
	{
		DisableEffect();
	}

	/// <summary>
	/// Start this instance without rules all about it.
	/// </summary>
	void Start()
	{
		// EnableEffect reads uniqueData, so SetupScript must run before Start.
		gamerScript = GetComponent<GamerScript>();
		
		if (gamerScript == null)
		{
			RemoveScript();
			
			return;
		}
		
		EnableEffect();
	}

	/// <summary>
	/// Raises the fixed update event.
	/// </summary>
	void FixedUpdate()
	{
		// The countdown pauses while GlobalEnabled is false.
		if (GlobalSettingsController.GlobalEnabled)
		{
			// Counted per physics step. Duration 5 with a 0.02 s step ends after 250 steps.
			timer -= Time.fixedDeltaTime;

			if (timer <= 0)
			{
				DisableEffect();
			}
		}	
	}

	/// <summary>
	/// Enables the effect.
	/// </summary>
	public void EnableEffect()
	{
		// Other skills are removed first, so only this skill holds the gamer's gravity.
		gamerScript.RemoveSkillExcept(this);
		
		gamerScript.SetGravity(uniqueData.Gravity);

		timer = uniqueData.Duration;
	}

	/// <summary>
	/// Disables the effect.
	/// </summary>
	public void DisableEffect()
	{
		gamerScript.ResetGravity();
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
			// Any parse or load failure falls through to the catch, which logs it and ends the
			// effect.
			uniqueData = JsonReader.Deserialize<AntigravitySkillUniqueData>(skillEntity.UniqueData);
			
			GameObject baloonPrefab = AssetController.Load(uniqueData.BaloonPrefabName);
			
			GameObject antigravityBaloonGO = (GameObject)Instantiate(baloonPrefab);
			
			if (antigravityBaloonGO != null) 
			{
				antigravitySkillBaloon = antigravityBaloonGO.GetComponent<AntigravitySkillBaloon>();
				
				if (antigravitySkillBaloon != null)
				{
                    antigravitySkillBaloon.SetupScript (this);
				}
				else
				{
					Debug.LogError("AntigravitySkillScript.SetupScript antigravitySkillBaloon is null on prefab = " + uniqueData.BaloonPrefabName);
					
					Destroy(antigravityBaloonGO);
				}
			}

			GameObject antigravityObjectGO = (GameObject)Instantiate(AssetController.Load(uniqueData.PrefabName));

			if (antigravityObjectGO != null)
			{
				antigravitySkillObject = antigravityObjectGO.GetComponent<AntigravitySkillObject>();

				if (antigravitySkillObject != null)
				{
					antigravitySkillObject.SetupScript(this);
				}
				else
				{
					Debug.LogError("AntigravitySkillScript.SetupScript antigravitySkillObject is null on prefab = " + uniqueData.PrefabName);

					Destroy(antigravityObjectGO);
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
	/// Removes the script.
	/// </summary>
	public void RemoveScript()
	{
		if (antigravitySkillObject != null)
		{
			Destroy(antigravitySkillObject.gameObject);
		}

		if (antigravitySkillBaloon != null)
		{
			antigravitySkillBaloon.DestroyBaloon();
		}
		
		// Removes only this component. The balloon plays its exit clip before it is destroyed.
		// Disabled at once, so a script removed before its Start never enables the effect.
		enabled = false;
		Destroy(this);
	}

	/// <summary>
	/// Antigravity skill unique data.
	/// </summary>
	public class AntigravitySkillUniqueData
	{
		public string PrefabName 
		{
			get; private set;
		}

		public string BaloonPrefabName
		{
			get; private set;
		}

		public float Gravity 
		{
			get; private set;
		}

		/// <summary>
		/// Duration in seconds.
		/// </summary>
		public float Duration 
		{
			get; private set;
		}
	} // class AntigravitySkillUniqueData

	#endregion
} // class AntigravitySkillScript
