using UnityEngine;
using System.Collections;

/// <summary>
/// Balloon held in the gamer's right hand. It shows the whole seconds left on the antigravity skill
/// and turns to follow gravity.
/// </summary>
[RequireComponent (typeof(Animation))]
public class AntigravitySkillBaloon : CachedBehaviour
{
	#region Fields

	[SerializeField]
	SpriteRenderer spriteRenderer;
	
	[SerializeField]
	AnimationClip animClip = null;

	[SerializeField]
	EasyFontTextMesh timerLabel;

	/// <summary>
	/// The skill script.
	/// </summary>
	AntigravitySkillScript skillScript;

	/// <summary>
	/// The gamer script.
	/// </summary>
	GamerScript gamerScript;

	/// <summary>
	/// Is destroying flag.
	/// </summary>
	bool isDestroying = false;

	/// <summary>
	/// The timer current.
	/// </summary>
	int timerCur = -1;

	#endregion
	
	#region Methods

	/// <summary>
	/// Raises the enable event.
	/// </summary>
	void OnEnable()
	{
		if (animation != null)
		{
			// The clip is played only when the balloon is destroyed, so auto-play is turned off.
			animation.playAutomatically = false;
		}

		// Reset on enable so rotation updates run again.
		isDestroying = false;
	}

	/// <summary>
	/// Setups the script.
	/// </summary>
	/// <param name="script">SkillScript.</param>
	public void SetupScript(AntigravitySkillScript script)
	{
		this.skillScript = script;
		
		gamerScript = GamerController.gamer.GamerScript;
		
		if (gamerScript == null)
		{
			Debug.LogError("GamerScript: gamerScript is null!");
			
			return;
		}
		
		if (gamerScript.rightHandGO != null) 
		{
			transform.parent = gamerScript.rightHandGO.transform;
			transform.localPosition = Vector3.zero;
			transform.localScale = Vector3.one;
		}
		else
		{
			Debug.LogError("GamerScript: rightHandGO is null!");
		}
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
	/// Updates the position.
	/// </summary>
	void UpdatePosition()
	{
		if (gamerScript != null && !isDestroying)
		{
			Vector3 v1 = spriteRenderer.transform.position;
			Vector3 v2 = v1 + Physics.gravity;
			// v2 - v1 is just Physics.gravity, so position cancels out. Example: gravity (0,
			// -9.81) gives -90°, so z = -180 and the sprite's local up axis points along gravity.
			float angle = Mathf.Atan2(v2.y - v1.y, v2.x - v1.x)*Mathf.Rad2Deg - 90;
			
			spriteRenderer.transform.eulerAngles = new Vector3(0.0f, 0.0f, angle);
		}
	}

	/// <summary>
	/// Updates the count label.
	/// </summary>
	void UpdateDurationLabel()
	{
		if (skillScript == null)
		{
			timerLabel.Text = string.Empty;
			
			return;
		}
		
		// Floored: 2.7 s shows "2". The text is rewritten only when the whole second changes.
		int timerNow = Mathf.FloorToInt(skillScript.Timer);
		
		if (timerCur != timerNow)
		{
			timerCur = timerNow;
			
			timerLabel.Text = skillScript != null ?  timerNow.ToString() : string.Empty;
		}
	}

	/// <summary>
	/// Destroies the baloon.
	/// </summary>
	public void DestroyBaloon()
	{
		// Stops UpdatePosition from turning the sprite while the exit clip plays.
		isDestroying = true;
		
		StartCoroutine(DestroyCoroutine());
	}

	/// <summary>
	/// Destroies the coroutine.
	/// </summary>
	/// <returns>The coroutine.</returns>
	IEnumerator DestroyCoroutine()
	{
		if (animation != null && animClip != null)
		{
			if (animation.GetClip(animClip.name) == null)
			{
				// The clip is added at runtime if the Animation lacks it, so Play by name can find
				// it.
				animation.AddClip(animClip, animClip.name);
			}
			
			float length = AnimationUtils.GetAnimationClipLenght(animClip);
			
			animation.Play(animClip.name);
			
			float startTime = Time.time;
			
			// Waits until the clip stops or its length has passed, whichever comes first. This
			// keeps a clip that keeps playing from holding the object.
			while (animation.isPlaying && Time.time - startTime < length)
			{
				yield return null;
			}
			
			animation.Stop();
		}
		
		// Reached even with no Animation or clip, so the balloon is always destroyed.
		Destroy(gameObject);
	}

	#endregion
}
