/*
 * Launches the gamer along the trampoline's up axis when the gamer touches its capsule collider,
 * with a cooldown between launches. Both the enter and stay collision callbacks scan the contacts
 * and pass matching ones to ActionWithGamer. That method either launches the gamer, resetting
 * velocity, adding force, playing the animation and sound, or, inside the cooldown, falls back to
 * the base collision handling.
 */
using System;
using static GameEntities;
using UnityEngine;

[RequireComponent(typeof(CapsuleCollider))]
[RequireComponent(typeof(Rigidbody))]
public class BaseTrampolineObject : BaseGameObject<TrampolineObjectEntity> {

	#region prefab properties
	public Animation animation;
	public CapsuleCollider trampolineCollider;
	#endregion

	private float animationLength;
	private float jumpForce;
	private float delayBetweenForceInSeconds;
	private float lastJumpTime;

	void Awake()
	{
		// Starting the clock at Awake means the first launch also waits out the full interval.
		lastJumpTime = Time.time;

		if (trampolineCollider == null && collider is CapsuleCollider)
		{
			trampolineCollider = collider as CapsuleCollider;
		}

		if (animation != null)
		{
			animationLength = AnimationUtils.GetAnimationClipLenght(animation.clip);
		}
	}

	public override void SetupScript(TrampolineObjectEntity entity, Vector3 position, float angle)
	{
		base.SetupScript(entity, position, angle);

		jumpForce = entity.JumpForce;
		delayBetweenForceInSeconds = entity.DelayBetweenForceInSeconds;
	}

	private void ActionWithGamer(Collision collision, GamerScript gamerScript)
	{
		// Without an Animation no launch happens, and the base handling is skipped too.
		if (animation == null)
		{
			return;
		}

		// The cooldown is the longer of clip length and configured delay: a 0.4 s clip with a 1 s
		// delay allows one launch per second.
		float interval = Math.Max(animationLength, delayBetweenForceInSeconds);
		bool canJump = Time.time - lastJumpTime >= interval;

		if (canJump)
		{
			gamerScript.ResetVelocity();
			gamerScript.AddForce(transform.up * jumpForce);
			gamerScript.SetCollision();
			animation.Play(PlayMode.StopSameLayer);
			SoundController.PlaySoundSingle("trampoline");
			// Once the time is stamped, further contacts from the same collision go to the base
			// handler, unless the interval is zero.
			lastJumpTime = Time.time;
		}
		else
		{
			base.OnCollisionEnterWithGamer(collision, gamerScript);
		}
	}

	protected override void CollisionOtherEnter(Collision col) 
	{
		if (trampolineCollider == null)
		{
			return;
		}

		foreach (ContactPoint contact in col.contacts)
		{
			// Only contacts on the capsule that involve the gamer count, on Enter as on Stay.
			if (contact.thisCollider == trampolineCollider 
			    && GamerController.gamer.GamerScript.IsPartOf(contact.otherCollider.transform))
			{
				ActionWithGamer(col, GamerController.gamer.GamerScript);
			}
		}
	}

	protected override void CollisionOtherStay(Collision col)
	{
		if (trampolineCollider == null)
		{
			return;
		}

		foreach (ContactPoint contact in col.contacts)
		{
			if (contact.thisCollider == trampolineCollider
			    && GamerController.gamer.GamerScript.IsPartOf(contact.otherCollider.transform))
			{
				ActionWithGamer(col, GamerController.gamer.GamerScript);
			}
		}
	}
}
