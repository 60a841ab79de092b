/*
 * Plays a reward burst that shoots pooled particles out of this object, one wave for each reward
 * kind with a nonzero amount. The waves are staggered 0.5s apart. PlayEffect wraps the burst in a
 * sprite intro and outro. PlayEffectWithNoSprite hides the sprite and glow and runs only the
 * burst. A particle flies to its kind's destination when one is set; otherwise it may fall under
 * randomized gravity. Gem particles carry a share of the gem total and add it to the displayed
 * gems when they reach their target.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class ReceiveTournamentRewardEffect : VisualEffect
{
    [Header("Gravity")]
    public float gravity;
    /// <summary>
    /// A random offset in ±this range is added to gravity for each particle.
    /// </summary>
    public float gravityVariance = 5f;
    public float positionLimitY = -2000f;

    [Header("Explosion")]
    public float explosionForce = 1300f;
    public float explosionForceVariance = 400f;
    /// <summary>
    /// Launch directions come from rotating straight up about z by a random angle in this range;
    /// -60 to 60 keeps every particle within 60 degrees of vertical.
    /// </summary>
    public float startAngle = -60f;
    public float endAngle = 60f;

    [Header("Effect")]
    public tk2dBaseSprite sprite;
    public Transform glowTransform;
    public float delay;
    public tk2dSpriteData spriteData1;
    public tk2dSpriteData spriteData2;

    [Header("Gem")]
    public Transform gemDestination;
    public int gemAmount;
    /// <summary>
    /// Number of gem particles the gem total is split across. It is clamped down to gemAmount, and
    /// it must be at least 1 when gemAmount is positive because it is used as a divisor.
    /// </summary>
    public int gemCount;

    [Header("Crystal")]
    public Transform crystalDestination;
    public List<CrystalData> crystalDataList;

    [Header("Skill Point")]
    public Transform skillPointDestination;
    public int skillPointAmount;

    [Header("Trophy")]
    public Transform trophyDestination;
    public int trophyAmount;

    [Header("Chest")]
    public Transform chestDestination;
    public int chestAmount;

    [Header("EventChest")]
    public Transform eventChestDestination;
    public int eventChestAmount;

    [Header("BurrowCrab")]
    public Transform burrowCrabDestination;
    public int burrowCrabAmount;

    public override void PlayEffect(Action onCompleteHandler, Action onTriggerHandler)
    {
        base.PlayEffect(onCompleteHandler, onTriggerHandler);

        sprite.gameObject.SetActiveWithCheck(true);
        glowTransform.gameObject.SetActiveWithCheck(true);
        sprite.SetSprite(spriteData1);

        sprite.transform.localScale = Vector3.zero;
        glowTransform.localScale = Vector3.zero;

        // The explosion sequence is nested, and its length runs to its final tutorial callback.
        // Because of that, the sprite outro starts only 0.2s after that callback.
        DOTween.Sequence()
            .Append(
                sprite.transform.DOScale(1f, 0.2f)
            )
            .Insert(0.1f,
                glowTransform.DOScale(1f, 0.2f)
            )
            .AppendInterval(delay)
            .AppendCallback(delegate ()
            {
                sprite.SetSprite(spriteData2);
            })
            .AppendInterval(0.2f)
            .Append(
                DoExplosionTween()
            )
            .AppendInterval(0.2f)
            .Append(
                sprite.transform.DOScale(0f, 0.2f)
            )
            .Append(
                glowTransform.DOScale(0f, 0.2f)
            )
            .OnComplete(delegate ()
            {
                gameObject.SetActive(false);
                glowTransform.DOKill(false);
                InvokeCompleteEvent();
            }
            );

        // A single 4s half-turn with no looping; if it is still running, the DOKill on completion
        // stops it.
        glowTransform.DORotate(new Vector3(0f, 0f, -180f), 4f, RotateMode.WorldAxisAdd);

        gameObject.SetActive(true);
    }

    public void PlayEffectWithNoSprite(Action onCompleteHandler, Action onTriggerHandler, Vector3 startPos = default(Vector3), float startTime = -1f)
    {
        // Calls the base directly so that PlayEffect's sprite intro is skipped while the handlers
        // are still registered.
        base.PlayEffect(onCompleteHandler, onTriggerHandler);

        sprite.gameObject.SetActiveWithCheck(false);
        glowTransform.gameObject.SetActiveWithCheck(false);

        DOTween.Sequence()
            .Append(
                DoExplosionTween(startPos, 0f)
            )
            .AppendInterval(0.2f)
            .OnComplete(delegate ()
            {
                gameObject.SetActive(false);
                InvokeCompleteEvent();
            }
            );

        gameObject.SetActive(true);
    }


    DG.Tweening.Sequence DoExplosionTween(Vector3 startPos = default(Vector3), float startTime = -1f)
    {
        // A zero vector doubles as "not given", so a burst at exactly the world origin falls back
        // to this object's position. The position is captured now, not when the callbacks later
        // fire.
        Vector3 pos = (startPos == default(Vector3)) ? transform.position : startPos;

        var tweenSequence = DOTween.Sequence();

        if (gemCount > gemAmount)
        {
            // This changes the field itself, so the clamp persists into later plays. For example,
            // gemAmount 2 with gemCount 5 yields 2 particles.
            gemCount = gemAmount;
        }

        // Each wave below that is present is inserted at the current time and then pushes it 0.5s
        // later. With gems and trophies and the default start, gems fire at 0.5s, trophies at
        // 1.0s, and the tutorial at 2.5s.
        float time = 0.5f;

        if (startTime >= 0f)
        {
            time = startTime;
        }

        if (gemAmount > 0)
        {
            tweenSequence.InsertCallback(time, delegate ()
            {
                // The total is spread evenly and the remainder goes to the first particles. For
                // example, 10 gems over 3 particles gives 4, 3, 3.
                int amount = gemAmount / gemCount;
                int remainAmount = gemAmount % gemCount;

                var pool = MonoSingleton<ObjectPoolManager>.Instance.GetPool("GemParticle");

                for (int i = 0; i < gemCount; i++)
                {
                    var obj = pool.RequestObject();
                    var explosionParticle = obj.GetComponent<ExplosionParticle>();
                    var particle = obj.GetComponent<GemParticle>();
                    particle.amount = amount;

                    if (i < remainAmount)
                    {
                        particle.amount++;
                    }

                    // The handler unsubscribes itself on arrival, so a pooled particle that is
                    // reused does not accumulate duplicate handlers.
                    explosionParticle.OnTargetReached += GemParticleTargetReached;

                    explosionParticle.transform.position = pos;

                    // A particle with a destination flies to it and ignores gravity; without one,
                    // it falls only if gravity is nonzero.
                    if (gemDestination != null)
                    {
                        explosionParticle.SetTarget(gemDestination);
                    }
                    else
                    {
                        if (gravity != 0f)
                        {
                            explosionParticle.SetGravity(gravity + UnityEngine.Random.Range(-gravityVariance, gravityVariance));
                            explosionParticle.SetPositionLimitY(positionLimitY);
                        }
                    }

                    var rotation = Quaternion.AngleAxis(UnityEngine.Random.Range(startAngle, endAngle), Vector3.forward);
                    var direction = rotation * Vector3.up;
                    explosionParticle.SetExplosion(direction, explosionForce + UnityEngine.Random.Range(-explosionForceVariance, explosionForceVariance));

                    obj.SetActive(true);
                }

            });

            time += 0.5f;
        }


        if (crystalDataList != null && crystalDataList.Count > 0)
        {
            tweenSequence.InsertCallback(time, delegate ()
            {
                var pool = MonoSingleton<ObjectPoolManager>.Instance.GetPool("CrystalParticle");

                // One particle per crystal entry, each showing its own crystal, launched with half
                // the force and half the variance.
                for (int i = 0; i < crystalDataList.Count; i++)
                {
                    var obj = pool.RequestObject();
                    var explosionParticle = obj.GetComponent<ExplosionParticle>();
                    var particle = obj.GetComponent<CrystalParticle>();
                    particle.SetCrystal(crystalDataList[i]);

                    explosionParticle.transform.position = pos;

                    if (crystalDestination != null)
                    {
                        explosionParticle.SetTarget(crystalDestination);
                    }
                    else
                    {
                        if (gravity != 0f)
                        {
                            explosionParticle.SetGravity(gravity + UnityEngine.Random.Range(-gravityVariance, gravityVariance));
                            explosionParticle.SetPositionLimitY(positionLimitY);
                        }
                    }

                    var rotation = Quaternion.AngleAxis(UnityEngine.Random.Range(startAngle, endAngle), Vector3.forward);
                    var direction = rotation * Vector3.up;
                    explosionParticle.SetExplosion(direction, explosionForce / 2 + UnityEngine.Random.Range(-explosionForceVariance / 2, explosionForceVariance / 2));

                    obj.SetActive(true);
                }
            });

            time += 0.5f;
        }


        if (skillPointAmount > 0)
        {
            tweenSequence.InsertCallback(time, delegate ()
            {
                var pool = MonoSingleton<ObjectPoolManager>.Instance.GetPool("SkillPointParticle");

                // One particle per skill point, with no amount data attached; the same pattern
                // follows for chests, event chests and burrow crabs.
                for (int i = 0; i < skillPointAmount; i++)
                {
                    var obj = pool.RequestObject();
                    var explosionParticle = obj.GetComponent<ExplosionParticle>();

                    explosionParticle.transform.position = pos;

                    if (skillPointDestination != null)
                    {
                        explosionParticle.SetTarget(skillPointDestination);
                    }
                    else
                    {
                        if (gravity != 0f)
                        {
                            explosionParticle.SetGravity(gravity + UnityEngine.Random.Range(-gravityVariance, gravityVariance));
                            explosionParticle.SetPositionLimitY(positionLimitY);
                        }
                    }

                    var rotation = Quaternion.AngleAxis(UnityEngine.Random.Range(startAngle, endAngle), Vector3.forward);
                    var direction = rotation * Vector3.up;
                    explosionParticle.SetExplosion(direction, explosionForce + UnityEngine.Random.Range(-explosionForceVariance, explosionForceVariance));

                    obj.SetActive(true);
                }

            });

            time += 0.5f;
        }


        if (chestAmount > 0)
        {
            tweenSequence.InsertCallback(time, delegate ()
            {
                var pool = MonoSingleton<ObjectPoolManager>.Instance.GetPool("ChestParticle");

                for (int i = 0; i < chestAmount; i++)
                {
                    var obj = pool.RequestObject();
                    var explosionParticle = obj.GetComponent<ExplosionParticle>();

                    explosionParticle.transform.position = pos;

                    if (chestDestination != null)
                    {
                        explosionParticle.SetTarget(chestDestination);
                    }
                    else
                    {
                        if (gravity != 0f)
                        {
                            explosionParticle.SetGravity(gravity + UnityEngine.Random.Range(-gravityVariance, gravityVariance));
                            explosionParticle.SetPositionLimitY(positionLimitY);
                        }
                    }

                    var rotation = Quaternion.AngleAxis(UnityEngine.Random.Range(startAngle, endAngle), Vector3.forward);
                    var direction = rotation * Vector3.up;
                    explosionParticle.SetExplosion(direction, explosionForce + UnityEngine.Random.Range(-explosionForceVariance, explosionForceVariance));

                    obj.SetActive(true);
                }

            });

            time += 0.5f;
        }


        if (eventChestAmount > 0)
        {
            tweenSequence.InsertCallback(time, delegate ()
            {
                var pool = MonoSingleton<ObjectPoolManager>.Instance.GetPool("EventChestParticle");

                for (int i = 0; i < eventChestAmount; i++)
                {
                    var obj = pool.RequestObject();
                    var explosionParticle = obj.GetComponent<ExplosionParticle>();

                    explosionParticle.transform.position = pos;

                    if (eventChestDestination != null)
                    {
                        explosionParticle.SetTarget(eventChestDestination);
                    }
                    else
                    {
                        if (gravity != 0f)
                        {
                            explosionParticle.SetGravity(gravity + UnityEngine.Random.Range(-gravityVariance, gravityVariance));
                            explosionParticle.SetPositionLimitY(positionLimitY);
                        }
                    }

                    var rotation = Quaternion.AngleAxis(UnityEngine.Random.Range(startAngle, endAngle), Vector3.forward);
                    var direction = rotation * Vector3.up;
                    explosionParticle.SetExplosion(direction, explosionForce + UnityEngine.Random.Range(-explosionForceVariance, explosionForceVariance));

                    obj.SetActive(true);
                }

            });

            time += 0.5f;
        }


        if (burrowCrabAmount > 0)
        {
            tweenSequence.InsertCallback(time, delegate ()
            {
                var pool = MonoSingleton<ObjectPoolManager>.Instance.GetPool("BurrowCrabParticle");

                for (int i = 0; i < burrowCrabAmount; i++)
                {
                    var obj = pool.RequestObject();
                    var explosionParticle = obj.GetComponent<ExplosionParticle>();

                    explosionParticle.transform.position = pos;

                    if (burrowCrabDestination != null)
                    {
                        explosionParticle.SetTarget(burrowCrabDestination);
                    }
                    else
                    {
                        if (gravity != 0f)
                        {
                            explosionParticle.SetGravity(gravity + UnityEngine.Random.Range(-gravityVariance, gravityVariance));
                            explosionParticle.SetPositionLimitY(positionLimitY);
                        }
                    }

                    var rotation = Quaternion.AngleAxis(UnityEngine.Random.Range(startAngle, endAngle), Vector3.forward);
                    var direction = rotation * Vector3.up;
                    explosionParticle.SetExplosion(direction, explosionForce + UnityEngine.Random.Range(-explosionForceVariance, explosionForceVariance));

                    obj.SetActive(true);
                }

            });

            time += 0.5f;
        }


        if (trophyAmount > 0)
        {
            tweenSequence.InsertCallback(time, delegate ()
            {
                var pool = MonoSingleton<ObjectPoolManager>.Instance.GetPool("TrophyParticle");

                var particleCount = 0;
                // The trophy count maps to fewer particles as it grows. For example, 15 gives 7, 1
                // gives 0, 100 gives 15, 400 gives 30, and 1000 gives 50.
                if (trophyAmount <= 20)
                {
                    particleCount = trophyAmount / 2;
                }
                else if (trophyAmount <= 400)
                {
                    particleCount = 10 + trophyAmount / 20;
                }
                else
                {
                    particleCount = 30 + trophyAmount / 50;
                }

                for (int i = 0; i < particleCount; i++)
                {
                    var obj = pool.RequestObject();
                    var explosionParticle = obj.GetComponent<ExplosionParticle>();

                    explosionParticle.transform.position = pos;

                    if (trophyDestination != null)
                    {
                        explosionParticle.SetTarget(trophyDestination);
                    }
                    else
                    {
                        if (gravity != 0f)
                        {
                            explosionParticle.SetGravity(gravity + UnityEngine.Random.Range(-gravityVariance, gravityVariance));
                            explosionParticle.SetPositionLimitY(positionLimitY);
                        }
                    }

                    var rotation = Quaternion.AngleAxis(UnityEngine.Random.Range(startAngle, endAngle), Vector3.forward);
                    var direction = rotation * Vector3.up;
                    explosionParticle.SetExplosion(direction, explosionForce + UnityEngine.Random.Range(-explosionForceVariance, explosionForceVariance));

                    obj.SetActive(true);
                }

            });

            time += 0.5f;
        }

        // Fires 1s after the last wave's slot, and it fires even when no reward amounts are set.
        tweenSequence.InsertCallback(time + 1f, delegate ()
            {
                MonoSingleton<GameManager>.Instance.TriggerTutorial();
            }
        );

        return tweenSequence;
    }

    void GemParticleTargetReached(ExplosionParticle particle)
    {
        // The handler is detached first because the particle is deactivated for reuse. The gem
        // share stored on it is then added to the displayed gems.
        particle.OnTargetReached -= GemParticleTargetReached;

        PlayerSystem.Instance.AddDisplayedGems(particle.GetComponent<GemParticle>().amount);
        particle.gameObject.SetActive(false);
    }
}
