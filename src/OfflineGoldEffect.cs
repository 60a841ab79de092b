using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Shows the gold earned while away (already added to the player's gold): after burstDelay a
/// burst of coinCount coins carrying totalAmount comes out at the effect's position, and their
/// pick-up brings the displayed gold up. Trigger at the burst, completion after completeDelay.
/// </summary>
public class OfflineGoldEffect : VisualEffect
{
    public BigNumber totalAmount;
    public tk2dTextMesh amountText;
    public int coinCount = 30;
    public float burstDelay = 0.5f;
    public float completeDelay = 1.5f;

    private Sequence sequence;

    public override void PlayEffect(Action onCompleteHandler, Action onTriggerHandler)
    {
        base.PlayEffect(onCompleteHandler, onTriggerHandler);
        sequence.Kill();
        gameObject.SetActive(true);
        if (amountText != null)
        {
            amountText.SetText("+" + totalAmount.ToGameDisplayString(true));
        }
        BigNumber amount = totalAmount;
        sequence = DOTween.Sequence()
            .AppendInterval(burstDelay)
            .AppendCallback(() =>
            {
                MonoSingleton<CoinManager>.Instance.CreateCoinBurst(amount, transform.position, coinCount);
                InvokeTriggerEvent();
            })
            .AppendInterval(completeDelay)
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
