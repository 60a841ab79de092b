/*
 * Plays the digging animation and fades the sprite from fully opaque to invisible over three
 * seconds, then stops itself.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;

public class QueenDigEffect : VisualEffect
{
    public tk2dBaseSprite sprite;
    public tk2dSpriteAnimator animator;
    [FormerlySerializedAs("particleSystem")]
    public ParticleSystem effectsParticleSystem;

    public override void PlayEffect(Action onCompleteHandler, Action onTriggerHandler)
    {
        base.PlayEffect(onCompleteHandler, onTriggerHandler);

        sprite.SetAlpha(1f);
        
        animator.Play();
        
        sprite.DOToAlpha(0f, 3f)
              .OnComplete(() =>
                          {
                              StopEffect();
                          });
        
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Killing the sprite's tweens means an early stop also drops the pending fade and its
    /// completion callback.
    /// </summary>
    public override void StopEffect()
    {
        base.StopEffect();
        animator.Stop();
        sprite.DOKill();
        gameObject.SetActive(false);
    }
}
