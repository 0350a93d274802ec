/*
 * Runs a scripted dialogue as a modal window, showing phrases from a list one at a time with a
 * speaker portrait on the left or right side. ShowWindow resets the shared state (list, index,
 * current phrase) and shows the first phrase. Each tap moves through ShowNextPhraseIfCan, which
 * either swaps only the text or plays the portrait clip backward, changes speaker and sound, then
 * plays it forward before the text appears. While a clip runs, isAnimationNow blocks taps and
 * skips. Past the last phrase, HideWindow runs OnHide, stops the speaker sound and hides the
 * window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static GameEntities;

public class StageDialogueWindow : BaseWindowV4
{
    public UILabel phraseLabel;
    public UISprite leftSpeakerImage;
    public UISprite leftArrorImage;
    public UISprite rightSpeakerImage;
    public UISprite rightArrorImage;
    public UIButton skipButton;
    public UILabel skipButtonLabel;

    [SerializeField]private AnimationClip leftSpeakerClip;
    [SerializeField]private AnimationClip rightSpeakerClip;
    [SerializeField]private Animation speakersAnimation;

    /// <summary>
    /// True from the start of a portrait clip until its delayed callback runs; the tap and skip
    /// handlers ignore input while it is set.
    /// </summary>
    private bool isAnimationNow;
    private List<PhraseObjectEntity> phrases;
    /// <summary>
    /// Index of the next phrase to show; SetPhrase increments it only once a phrase's text is on
    /// the label.
    /// </summary>
    private int currentIndex;
    /// <summary>
    /// Phrase now on screen, or null before the first one; used to decide whether the next phrase
    /// needs the portrait animation.
    /// </summary>
    private PhraseObjectEntity currentPhrase;
    /// <summary>
    /// Static, so a handler added here runs on every HideWindow call, whichever dialogue is open.
    /// </summary>
    public static Action OnHide;

    private bool skipEnabled;

    static StageDialogueWindow _instance = null;
    /// <summary>
    /// Lazily loads the prefab on first access; Awake also stores itself here, so a scene instance
    /// is reused instead.
    /// </summary>
    public static StageDialogueWindow instance
    {
        get 
        {
            if (_instance == null)
            {
                _instance = LoadAndGetPrefab<StageDialogueWindow>();
            }
            return _instance; 
        }
    }

    public static void Activate()
    {
        instance.Hide();
    }

    public static bool Visible
    {
        // Reads the field first so that checking visibility never loads the prefab.
        get { return _instance != null && instance.visible; }
    }

    public bool AnimationPlaying
    {
        // Checks the field directly, so asking about animation never loads the prefab.
        get { return _instance != null && _instance.IsAnimationPlaying; }
    }

    #region - Unility Functions -

    /// <summary>
    /// Each reference assigned in the inspector is kept; only missing ones are looked up among the
    /// children.
    /// </summary>
    private void Awake()
    {
        base.Awake();
        _instance = this;
        // Init UI Objects
        if (phraseLabel == null)
        {
            phraseLabel = FindChildComponent<UILabel>("phraseLabel");
        }
        if (leftSpeakerImage == null)
        {
            leftSpeakerImage = FindChildComponent<UISprite>("leftSpeakerImage");
        }
        if (leftArrorImage == null)
        {
            leftArrorImage = FindChildComponent<UISprite>("leftArrorImage");
        }
        if (rightSpeakerImage == null)
        {
            rightSpeakerImage = FindChildComponent<UISprite>("rightSpeakerImage");
        }
        if (rightArrorImage == null)
        {
            rightArrorImage = FindChildComponent<UISprite>("rightArrorImage");
        }
        if (skipButton == null)
        {
            // The skip button is the first UIButton in the children, and its label is taken from
            // that same GameObject.
            skipButton = GetComponentInChildren<UIButton>();
        }
        if (skipButtonLabel == null)
        {
            skipButtonLabel = skipButton != null ? skipButton.GetComponent<UILabel>() : null;
        }
    }

    #endregion

    #region - Window Functions -

    /// <summary>
    /// Name of the sound last started for a speaker, kept so it can be stopped on hide or on a
    /// speaker change.
    /// </summary>
    private string lastSpeakerSoundName = string.Empty;

    /// <summary>
    /// A null or empty list does nothing at all, and onShowAction is not called. SetControls hides
    /// the skip button before the first phrase is shown; ShowSkipButton then reveals it only when
    /// skipEnabled is true.
    /// </summary>
    public static void ShowWindow(List<PhraseObjectEntity> phrases, bool skipEnabled, Action onShowAction = null)
    {
        if (phrases != null && phrases.Count > 0)
        {
            instance.skipEnabled = skipEnabled;
            instance.currentIndex = 0;
            instance.currentPhrase = null;
            instance.phrases = phrases;
            instance.SetLocale();
            instance.Show(onShowAction);
            instance.SetControls();
            instance.ShowNextPhraseIfCan();
            instance.ShowSkipButton();
        }
    }

    /// <summary>
    /// OnHide runs before the sound stops and before the window hides; onHideAction is handed to
    /// Hide.
    /// </summary>
    public static void HideWindow(Action onHideAction = null)
    {
        if (OnHide != null)
        {
            OnHide();
        }
        SoundController.StopSound(instance.lastSpeakerSoundName, instance);
        instance.Hide(onHideAction);
    }

    /// <summary>
    /// A phrase with the same side and sprite as the current one only swaps text, and its speaker
    /// sound is not restarted. Past the end of the list, the window hides only when IsShowing is
    /// false; otherwise the tap does nothing.
    /// </summary>
    private void ShowNextPhraseIfCan()
    {
        if (currentIndex < phrases.Count)
        {
            PhraseObjectEntity nextPhrase = phrases[currentIndex];

            bool isSameSide = currentPhrase != null && currentPhrase.SpeakerSide == nextPhrase.SpeakerSide;
            bool isSameSprite = currentPhrase != null && currentPhrase.SpeakerSpriteName == nextPhrase.SpeakerSpriteName;
            if (isSameSide && isSameSprite)
            {
                ShowNextPhrase(nextPhrase);
            }
            else
            {
                ShowNextPhraseWithAnimation(nextPhrase);
            }
        }
        else if (IsShowing == false)
        {
            HideWindow();
        }
    }

    /// <summary>
    /// On the first phrase currentPhrase is null, so AnimateBackward calls its callback at once and
    /// only the forward clip plays. The text is cleared before the new portrait is prepared so the
    /// old line is not left under the new speaker.
    /// </summary>
    private void ShowNextPhraseWithAnimation(PhraseObjectEntity nextPhrase)
    {
        SoundController.StopSound(lastSpeakerSoundName, this);

        AnimateBackward(
            currentPhrase, 
            () =>
            {
                isAnimationNow = false;

                ClearPhrase();

                currentPhrase = nextPhrase;
                PreparePhrase(currentPhrase);
                // The assignment records the sound name so that HideWindow and the next speaker
                // change can stop it.
                SoundController.PlaySound(lastSpeakerSoundName = currentPhrase.SpeakerSoundName, null, this);

                AnimateForward(currentPhrase, () =>
                    {
                        SetPhrase(currentPhrase);
                        // isAnimationNow was set true again by AnimateForward, so it is cleared
                        // here only after the text is set and the index has advanced.
                        isAnimationNow = false;
                    });
            });
    }

    private void ShowNextPhrase(PhraseObjectEntity nextPhrase)
    {
        currentPhrase = nextPhrase;
        PreparePhrase(currentPhrase);
        SetPhrase(currentPhrase);
    }

    /// <summary>
    /// Only the speaking side's portrait and arrow are shown; the other side is hidden. The right
    /// portrait is flipped horizontally so both speakers face the centre. A side other than LEFT or
    /// RIGHT leaves both sides unchanged.
    /// </summary>
    private void PreparePhrase(PhraseObjectEntity phrase)
    {
        if (phrases == null)
        {
            HideWindow();
            return;
        }

        ESpeakerSide side = phrase.SpeakerSide;
        switch (side)
        {
            case ESpeakerSide.LEFT:
                leftSpeakerImage.gameObject.SetActive(true);
                leftSpeakerImage.spriteName = phrase.SpeakerSpriteName;
                leftSpeakerImage.flip = UIBasicSprite.Flip.Nothing;
                leftSpeakerImage.MakePixelPerfect();
                leftArrorImage.gameObject.SetActive(true);
                rightSpeakerImage.gameObject.SetActive(false);
                rightArrorImage.gameObject.SetActive(false);
                break;

            case ESpeakerSide.RIGHT:
                rightSpeakerImage.gameObject.SetActive(true);
                rightSpeakerImage.spriteName = phrase.SpeakerSpriteName;
                rightSpeakerImage.flip = UIBasicSprite.Flip.Horizontally;
                rightSpeakerImage.MakePixelPerfect();
                rightArrorImage.gameObject.SetActive(true);
                leftSpeakerImage.gameObject.SetActive(false);
                leftArrorImage.gameObject.SetActive(false);
                break;

            default:
                break;
        }
    }

    private void ClearPhrase()
    {
        phraseLabel.text = string.Empty;
    }

    /// <summary>
    /// Empty or null colors fall back to the global dialogue defaults. For example, a speaker key
    /// that resolves to "Guard" with phrase "Halt" gives "Guard:" and "Halt", each wrapped in its
    /// own color, joined by one space.
    /// </summary>
    private void SetPhrase(PhraseObjectEntity phrase)
    {
        if (phrase == null)
        {
            HideWindow();
            return;
        }

        string speakerHexColor = string.IsNullOrEmpty(phrase.SpeakerHexColor) ? GameDictionaries.GlobalSettings.GameDefaultDialogueSpeakerHexColor : phrase.SpeakerHexColor;
        string phraseHexColor = string.IsNullOrEmpty(phrase.PhraseHexColor) ? GameDictionaries.GlobalSettings.GameDefaultDialoguePhraseHexColor : phrase.PhraseHexColor;

        string coloredSpeakerName = Utils.GetColoredNGUIText(speakerHexColor, LocaleResources.GetStringByName(phrase.SpeakerNameKey) + ":");
        string coloredPhrase = Utils.GetColoredNGUIText(phraseHexColor, LocaleResources.GetStringByName(phrase.PhraseNameKey));

        phraseLabel.text = string.Format("{0} {1}", coloredSpeakerName, coloredPhrase);
        currentIndex++;
    }

    protected override void SetLocale()
    {
        skipButtonLabel.text = LocaleResources.GetStringByName("stage_dialogue_window_next_phrase_label_string");
    }

    protected override void SetControls()
    {
        // Called on every show, so the skip button starts hidden each time and ShowSkipButton
        // decides whether it returns.
        skipButton.gameObject.SetActive(false);
    }

    private void ShowSkipButton()
    {
        if (skipEnabled)
        {
            skipButton.gameObject.SetActive(true);
        }
    }

    #endregion

    #region - Animation Functions -

    /// <summary>
    /// A null phrase calls onEnd at once with no clip. Otherwise the side picks the clip, and onEnd
    /// is scheduled after the clip's length, so the callback's timing follows the clip length and
    /// not the playback.
    /// </summary>
    private void AnimateForward(PhraseObjectEntity phrase, Action onEnd)
    {
        if (phrase == null)
        {
            if (onEnd != null)
            {
                onEnd();
            }
            return;
        }

        isAnimationNow = true;
        AnimationClip animationClip = phrase.SpeakerSide == ESpeakerSide.LEFT ? leftSpeakerClip : rightSpeakerClip;
        float animationLength = AnimateForward(speakersAnimation, animationClip);
        TimeCheckController.RunActionWithDelay(onEnd, animationLength);
    }

    private void AnimateBackward(PhraseObjectEntity phrase, Action onEnd)
    {
        if (phrase == null)
        {
            if (onEnd != null)
            {
                onEnd();
            }
            return;
        }

        isAnimationNow = true;
        AnimationClip animationClip = phrase.SpeakerSide == ESpeakerSide.LEFT ? leftSpeakerClip : rightSpeakerClip;
        float animationLength = AnimateBackward(speakersAnimation, animationClip);
        TimeCheckController.RunActionWithDelay(onEnd, animationLength);
    }

    /// <summary>
    /// Adds the clip to the Animation under its own name if it is missing, then plays it from time
    /// 0 at normal speed. Returns the clip length as the delay for the caller; with a missing
    /// Animation or clip it logs and returns 0.
    /// </summary>
    private float AnimateForward(Animation animation, AnimationClip animationClip)
    {
        if (animation != null && animationClip != null)
        {
            // Add Animation Clip to Animation if can
            if (animation.GetClip(animationClip.name) == null)
            {
                animation.AddClip(animationClip, animationClip.name);
            }
            AnimationState state = animation[animationClip.name];

            state.time = 0;
            state.speed = 1;
            animation.Play(animationClip.name);

            return animationClip.length;
        }
        else
        {
            Debug.LogError("animation == null && animationClip == null in AnimateForward");
            return 0.0f;
        }
    }

    private float AnimateBackward(Animation animation, AnimationClip animationClip, Action onEnd)
    {
        float animationLength = AnimateBackward(animation, animationClip);
        TimeCheckController.RunActionWithDelay(onEnd, animationLength);
        return animationLength;
    }

    /// <summary>
    /// Plays the clip in reverse by starting at its last frame with speed -1, so the portrait goes
    /// out along the same path it came in. For a 0.5 s clip the state starts at 0.5 and runs back
    /// to 0, and 0.5 is returned as the delay.
    /// </summary>
    private float AnimateBackward(Animation animation, AnimationClip animationClip)
    {
        if (animation != null && animationClip != null)
        {
            // Add Animation Clip to Animation if can
            if (animation.GetClip(animationClip.name) == null)
            {
                animation.AddClip(animationClip, animationClip.name);
            }

            AnimationState state = animation[animationClip.name];

            state.time = animationClip.length;
            state.speed = -1;
            animation.Play(animationClip.name);

            return animationClip.length;
        }
        else
        {
            Debug.LogError("animation == null && animationClip == null in AnimateBackward");
            return 0.0f;
        }
    }

    #endregion

    #region - Button Functions -

    /// <summary>
    /// Ignored while a portrait clip runs, so a phrase cannot be skipped halfway through its
    /// animation and the index is not advanced twice.
    /// </summary>
    public void OnPressTapButton()
    {
        if (isAnimationNow == false)
        {
            ShowNextPhraseIfCan();
        }
    }

    public void OnPressSkipButton()
    {
        // Closes the whole dialogue only when no clip is running and IsShowing is false, then runs
        // the shared close handling.
        if (isAnimationNow == false && IsShowing == false)
        {
            HideWindow();
            OnPressButtonClose();
        }
    }

    #endregion
}
