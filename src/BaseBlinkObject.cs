/*
 * Platform that cycles through visible, blinking-to-invisible, invisible and blinking-to-visible
 * states. Each state runs in its own coroutine, which starts the next state when its time ends.
 * Setup reads the starting state and the three durations from the entity, and ReInit restores full
 * visibility and restarts the cycle from that starting state. Blob-tagged objects inside its
 * trigger are tracked, so the collider is not switched back on while any of them is still inside.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(Animation))]
[RequireComponent(typeof(BoxCollider))]
public class BaseBlinkObject : BaseGameObject<GameEntities.BlinkObjectEntity> 
{
    /// <summary>
    /// Lower bound for every state duration, so a zero or negative entity time still gives a 0.05 s
    /// wait rather than an instant chain of state changes.
    /// </summary>
    public const float MIN_STATE_TIME = 0.05f;
    public const float CHANGE_BLINK_TIME = 0.05f;

    [SerializeField]
    private GameObject container = null;
    [SerializeField]
    private Collider collider = null;
    [SerializeField]
    private SpriteRenderer sprite = null;
    [SerializeField]
    private AnimationClip blinkClip = null;

    private string animClipName = string.Empty;

    public GameEntities.EBlinkState currentState;

    private float visibleTime;
    private float invisibleTime;
    private float blinkingTime;

    private bool isAnimValid = false;

    private List<Transform> jellyColliders = new List<Transform>();

    private void Awake()
    {
        // The blink clip is played only under script control, not when the object starts.
        animation.playAutomatically = false;
    }

    public override void SetupScript(GameEntities.BlinkObjectEntity entity, Vector3 position, float angle)
    {
        base.SetupScript(entity, position, angle);

        currentState = entity.blinkState;
        visibleTime = Mathf.Max(MIN_STATE_TIME, entity.VisibleTime);
        invisibleTime = Mathf.Max(MIN_STATE_TIME, entity.InvisibleTime);
        blinkingTime = Mathf.Max(MIN_STATE_TIME, entity.BlinkTime);

        if (blinkClip != null) animClipName = blinkClip.name;

        if (!string.IsNullOrEmpty(animClipName))
        {
            // Registers the clip on the Animation under its own name only once, so a repeated
            // setup adds no duplicate; isAnimValid then selects the animated blink path.
            if (animation.GetClip(animClipName) == null) animation.AddClip(blinkClip, animClipName);
            isAnimValid = true;
        }
    }

    public override void ReInit()
    {
        base.ReInit();

        // Stops the running state coroutine before restarting; otherwise two cycles would run at
        // once.
        StopAllCoroutines();
        container.SetActive(true);
        collider.enabled = true;
        if (sprite != null) sprite.color = Utils.ChangeColorAlpha(sprite.color, 1f);
        container.transform.localScale = Vector3.one;

        currentState = entity.blinkState;
        StartCurrentState();
    }

    private bool canChangeCollider
    {
        get
        {
            return jellyColliders.Count == 0;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // The Contains check keeps each blob transform in the list only once, so a single exit
        // removes it.
        if (other.collider.tag == "Blob" && !jellyColliders.Contains(other.collider.transform))
        {
            jellyColliders.Add(other.collider.transform);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if(other.collider.tag == "Blob")
        {
            if (jellyColliders.Contains(other.collider.transform))
                jellyColliders.Remove(other.collider.transform);

            // The collider is restored only when no blobs remain and the current state is one in
            // which the object is solid.
            if (canChangeCollider && (currentState == GameEntities.EBlinkState.VISIBLE || currentState == GameEntities.EBlinkState.BLINKING_TO_INVISIBLE))
            {
                collider.enabled = true;
            }
        }
    }

    /// <summary>
    /// Each state coroutine ends by calling this, which chains the cycle; StopAllCoroutines ends
    /// the caller before the next state starts.
    /// </summary>
    public void StartNextState()
    {
        StopAllCoroutines();
        currentState = GetNextState();
        StartCurrentState();
    }

    public void StartCurrentState()
    {
        switch (currentState)
        {
            case GameEntities.EBlinkState.BLINKING_TO_VISIBLE:
                StartCoroutine(StartBlinking(false));
                break;
            case GameEntities.EBlinkState.VISIBLE:
                StartCoroutine(StartVisible());
                break;
            case GameEntities.EBlinkState.BLINKING_TO_INVISIBLE:
                StartCoroutine(StartBlinking(true));
                break;
            case GameEntities.EBlinkState.INVISIBLE:
                StartCoroutine(StartInvisible());
                break;
        }
    }

    public GameEntities.EBlinkState GetNextState()
    {
        switch (currentState)
        {
            case GameEntities.EBlinkState.BLINKING_TO_VISIBLE:
                return GameEntities.EBlinkState.VISIBLE;
            case GameEntities.EBlinkState.VISIBLE:
                return GameEntities.EBlinkState.BLINKING_TO_INVISIBLE;
            case GameEntities.EBlinkState.BLINKING_TO_INVISIBLE:
                return GameEntities.EBlinkState.INVISIBLE;
            case GameEntities.EBlinkState.INVISIBLE:
                return GameEntities.EBlinkState.BLINKING_TO_VISIBLE;
        }

        // Reached only for a value outside the four states, which falls back to VISIBLE.
        return GameEntities.EBlinkState.VISIBLE;
    }

    private IEnumerator StartBlinking(bool toInvisible)
    {
        if (isAnimValid)
        {
            var startTime = Time.time;

            float passedTime = 0f;

            container.SetActive(true);
      
            animation.Play(animClipName);

            while ((passedTime = (Time.time - startTime)) < blinkingTime)
            {
                // Blinking works by scrubbing the clip time: with a 1 s blink and 0.25 s passed,
                // the clip sits at 25% when going invisible and at 75% when going visible, so the
                // visible direction plays it backwards.
                var part = toInvisible ? (passedTime / blinkingTime) : 1f - (passedTime / blinkingTime);

                animation[animClipName].time = part * animation[animClipName].length;
                animation[animClipName].speed = toInvisible ? 1f : -1f;

                yield return null;
            }

            animation.Stop();
        }
        else
        {
            // Without a valid clip, the blink phase is only a pause of the same length.
            yield return new WaitForSeconds(blinkingTime);
        }

        StartNextState();
    }

    private IEnumerator StartVisible()
    {
        container.SetActive(true);
        // Re-enabled only when no blob is inside; otherwise OnTriggerExit turns it on when the
        // last one leaves.
        if (canChangeCollider) collider.enabled = true;
        yield return new WaitForSeconds(visibleTime);

        StartNextState();
    }

    private IEnumerator StartInvisible()
    {
        // Disabled before hiding, so nothing collides with the invisible object.
        collider.enabled = false;
        container.SetActive(false);
        yield return new WaitForSeconds(invisibleTime);

        StartNextState();
    }
}
