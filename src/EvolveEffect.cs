using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// A creature evolving: its old picture shakes and grows, bursts (trigger event) into the new one,
/// which settles; then the effect completes and hides. SetSprite may come right after PlayEffect:
/// the pictures are read when the animation starts.
/// </summary>
public class EvolveEffect : VisualEffect
{
    public tk2dBaseSprite creatureSprite;
    public ParticleSystem burstParticleSystem;
    public float chargeDuration = 1f;
    public float settleDuration = 0.5f;

    private tk2dSpriteData fromSprite;
    private tk2dSpriteData toSprite;
    private Sequence sequence;

    public void SetSprite(tk2dSpriteData from, tk2dSpriteData to)
    {
        fromSprite = from;
        toSprite = to;
    }

    public override void PlayEffect(Action onCompleteHandler, Action onTriggerHandler)
    {
        base.PlayEffect(onCompleteHandler, onTriggerHandler);
        sequence.Kill();
        gameObject.SetActive(true);
        Transform spriteTransform = creatureSprite.transform;
        sequence = DOTween.Sequence()
            .AppendCallback(() =>
            {
                if (fromSprite != null) { creatureSprite.SetSprite(fromSprite); }
                spriteTransform.localScale = Vector3.one;
            })
            .Append(spriteTransform.DOShakePosition(chargeDuration, new Vector3(15f, 15f, 0f), 20))
            .Join(spriteTransform.DOScale(1.3f, chargeDuration))
            .AppendCallback(() =>
            {
                if (toSprite != null) { creatureSprite.SetSprite(toSprite); }
                if (burstParticleSystem != null) { burstParticleSystem.Play(); }
                MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.CHEST_BURST);
                InvokeTriggerEvent();
            })
            .Append(spriteTransform.DOScale(1f, settleDuration).SetEase(Ease.OutBack))
            .OnComplete(() =>
            {
                gameObject.SetActive(false);
                InvokeCompleteEvent();
            });
    }

    public override void StopEffect()
    {
        base.StopEffect();
        sequence.Kill();
        gameObject.SetActive(false);
    }
}
