/*
 * Makes a pickup: when the gamer enters its trigger it credits the gamer once according to the
 * entity kind, then plays a disappearing sequence and returns itself to the pool. OnTriggerEnter
 * does the crediting and starts the AnimateDestoy coroutine, guarded by isUsed and
 * isDestroyingNow. The coroutine either plays the item_collapse clip or pulls the item into the
 * gamer's mouth and scales it, and ends in DestroyUsable. ReInit clears the flags and timers for
 * reuse, and releases the object at once if its customize is already opened.
 */
using System.Collections;
using static GameEntities;
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class BaseUsableObject : BaseGameObject<UsableObjectEntity> {

    public const string ANIMATION_CLIP_NAME = "item_collapse";
    /// <summary>
    /// Distance in world units at which the item stops flying and starts its scale-out;
    /// DESTROY_TIME is the scale-out length in seconds.
    /// </summary>
    const float MIN_DISTANCE_TO_MOUTH = 0.25f;
    const float DESTROY_TIME = 1f;
    const float MOVING_TIME = 2f;

    private bool isUsed;
    private bool isDestroyingNow;
    private float destroyTimer;
    private float movingTimer;

    public bool IsUsed
    {
        get { return isUsed; }
    }

    public long Id
    {
        get { return entity != null ? entity.Id : -1; }
    }

    public string Name
    {
        get { return entity != null ? entity.GetName() : "noname"; }
    }

    public bool IsToy
    {
        get { return entity.IsToy; }
    }

	public bool HasCustomizes
	{
		get { return entity.HasCustomizes(); }
	}

	public bool HasSkill
	{
		get { return entity.HasSkill(); }
	}

    public UsableObjectEntity GetEntity()
    {
        return entity;
    }

    void FixedUpdate()
    {
        if (entity != null)
        {
            // While a lifetime is set, a delayed release is requested on every physics step, not
            // just once.
            if (entity.TimeToDestroyInSeconds > 0)
            {
                PoolController.ReleaseDelayed(gameObject, entity.TimeToDestroyInSeconds);
            }
        }
    }

    void OnTriggerEnter(Collider col)
    {
        // try use with gamer
        if (CheckCollisionWithGamer(col))
        {
            // Kinds are checked in order toy, skill, customize, with yummies as the fallback;
            // score and money are added for every kind.
            if (!isUsed)
            {
                if (entity != null)
                {
                    if (entity.IsToy)
                    {
                        GamerController.gamer.GamerParameters.IncrementToys(entity.Id);
                        StageScoreWindowV2.UpdateLastToy(entity, GamerController.gamer.GamerParameters.ToyProgress);
                    }
					else if (entity.HasSkill())
					{
						SkillEntity skillEntity = GameDictionaries.GetEntityById<long, SkillEntity>(entity.Skill);
						if (skillEntity != null)
						{
							ISkillScript skillScript = null;
							// Only ROCKET and ANTI_GRAVITY map to a script; any other skill type
							// leaves it null and logs an error.
							switch (skillEntity.SkillType)
							{
							case ESkillType.ROCKET: 
							{
								skillScript = GamerController.gamer.GamerScript.AddSkill<RocketSkillScript>();
							} break;
							case ESkillType.ANTI_GRAVITY: 
							{
								skillScript = GamerController.gamer.GamerScript.AddSkill<AntigravitySkillScript>();
							} break;
							}

							if (skillScript != null)
							{
								skillScript.SetupScript(skillEntity);
							}
							else
							{
								Debug.LogError("Skill script is null for skillEntity id = " + skillEntity.Id);
							}
						}
						else
						{
							Debug.LogError("Skill entity not found for if = " + entity.Skill);
						}
					}
					else if (entity.HasCustomizes())
					{
						GamerController.gamer.GamerParameters.AddGift(entity.Id);
					}
                    else
                    {
                        GamerController.gamer.GamerParameters.IncrementYummies(entity.Id);
                        // The cast makes this a float division, so 3 collected of 10 gives 0.3.
                        float currentProgress = (float)GamerController.gamer.GamerParameters.YummiesCurrent / StageController.StageParameters.Goals.GetYummiesTotal();
                        StageScoreWindowV2.UpdateYummies(currentProgress);
                    }

                    GamerController.gamer.GamerParameters.IncrementScore(entity.Score);
                    GamerController.gamer.GamerMoney.IncreaseMoney(entity.Money);
                }
            }

            // Set even when no entity is present, so later entries credit nothing.
            isUsed = true;
            
            if (!isDestroyingNow)
            {
                isDestroyingNow = true;
                StartCoroutine("AnimateDestoy");
            }
        }
    }

    /// <summary>
    /// Empty, so a solid collision with the gamer does nothing here; pickup goes only through
    /// OnTriggerEnter.
    /// </summary>
    protected override void OnCollisionEnterWithGamer(Collision collision, GamerScript gamerScript)
    {

    }

    IEnumerator AnimateDestoy()
    {
        // Runs until the gamer script is gone, then releases the item.
        while (GamerController.gamer.GamerScript != null)
        {
            if (animation != null && animation.GetClip(ANIMATION_CLIP_NAME) != null)
            {
                float animLength = AnimationUtils.GetAnimationClipLenght(animation[ANIMATION_CLIP_NAME].clip);
                animation.Play(ANIMATION_CLIP_NAME);
                yield return new WaitForSeconds(animLength);
                DestroyUsable();
            }
            else
            {
                bool canDestroy = false;

                if (GamerController.gamer.GamerScript.mouthGO != null)
                {
                    Vector3 mouthPosition = GamerController.gamer.GamerScript.mouthGO.transform.position;
                    float distanceToMouth = Vector3.Distance(transform.position, mouthPosition);
                    if (distanceToMouth > MIN_DISTANCE_TO_MOUTH)
                    {
                        movingTimer += Time.fixedDeltaTime;
                        // The lerp factor grows by movingTimer each step: at a 0.02 s step it
                        // passes 1 after about 48 steps, and the item then lands on the mouth
                        // point at once.
                        transform.position = Vector3.Lerp(transform.position, mouthPosition, Time.fixedDeltaTime * 2 + movingTimer);
                    }
                    else if (destroyTimer < DESTROY_TIME)
                    {
                        destroyTimer += Time.fixedDeltaTime;
                        transform.localScale = GetScaleByTime();
                        transform.position = mouthPosition;
                    }
                    else
                    {
                        canDestroy = true;
                    }
                }
                else
                {
                    // With no mouth object the item is released at once.
                    canDestroy = true;
                }

                if (canDestroy)
                {
                    DestroyUsable();
                }

                yield return new WaitForFixedUpdate();
            }
        }

        DestroyUsable();
    }

    private void DestroyUsable()
    {
        StopCoroutine("AnimateDestoy");
        PoolController.Release(gameObject);
    }

    /// <summary>
    /// Scale rises from 1 to 1.5 over the first half second, then follows 1/t - 0.5, falling from
    /// 1.5 at t = 0.5 to 0.5 at t = 1, so there is no jump at the switch.
    /// </summary>
    private Vector3 GetScaleByTime()
    {
        float half = 0.5f;
        bool grow = destroyTimer < half;
        float part = grow ? destroyTimer / DESTROY_TIME : 1 / destroyTimer - half;
        return grow ? Vector3.one * (1f + part) : Vector3.one * part;
    }

    /// <summary>
    /// Releases the item straight away if the gamer's customizes already report this entity as
    /// opened.
    /// </summary>
    private void CheckForCustomizes()
    {
        if (GamerController.gamer.GamerCustomize.IsOpenedCustomize(entity))
        {
            isUsed = true;
            PoolController.Release(gameObject);
        }
    }

    public override void ReInit()
    {
        base.ReInit();
        SetDefaultScale();

        isUsed = isDestroyingNow = false;
        movingTimer = 0;
        destroyTimer = 0;

        CheckForCustomizes();
    }

    /// <summary>
    /// Sets every direct child's local scale back to one.
    /// </summary>
    private void SetDefaultScale() 
    {
        for (int i = 0; i < transform.childCount; i++) 
        {
            Transform child = transform.GetChild(i);
            child.localScale = Vector3.one;
        }
    }
}
