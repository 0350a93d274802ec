/*
 * A generated item that, when asked, shrinks and fades itself out and then returns to the pool.
 * DestroyWithAnimation starts one coroutine that eases scale and alpha to zero along a quarter
 * sine over destroyTime seconds.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(SpriteRenderer))]
public class BaseGeneratorPart : CachedBehaviour {

    public Vector3 prevAngularVelocity { get; set; }

    SpriteRenderer sprite;
    /// <summary>
    /// Stops a second call from starting a second fade coroutine on the same object.
    /// </summary>
    bool isDestroyNow = false;

    /// <summary>
    /// One second is used until SetupScript supplies the entity's DestroyTime.
    /// </summary>
    float destroyTime = 1.0f;

    void Awake() {
        sprite = GetComponent<SpriteRenderer>();
        UpdateColor(1);
    }

    /// <summary>
    /// Pooled objects come back still faded and marked as destroyed, so full alpha and the fade
    /// are set again each time one is enabled.
    /// </summary>
    void OnEnable() {
        isDestroyNow = false;
        UpdateColor(1);
    }

    public void SetupScript(GameEntities.GeneratorObjectEntity entity) {
        
        this.destroyTime = entity.DestroyTime;
    }

    public void DestroyWithAnimation() {
        if(!isDestroyNow) {
            isDestroyNow = true;
            StartCoroutine(DestroyCoroutine());
        }
    }

    IEnumerator DestroyCoroutine() {
        float startTime = Time.time;

        Vector3 startScale = transform.localScale;
        Vector3 targetScale = Vector3.zero;

        float passedTime = 0.0f;
        float sinePart = 0.0f;
        while((passedTime = Time.time - startTime) < destroyTime) {
            yield return null;
            // Example: with destroyTime 2, at 1 s sinePart is sin(pi/4), about 0.71, so scale is
            // about 29% of the start and alpha about 0.29.
            sinePart = Mathf.Sin(Mathf.PI / 2 * passedTime / destroyTime);
            transform.localScale = Vector3.Lerp(startScale, targetScale, sinePart);

            UpdateColor(Mathf.Lerp(1, 0, sinePart));
        }
        
        // Scale is not restored here; CreateNewItem sets it again when the instance is reused.
        PoolController.Release(gameObject);
    }

    void UpdateColor(float alpha) {
        if(sprite == null) {
            return;
        }
        sprite.color = Utils.ChangeColorAlpha(sprite.color, alpha);
    }
}
