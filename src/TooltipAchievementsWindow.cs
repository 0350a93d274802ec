/*
 * Achievement tooltip that slides a container in, holds it, slides it out and then hides the
 * window. ShowWindow fills the labels from the achievement's handler and starts the slide in. When
 * that slide ends, a delayed callback waits the configured tooltip time and starts the slide back,
 * and the end of that slide hides the window. The window is a single instance that is loaded on
 * first use.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TooltipAchievementsWindow : BaseWindowV4 
{        
    public UILabel progressLabel;
    public UILabel nameLabel;
    public GameObject container;

    public Vector3 hidePos;
    public Vector3 showPos;

    private GameEntities.AchievementEntity achievement;

    private new void Awake()
    {
        base.Awake();
        // Awake registers the instance, so the static accessors use this window rather than
        // loading another.
        _instance = this;

        if (progressLabel == null) progressLabel = FindChildComponent<UILabel>("progressLabel");
        if (nameLabel == null) nameLabel = FindChildComponent<UILabel>("nameLabel");

        if (container == null) container = transform.FindChild("container").gameObject;
    }

    private static TooltipAchievementsWindow _instance = null;    
    public static TooltipAchievementsWindow instance
    {
        get
        {
            if (_instance == null)
                _instance = LoadAndGetPrefab<TooltipAchievementsWindow>();

            return _instance;
        }
    }  

    public static bool Visible
    {
        // Checks the field first, so asking for visibility never loads the prefab.
        get { return _instance != null && instance.visible; }
    }

    public static void ShowWindow(GameEntities.AchievementEntity ach)
    {
		// A tooltip already on screen is not replaced; a call made meanwhile returns without
		// showing anything.
		if (instance.visible) return;

        instance.achievement = ach;

        if (instance.achievement == null) return;

        // Cancels any running slide and any pending slide-back before restarting, so an earlier
        // cycle cannot hide the new tooltip.
        instance.StopAllCoroutines();
        TimeCheckController.RemoveDelayCallback(instance.MoveContainerBack);
        instance.MoveContainerForward();

        instance.SetLocale();
        instance.SetControls();
        instance.Show();
    }

    private void MoveContainerForward()
    {
        StartCoroutine(MoveContainer(hidePos, showPos, GameDictionaries.GlobalSettings.TooltipAchievementTime, () => {
            TimeCheckController.RunCallbackWithDelay(instance.MoveContainerBack, GameDictionaries.GlobalSettings.TooltipAchievementTime);
        }));
    }

    private void MoveContainerBack()
    {
        StartCoroutine(MoveContainer(showPos, hidePos, GameDictionaries.GlobalSettings.TooltipAchievementTime, HideWindow));
    }

    public static void HideWindow()
    {
        instance.Hide();
    }

    protected override void SetLocale()
    {
        if (achievement != null)
        {
            var handler = AchievementController.GetHandlerByType(achievement.AchType);
            nameLabel.text = handler.GetNameString(achievement);
            progressLabel.text = handler.GetProgressString(achievement);
        }
        else
        {
            nameLabel.text = progressLabel.text = string.Empty;
        }
    }

    protected override void SetControls()
    {

    }

    private IEnumerator MoveContainer(Vector3 scr, Vector3 dest, float duration, Action onEnd = null)
    {
        float passedTime = 0f;
        float moveStartTime = Time.time;

        container.transform.localPosition = scr;
        Vector3 startPosition = scr;
        Vector3 targetPosition = dest;

        while ((passedTime = (Time.time - moveStartTime)) < duration)
        {
            // Yields before moving, so the first frame keeps the start position, and the loop is
            // followed by a snap to the exact target.
            yield return null;

            // The sine easing starts fast and slows near the end: halfway through the duration,
            // the container is sin(π/4) ≈ 0.71 of the way there.
            var sinePart = Mathf.Sin(Mathf.PI * 0.5f * passedTime / duration);

            container.transform.localPosition = Vector3.Lerp(startPosition, targetPosition, sinePart);
        }

        container.transform.localPosition = targetPosition;

        if (onEnd != null) onEnd();
    }
}
