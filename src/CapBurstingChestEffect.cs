/*
 * PlayEffect resets the run and starts one DOTween sequence that shakes the chest, calls Burst,
 * then lifts and fades the cap. Burst takes each particle from a named object pool and counts
 * those given a destination in particlesInFlight. Each arrival decrements that count, and Finish
 * fires once it is zero after the burst. The counter and hasBurst are shared by PlayEffect, Burst
 * and the arrival handler.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// A chest that shakes until its cap bursts off (trigger event), throwing out the rewards set on
/// it: gemCount gem particles sharing gemAmount (each adds its share to the displayed gems on
/// arrival), one crystal per crystal data and one chest per chestAmount. It completes when every
/// particle has arrived. The rewards are one-shot: they are cleared after each burst.
/// </summary>
public class CapBurstingChestEffect : VisualEffect
{
    public tk2dBaseSprite chestSprite;
    public tk2dBaseSprite capSprite;
    public tk2dSpriteData factionEndChestSprite;
    public Transform gemDestination;
    public Transform crystalDestination;
    public Transform chestDestination;
    public float shakeDuration = 1f;
    public float explosionForce = 1000f;
    public float explosionForceVariance = 200f;
    public float startAngle = -60f;
    public float endAngle = 60f;

    public int gemAmount;
    public int gemCount;
    public int chestAmount;
    public bool isFactionEnd;

    private List<CrystalData> crystalDataList = new List<CrystalData>();
    private Sequence sequence;
    private int particlesInFlight;
    private bool hasBurst;

    public void SetCrystalDataList(List<CrystalData> crystalDataList)
    {
        // The list is copied, so later changes to the caller's list do not change the rewards;
        // null gives no crystals.
        this.crystalDataList = crystalDataList != null ? new List<CrystalData>(crystalDataList) : new List<CrystalData>();
    }

    public override void PlayEffect(Action onCompleteHandler, Action onTriggerHandler)
    {
        base.PlayEffect(onCompleteHandler, onTriggerHandler);
        // Killing the previous run's sequence stops its pending Burst callback from firing during
        // a replay.
        sequence.Kill();
        hasBurst = false;
        particlesInFlight = 0;
        gameObject.SetActive(true);
        if (isFactionEnd && factionEndChestSprite != null)
        {
            chestSprite.SetSprite(factionEndChestSprite);
        }
        // The previous burst moved the cap 300 up and faded it, so it is put back before shaking
        // again.
        capSprite.transform.localPosition = Vector3.zero;
        capSprite.SetAlpha(1f);
        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.CHEST_SHAKE);
        sequence = DOTween.Sequence()
            .Append(chestSprite.transform.DOShakePosition(shakeDuration, new Vector3(30f, 30f, 0f), 30))
            .AppendCallback(Burst)
            .Append(capSprite.transform.DOLocalMoveY(300f, 0.4f).SetRelative(true))
            .Join(capSprite.DOToAlpha(0f, 0.4f));
    }

    public override void StopEffect()
    {
        base.StopEffect();
        sequence.Kill();
        gameObject.SetActive(false);
    }

    private void Burst()
    {
        hasBurst = true;
        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.CHEST_BURST);
        InvokeTriggerEvent();

        // The particle count is capped by gemAmount, so no share is zero. Example: gemCount 0 and
        // gemAmount 7 give one particle carrying 7; gemAmount 3 and gemCount 10 give three
        // particles of 1; gemAmount 0 launches none.
        int count = Mathf.Min(gemCount, gemAmount);
        if (gemAmount > 0 && count <= 0)
        {
            count = 1;
        }
        for (int i = 0; i < count; i++)
        {
            GameObject particleObject = Launch("GemParticle", gemDestination);
            // Split with remainder so the shares add up to gemAmount.
            particleObject.GetComponent<GemParticle>().amount = gemAmount / count + (i < gemAmount % count ? 1 : 0);
        }
        for (int i = 0; i < crystalDataList.Count; i++)
        {
            GameObject particleObject = Launch("CrystalParticle", crystalDestination);
            particleObject.GetComponent<CrystalParticle>().SetCrystal(crystalDataList[i]);
        }
        for (int i = 0; i < chestAmount; i++)
        {
            Launch("ChestParticle", chestDestination);
        }

        gemAmount = 0;
        gemCount = 0;
        chestAmount = 0;
        isFactionEnd = false;
        crystalDataList = new List<CrystalData>();
        // With no counted particle, no arrival will ever call Finish, so the effect completes at
        // once.
        if (particlesInFlight == 0)
        {
            Finish();
        }
    }

    private GameObject Launch(string poolName, Transform destination)
    {
        GameObject particleObject = MonoSingleton<ObjectPoolManager>.Instance.GetPool(poolName).RequestObject();
        ExplosionParticle particle = particleObject.GetComponent<ExplosionParticle>();
        particle.transform.position = chestSprite.transform.position;
        particle.SetTarget(destination);
        // The launch direction is up, rotated about z by an angle between startAngle and endAngle.
        // The defaults give a spray 60 degrees either side of up, with a force of 800 to 1200.
        Quaternion rotation = Quaternion.AngleAxis(UnityEngine.Random.Range(startAngle, endAngle), Vector3.forward);
        particle.SetExplosion(rotation * Vector3.up, explosionForce + UnityEngine.Random.Range(-explosionForceVariance, explosionForceVariance));
        // A particle without a destination is not counted, so completion does not wait for it, and
        // its gem share is never added.
        if (destination != null)
        {
            particle.OnTargetReached += ParticleTargetReachedHandler;
            particlesInFlight++;
        }
        particleObject.SetActive(true);
        return particleObject;
    }

    private void ParticleTargetReachedHandler(ExplosionParticle particle)
    {
        // Particles come from pools and are reused, so the handler is removed to avoid running it
        // again on a later launch.
        particle.OnTargetReached -= ParticleTargetReachedHandler;
        GemParticle gem = particle.GetComponent<GemParticle>();
        if (gem != null)
        {
            PlayerSystem.Instance.AddDisplayedGems(gem.amount);
        }
        particlesInFlight--;
        if (particlesInFlight == 0 && hasBurst)
        {
            Finish();
        }
    }

    private void Finish()
    {
        sequence.Kill();
        gameObject.SetActive(false);
        InvokeCompleteEvent();
    }
}
