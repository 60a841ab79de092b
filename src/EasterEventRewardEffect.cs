/*
 * Plays the Easter reward egg. PlayEffect resets the egg to closed and zero scale with the amounts
 * hidden, then builds one DOTween sequence: a 0.3 s pop-in, a shake of shakeDuration, the Open
 * callback, a hold of showDuration, and a 0.3 s shrink, followed by Finish. Open swaps in the open
 * sprite, shows the amounts, fires the trigger event and launches pooled particles for gems,
 * crystals and skill points. Finish and StopEffect both clear the reward fields, so the rewards
 * must be set before each PlayEffect call.
 */
using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Easter event reward: an egg pops in, shakes and cracks open (trigger event), shows the amounts
/// of the rewards set on it (gems, crystals, skill points) and throws their particles to the
/// counters, then shrinks away (complete event). Gems are added to the displayed total as their
/// particles arrive. The rewards are one-shot: they are cleared when the effect completes.
/// </summary>
public class EasterEventRewardEffect : VisualEffect
{
    [Header("Egg")]
    public tk2dBaseSprite eggSprite;
    public tk2dSpriteData closedEggSpriteData;
    public tk2dSpriteData openEggSpriteData;
    public Transform glowTransform;
    public float shakeDuration = 1f;
    public float showDuration = 1.5f;

    [Header("Amounts")]
    public GameObject gemRewardObject;
    public tk2dTextMesh gemRewardText;
    public GameObject crystalRewardObject;
    public tk2dTextMesh crystalRewardText;
    public GameObject skillPointRewardObject;
    public tk2dTextMesh skillPointRewardText;

    [Header("Particles")]
    public Transform gemDestination;
    public Transform crystalDestination;
    public Transform skillPointDestination;
    /// <summary>Most gem particles shown; the gems are shared between them.</summary>
    public int gemCount = 10;
    public float explosionForce = 1300f;
    public float explosionForceVariance = 400f;
    public float startAngle = -60f;
    public float endAngle = 60f;

    [Header("Rewards")]
    public int gemAmount;
    /// <summary>Crystals shown on the label; when 0 the label counts crystalDataList.</summary>
    public int crystalAmount;
    public int skillPointAmount;
    public CrystalData[] crystalDataList = new CrystalData[0];

    private Sequence sequence;

    public override void PlayEffect(Action onCompleteHandler, Action onTriggerHandler)
    {
        base.PlayEffect(onCompleteHandler, onTriggerHandler);
        // This stops any earlier run, so a replay starts from the beginning.
        sequence.Kill();

        eggSprite.SetSprite(closedEggSpriteData);
        eggSprite.transform.localScale = Vector3.zero;
        if (glowTransform != null)
        {
            glowTransform.localScale = Vector3.zero;
        }
        // All amounts are hidden until the egg opens.
        ShowAmounts(false);
        gameObject.SetActive(true);

        sequence = DOTween.Sequence()
            .Append(eggSprite.transform.DOScale(1f, 0.3f).SetEase(Ease.OutBack))
            .Append(eggSprite.transform.DOShakePosition(shakeDuration, new Vector3(20f, 20f, 0f), 30))
            .AppendCallback(Open)
            .AppendInterval(showDuration)
            .Append(eggSprite.transform.DOScale(0f, 0.3f))
            .OnComplete(Finish);
        if (glowTransform != null)
        {
            sequence.Insert(0.1f, glowTransform.DOScale(1f, 0.3f));
            // The glow grows from 0.1 to 0.4 s and starts shrinking 0.1 s after the egg does. With
            // shakeDuration 1 and showDuration 1.5, the egg shrinks from 2.8 to 3.1 s and the glow
            // from 2.9 to 3.2 s. This lengthens the sequence, so Finish runs at 3.2 s.
            sequence.Insert(0.4f + shakeDuration + showDuration, glowTransform.DOScale(0f, 0.3f));
        }
        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.CHEST_SHAKE);
    }

    public override void StopEffect()
    {
        base.StopEffect();
        sequence.Kill();
        // As in Finish, the rewards are cleared, so a stopped effect's rewards are not shown on a
        // later play.
        ClearRewards();
        gameObject.SetActive(false);
    }

    /// <summary>Total crystals the label shows.</summary>
    public int DisplayedCrystalAmount
    {
        get
        {
            // A positive crystalAmount takes priority. Otherwise each non-null crystal counts at
            // least 1; for example, crystalCounts {3, 0} plus a null entry give 4.
            if (crystalAmount > 0 || crystalDataList == null)
            {
                return crystalAmount;
            }
            int total = 0;
            for (int i = 0; i < crystalDataList.Length; i++)
            {
                if (crystalDataList[i] != null)
                {
                    total += Mathf.Max(1, crystalDataList[i].crystalCount);
                }
            }
            return total;
        }
    }

    private void Open()
    {
        eggSprite.SetSprite(openEggSpriteData);
        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.CHEST_BURST);
        ShowAmounts(true);
        // The trigger event fires after the amounts are shown and before any particle is launched.
        InvokeTriggerEvent();

        Vector3 position = eggSprite.transform.position;
        if (gemAmount > 0)
        {
            // With gemAmount 25 and gemCount 10, there are 10 particles: the first 5 carry 3 gems
            // and the rest carry 2. With gemAmount 4, there are 4 particles of 1 gem each.
            int count = Mathf.Clamp(gemCount, 1, gemAmount);
            for (int i = 0; i < count; i++)
            {
                ExplosionParticle particle = Launch("GemParticle", position, gemDestination, explosionForce);
                // Shares with remainder, so they add up to gemAmount.
                particle.GetComponent<GemParticle>().amount = gemAmount / count + (i < gemAmount % count ? 1 : 0);
                if (gemDestination != null)
                {
                    // The handler unsubscribes itself when the target is reached, so a pooled
                    // particle reused later does not add these gems again.
                    particle.OnTargetReached += GemParticleTargetReached;
                }
                else
                {
                    // Nowhere to fly to: the gems are shown at once.
                    PlayerSystem.Instance.AddDisplayedGems(particle.GetComponent<GemParticle>().amount);
                }
                // Particles are activated only after their amount and handler are set.
                particle.gameObject.SetActive(true);
            }
        }
        if (crystalDataList != null)
        {
            for (int i = 0; i < crystalDataList.Length; i++)
            {
                // There is one particle per list entry, launched at half force. Crystal and skill
                // point particles get no arrival handler, so this class adds nothing to those
                // counters.
                ExplosionParticle particle = Launch("CrystalParticle", position, crystalDestination, explosionForce / 2f);
                particle.GetComponent<CrystalParticle>().SetCrystal(crystalDataList[i]);
                particle.gameObject.SetActive(true);
            }
        }
        // There is one particle per skill point.
        for (int i = 0; i < skillPointAmount; i++)
        {
            Launch("SkillPointParticle", position, skillPointDestination, explosionForce).gameObject.SetActive(true);
        }
    }

    private void ShowAmounts(bool show)
    {
        // The count is worked out once. When show is false every amount is 0, so each container is
        // hidden.
        int crystals = DisplayedCrystalAmount;
        ShowAmount(gemRewardObject, gemRewardText, show ? gemAmount : 0);
        ShowAmount(crystalRewardObject, crystalRewardText, show ? crystals : 0);
        ShowAmount(skillPointRewardObject, skillPointRewardText, show ? skillPointAmount : 0);
    }

    private static void ShowAmount(GameObject container, tk2dTextMesh text, int amount)
    {
        if (container != null)
        {
            container.SetActiveWithCheck(amount > 0);
        }
        // A zero amount leaves the old text in place; only its container is hidden.
        if (text != null && amount > 0)
        {
            text.SetText("+" + amount);
        }
    }

    private ExplosionParticle Launch(string poolName, Vector3 position, Transform destination, float force)
    {
        GameObject particleObject = MonoSingleton<ObjectPoolManager>.Instance.GetPool(poolName).RequestObject();
        ExplosionParticle particle = particleObject.GetComponent<ExplosionParticle>();
        particle.transform.position = position;
        if (destination != null)
        {
            particle.SetTarget(destination);
        }
        // The direction is up, rotated by a random angle between startAngle and endAngle around z:
        // by default a fan from -60 to 60 degrees. The force varies by up to the variance either
        // way, so the default is 900 to 1700.
        Quaternion rotation = Quaternion.AngleAxis(UnityEngine.Random.Range(startAngle, endAngle), Vector3.forward);
        particle.SetExplosion(rotation * Vector3.up, force + UnityEngine.Random.Range(-explosionForceVariance, explosionForceVariance));
        return particle;
    }

    private void GemParticleTargetReached(ExplosionParticle particle)
    {
        particle.OnTargetReached -= GemParticleTargetReached;
        PlayerSystem.Instance.AddDisplayedGems(particle.GetComponent<GemParticle>().amount);
    }

    private void Finish()
    {
        // The rewards are cleared before deactivation and the complete event.
        ClearRewards();
        gameObject.SetActive(false);
        InvokeCompleteEvent();
    }

    private void ClearRewards()
    {
        gemAmount = 0;
        crystalAmount = 0;
        skillPointAmount = 0;
        crystalDataList = new CrystalData[0];
    }
}
