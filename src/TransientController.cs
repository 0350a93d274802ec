/*
 * Plays a full-screen transition from a persistent singleton by animating the _InnerRadius shader
 * float on a copy of the transition material. TransientOut and TransientIn choose the radius ends
 * and the loading-screen hooks, Transient plays a sound and restarts the coroutine, and
 * ChangeTransient enables the overlay and its collider, interpolates over the given time and
 * reports each frame through OnTransientChanged. It then hides the overlay when the final radius
 * is above 0.5 and calls onEnd a second later.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;

public class TransientController : MonoBehaviour 
{
	[SerializeField]
	private MeshRenderer				transientRenderer = null;
	[SerializeField]
	private Material					transientMaterial = null;
	[SerializeField]
	private BoxCollider					transientCollider = null;
	[SerializeField]
	private GameObject					transientGO = null;

	[SerializeField]
	private Canvas					loadingCanvas = null;
	[SerializeField]
	private Text						loadingLabel = null;
	[SerializeField]
	private Text						tooltipLabel = null;

	[SerializeField]
	private GameObject					leftBlack = null;
	[SerializeField]
	private GameObject					rightBlack = null;
	[SerializeField]
	private bool						isBordersAllowed = true;

	private MeshRenderer				transient = null;
	private float						innerValue = 0f;

	public const float					TRANSIENT_TIME = 0.5f; 

	static TransientController instance = null;
	bool isActive = false;

	public static float InnerValue { get { return instance.innerValue; } }
	public static bool IsActive { get { return instance.isActive; } }

	public static Action<float> OnTransientChanged = null;

	private void Awake()
	{
		instance = this;
		DontDestroyOnLoad (this);

		transient = transientRenderer;
		// The copy keeps SetFloat calls off the serialized material asset.
		transient.material = new Material (transientMaterial);

		// Unassigned borders are looked up as direct children by name; Awake only activates them,
		// never deactivates them.
		if (leftBlack == null)
		{
			var leftChild = gameObject.transform.FindChild("leftBlack");
			leftBlack = (leftChild != null) ? leftChild.gameObject : null;
		}
		if ((leftBlack != null) && isBordersAllowed)
		{
			leftBlack.SetActive (true);
		}

		if (rightBlack == null)
		{
			var rightChild = gameObject.transform.FindChild("rightBlack");
			rightBlack = (rightChild != null) ? rightChild.gameObject : null;
		}
		if ((rightBlack != null) && isBordersAllowed)
		{
			rightBlack.SetActive (true);
		}
	}

	public static void TransientOut(float time, Action onEnd = null)
	{
		instance.Transient (-0.05f, 0.58f, time, onEnd, instance.HideLoading);
	}
	
	public static void TransientIn(float time, bool showLoading, Action onEnd = null)
	{
		instance.Transient (0.58f, -0.05f, time, onEnd, null, () => 
			{
				if (showLoading)
					instance.ShowLoading ();
				else
					instance.HideLoading();
			});
	}

	private void Transient(float from, float to, float time, Action onEnd = null, Action atStart = null, Action atEnd = null)
	{
		SoundController.PlaySoundSingle ("transition");
		// Stopping running coroutines lets a new transition replace one in progress, whose onEnd
		// then never runs.
		instance.StopAllCoroutines ();
		instance.StartCoroutine (instance.ChangeTransient (from, to, time, onEnd, atStart, atEnd));
	}

	IEnumerator ChangeTransient(float from, float to, float time, Action onEnd = null, Action atStart = null, Action atEnd = null)
	{
		if (atStart != null)
		{
			atStart();
			yield return new WaitForEndOfFrame();
		}

		if (!transientGO.activeSelf)
			transientGO.SetActive(true);

		if (!transientCollider.enabled)
			transientCollider.enabled = true;

		isActive = true;

		// Both ends are clamped to [-0.05, 1]; the overlay stays enabled after TransientIn, which
		// ends at -0.05, and is switched off after TransientOut, which ends at 0.58.
		from = Mathf.Max(-0.05f, Mathf.Min(from, 1f));
		to = Mathf.Max(-0.05f, Mathf.Min(to, 1f));

		transient.material.SetFloat("_InnerRadius", innerValue = from);

		float timer = 0;
		float startTime = Time.time;
		float delta = to - from;

		// Time.time is read after each yield: with time 0.5, a frame at 0.25 s gives percent 0.5
		// and, going 0.58 to -0.05, radius 0.58 - 0.63 * 0.5 = 0.265. A zero time skips the loop,
		// and OnTransientChanged is not called for the final value.
		while ((timer = Time.time - startTime) < time)
		{
			yield return null;
			
			float percent = timer / time;
			transient.material.SetFloat("_InnerRadius", innerValue = (from + delta * percent));

			if (OnTransientChanged != null)
				OnTransientChanged(innerValue);
		}

		isActive = false;

		transient.material.SetFloat("_InnerRadius", innerValue = to);

		if ((innerValue > 0.5f) && transientCollider.enabled && transientGO.activeSelf)
		{
			transientCollider.enabled = false;
			transientGO.SetActive(false);
		}

		if (atEnd != null)
		{
			atEnd();
			yield return new WaitForEndOfFrame();
		}
		// onEnd waits a further second after the final radius and atEnd.
		yield return new WaitForSeconds(1f);
		if (onEnd != null)
			onEnd();
	}

	void ShowLoading()
	{
		loadingCanvas.enabled = true;
		loadingLabel.text = LocaleResources.GetStringByName ("preloader_window_title_string");
		var tooltip = GameDictionaries.GetNextLoadingTooltip ();
		tooltipLabel.text = (tooltip != null) ? LocaleResources.GetStringByName (tooltip.LocaleKey) : string.Empty;
	}

	void HideLoading()
	{
		tooltipLabel.text = loadingLabel.text = string.Empty;
		loadingCanvas.enabled = false;
	}
}
