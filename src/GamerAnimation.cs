/*
 * Loops the idle eye animation. Start plays the clip on every non-null left and right eye
 * Animation, then reschedules itself after the first left eye clip's length, or 1 second when that
 * entry is null.
 */
using UnityEngine;


public class GamerAnimation : CachedBehaviour 
{ 
	private const string eye_anim_name = "panda_eyes_idle01";

	public Animation[] eye_anim_left;
	public Animation[] eye_anim_right;

	void Start()
	{
		AnimateEyes();
	}
	
	private void AnimateEyes()
	{
		foreach (Animation anim in eye_anim_left)
		{
			if (anim != null)
			{
				anim.PlayQueued(eye_anim_name, QueueMode.PlayNow);
			}
		}
		
		foreach (Animation anim in eye_anim_right)
		{
			if (anim != null)
			{
				anim.PlayQueued(eye_anim_name, QueueMode.PlayNow);
			}
		}

		// The period comes from the first left eye only, e.g. a 2.5-second clip replays every 2.5
		// seconds on all eyes.
		float time = eye_anim_left[0] != null ? eye_anim_left[0].clip.length : 1.0f;

		TimeCheckController.RunCallbackWithDelay(AnimateEyes, time);
	}
}
