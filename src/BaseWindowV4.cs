/*
 * Base for UI windows that appear and disappear by switching their direct children on or off,
 * optionally playing a frame range of a clip on the attached animation component. In Awake each
 * concrete window type registers its first instance in a static registry, which the static members
 * use to list visible windows, relocalize every window, and hide windows in bulk. Show makes the
 * window visible, cancels any hide still pending and schedules its callback for when the show
 * clip's length has elapsed. Hide plays the hide clip and defers HideNow through the coroutine
 * started by name as "HideWithDelay", which is how Show can stop it. Windows flagged with
 * StopPlayingIfShown sit in a static stop list while shown, and
 * GlobalSettingsController.GlobalEnabled is kept true only while that list is empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

[RequireComponent(typeof(Animation))]
public abstract class BaseWindowV4 : CachedBehaviour
{
    public const string OnShowAnimationName = "OnShowAnimation";
    public const string OnHideAnimationName = "OnHideAnimation";

    /// <summary>
    /// Per-object reference to this window, set in Awake; AttachWidget uses it as the parent for
    /// attached widgets.
    /// </summary>
    private BaseWindowV4 instance;

    protected bool visible = false;

	/// <summary>
	/// Keyed by concrete window type; only the first instance of a type to run Awake is stored, so
	/// every static helper acts on at most one window per type.
	/// </summary>
	private static Dictionary<Type, BaseWindowV4> instances = new Dictionary<Type, BaseWindowV4>();
    /// <summary>
    /// Windows with StopPlayingIfShown that are currently shown, keyed by type; CheckStopList
    /// derives the global enabled flag from its count.
    /// </summary>
    private static Dictionary<Type, BaseWindowV4> stoplist = new Dictionary<Type, BaseWindowV4>();

    public static List<BaseWindowV4> ShowedWindows
    {
        get
        {
            // Builds a new list on each call, filtering on the visible flag set by SetVisibility
            // rather than on IsShowing.
            return instances.Values.ToList().FindAll(x => x.visible == true);
        }
    }

    public static List<Type>ShowedWindowsType
    {
        get
        {
            List<Type> result = new List<Type>();
            ShowedWindows.ForEach(x => result.Add(x.GetType()));
            return result;
        }
    }

	public static void UpdateLocalization()
	{
        // Iterates a copy of the registry values, and the null test skips windows whose Unity
        // object has been destroyed.
        List<BaseWindowV4> baseWindows = instances.Values.ToList();
        foreach (BaseWindowV4 window in baseWindows)
        {
            if(window != null)
            {
                // Each window gets its own try so a failing SetLocale is logged with its type and
                // the remaining windows are still relocalized.
                try
                {
                    window.SetLocale();
                }
                catch (Exception ex)
                {
                    AnalyticController.logError("UpdateLocalization", ex.ToString(), window.GetType());
                }
            }
        }
	}

    public bool IsAnimationPlaying
    {
        get
        {
            // True while any clip is playing, whether it is the show clip or the hide clip.
            return animation.isPlaying;
        }
    }

    #region MonoBehaviour

    //----------------------------------------------------------------------------------------------
    // MonoBehaviour
    //----------------------------------------------------------------------------------------------

    public GameObject containter;

    public AnimationClip OnShowAnimation;
    /// <summary>
    /// Frame settings are passed through AnimationUtils.GetAnimationFrame before use; a start frame
    /// greater than the end frame plays the segment backwards (see PlayWindowAnimation).
    /// </summary>
    public int OnShowStartFrame = 0;
    public int OnShowEndFrame = 0;

    public AnimationClip OnHideAnimation;
    public int OnHideStartFrame = 0;
    public int OnHideEndFrame = 0;

    /// <summary>
    /// When set, showing this window adds it to the static stop list, which switches
    /// GlobalSettingsController.GlobalEnabled off until it is hidden again.
    /// </summary>
    public bool StopPlayingIfShown = false;

    /// <summary>
    /// Called from Update on Return or keypad Enter; null does nothing. Because SetVisibility
    /// deactivates only the children, Update keeps running while the window is hidden.
    /// </summary>
    protected Action onPressEnter;

    /// <summary>
    /// Not virtual, so a subclass declaring its own Awake hides this one and must call base.Awake
    /// to register and configure the animation. Turning off playAutomatically means clips start
    /// only through PlayWindowAnimation.
    /// </summary>
    protected void Awake()
    {
        instance = this;

        useGUILayout = false;
        animation.enabled = true;
        animation.playAutomatically = false;
        animation.animatePhysics = false;

		Type wndType = GetType();
		if (!instances.ContainsKey(wndType))
		{
			instances.Add(wndType, this);
		}
    }

    protected void Update()
    {
        if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            if(onPressEnter != null)
            {
                onPressEnter();
            }
        }
    }

    #endregion

    //----------------------------------------------------------------------------------------------
    // public
    //----------------------------------------------------------------------------------------------

    protected static T LoadAndGetPrefab<T>() where T : UnityEngine.Component
    {
        // Without the NGUIMain instance there is nowhere to parent the window, so null is returned
        // before any load.
        if(NGUIMain.Instance == null)
        {
            Debug.LogError("NGUIMain.Instance == NULL!!!");
            return null;
        }

        string path = "Prefabs/Windows/";
        // The resource path comes from the type's string form, e.g. T = CommonPopupWindow gives
        // "Prefabs/Windows/CommonPopupWindow".
        path += typeof(T);
        Transform parent = NGUIMain.Instance.transform;
        // Windows go under the first child of the NGUIMain object, while anchoring below targets
        // the NGUIMain object itself.
        Transform root = parent.GetChild(0).transform;
        GameObject loadedObject = AssetController.Load(path);

        // The prefab's stored position and rotation are read before instantiating and reapplied as
        // local values after reparenting, so they become offsets within the root.
        Vector3 prefabPosition = loadedObject.transform.position;
        Quaternion prefabRotation = loadedObject.transform.rotation;

        GameObject instance = UnityEngine.Object.Instantiate(loadedObject);

        instance.transform.parent = root;
        instance.transform.localScale = Vector3.one;
        instance.transform.localPosition = prefabPosition;
        instance.transform.localRotation = prefabRotation;

        // Removes the "(Clone)" suffix Unity adds to instantiated objects.
        instance.name = instance.name.Replace("(Clone)", string.Empty);

        NGUIAnchorHolder anchorHolder = instance.gameObject.GetComponent<NGUIAnchorHolder>();
        UIWidget parentWidget = instance.gameObject.GetComponent<UIWidget>();

        // Anchoring happens only when the prefab has both an anchor holder and a widget; its
        // insets come from the holder.
        if(anchorHolder != null &&  parentWidget != null) {
            parentWidget.SetAnchor(parent.gameObject,
                anchorHolder.Left,
                anchorHolder.Bottom,
                anchorHolder.Right,
                anchorHolder.Top);
        }

        // Returns null when the prefab has no T component.
        return instance.GetComponent<T>();
    }

    /// <summary>
    /// Position and scale are set as local values, but rotation goes through eulerAngles, which is
    /// a world rotation.
    /// </summary>
    protected void AttachWidget(UIWidget widget, Vector3 pos, Vector3 rot, Vector3 scale)
    {
        if (widget != null && widget.transform != null)
        {
            widget.transform.parent = instance.transform;
            widget.transform.localPosition = pos;
            widget.transform.eulerAngles = rot;
            widget.transform.localScale = scale;
        }
    }

    //----------------------------------------------------------------------------------------------
    // control methods
    //----------------------------------------------------------------------------------------------

    private bool isShowing = false;
    private bool isHiding = false;

    /// <summary>
    /// Called for every registered window by UpdateLocalization.
    /// </summary>
    protected abstract void SetLocale();
    protected abstract void SetControls();

    public bool IsShowing
    {
        // True from Show until the show clip's length has elapsed, or only during the call when
        // there is no show clip.
        get { return isShowing; }
    }

    // public

    public void Show(Action action = null)
    {
        // windows are not shown while the transient mode is active
        if (TransientController.IsActive)
        {
            return;
        }

        // Visibility is switched on before the clip starts so the animated children are active
        // while it plays.
        SetVisibility(true);
        isShowing = true;
        // A hide still playing out is called off, so it does not hide the window shown again.
        StopCoroutine("HideWithDelay");
        isHiding = false;

        // A clip left under this name by the previous Show is removed so PlayWindowAnimation can
        // add it again from the current frame settings.
        if (animation.GetClip(OnShowAnimationName) != null)
        {
            animation.RemoveClip(OnShowAnimationName);
        }
            
        // The window joins the stop list as soon as showing starts, not when the clip ends.
        AddToStopListIfNeed();

        if (OnShowAnimation != null)
        {
             // The length is computed the same way PlayWindowAnimation computes it, so the
             // callback and the reset of isShowing line up with the end of the clip.
             int firstFrame = AnimationUtils.GetAnimationFrame(OnShowAnimation, OnShowStartFrame);
             int endFrame = AnimationUtils.GetAnimationFrame(OnShowAnimation, OnShowEndFrame);
             float animationLength = AnimationUtils.GetAnimationClipLenght(OnShowAnimation, firstFrame, endFrame);

            PlayWindowAnimation(OnShowAnimation, OnShowAnimationName, OnShowStartFrame, OnShowEndFrame);

            // These coroutines are not stopped by a later Hide, so the callback still runs if the
            // window is hidden before the clip ends.
            StartCoroutine(DoAction(action, animationLength));
            StartCoroutine(DoAction(() => { isShowing = false; }, animationLength));
        }
        else
        {
            isShowing = false;
            // Even with no delay the callback goes through a coroutine, so it runs after Show has
            // returned.
            StartCoroutine(DoAction(action, 0));
        }
    }

    public bool IsHiding
    {
        get { return isHiding; }
    }

    public void Hide(Action action = null)
    {
        // Repeated calls while a hide is in progress are ignored, callback included.
        if (!isHiding)
        {
            // The stop list is left when hiding starts, not when the window actually disappears.
            RemoveFromStopListIfNeed();
            isHiding = true;

            if (animation.GetClip(OnHideAnimationName) != null)
            {
                animation.RemoveClip(OnHideAnimationName);
            }

            if (OnHideAnimation != null)
            {
                 int startFrame = AnimationUtils.GetAnimationFrame(OnHideAnimation, OnHideStartFrame);
                 int endFrame = AnimationUtils.GetAnimationFrame(OnHideAnimation, OnHideEndFrame);
                 float animationLength = AnimationUtils.GetAnimationClipLenght(OnHideAnimation, startFrame, endFrame);

                PlayWindowAnimation(OnHideAnimation, OnHideAnimationName, OnHideStartFrame, OnHideEndFrame);

                StartCoroutine(DoAction(action, animationLength));
                // Started by name so that Show's StopCoroutine("HideWithDelay") can cancel it if
                // the window is shown again mid-hide.
                StartCoroutine("HideWithDelay", animationLength);
            }
            else
            {
                // Without a hide clip the window disappears at once and only the callback is
                // deferred.
                HideNow();
                StartCoroutine(DoAction(action, 0));
            }
        }
    }

    /// <summary>
    /// Takes the raw frame settings and converts them itself. Any clip still playing, such as a
    /// show interrupted by Hide, is stopped first.
    /// </summary>
    private void PlayWindowAnimation(AnimationClip clip, string name, int firstFrame, int endFrame)
    {
        firstFrame = AnimationUtils.GetAnimationFrame(clip, firstFrame);
        endFrame = AnimationUtils.GetAnimationFrame(clip, endFrame);
        float animationLenght = AnimationUtils.GetAnimationClipLenght(clip, firstFrame, endFrame);

        if (animation.isPlaying)
        {
            animation.Stop();
        }

        // When the range covers the whole clip it is added as is; otherwise only the frames from
        // firstFrame to endFrame are added.
        if (firstFrame == 0 && endFrame == AnimationUtils.GetAnimationClipFrameCount(clip))
        {
            animation.AddClip(clip, name);
        }
        else
        {
            animation.AddClip(clip, name, firstFrame, endFrame);
        }

        // For a range of 30 to 10, isReverse is true, so speed becomes -1 and playback starts at
        // time equal to the computed segment length and runs back towards zero.
        bool isReverse = firstFrame > endFrame;

        if (!isReverse)
        {
            animation[name].speed = 1;
            animation[name].time = 0;
        }
        else
        {
            animation[name].speed = -1;
            animation[name].time = animationLenght;
        }

        animation.Play(name);
    }

    /// <summary>
    /// Immediate, with no animation; clearing isHiding lets a later Hide start again.
    /// </summary>
    public void HideNow()
    {
        RemoveFromStopListIfNeed();
        SetVisibility(false);
        isHiding = false;
    }

    // coroutines

    public IEnumerator HideWithDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        HideNow();
    }

    public IEnumerator DoAction(Action action, float delay)
    {
        yield return new WaitForSeconds(delay);

        if (action != null)
        {
            action();
        }
    }

    // visibility

    public void SetVisibility(bool value)
    {
        // Only direct children are toggled; this object stays active, so coroutines and Update
        // keep working while the window is hidden.
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(value);
        }

        visible = value;
    }

    public static void HideAll()
    {
        // Skips the hide animations; each window leaves the stop list as HideNow does.
        instances.Values.ToList().ForEach(x => x.HideNow());
    }

    public static void HideAllExcept(BaseWindowV4 initiator)
    {
        // Windows are compared by reference, so the initiator is the only one that is not hidden.
        instances.Values.ToList().ForEach(x => { if (x != initiator) x.HideNow(); });
    }

    private void AddToStopListIfNeed()
    {
        if (StopPlayingIfShown)
        {
            Type wndType = GetType();
            // Keyed by type, so showing the same window again adds it only once.
            if (!stoplist.ContainsKey(wndType))
            {
                stoplist.Add(wndType, this);
            }
            CheckStopList();
        }
    }

    private void RemoveFromStopListIfNeed()
    {
        if (StopPlayingIfShown)
        {
            Type wndType = GetType();
            if (stoplist.ContainsKey(wndType))
            {
                stoplist.Remove(wndType);
            }
            CheckStopList();
        }
    }

    private void CheckStopList()
    {
        // For example, two flagged windows shown gives a count of 2 and the flag is false; once
        // both are hidden the count is 0 and it is true again.
        GlobalSettingsController.GlobalEnabled = (stoplist.Count == 0);
    }

    //----------------------------------------------------------------------------------------------
    // static methods
    //----------------------------------------------------------------------------------------------

    public static void OnPressButton()
    {
        // Shared sounds that subclass button handlers play before acting.
        SoundController.PlaySound("gui_button_click_01", null, null);
    }

    public static void OnPressButtonClose()
    {
        SoundController.PlaySound("gui_button_close_01", null, null);
    }
}
