/// <summary>
/// Every time object awakes chooses randomly animation start and end frames. 
/// Be careful if you want attach it to object that play this animation in a row
/// Inspector start frame should be equals to zero!!!
/// </summary>

using UnityEngine;

public class RandomAnimationBehaviour : BaseAnimationBehaviour
{
	// rewind animation frames after start and end frames are chosen
	public bool RewindAfterStart;

	// choose only random start or end frame
	public bool Reverse;

	protected override void Awake() 
	{
		base.Awake();

		rewindAfterStart = RewindAfterStart;
		RandomizeFrames();
	}

	protected override void OnEnable() 
	{
		// Randomized before base.OnEnable so an automatic start uses the new range.
		RandomizeFrames();
		rewindAfterStart = RewindAfterStart;

		base.OnEnable();
	}

	/// <summary>
	/// Randomizes animation start and end frames. 
	/// </summary>
	void RandomizeFrames() 
	{
		int frameCount = AnimationUtils.GetAnimationClipFrameCount(clip);
		if (!Reverse) 
		{
			// Random.Range with ints excludes the maximum. Example: 30 frames give a start of
			// 0..29 and an end of 30.
			baseStartFrame = Random.Range(0, frameCount);
			baseEndFrame = frameCount;
		}
		else 
		{
			baseStartFrame = frameCount;
			// The start is above the end, so the clip plays backwards to a random frame.
			baseEndFrame = Random.Range(0, frameCount);
		}
	}
}
