/// <summary>
/// Clamps the inspector start and end frames into the clip's frame range for playback.
/// </summary>
public class AnimationBehaviour : BaseAnimationBehaviour
{
	public int StartFrame;
	public int EndFrame;

	protected override void Awake() 
	{
		base.Awake();
		// With a 30-frame clip, StartFrame -5 becomes 0 and EndFrame 50 becomes 30.
		baseStartFrame = AnimationUtils.GetAnimationFrame(clip, StartFrame);
		baseEndFrame = AnimationUtils.GetAnimationFrame(clip, EndFrame);
	}
}
