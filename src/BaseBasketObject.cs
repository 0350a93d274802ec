/*
 * Scoring basket: when the player's body enters its trigger, it awards its score once, updates
 * statistics, fires a collected event, plays its label animation, particles and sound, and starts
 * a waiting coroutine. That coroutine waits 1.5 seconds of fixed time, pausing while the game is
 * globally disabled. It then checks stage results, spends an attempt, readies the player for the
 * next jump and re-arms the basket. SetBonus switches between the common and bonus labels and
 * doubles the score that is shown and awarded.
 */
using UnityEngine;
using System;
using System.Collections;

public class BaseBasketObject : BaseGameObject<GameEntities.BasketObjectEntity>
{
    private const float WAITING_TIME = 1.5f;

    [SerializeField]
    private GameObject baseGO = null;
    [SerializeField]
    private EasyFontTextMesh commonLabel = null;
    [SerializeField]
    private EasyFontTextMesh bonusLabel = null;
    [SerializeField]
    private EasyFontTextMesh currentLabel = null;
    [SerializeField]
    private Animation currentAnimation = null;
    [SerializeField]
    private ParticleSystem explosionParticles = null;
    [SerializeField]
    private int explosionParticlesSortingOrder = 0;

    private bool isBonus = false;
    private bool isUsed = false;

    private float waitingTimer = 0f;
    
    private void OnEnable()
    {
        if (explosionParticles != null)
        {
            explosionParticles.playOnAwake = false;
            // Puts the particles in the configured sorting order, so they draw at that depth
            // relative to the stage sprites.
            explosionParticles.renderer.sortingOrder = explosionParticlesSortingOrder;
        }
    }

    private void Awake()
    {
        // Falls back to a child named base_GO when the reference is not set in the inspector.
        if (baseGO == null) baseGO = transform.FindChild("base_GO").gameObject;

        if (explosionParticles != null)
        {
            explosionParticles.Stop();
        }
    }

    public  bool IsBonus
    {
        get { return isBonus; }
    }
    public void SetBonus(bool isBonus)
    {
        try
        {
            this.isBonus = isBonus;

            commonLabel.gameObject.SetActive(!isBonus);
            bonusLabel.gameObject.SetActive(isBonus);

            // The active label also supplies the animation played on collection, so SetBonus must
            // run before a collection for the animation to match the label.
            currentLabel = isBonus ? bonusLabel : commonLabel;
            currentLabel.Text = Score.ToString();
            currentLabel.RefreshMesh(true);

            currentAnimation = currentLabel.GetComponent<Animation>();
        }
        catch (Exception ex)
        {
            Debug.LogError(ex);
        }
    }

    private int Score
    {
        get
        {
            // Bonus baskets pay double, so an entity score of 15 yields 30; without an entity the
            // score is 0.
            return (entity != null) ? (isBonus ? entity.Score * 2 : entity.Score) : 0;
        }
    }

    private void OnTriggerEnter(Collider col)
    {
        if (CheckCollisionWithGamer(col))
        {
            // isUsed blocks repeat awards while the player stays in or re-enters the trigger,
            // until the coroutine finishes and clears it.
            if (!isUsed)
            {
                waitingTimer = 0f;

                GamerController.gamer.GamerParameters.IncrementScore(Score);
                GamerController.gamer.GamerScript.WaitAttempt();

                if (isBonus)
                    GamerController.gamer.GamerStatistic.IncrementTotalBonusBasketsCount();
                else
                    GamerController.gamer.GamerStatistic.IncrementTotalBasketsCount();

                if (isBonus)
                {
                    EventRouter.fire(RoutedEvent.StageBonusBasketCollected, Score);
                    AchievementController.Check(GameEntities.EAchievementType.COLLECT_BONUS_BASKETS);
                }
                else
                    EventRouter.fire(RoutedEvent.StageBasketCollected, Score);

                if (currentAnimation != null)
                    currentAnimation.Play();

                if (explosionParticles != null)
                    explosionParticles.Play();

                SoundController.PlaySoundSingle("basket");

                // Started by name, so it can also be stopped by name.
                StartCoroutine("WaitingNextAttemptCoroutine");
            }
            isUsed = true;
        }
    }

    private IEnumerator WaitingNextAttemptCoroutine()
    {
        bool isCoroutineActive = true;

        while(isCoroutineActive)
        {
            if (GlobalSettingsController.GlobalEnabled)
            {
                if (waitingTimer < WAITING_TIME)
                {
                    // Adds one fixed step per loop, so with a 0.02 s step about 75 fixed updates
                    // pass before the 1.5 s limit is reached.
                    waitingTimer += Time.fixedDeltaTime;

                    yield return new WaitForFixedUpdate();
                }
                else
                {
                    StageController.CheckResults();
                    GamerController.gamer.GamerParameters.DecrementAttempts();
                    GamerController.gamer.GamerScript.PrepareToJump();

                    if (isBonus)
                        StageController.StageParameters.ReInitBonusBasket();

                    isUsed = false;
                    waitingTimer = 0f;

                    isCoroutineActive = false;
                }
            }
            else
            {
                // While globally disabled the timer does not advance, and the wait resumes from
                // where it stopped.
                yield return null;
            }
        }
    }

    public override void ReInit()
    {
        if (explosionParticles != null)
        {
            explosionParticles.Stop();
        }

        if (currentAnimation != null)
        {
            currentAnimation.Stop();
        }

        base.ReInit();

        // Clearing isUsed lets the basket score again after a reset.
        isUsed = false;
    }
}
