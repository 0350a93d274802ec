using UnityEngine;

/// <summary>
/// Aim arrow and caption for the rocket skill. The arrow starts in the state passed to SetupScript.
/// </summary>
public class RocketSkillObject : CachedBehaviour
{
	#region Fields

	/// <summary>
	/// The Arrow
	/// </summary>
	public Transform arrow;

	/// <summary>
	/// The label.
	/// </summary>
	public EasyFontTextMesh label; 

	/// <summary>
	/// Is activated.
	/// </summary>
	bool isActivated = false;

	#endregion

	#region Methods

	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
		if (arrow == null)
		{
			arrow = this.FindChildComponent<Transform>("arrow");
		}
		
		if (label == null)
		{
			label = this.FindChildComponent<EasyFontTextMesh>("label");
		}
	}

	/// <summary>
	/// Setups the script.
	/// </summary>
	/// <param name="arrowEnabled">Arrow enabled.</param>
	/// <param name="position">Position.</param>
	public void SetupScript(bool arrowEnabled, Vector3 position)
	{
		 arrow.gameObject.SetActive(arrowEnabled);
		transform.position = position;

		label.Text = LocaleResources.GetStringByName("rocket_skill_selected_label_string");
	}

	/// <summary>
	/// Activate this instance.
	/// </summary>
	public bool Activate()
	{
		// Returns true only on the first activation. The caller stores the result as arrowEnabled.
		if (!isActivated)
		{
			arrow.gameObject.SetActive(isActivated = true);

			label.Text = LocaleResources.GetStringByName("rocket_skill_activated_label_string");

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
			// The return value becomes the caller's arrowEnabled, so it is false once the arrow is
			// hidden.
			arrow.gameObject.SetActive(isActivated = false);
			
			return false;
		}
		
		return true;
	}
	#endregion
}
