/*
 * Drives the in-stage score HUD as a lazily loaded singleton window. It counts the displayed score
 * up toward the gamer's score each frame, fills a progress bar in three star segments, reveals
 * star sprites as the bar passes each mark, animates a toy fill gauge and queues tooltips so
 * stacked ones appear one at a time. ShowWindow loads the star thresholds and resets bar, stars
 * and toy before the first refresh; UpdateProgress then starts a coroutine that moves the bar
 * toward a target derived from yummies and stars. Stacked tooltips chain through OnDestroyTooltip,
 * so each destroyed tooltip shows the next queued one. Stage retries and ResetProgress clear the
 * score visuals, stars and tooltips.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static GameEntities;

public class StageScoreWindow : BaseWindowV4
{
    public const string imageStarAnimationName = "StarAnimation";

    /// <summary>
    /// Bar positions, on a 0 to 1 scale, at which the first, second and third stars are reached;
    /// UpdateProgressInternal maps yummies into the segments between them.
    /// </summary>
    private const float STARS_1_PROGRESS = 0.49f;
    private const float STARS_2_PROGRESS = 0.715f;
    private const float STARS_3_PROGRESS = 0.915f;

    /// <summary>
    /// Bar units added per second of fixed time; with a fixedDeltaTime of 0.02 each step adds
    /// 0.003, so an empty-to-full sweep takes about 6.7 seconds.
    /// </summary>
    private const float PROGRESS_BAR_SPEED = 0.15f;


    public Transform largeTooltipMark;

    public UISlider rightSlider;

    public UILabel bottomLabelScore;
    public UISprite leftToySprite;

    public UILabel leftAttemptsLabel;
    public UILabel rightLabelYummies;
    public UILabel rightPanelLabel;

    public UISprite customizeNotifyIcon;

    public UISprite stars1;
    public UISprite[] stars2;
    public UISprite[] stars3;

    public UISprite leftProgress;
    public UISprite leftProgressDone;
    public UISprite leftProgressBackground;

    public AnimationClip imageStarAnimation;

    public UISlider progressBar;
    /// <summary>
    /// The tooltip last shown, kept so RemoveTooltips can destroy it; tooltipShown is true only
    /// while a stacked tooltip with a chaining callback is on screen.
    /// </summary>
    private GUITooltipObject tooltipCurrent;
    private bool tooltipShown;
    /// <summary>
    /// Score value currently printed, which trails the gamer's real score while it counts up.
    /// </summary>
    private int currentScore;
    /// <summary>
    /// Yummy counts needed for each star, loaded by SetProgress; they are floats so the segment
    /// arithmetic divides without integer truncation.
    /// </summary>
    private float targetByStar1;
    private float targetByStar2;
    private float targetByStar3;
    /// <summary>
    /// Set once a star group has been animated so the progress coroutine starts it only once;
    /// SetStars clears them.
    /// </summary>
    private bool shownStar1;
    private bool shownStar2;
    private bool shownStar3;



    /// <summary>
    /// Tooltips waiting for the current stacked tooltip to be destroyed, shown front first.
    /// </summary>
    private readonly List<StageTooltip> tooltipsInStack = new List<StageTooltip>();
    private static StageScoreWindow _instance = null;
    public static StageScoreWindow instance { 
        get {
            // Loads the prefab only when no instance exists yet; Awake also assigns _instance, so
            // a window already in the scene is reused.
            if (_instance == null) { 
                _instance = LoadAndGetPrefab<StageScoreWindow>();
            }
            return _instance;
        }
    }

    public static void Activate()
    {
        // Preloading fills the pool with one instance of each tooltip prefab so later ShowTooltip
        // calls take them from the pool.
        instance.Hide();
        instance.PreloadTooltips();
    }

    private void Awake()
    {
        base.Awake();
        // Registering here keeps the instance getter from loading a second window when this one
        // already exists.
        _instance = this;
        // Each reference left unset in the inspector is looked up by child name, so those child
        // names must stay in the prefab.
        if (this.leftToySprite == null) {
            this.leftToySprite = this.FindChildComponent<UISprite>("leftToySprite");
        }
        if (this.leftAttemptsLabel == null) {
            this.leftAttemptsLabel = this.FindChildComponent<UILabel>("leftLabelLives");
        }
        if (this.bottomLabelScore == null) {
            this.bottomLabelScore = this.FindChildComponent<UILabel>("bottomLabelScore");
        }
        if (this.rightLabelYummies == null) {
            this.rightLabelYummies = this.FindChildComponent<UILabel>("rightLabelYummies");
        }
        if (this.progressBar == null) {
            this.progressBar = this.FindChildComponent<UISlider>("progress");
        }
    }
    /// <summary>
    /// Checks _instance first so that asking for visibility never loads the prefab.
    /// </summary>
    public static bool Visible { get { return _instance != null && instance.visible; } }

    public static void AttachChild(UIWidget widget)
    {
        instance.AttachWidget(widget, Vector3.zero, Vector3.zero, Vector3.one);
    }
    public static void AttachChild(UIWidget widget, Vector3 pos, Vector3 rot, Vector3 scale)
    {
        instance.AttachWidget(widget, pos, rot, scale);
    }

    void Start()
    {
        SubscribeToEvents();
    }

    void Update()
    {
        base.Update();
        this.UpdateScoreInternal();
    }

    void OnDestroy()
    {
        UnsubscribeToEvents();
    }

    void SubscribeToEvents()
    {
        // Removing before adding keeps the handler from being attached twice if this runs again.
        UnsubscribeToEvents();
        StageController.OnStageRetry += OnStageRetry;
    }
    void UnsubscribeToEvents()
    {
        StageController.OnStageRetry -= OnStageRetry;
    }

    public static void ShowWindow()
    {
        instance.SetVisibility(true);
        // Thresholds are set before the bar and stars are reset, and the score is refreshed at
        // once so the labels are filled on the first shown frame.
        instance.SetProgress();
        instance.SetScore();
        instance.SetStars();

        instance.SetLocale();
        instance.SetControls();
        SetMoneyControls();

        SetNotifyControls();

        instance.UpdateScoreInternal();
 
        GamerController.gamer.GamerCustomize.OnNotifyChanged -= SetNotifyControls;//not to subscribe twice
        GamerController.gamer.GamerCustomize.OnNotifyChanged += SetNotifyControls;
    }

    public static void HideWindow()
    {
        instance.HideNow();
        GamerController.gamer.GamerCustomize.OnNotifyChanged -= SetNotifyControls;
    }

    static void SetMoneyControls()
    {
    }

    static void SetNotifyControls()
    {
        if (_instance != null && instance.customizeNotifyIcon != null)
        {
            instance.customizeNotifyIcon.gameObject.SetActive(GamerController.gamer.GamerCustomize.IsNeedToShowNotify());
        }
    }

    public static Vector3 ConvertPositionToGUI(Vector3 positionOnStage)
    {
        // Projects a world point to screen space with the main camera, back into world space with
        // the UI camera, and then into the UI camera's local space; the screen depth from the main
        // camera is reused as the distance for the UI camera.
        var screenPosition = CameraController.MainCamera.WorldToScreenPoint(positionOnStage);
        var guiPosition = CameraController.UICamera.ScreenToWorldPoint(screenPosition);
        return CameraController.UICamera.transform.InverseTransformPoint(guiPosition);
    }

    private void TryShowTooltipFromStack()
    {
        // Runs as the destroy callback of the previous stacked tooltip, so it first clears the
        // shown state; with an empty queue nothing more is shown.
        tooltipCurrent = null;
        tooltipShown = false;

        if (tooltipsInStack.Count == 0)
            return;
        StageTooltip tooltip = tooltipsInStack.First();
        ShowTooltipInternal(tooltip, TryShowTooltipFromStack);
        // The tooltip is removed only after it has been handed to ShowTooltipInternal.
        tooltipsInStack.RemoveAt(0);
    }

    private void AddTooltipToStack(StageTooltip tooltip)//never delete show called one
    {
        // While a chained tooltip is on screen new ones wait in the queue; otherwise the tooltip
        // is shown at once and its destruction will pull the next queued one.
        if (tooltipShown)
        {
            tooltipsInStack.Add(tooltip);
        }
        else
        {
            ShowTooltipInternal(tooltip, TryShowTooltipFromStack);
        }
    }

    private void PreloadTooltips()
    {
        foreach (TooltipEntity entity in GameDictionaries.tooltips.Values)
        {
            // Each prefab is taken from the pool and released straight away, which leaves a ready
            // instance in the pool.
            PoolController.GetInstanceAndReleaseNow(AssetController.Load(entity.PrefabName));
        }
    }

    private void ShowTooltipInternal(StageTooltip tooltip, Action callback)
    {
        // All three tooltip types follow one pattern: fetch the matching script, flatten the
        // position's z to 0, set it up under this window and activate it; a pooled object lacking
        // the expected script is released back to the pool.
        GameObject tooltipObj = PoolController.GetInstance(AssetController.Load(tooltip.prefabName));
        if (tooltipObj != null)
        {
            switch (tooltip.type)
            {
                case StageTooltip.StageTooltipType.COMMON:
                {
                    GUITooltipObject tooltipScript = tooltipObj.GetComponent<GUITooltipObject>();
                    if (tooltipScript != null)
                    {
                        tooltipCurrent = tooltipScript;
                        tooltip.position.z = 0f;
                        tooltipScript.SetupScript(instance.transform, tooltip.message, tooltip.position);
                        tooltipScript.Activate();
                        
                        // Only callers that pass a callback mark the tooltip as shown and chain
                        // the queue; with a null callback it is displayed without affecting the
                        // stack.
                        if (callback != null)
                        {
                            tooltipShown = true;
                            tooltipScript.OnDestroyTooltip += callback;
                        }
                    }
                    else
                    {
                        PoolController.Release(tooltipObj);
                    }
                    break;
                }
                case StageTooltip.StageTooltipType.IMAGE:
                {
                    GUITooltipImageObject tooltipScript = tooltipObj.GetComponent<GUITooltipImageObject>();
                    if (tooltipScript != null)
                    {
                        tooltipCurrent = tooltipScript;
                        tooltip.position.z = 0f;
                        tooltipScript.SetupScript(instance.transform, tooltip.message, tooltip.position, tooltip.imageName);
                        tooltipScript.Activate();
                        
                        if (callback != null)
                        {
                            tooltipShown = true;
                            tooltipScript.OnDestroyTooltip += callback;
                        }
                    }
                    else
                    {
                        PoolController.Release(tooltipObj);
                    }
                    break;
                }
                case StageTooltip.StageTooltipType.TWO_LINES:
                {
                    GUITooltipTwoLinesObject tooltipScript = tooltipObj.GetComponent<GUITooltipTwoLinesObject>();
                    if (tooltipScript != null)
                    {
                        tooltipCurrent = tooltipScript;
                        tooltip.position.z = 0f;
                        tooltipScript.SetupScript(instance.transform, tooltip.message, tooltip.message2, tooltip.position);
                        tooltipScript.Activate();
                        
                        if (callback != null)
                        {
                            tooltipShown = true;
                            tooltipScript.OnDestroyTooltip += callback;
                        }
                    }
                    else
                    {
                        PoolController.Release(tooltipObj);
                    }
                    break;
                }
            }
        }
    }

    public static void ShowTooltip(StageTooltip tooltip, bool addToStack)
    {
        if (tooltip == null || !tooltip.IsValid)
            return;

        // Unstacked tooltips appear immediately beside any stacked one and replace the
        // tooltipCurrent reference.
        if (addToStack)
        {
            instance.AddTooltipToStack(tooltip);
        }
        else
        {
            instance.ShowTooltipInternal(tooltip, null);
        }
    }

    public static void RemoveTooltips()
    {
        // The queue is cleared before the current tooltip is destroyed, so if that destruction
        // runs TryShowTooltipFromStack it finds nothing left to show.
        if (instance.tooltipsInStack.Count > 0)
            instance.tooltipsInStack.Clear();
        if (instance.tooltipCurrent != null)
            instance.tooltipCurrent.DestroyTooltip();
    }
 
    public static Vector3 LargeTooltipPosition
    {
        get {
            // Falls back to the window origin when no mark object is assigned.
            return instance.largeTooltipMark != null ? instance.largeTooltipMark.localPosition : Vector3.zero;
        }
    }

    protected override void SetLocale()
    {
        rightPanelLabel.text = LocaleResources.GetStringByName("stage_score_window_right_slider_title_label_string");
    }

    protected override void SetControls()
    {

    }

    public void OnPressPauseButton()
    {
        // Pausing is ignored while the result or dialogue window is open.
        if (StageResultWindow.Visible || StageDialogueWindow.Visible)
            return;
        StagePauseWindow.ShowWindow(null);
        OnPressButtonClose();
    }

    public void OnPressRetryButton()
    {
        // Retry is ignored while the camera is in preview mode.
        if (CameraController.IsPreviewMode)
            return;
        StageGUIController.ShowPopupWindow_RetryStage();
        OnPressButtonClose();
    }
    void OnStageRetry()
    {
        this.SetScore();
        this.SetStars();
        RemoveTooltips();
    }

    void SetStars()
    {
        // Clearing the flags lets the progress coroutine animate every star group again after a
        // reset or retry.
        shownStar1 = shownStar2 = shownStar3 = false;
        if (stars1 != null)
        {
            stars1.gameObject.SetActive(false);
        }
        this.stars2.ToList().ForEach(x =>
        {
            x.gameObject.SetActive(false);
        });
        this.stars3.ToList().ForEach(x =>
        {
            x.gameObject.SetActive(false);
        });
    }

    void SetScore()
    {
        // Stopping by name works here because both coroutines are started with their string names;
        // the bar and toy gauge are then zeroed and their finished sprites hidden.
        StopCoroutine("UpdateProgressInTime");
        StopCoroutine("AnimateToy");
        this.progressBar.value = 0f;
        this.leftProgress.fillAmount = 0f;
        this.leftProgressDone.gameObject.SetActive(false);
        this.leftProgressBackground.gameObject.SetActive(false);
        this.leftToySprite.gameObject.SetActive(false);
    }

    public static void UpdateLastToy(UsableObjectEntity toy, float progress)
    {
        // A null toy leaves the gauge as it is.
        if (toy != null)
        {
            instance.leftToySprite.gameObject.SetActive(true);
            instance.leftToySprite.spriteName = toy.SpriteName;
            instance.StartAnimateToy(progress);
        }
    }

    public void UpdateScoreInternal()
    {
        if (instance.visible)
        {
            GamerParameters gamerParameters = GamerController.gamer.GamerParameters;
            int targetScore = (int)gamerParameters.Score;
            if (currentScore < targetScore)
            {
                // The score counts up 50 per frame toward the real score, stopping at it.
                currentScore = Mathf.Min(currentScore + 50, targetScore);
                bottomLabelScore.text = string.Format(LocaleResources.GetStringByName("stage_score_window_score_string"), currentScore);
            }
            else
            {
                // A target at or below the displayed value snaps the label straight to it, so a
                // lower score after a retry shows immediately instead of counting.
                currentScore = targetScore;
                bottomLabelScore.text = String.Format(LocaleResources.GetStringByName("stage_score_window_score_string"), targetScore);
            }

            // Attempts below zero are shown as 0.
            leftAttemptsLabel.text = String.Format(LocaleResources.GetStringByName("stage_score_window_left_label_lives_string"), Mathf.Max(0, (int)gamerParameters.AttemptsLeft));
            rightLabelYummies.text = String.Format(LocaleResources.GetStringByName("stage_score_window_right_label_yummies_string"), gamerParameters.YummiesLeft);
        }
    }

    void SetProgress()
    {
        // Without stage goals all thresholds become 0.
        if (StageController.StageParameters != null && StageController.StageParameters.Goals != null)
        {
            this.targetByStar1 = StageController.StageParameters.Goals.GetYummiesForStar(1);
            this.targetByStar2 = StageController.StageParameters.Goals.GetYummiesForStar(2);
            this.targetByStar3 = StageController.StageParameters.Goals.GetYummiesForStar(3);
        }
        else
        {
            this.targetByStar1 = this.targetByStar2 = this.targetByStar3 = 0;
        }
    }

    public static void ResetProgress()
    {
        // Stops the bar and zeroes it before SetScore, SetStars and RemoveTooltips clear the rest
        // of the display.
        instance.StopCoroutine("UpdateProgressInTime");
        instance.progressBar.value = 0f;
        instance.SetScore();
        instance.SetStars();
        RemoveTooltips();
    }

    public static void UpdateProgress()
    {
        instance.UpdateProgressInternal();
    }

    void UpdateProgressInternal()
    {
        int yummiesCurrent = (int)GamerController.gamer.GamerParameters.YummiesCurrent;
        int stars = (int)GamerController.gamer.GamerParameters.Stars;
        
        float targetValue = 0f;
        // The star count picks a segment and yummies are mapped linearly within it; for example
        // with one star, thresholds 10 and 20 and 15 yummies the target is 0.49 + 5 / 10 * 0.225 =
        // 0.6025, and with no star and 5 of 10 yummies it is 0.245.
        if (stars < 1) {
            targetValue = yummiesCurrent / targetByStar1 * STARS_1_PROGRESS;
        } else if (stars == 1) {
            targetValue = STARS_1_PROGRESS + (yummiesCurrent - targetByStar1) / (targetByStar2 - targetByStar1) * (STARS_2_PROGRESS - STARS_1_PROGRESS);
        } else if (stars == 2) {
            targetValue = STARS_2_PROGRESS + (yummiesCurrent - targetByStar2) / (targetByStar3 - targetByStar2) * (STARS_3_PROGRESS - STARS_2_PROGRESS);
        } else {
            // With three stars the bar reaches the third star's mark at least, and beyond it shows
            // the share of all yummies collected, so 1.0 is reached only when every yummy has been
            // collected.
            targetValue = Mathf.Max(STARS_3_PROGRESS, (float)yummiesCurrent / StageController.StageParameters.TotalYummiesCount);
        }

        // Restarting the coroutine makes the newest target replace any sweep still running.
        StopCoroutine("UpdateProgressInTime");
        StartCoroutine("UpdateProgressInTime", targetValue);
    }

    IEnumerator UpdateProgressInTime(float targetValue)
    {
        // The star count is read once per sweep, so stars earned later are revealed only by the
        // next UpdateProgress call.
        var stars = (int)GamerController.gamer.GamerParameters.Stars;
        // The bar only moves forward; a target at or below the current value leaves it unchanged,
        // and the last step may pass the target slightly.
        while (progressBar.value < targetValue)
        {
            progressBar.value += Time.fixedDeltaTime * PROGRESS_BAR_SPEED;

            // Each star group appears the first time the bar reaches its mark and the gamer
            // actually holds that many stars.
            if (!shownStar1 && stars > 0 && progressBar.value >= STARS_1_PROGRESS)
            {
                AnimateStars(1);
            }

            if (!shownStar2 && stars > 1 && progressBar.value >= STARS_2_PROGRESS)
            {
                AnimateStars(2);
            }


            if (!shownStar3 && stars > 2)
            {
                // Star 3 appears at its mark, as the first two do.
                if (progressBar.value >= STARS_3_PROGRESS)
                {
                    AnimateStars(3);
                }
            }

            yield return new WaitForFixedUpdate();
        }
    }
    
    private void AnimateStars(int count)
    {
        switch (count)
        {
            case 1:
                this.StartAnimation(new[] { this.stars1 });
                this.shownStar1 = true;
                break;
            case 2:
                this.StartAnimation(this.stars2);
                this.shownStar2 = true;
                break;
            case 3:
                this.StartAnimation(this.stars3);
                this.shownStar3 = true;
                break;
        }
    }

    public void StartAnimation(UISprite[] imageStars)
    {
        float startTime = 0;
        // Non-null stars are staggered by one clip length each, so with a one second clip three
        // stars start at 0, 1 and 2 seconds.
        for (int i = 0; i < imageStars.Length; i++)
        {
            if (imageStars[i] != null)
            {
                StartCoroutine(AnimateStar(imageStars[i], startTime));
                startTime += imageStarAnimation != null ? imageStarAnimation.length : 0f;
            }
        }
    }

    public IEnumerator AnimateStar(UISprite star, float delayInSeconds = 0)
    {
        yield return new WaitForSeconds(delayInSeconds);
        // The star is made visible only after its delay, then the clip is played; the Animation
        // component and clip are added on first use and replayed from then on.
        star.gameObject.SetActive(true);
        //if animation (already exist) - resets, if not - adding component and animation
        if (star.gameObject.GetComponent<Animation>() == null)
        {
            star.gameObject.AddComponent<Animation>();
            star.animation.AddClip(imageStarAnimation, imageStarAnimationName);
            star.animation.Play(imageStarAnimationName);
        }
        else
        {
            star.animation.Play(imageStarAnimationName);
        }
    }

    public void StartAnimateToy(float target)
    {
        // Restarting lets a new toy's target take over from any fill still in progress.
        StopCoroutine("AnimateToy");
        StartCoroutine("AnimateToy", target);
    }

    IEnumerator AnimateToy(float target)
    {
        float duration = GameDictionaries.GlobalSettings.StageToyProgressDuration;
        float startFill = this.leftProgress.fillAmount;
        float timer = 0.0f;
        float startTime = Time.time;
        // The fill moves linearly from its current amount to the target over the configured
        // duration; for example from 0.2 toward 0.8, half the duration in gives 0.5.
        while ((timer = Time.time - startTime) < duration) {
            yield return null;
            float alpha = timer / duration;
            float delta = target - startFill;
            this.leftProgress.fillAmount = startFill + delta * alpha;
        }
        // The fill is set to the target exactly after the loop, which also covers a zero duration
        // that skips the loop.
        this.leftProgress.fillAmount = target;

        // A full gauge shows the background and done sprites, which SetScore hides again.
        if (target >= 1.0f) {
            this.leftProgressBackground.gameObject.SetActive(true);
            this.leftProgressDone.gameObject.SetActive(true);
        }
    }

    public static void SetSlider(bool value)
    {
        if (instance.rightSlider == null)
            return;
        instance.rightSlider.gameObject.SetActive(value);
    }
    public static void SetSliderValue(float value)
    {
        if (instance.rightSlider == null)
            return;
        // Values are clamped to 0 to 1 before reaching the slider.
        instance.rightSlider.value = Mathf.Clamp01(value);
    }
    public void OnSliderPressUp() {
        // Pressing and releasing the slider toggle hand control, which OnSliderChanged requires
        // before moving the camera.
        CameraController.SetControlByHand(false);
    }
    public void OnSliderPressDown() {
        CameraController.SetControlByHand(true);
    }
    public void OnSliderChanged() {
        if (instance.rightSlider == null)
            return;
        // Slider changes move the camera only while the slider is held and the camera is not in
        // preview, so values set through SetSliderValue leave the camera alone when hand control
        // is off.
        if (!CameraController.IsPreviewMode && CameraController.IsControlByHand)
            CameraController.SetPositionByHand(rightSlider.value);
    }
}
