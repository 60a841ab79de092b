/*
 * Plays a gem reward animation. The sprite and its glow scale in, the sprite swaps to its second
 * image after `delay`, and then pooled gem particles burst upward and fly to `gemIcon`. Each
 * particle carries a share of `gemAmount` and adds it to the displayed gem total when it arrives.
 * The trigger and complete handlers both fire only after everything has scaled out and the object
 * has been hidden.
 */
using UnityEngine;
using System;
using DG.Tweening;
using Random = UnityEngine.Random;

public class ReceiveGemEffect : VisualEffect
{
    #region Public Fields
    public tk2dBaseSprite sprite;
    public Transform glowTransform;
    public float delay;
    public tk2dSpriteData spriteData1;
    public tk2dSpriteData spriteData2;
    public Transform gemIcon;
    public int gemAmount;
    public int gemCount;
    #endregion
    #region Private Fields
    private Transform thisTransform;
    private ObjectPool particlePool;

    private float explosionForce = 1500f;
    private float explosionForceVariance = 300f;

    private float startAngle = -60f;
    private float endAngle = 60f;
    #endregion

    #region  Core

    void Awake()
    {
        thisTransform = transform;
        // The pool is looked up once here, so it must already be registered before this object
        // wakes.
        particlePool = ObjectPoolManager.Instance.GetPool("GemParticle");
    }

    #endregion

    #region Public Methods

    public override void PlayEffect(Action onCompleteHandler, Action onTriggerHandler)
    {
        base.PlayEffect(onCompleteHandler, onTriggerHandler);

        sprite.SetSprite(spriteData1);
        sprite.transform.localScale = Vector3.zero;
        glowTransform.localScale = Vector3.zero;

        DOTween.Sequence()
                .Append(sprite.transform.DOScale(1.0f, 0.2f))
                .Insert(0.1f, glowTransform.DOScale(1.0f, 0.2f))
                .AppendInterval(delay)
                .AppendCallback(() =>
                {
                    sprite.SetSprite(spriteData2);
                })
                .AppendInterval(0.2f)
                .Append(DoExplosionTween())
                .AppendInterval(0.2f)
                .Append(sprite.transform.DOScale(0.0f, 0.2f))
                .Append(glowTransform.DOScale(0.0f, 0.2f))
                .OnComplete(() =>
                {
                    gameObject.SetActive(false);
                    glowTransform.DOKill();
                    InvokeTriggerEvent();
                    InvokeCompleteEvent();
                });

        // The glow spin runs outside the sequence and is killed in its OnComplete.
        glowTransform.DORotate(new Vector3(0.0f, 0.0f, -180.0f), 4.0f, RotateMode.WorldAxisAdd);

        gameObject.SetActive(true);
    }


    #endregion

    #region Private Methods

    private Sequence DoExplosionTween()
    {
        Sequence sequence = DOTween.Sequence();

        // Clamping keeps every particle worth at least one gem.
        if (gemCount > gemAmount)
        {
            gemCount = gemAmount;
        }

        // With `gemAmount` 10 and `gemCount` 3, each particle gets 3 and the remainder is 1. The
        // first particle gets 4, so the total is 4+3+3=10.
        var amountPerParticle = gemAmount / gemCount;
        var amountRemainder = gemAmount % gemCount;

        for (int i = 0; i < gemCount; i++)
        {
            // The loop variable is copied so that each callback sees its own index and not the
            // final value of `i`.
            int counter = i;
            
            // Spawns are staggered 0.05s apart, so three particles appear at 0, 0.05 and 0.1
            // seconds.
            sequence.InsertCallback(i * 0.05f, () =>
            {
                GameObject particleGO = particlePool.RequestObject();      
                ExplosionParticle particle = particleGO.GetComponent<ExplosionParticle>();
                GemParticle gemParticle = particleGO.GetComponent<GemParticle>();
                gemParticle.amount = amountPerParticle;
				
                if(counter < amountRemainder){
                    gemParticle.amount++;
                }

                particle.OnTargetReached += ParticleTargetReached;

                particle.transform.position = thisTransform.position;
                particle.SetTarget(gemIcon);

                var angle = Random.Range(startAngle, endAngle);
                // Rotating up about the z axis gives a direction within 60 degrees either side of
                // straight up.
                var direction = Quaternion.AngleAxis(angle, Vector3.forward) * Vector3.up;

                // The force falls between 1200 and 1800.
                particle.SetExplosion(direction, explosionForce + Random.Range(-explosionForceVariance, explosionForceVariance));
                particleGO.SetActive(true);
            });
        }            
        return sequence;
    }

    private void ParticleTargetReached(ExplosionParticle particle)
    {
        // Unsubscribing stops a reused pooled particle from crediting gems twice.
        particle.OnTargetReached -= ParticleTargetReached;
        PlayerSystem.Instance.AddDisplayedGems(particle.GetComponent<GemParticle>().amount);
        particle.gameObject.SetActive(false);
    }
    #endregion
}
