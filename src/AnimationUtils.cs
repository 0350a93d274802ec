using UnityEngine;
using System;

public class AnimationUtils
{
	/// <summary>
	/// Gets the animation clip lenght.
	/// </summary>
	/// <returns>The animation clip lenght.</returns>
	/// <param name="clip">Clip.</param>
	public static float GetAnimationClipLenght(AnimationClip clip)
	{
		if (clip != null)
		{
			var frames = GetAnimationClipFrameCount(clip);
			// Length comes from the floored frame count. Example: 30 fps and 1.05 s give 31
			// frames, so about 1.033 s.
			return frames / clip.frameRate;
		}
		
		return 0.0f;
	}

	/// <summary>
	/// Gets the animation clip length
	/// </summary>
	/// <returns>The animation clip lenght</returns>
	/// <param name="clip">Animation clip</param>
	/// <param name="startFrame">Start frame</param>
	/// <param name="endFrame">End frame</param>
	public static float GetAnimationClipLenght(AnimationClip clip, int startFrame, int endFrame)
	{
		// Abs makes reversed ranges give a positive duration. Example: frames 40 to 10 at 30 fps
		// give 1 s.
		var frames = Mathf.Abs(endFrame - startFrame);
		return clip != null ? frames / clip.frameRate : 0.0f;
	}
	
	/// <summary>
	/// Gets the animation clip frame count.
	/// </summary>
	/// <returns>The animation clip frame count.</returns>
	/// <param name="clip">Clip.</param>
	public static int GetAnimationClipFrameCount(AnimationClip clip)
	{
		// Floor drops a partial trailing frame; a null clip gives 0.
		return clip != null ? (int)Math.Floor(clip.frameRate * clip.length) : 0;
	}

	/// <summary>
	/// Gets the animation frame.
	/// </summary>
	/// <returns>The animation frame.</returns>
	/// <param name="clip">Clip.</param>
	/// <param name="frame">Frame.</param>
	public static int GetAnimationFrame(AnimationClip clip, int frame)
	{
		if (clip != null)
		{
			int frameCount = GetAnimationClipFrameCount(clip);
			// Example: -5 gives 0, and 100 on a 60-frame clip gives 60.
			return Math.Max(0, Math.Min(frame, frameCount));
		}
	
		return 0;
	}
}
