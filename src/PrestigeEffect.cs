using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The prestige flash: the screen shakes while a white overlay fades in, holds, and fades out.
/// The trigger event is raised at full white (when the world behind may change) and the completion
/// event once the overlay is clear.
/// </summary>
public class PrestigeEffect : VisualEffect
{
    public tk2dBaseSprite whiteOverlay;
    public Transform shakeTransform;
    public float fadeInDuration = 1f;
    public float holdDuration = 0.5f;
    public float fadeOutDuration = 1f;

    private Sequence sequence;

    public override void PlayEffect(Action onCompleteHandler, Action onTriggerHandler)
    {
        base.PlayEffect(onCompleteHandler, onTriggerHandler);
        sequence.Kill();
        gameObject.SetActive(true);
        whiteOverlay.SetAlpha(0f);
        sequence = DOTween.Sequence()
            .Append(whiteOverlay.DOToAlpha(1f, fadeInDuration).SetEase(Ease.InQuad));
        if (shakeTransform != null)
        {
            sequence.Join(shakeTransform.DOShakePosition(fadeInDuration, new Vector3(20f, 20f, 0f)));
        }
        sequence.AppendCallback(InvokeTriggerEvent)
            .AppendInterval(holdDuration)
            .Append(whiteOverlay.DOToAlpha(0f, fadeOutDuration).SetEase(Ease.OutQuad))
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
        whiteOverlay.SetAlpha(0f);
        gameObject.SetActive(false);
    }
}
