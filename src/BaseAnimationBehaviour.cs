using System.Collections;
using UnityEngine;

/// <summary>
/// Base class for playing animations from unity animation component  
/// </summary>
[RequireComponent(typeof(Animation))]
public abstract class BaseAnimationBehaviour :  CachedBehaviour
{
	#region Public unity properties
	// animation clip that we want to play
	public AnimationClip clip;

	// is animation will be looped
	public bool Looping;

	// play animation immediately after object awaken
	public bool RunAfterStart;

	// play animation RIGHT NOW!!! (this is for debug)
	public bool RunNow;
	#endregion
	
	#region Private members
	/// <summary>
	/// Animation start frame calculated from inspector fields 
	/// </summary>
	protected int baseStartFrame;

	/// <summary>
	/// Animation end frame calculated from inspector fields 
	/// </summary>
	protected int baseEndFrame;
	
	// if we play animation through first time
	protected bool firstTimePlayed;

	/// <summary>
	/// Animation start frame. Shows actual animation start frame. 
	/// </summary>
	int startFrame 
	{
		// With rewindAfterStart set, every play after the first covers the whole clip from frame
		// 0.
		get { return rewindAfterStart && firstTimePlayed ? 0 : baseStartFrame; }
	}
	
	/// <summary>
	/// Animation end frame. Shows actual animation end frame. 
	/// </summary>
	int endFrame 
	{
		get { return rewindAfterStart && firstTimePlayed ? AnimationUtils.GetAnimationClipFrameCount(clip) : baseEndFrame; }
	}
	
	// if we need to play animation from start to end at the beginning and than from end to start
	protected bool rewindAfterStart;
	#endregion

	#region Unity lifetime methods
	protected virtual void Awake() 
	{
		if (animation == null)
		{
			gameObject.AddComponent<Animation>();
		}

		if (animation != null)
		{
			// The clip plays only through StartAnimation, never on its own.
			animation.playAutomatically = false;
			animation.animatePhysics = false;
		}
	}

	/// <summary>
	/// Some preparations for awaken of behaviour.
	/// </summary>
	protected virtual void Start() 
	{
		// Reset so the first play uses the chosen frame range.
		firstTimePlayed = false;

		/* run animation if we properly set the runAfterStart flag */
		if (RunAfterStart)
			StartAnimation();
	}

	protected virtual void Update() 
	{
		/* run animation if we properly set the runNow flag */
		if (RunNow)
		{
			// Cleared before starting so the request runs once.
			RunNow = false;
			StartAnimation();
		}
	}

	/// <summary>
	/// Executes every time GameObject with this behaviour becomes active. 
	/// </summary>
	protected virtual void OnEnable() 
	{
		// Each activation plays the chosen range first again.
		firstTimePlayed = false;

		/* run animation if we properly set the runAfterStart flag */
		if (RunAfterStart)
			StartAnimation();
	}

	/// <summary>
	/// Executes every time GameObject with this behaviour becomes inactive. 
	/// </summary>
	protected virtual void OnDisable() 
	{
		/* stop animation if it is still playing */
		if (animation.isPlaying)
			animation.Stop();

		// The coroutine was started by name, so it can only be stopped by the same string.
		StopCoroutine("LoopAnimation");
	}
	#endregion

	/// <summary>
	/// Start playing of the most recent sprite animation 
	/// </summary>
	/// <param name="playReverse">Play animation in reverse. For test purposes ONLY!</param>	
	public void StartAnimation(bool playReverse = false)
	{
		if (animation.isPlaying)
			animation.Stop();
		
		if (clip != null)
		{
			float clipDuration;
			// The clip is added again on each play, so the range it plays is this play's.
			animation.RemoveClip(clip.name);
			
			// play from first to last frame
			if (startFrame == 0 && Mathf.Abs(endFrame - startFrame) >= AnimationUtils.GetAnimationClipFrameCount(clip))
			{
				clipDuration = AnimationUtils.GetAnimationClipLenght(clip);
				animation.AddClip(clip, clip.name);
			}
			else
			{
				// play custom frames
				clipDuration = AnimationUtils.GetAnimationClipLenght(clip, startFrame, endFrame);
				animation.AddClip(clip, clip.name, startFrame, endFrame);
			}		   
			
			// Start above end means backwards, as RandomAnimationBehaviour sets when Reverse is
			// on.
			bool reverse = startFrame > endFrame;
			
			if (playReverse)
				reverse = !reverse;
			
			if (reverse)
			{
				/* play animation in reverse */
				animation[clip.name].speed = -1;
				// Reverse playback starts at the end and runs at speed -1.
				animation[clip.name].time = clipDuration;
			}
			else
			{
				/* play animation straight */
				animation[clip.name].speed = 1;
				animation[clip.name].time = 0;
			}

			animation.Play(clip.name);

			// From the next call on, startFrame and endFrame switch to the full clip if
			// rewindAfterStart is set.
			if (!firstTimePlayed)
				firstTimePlayed	= true;
			
			if (Looping)
			{
				/* don't forget to stop and start coroutine because this is the only way to update times */
				StopCoroutine("LoopAnimation");
				// The delay equals one play's duration, so each loop starts as the previous play
				// ends; restarting refreshes the delay.
				StartCoroutine("LoopAnimation", clipDuration);
			}	
		}
	}

	/// <summary>
	/// Loops the animation. This coroutine adds delay in-between sprite animations 
	/// </summary>
	/// <param name="delayInSeconds">Delay between loop in seconds. Usually this is equal to animation clip duration</param> 
	IEnumerator LoopAnimation(float delayInSeconds)
	{
		// Clearing Looping ends the loop after the current wait.
		while(Looping)
		{
			yield return new WaitForSeconds(delayInSeconds);
			
			StartAnimation();
		}
	}
}
