/*
 * Builds a creature from part data, wobbles its legs and picks where it aims when retargeting a
 * monster. AssembleCustomCreature sets the body, leg sprites and claw clips. Update flips every
 * leg transform between a zero rotation and a fixed tilt while the creature moves or animates.
 * EnableAnimation and DisableAnimation set the isAnimating flag that Update reads. OnEnable and
 * OnDisable register the creature with CustomCreatureManager and reset its per-life flags and
 * state. AttackedByMonster turns a monster hit into dodge, block or disable.
 */
using UnityEngine;
using DG.Tweening;

public class CustomCreature : Creature
{
    private const float RETARGET_VARIANCE = 100f;

    public tk2dBaseSprite bodySprite;
    public tk2dSpriteAnimator leftClawAnimator;
    public tk2dSpriteAnimator rightClawAnimator;
    public tk2dBaseSprite leftLegSprite;
    public tk2dBaseSprite rightLegSprite;
    public Transform[] legTransforms;

    float lastAnimateTime = 0;
    bool isAnimating = false;
    public float legsAnimationTime = 0.1f;
    /// <summary>
    /// All legs share this one rotation, so they tilt together rather than alternately.
    /// </summary>
    Vector3 lastEulerAngle = Vector3.zero;
    static Vector3 rotatedLegsEulerAngles = new Vector3(0f, 0f, 10f);
         
    public CustomCreature()
    {
    }

    /// <summary>
    /// Both legs take the same legs sprite, while each claw plays the clip from its own side's
    /// settings.
    /// </summary>
    public void AssembleCustomCreature(CustomCreatureData customCreatureData)
    {
        bodySprite.SetSprite(customCreatureData.bodyPartSettings.sprite);
        leftClawAnimator.Play(customCreatureData.leftClawPartSettings.animationClip);
        rightClawAnimator.Play(customCreatureData.rightClawPartSettings.animationClip);
        leftLegSprite.SetSprite(customCreatureData.legsPartSettings.sprite);
        rightLegSprite.SetSprite(customCreatureData.legsPartSettings.sprite);
    }

    protected override void Update()
    {	
        base.Update();

        if (legTransforms.Length > 0)
        {
            if (IsMovementEnabled || isAnimating)
            {
                // Flips at most once per legsAnimationTime seconds. With 0.1 that is up to ten
                // flips a second, fewer if frames are slower.
                if (lastAnimateTime + legsAnimationTime < Time.time)
                {
                    // Alternates between zero and the stored tilt of 10 degrees about z.
                    lastEulerAngle = lastEulerAngle == Vector3.zero ? rotatedLegsEulerAngles : Vector3.zero;

                    for (int i = 0; i < legTransforms.Length; i++)
                    {
                        legTransforms[i].localEulerAngles = lastEulerAngle;
                    }

                    lastAnimateTime = Time.time;
                }
            }
        }
    }

    public override void RetargetMonster(Monster monster, bool forceRetarget = false, bool useFakeYPosition = false)
    {
        if (monster == null)
        {
            return;
        }

        Vector3 monsterPosition = monster.GetBodyPosition();

        Vector3 targetPosition;

        if (useFakeYPosition == false)
        {
            // The aim point lies along the creature's own up direction, at the monster's height or
            // at 200 above the boss spawn point.
            targetPosition = MathUtils.CalculateLinearPositionAtY(thisTransform.position, thisTransform.up, monsterPosition.y);
        }
        else
        {
            targetPosition = MathUtils.CalculateLinearPositionAtY(thisTransform.position, thisTransform.up, MonoSingleton<GameManager>.Instance.bossSpawnPosition.position.y + 200);
        }

        float screenRight = MonoSingleton<CoopGameManager>.Instance.ScreenSize.x;
        float screenLeft = -MonoSingleton<CoopGameManager>.Instance.ScreenSize.x;

        float monsterRadius = monster.GetBodyRadius();

        // Without forceRetarget the method returns without calling LookAt.
        if (forceRetarget)
        {
            // Maps the creature's screen x (from -ScreenSize.x to +ScreenSize.x) onto the
            // monster's width. Example: screen half-width 500, creature at 250 gives t = 0.75.
            // With the monster at 0 and radius 400, target x is 200.
            targetPosition.x = Mathf.Lerp(monsterPosition.x - monster.GetBodyRadius(), monsterPosition.x + monsterRadius, Mathf.InverseLerp(screenLeft, screenRight, thisTransform.position.x));

            // Moves the target inward so the ±RETARGET_VARIANCE spread below stays within the
            // monster's edges when the monster is at least 200 wide. In the example, 200 + 100 ≤
            // 400, so nothing changes and the random pick falls in [100, 300].
            if (targetPosition.x - RETARGET_VARIANCE < monsterPosition.x - monsterRadius)
            {
                targetPosition.x = monsterPosition.x - monsterRadius + RETARGET_VARIANCE;
            }
            else if (targetPosition.x + RETARGET_VARIANCE > monsterPosition.x + monsterRadius)
            {
                targetPosition.x = monsterPosition.x + monsterRadius - RETARGET_VARIANCE;
            }
            
            targetPosition.x = Random.Range(targetPosition.x - RETARGET_VARIANCE, targetPosition.x + RETARGET_VARIANCE);

            LookAt(targetPosition);
        }
    }

    /// <summary>
    /// The state becomes Alive unless it is Cinematic. A clone shows as half-transparent black, and
    /// any other creature is tinted white.
    /// </summary>
    protected override void OnEnable()
    {
        if (MonoSingleton<CustomCreatureManager>.isInstanceReady)
        {
            MonoSingleton<CustomCreatureManager>.Instance.AddActiveCustomCreature(this);
        }

        this.EnableMovement();

        if (this.currentState != State.Cinematic)
        {
            this.currentState = State.Alive;
        }

        if (this.sprite != null)
        {
            if (isClone)
            {
                this.sprite.color = new Color(0, 0, 0, 0.5f);
            }
            else
            {
                this.sprite.color = Color.white;
            }
        }
    }

    /// <summary>
    /// Clears clone, shield, invincibility and mutation, so the next enable starts without them. A
    /// frozen creature gets its collider and claw animation back.
    /// </summary>
    protected override void OnDisable()
    {
        if (MonoSingleton<CustomCreatureManager>.isInstanceReady)
        {
            MonoSingleton<CustomCreatureManager>.Instance.RemoveActiveCustomCreature(this);
        }

        this.DisableMovement();
        this.isClone = false;
        this.hasBubbleShield = false;
        this.isInvincible = false;
        this.isMutated = false;

        if (this.currentState == State.Frozen)
        {
            this.CrabCollider.enabled = true;
            this.EnableAnimation();
        }
    }

    protected override void CriticalShakeCamera()
    {
        MonoSingleton<CoopGameManager>.Instance.ShakeCamera(0.2f, 15, 20, 40, 0);
    }

    /// <summary>
    /// Example: a stat of 50 gives a multiplier of 1 + 50/100 = 1.5.
    /// </summary>
    protected override float GetBubbleShieldMultiplier()
    {
        return 1f + (MonoSingleton<GlobalStatSystem>.Instance.CustomCreatureBubbleShield / RETARGET_VARIANCE);
    }

    /// <summary>
    /// Returns true for a hit that lands, including any hit during Cinematic, where the state stays
    /// unchanged. Returns false for dodge, invincible, block, or any state other than Alive.
    /// </summary>
    public override bool AttackedByMonster()
    {
        bool justGetHit = true;

        if (this.currentState == State.Cinematic)
        {
            return true;
        }
        else if (this.currentState != State.Alive)
        {
            return false;
        }
        
        HitResult getHitResult = this.CheckHitResult();

        if (getHitResult == HitResult.Dodged || getHitResult == HitResult.Invincible)
        {
            justGetHit = false;
            MonoSingleton<UIManager>.Instance.DisplayDodgeText(thisTransform.position);

            // A dodge bullet is fired only for the player's own slot, and only when the dodge
            // damage stat is positive.
            if (this.OriginCreatureSlot == MonoSingleton<CustomCreatureManager>.Instance.PlayerCustomCreatureSlot
                && MonoSingleton<GlobalStatSystem>.Instance.CustomCreatureDodgeDamage > 0)
            {
                MonoSingleton<CoopGameManager>.Instance.LaunchDodgeBullet(this.thisTransform.position, this.thisTransform.up, this.OriginCreatureSlot);
            }

            return justGetHit;
        }
        else if (getHitResult == HitResult.Blocked)
        {
            justGetHit = false;
            MonoSingleton<UIManager>.Instance.DisplayBlockText(thisTransform.position);

            return justGetHit;
        }

        // A landed hit stops movement and moves the creature to Disabled, so later hits return
        // false until OnEnable sets it back to Alive.
        this.DisableMovement();
        this.currentState = State.Disabled;

        return justGetHit;
    }

    /// <summary>
    /// isAnimating keeps Update wobbling the legs even while movement is disabled. The claw
    /// animators are null-checked before use.
    /// </summary>
    public override void EnableAnimation()
    {
        this.isAnimating = true;

        if (leftClawAnimator != null)
        {
            this.leftClawAnimator.PlayFrom(0);
        }

        if (rightClawAnimator != null)
        {
            this.rightClawAnimator.PlayFrom(0);
        }
    }

    public override void DisableAnimation()
    {
        this.isAnimating = false;

        if (leftClawAnimator != null)
        {
            this.leftClawAnimator.StopAndResetFrame();
        }

        if (rightClawAnimator != null)
        {
            this.rightClawAnimator.StopAndResetFrame();
        }
    }
}
