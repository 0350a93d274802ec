/*
 * Drives an orthographic stage camera. It rests at a position chosen from the screen's aspect
 * ratio and can scroll down to a lower limit set by the lowest basket below the screen.
 * UpdateCameraProportion sets the size and maxPosition, StageCameraReInit collapses the range to
 * that point, and StageCameraUpdate widens it downward. FixedUpdate aims nextPosition at the
 * gamer's clamped height, hand control writes nextPosition instead, and LateUpdate eases the
 * camera toward it. Preview mode pauses both and runs two coroutine moves, down and then back,
 * before firing OnPreviewEnd.
 */
using UnityEngine;
using System.Collections;
using System;

[RequireComponent(typeof(Camera))]
public class CameraController : MonoBehaviour
{
	/// <summary>
	/// Set in Awake. Every static member reads through it, so they work only after this component
	/// has awoken.
	/// </summary>
	private static CameraController instance = null;

	public const float CAMERA_SIZE_16_10 = 6.39f;
	public const float CAMERA_SIZE_16_9 = 5.75f;
	public const float CAMERA_SIZE_4_3 = 7.70f;
	public const float CAMERA_SIZE_3_2 = 6.77f;
	
	public readonly Vector3 CAMERA_NORMAL_POSITION_16_10 = new Vector3(0f, 1.05f, -10f);
	public readonly Vector3 CAMERA_NORMAL_POSITION_16_9 = new Vector3(0f, 1.97f, -10f);
	public readonly Vector3 CAMERA_NORMAL_POSITION_4_3 = new Vector3(0f, 0f, -10f);
	public readonly Vector3 CAMERA_NORMAL_POSITION_3_2 = new Vector3(0f, 0.6f, -10f);
	
	public double CAMERA_PROPORTION_16_10{get{return Math.Round(1.6f, 2);}}
	public double CAMERA_PROPORTION_16_9{get{return Math.Round(16f / 9f, 2);}}
	public double CAMERA_PROPORTION_4_3{get{return Math.Round(4f / 3f, 2);}}
	public double CAMERA_PROPORTION_3_2{get{return Math.Round(3/2f, 2);}}
	
	private const float OBJECT_HEIGHT = 0.95f;
	private const float SCROLL_COEFF = 5f;
	private const float CAMERA_TILT_ROTATION_ANGLE = 1f;
	
	/// <summary>
	/// maxPosition is the rest (top) position, minPosition is the lowest allowed one, and
	/// nextPosition is the target LateUpdate eases toward.
	/// </summary>
	private Vector3 maxPosition = Vector3.zero;
	private Vector3 minPosition = Vector3.zero;
	private Vector3 nextPosition = Vector3.zero;
	
	/// <summary>
	/// Lowest off-screen basket found so far. Vector3.zero means none, which keeps the camera still
	/// (see IsMovable).
	/// </summary>
	private Vector3 lowerObjectPosition = Vector3.zero;
	private EScreenPropotion screenProportion = EScreenPropotion._4x3;
	
	public static bool IsPreviewMode { get; private set; }
	public static bool IsControlByHand { get; private set; }
	
	private const float cameraMovingDuration = 3f;
	private Camera mainCamera;
	private Camera uiCamera;
	
	public static Camera MainCamera
	{
		get
		{
			return instance.mainCamera;
		}
	}

	public static Camera UICamera
	{
		get
		{
			return instance.uiCamera;
		}
	}
	
	public static void SetControlByHand(bool value)
	{
		IsControlByHand = value;
	}
	
	public static bool IsMovable
	{
		get
		{
			return instance.lowerObjectPosition != Vector3.zero;
		}
	}
	
	public static float MovableOffset
	{
		get
		{
			return MainCamera.transform.position.y - instance.maxPosition.y;
		}
	}
	
	//============================================
	//PROPORTION
	//============================================	
	public static EScreenPropotion ScreenProportion
	{
		get{ return instance.screenProportion; }
	}
	
	//============================================
	//MONOBEHAVIR METHODS
	//============================================
	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(this);
		
		mainCamera = GetComponent<Camera>();
		uiCamera = Utils.FindCameraForLayer(Utils.LayerMaskEnum.NGUI);
	}
	
	//============================================
	//SCREEN PROPOTION
	//============================================
	public static void UpdateCameraProportion(Action callback)
	{
		instance.UpdateCameraProportionInternal(callback);
	}
	
	/// <summary>
	/// Order matters here: the ratio picks the size and maxPosition, then nextPosition is reset to
	/// that rest point before the callback runs.
	/// </summary>
	private void UpdateCameraProportionInternal(Action callback)
	{
		screenProportion = GetScreenPropotion(mainCamera);
		UpdateCameraProtoption(screenProportion);
		nextPosition = maxPosition;
		
		if (callback != null)
			callback();
	}
	
	private void UpdateCameraProtoption(EScreenPropotion currentProportion)
	{
		float size = 0f;
		Vector3 pos = Vector3.zero;
		switch (currentProportion)
		{
			case EScreenPropotion._16x10:
				size = CAMERA_SIZE_16_10;
				pos = CAMERA_NORMAL_POSITION_16_10;
				break;
				
			case EScreenPropotion._16x9:
				size = CAMERA_SIZE_16_9;
				pos = CAMERA_NORMAL_POSITION_16_9;
				break;
				
			case EScreenPropotion._4x3:
				size = CAMERA_SIZE_4_3;
				pos = CAMERA_NORMAL_POSITION_4_3;
				break;
				
			case EScreenPropotion._3x2:
				size = CAMERA_SIZE_3_2;
				pos = CAMERA_NORMAL_POSITION_3_2;
				break;
				
			default: break;
		}
		
		mainCamera.orthographicSize = size;
		maxPosition = pos;
	}
	
	/// <summary>
	/// Rounds width/height to two decimals and tests the four ratios in turn. For example,
	/// 1920x1080 gives 1.78, which misses 1.6 by 0.18 but equals the rounded 16/9, so the result is
	/// _16x9. A ratio that matches none, such as 2560x1080 at 2.37, falls back to _16x9.
	/// </summary>
	private EScreenPropotion GetScreenPropotion(Camera camera)
	{
		double raw = (double)camera.pixelWidth / camera.pixelHeight;
		double prop = Math.Round(raw, 2);
		EScreenPropotion result = EScreenPropotion._16x9;
		if (IsProportionSimilar(prop, CAMERA_PROPORTION_16_10))
		{
			result =  EScreenPropotion._16x10;
		}
		else if (IsProportionSimilar(prop, CAMERA_PROPORTION_16_9))
		{
			result =  EScreenPropotion._16x9;
		}
		else if (IsProportionSimilar(prop, CAMERA_PROPORTION_4_3))
		{
			result =  EScreenPropotion._4x3;
		}
		else if (IsProportionSimilar(prop, CAMERA_PROPORTION_3_2))
		{
			result =  EScreenPropotion._3x2;
		}

        Debug.Log(string.Format(
            "ScreenProportion: pixelWidth={0}, pixelHeight={1}, propRaw={2}, prop={3}, CAMERA_PROPORTION_16_9={4}, CAMERA_PROPORTION_4_3={5}, result={6}",
            camera.pixelWidth, camera.pixelHeight, raw, prop, CAMERA_PROPORTION_16_9, CAMERA_PROPORTION_4_3, result));
		
		return result;
	}
	
	/// <summary>
	/// A tolerance of 0.03 keeps the targets 1.33, 1.5, 1.6 and 1.78 from overlapping, so at most
	/// one can match.
	/// </summary>
	private bool IsProportionSimilar(double x, double y)
	{
		return Mathf.Abs((float)x - (float)y) <= 0.03f;
	}
	
	//============================================
	//CAMERA MOVING
	//============================================
	Vector3 CalculateMinPosition(Vector3 bottomPos)
	{
		// Places the camera centre so its bottom edge sits OBJECT_HEIGHT below the basket. With
		// size 5.75 and a basket at y -8, y = -8 - 0.95 + 5.75 = -3.2, and the bottom edge is
		// -8.95.
		Vector3 resultMinPosition = Vector3.zero;
		resultMinPosition.x = MainCamera.transform.position.x;
		resultMinPosition.y = bottomPos.y;
		resultMinPosition.y = resultMinPosition.y - OBJECT_HEIGHT + mainCamera.orthographicSize;
		resultMinPosition.z = instance.maxPosition.z;
		return resultMinPosition;
	}
	
	void FixedUpdate()
	{
		// Skipped during preview and hand control so those paths own nextPosition. The gamer's y
		// is clamped to the range: with min -3.2 and max 1.97, a gamer at 5 gives 1.97 and one at
		// -10 gives -3.2.
		if (IsMovable && !IsPreviewMode && !IsControlByHand)
		{
			float gamerPosY = GamerController.gamer.GamerScript.Position.y;
			nextPosition = maxPosition;
			nextPosition.y = Math.Min(maxPosition.y, Math.Max(gamerPosY, minPosition.y));

			// Slider value is y's place between minPosition.y (0) and maxPosition.y (1).
			StageScoreWindowV2.SetSliderValue(Mathf.InverseLerp(minPosition.y, maxPosition.y, nextPosition.y));
		}
	}
	
	public static void SetPositionByHand(float value)
	{
		instance.SetPositionByHandInternal(value);
	}
	
	private void SetPositionByHandInternal(float value)
	{
        // Inverse of the slider mapping: value 0 goes to minPosition.y and value 1 to maxPosition.y.
        nextPosition.y = Mathf.Lerp(minPosition.y, maxPosition.y, value);
	}
	
	public static void SetDeltaByHand(float screenDelta)
	{
		instance.SetDeltaByHandInternal(screenDelta);
	}
	
	private void SetDeltaByHandInternal(float screenDelta)
	{
		// The drag scales with its share of the screen height and with the full range, measured
		// from the camera's current y rather than nextPosition. With a 5.17 range, 216 px on a
		// 1080 px screen gives 0.2 * 5.17 * 5 = 5.17, the whole range; the result is then clamped.
		float cameraDelta = maxPosition.y - minPosition.y;
		
		float screenCoeff = screenDelta / Screen.height;
		float resultDelta = screenCoeff * cameraDelta * SCROLL_COEFF;
		nextPosition.y = Mathf.Min(maxPosition.y, 
			Mathf.Max(minPosition.y, MainCamera.transform.position.y + resultDelta));
	}
	
	void LateUpdate()
	{
		// Unlike FixedUpdate, this still runs under hand control, so hand-set targets are
		// followed. A factor of speed * deltaTime covers a fraction of the remaining gap each
		// frame, so the camera eases out.
		if (IsMovable && !IsPreviewMode)
		{
			//Interpolation
			float speed = IsControlByHand ? GameDictionaries.GlobalSettings.StageCameraControlByHandSpeed : GameDictionaries.GlobalSettings.StageCameraNormalSpeed;
			MainCamera.transform.position = Vector3.Lerp(MainCamera.transform.position, nextPosition, speed * Time.deltaTime);
		}
	}

	public static void StageCameraReInit()
	{
		// Collapses the range to the rest point and clears lowerObjectPosition, so the camera
		// stays still until StageCameraUpdate finds a basket. It reads the maxPosition that
		// UpdateCameraProportion set.
		MainCamera.transform.position = instance.minPosition = instance.maxPosition;
		instance.lowerObjectPosition = Vector3.zero;
		instance.nextPosition = instance.maxPosition;
	}
	
	public static void StageCameraUpdate()
	{
		instance.StageCameraUpdateInternal();
	}
	
	private void StageCameraUpdateInternal()
	{
		foreach (BaseBasketObject basket in StageController.StageParameters.Baskets)
		{
			if (basket != null)
			{
				Vector3 basketSceneVectorPosition = basket.transform.position;
				// A screen y below 0 means the basket is under the bottom edge. The comparison
				// keeps only the lowest basket, and because it starts from zero, only baskets
				// below world y 0 qualify.
				if (MainCamera.WorldToScreenPoint(basketSceneVectorPosition).y < 0f && lowerObjectPosition.y > basketSceneVectorPosition.y)
				{
					lowerObjectPosition = basketSceneVectorPosition;
					minPosition = CalculateMinPosition(lowerObjectPosition);
				}
			}
		}
	}
	
	public static void StartPreview()
	{
		// Needs a lower limit. The down move chains BackPreview, which chains CancelPreview to
		// restore nextPosition and clear the flag.
		if (!IsPreviewMode && instance.lowerObjectPosition != Vector3.zero)
		{
			IsPreviewMode = true;
			instance.StartCoroutine(instance.MoveCamera(instance.minPosition, instance.BackPreview));
		}
	}
	
	void BackPreview()
	{
		StartCoroutine(MoveCamera(maxPosition, CancelPreview));
	}
	
	void CancelPreview()
	{
		nextPosition = maxPosition;
		IsPreviewMode = false;
		if (OnPreviewEnd != null)
			OnPreviewEnd();
	}
	
	public static System.Action OnPreviewEnd;
	
	IEnumerator MoveCamera(Vector3 dest, System.Action onEnd = null)
	{
		// Sine easing over cameraMovingDuration: halfway through, sin(π/4) ≈ 0.71 of the distance
		// is covered. The clock advances only while GlobalEnabled is set, so the move pauses
		// rather than jumps.
		float curDuration = 0f;
		Vector3 startPosition = MainCamera.transform.position;
		
		while(curDuration < cameraMovingDuration)
		{
			yield return null;
			if (GlobalSettingsController.GlobalEnabled)
			{
				curDuration += Time.deltaTime;
				float sinePart = Mathf.Sin(0.5f * Mathf.PI * curDuration/cameraMovingDuration);
				MainCamera.transform.position = Vector3.Lerp(startPosition, dest, sinePart);
			}
		}

		if (onEnd != null)
		{
			onEnd();
		}
	}
}
