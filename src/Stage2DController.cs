/*
 * Scales a 2D stage by 7.7 × 2 / active height and exposes that scale, marker positions and a
 * y-flip between coordinate systems through static members. Awake records the last-created
 * instance and fills unassigned transforms by child name. Several static members read that
 * instance and return 0, Vector3.one, the input unchanged or null when none exists. OnStageLoaded
 * and OnStageUnloaded are raised from Awake and OnDestroy.
 */
using UnityEngine;

public class Stage2DController : CachedBehaviour 
{
	private static Stage2DController instance = null;
	public static System.Action OnStageLoaded;
	public static System.Action OnStageUnloaded;
	
	public Transform StageHolder;
	public Transform MarkTopLeft;
	public Transform MarkBottomRight;
	public Transform MarkStart;
	public Transform LeftCollider;
	public Transform RightCollider;

	public bool adjustByDPI = false;
	public bool shrinkPortraitUI = false;
	public int sourceWidth = 2048;
	public int sourceHeight = 1536;

	/// <summary>
	/// Publishes this instance before raising OnStageLoaded, so handlers can already use the static
	/// members, but they run before the lookups by direct child name and before scaling. A missing
	/// child leaves its field null.
	/// </summary>
	void Awake()
	{
		instance = this;
		if(OnStageLoaded != null)
			OnStageLoaded();

		if(MarkBottomRight == null)
			MarkBottomRight = transform.FindChild("MarkBottomRight");
		if(MarkTopLeft == null)
			MarkTopLeft = transform.FindChild("MarkTopLeft");
		if(MarkStart == null)
			MarkStart = transform.FindChild("MarkStart");	
		
		if(LeftCollider == null)
			LeftCollider = transform.FindChild("_LeftCollider");
		if(RightCollider == null)
			RightCollider = transform.FindChild("_RightCollider");

		if(StageHolder == null)
			StageHolder = transform.FindChild("StageHolder");

		CalculateStageScale();
	}
	
	/// <summary>
	/// Skips non-positive heights, which would make scaleSize infinite or negative. It compares its
	/// own transform's scale with scaleSize but writes StageTransform, which is StageHolder when
	/// set, with z kept at 1. Example: height 1536 gives scaleSize ≈ 0.0013, so x and y become ≈
	/// 0.0013 × 7.7 ≈ 0.01.
	/// </summary>
	void CalculateStageScale()
	{
		float orthoSize = activeHeight;

		if(orthoSize > 0)
		{
			Vector3 currentScale = transform.localScale;
			if(!(Mathf.Abs(currentScale.x - scaleSize) <= float.Epsilon) || !(Mathf.Abs(currentScale.y - scaleSize) <= float.Epsilon) || !(Mathf.Abs(currentScale.z - scaleSize) <= float.Epsilon))
				StageTransform.localScale = new Vector3(scaleSize * cameraSize,scaleSize * cameraSize,1);
		}
	}
	
	float scaleSize
	{
		get
		{
			return 2f / activeHeight;
		}
	}

	float cameraSize
	{
		get
		{
			return 7.7f;
		}
	}

	public static float ScaleSize
	{
		get
		{
			return instance != null ? instance.scaleSize : 0;
		}
	}

	/// <summary>
	/// Inverse of the stage scale, half the active height over 7.7: for 1536, 768 / 7.7 ≈ 99.7.
	/// </summary>
	Vector3 localScale
	{
		get
		{
			return new Vector3(1f / scaleSize / cameraSize,1f / scaleSize / cameraSize,1);
		}
	}

	public static Vector3 LocalScale
	{
		get
		{
			return instance != null ? instance.localScale : Vector3.one;
		}
	}

	public int activeWidth
	{
		get
		{
			return sourceWidth;
		}
	}

	/// <summary>
	/// Floors the source height at 2. With shrinkPortraitUI on and a screen taller than wide,
	/// height grows by the aspect ratio, which lowers scaleSize: 1536 on a 1080×1920 screen gives
	/// round(1536 × 1920 / 1080) = 2731.
	/// </summary>
	public int activeHeight
	{
		get
		{
			int screenHeight = Screen.height;
			int height = Mathf.Max(2, sourceHeight);
			int width = Screen.width;

			if(shrinkPortraitUI && screenHeight > width)
			{
				height = Mathf.RoundToInt(height * ((float)(screenHeight) / width));
			}

			return (adjustByDPI) ? NGUIMath.AdjustByDPI(height) : height;
		}
	}

	void OnDestroy()
	{
		if(OnStageUnloaded != null)
			OnStageUnloaded();
	}
	
	public static Transform StageTransform
	{
		get
		{
			return instance != null ? (instance.StageHolder != null ? instance.StageHolder : instance.transform) : null; 
		}
	}

	public static Vector3 ConvertPhotoshopToScene(Vector3 photoshopPosition)
	{
		return instance != null ? instance.ConvertPhotoshopToSceneInternal(photoshopPosition) : photoshopPosition;
	}

	/// <summary>
	/// Flips y around half the active height, rounded up, and passes x and z through. For height
	/// 1536, y 0 becomes 768 and y 100 becomes 668; height 1537 flips around 769. Applying it twice
	/// returns the input.
	/// </summary>
	Vector3 ConvertPhotoshopToSceneInternal(Vector3 photoshopPosition)
	{
		Vector3 returnPosition = photoshopPosition;
		returnPosition.y = Mathf.Ceil(activeHeight/2f) - returnPosition.y;
		return returnPosition;
	}

	public static Vector3 ConvertSceneToPhotoshop(Vector3 scenePosition)
	{
		return instance != null ? instance.ConvertSceneToPhotoshopInternal(scenePosition) : scenePosition;
	}
	
	Vector3 ConvertSceneToPhotoshopInternal(Vector3 scenePosition)
	{
		Vector3 returnPosition = scenePosition;
		// Rounds the half up, as ConvertPhotoshopToScene does, so each is the other's inverse.
		returnPosition.y = Mathf.Ceil(activeHeight/2f) - returnPosition.y;
		return returnPosition;
	}

	public static Vector3 TopLeftMark
	{
		get
		{ 
			return instance.MarkTopLeft != null ? instance.MarkTopLeft.localPosition : Vector3.zero; 
		}
	}

	public static Vector3 BottomRightMark
	{
		get
		{ 
			return instance.MarkBottomRight != null ? instance.MarkBottomRight.localPosition : Vector3.zero; 
		}
	}

	public static Vector3 StartMark
	{
		get
		{
			return instance.MarkStart != null ? instance.MarkStart.localPosition : Vector3.zero;
		}
	}
}
