using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The king mount: a great shell carrying the player's king crab over the field. Its skill fires
/// lasers at the active monster for CurrentDuration seconds, then cools down for CurrentCooldown
/// (both measured in real time since start-up, so KingMountManager can restore the cooldown from
/// the server time of the last use). The skill's numbers come from the base values raised by the
/// KingMount* stats. It moves between its place in the game and its place behind the UI, lands,
/// retreats and dissolves through the sequences below.
/// </summary>
public class KingMount : MonoBehaviour
{
    public enum LayerState
    {
        Game,
        UI
    }

    public KingMountKingCrab kingCrab;
    public Transform shellTransform;
    public GameObject[] lightningPoints;
    public LaserWithMesh[] lasers;
    public tk2dBaseSprite[] dissolveSprites;

    public Vector3 gamePosition = new Vector3(0f, -500f, 0f);
    public Vector3 uiPosition = new Vector3(0f, -1200f, 0f);
    public Vector3 centerPoint = new Vector3(0f, -300f, 0f);
    public float landHeight = 1500f;
    public float moveDuration = 0.5f;
    public float shellOpenAngle = 30f;

    public float baseCooldown = 3600f;
    public float baseDuration = 10f;
    public float baseDamageMultiplier = 1f;
    public int baseLaserCount = 1;
    /// <summary>Seconds between laser volleys while attacking.</summary>
    public float attackInterval = 1f;

    [HideInInspector]
    public bool isPaused;

    public LayerState CurrentLayerState { get; private set; }
    public bool IsAttacking { get; private set; }
    public bool IsFrozen { get; set; }
    public float CurrentCooldown { get; private set; }
    public float CurrentDuration { get; private set; }
    public float CurrentDamageMultiplier { get; private set; }
    public float CurrentLaserCount { get; private set; }
    public float AttackTimeRemaining { get; private set; }
    public BigNumber TotalDamageDealt { get; private set; }

    public event Action OnAttackSkillActivated;

    /// <summary>Real time (since start-up) of the last skill use.</summary>
    float lastActivatedTime;
    float nextVolleyTime;
    bool isInitialized;

    /// <summary>Sets up the crab and the stats once; later calls refresh the stats.</summary>
    public void Init()
    {
        if (!isInitialized)
        {
            isInitialized = true;
            MonoSingleton<GlobalStatSystem>.Instance.OnStatsChanged += StatsChangedHandler;
            if (kingCrab != null)
            {
                kingCrab.Init();
            }
            CurrentLayerState = LayerState.Game;
        }
        RecalculateStats();
    }

    /// <summary>Restores the cooldown: lastActivatedTime is the real time the skill was last used.</summary>
    public void InitOnLoad(float lastActivatedTime)
    {
        RecalculateStats();
        this.lastActivatedTime = lastActivatedTime;
    }

    void StatsChangedHandler(Stat.Type type)
    {
        if (type == Stat.Type.KingMountSkillCooldownReduce || type == Stat.Type.KingMountSkillDurationIncrease
            || type == Stat.Type.KingMountDamageIncrease || type == Stat.Type.KingMountLaserCount)
        {
            RecalculateStats();
        }
    }

    public void RecalculateStats()
    {
        GlobalStatSystem stats = MonoSingleton<GlobalStatSystem>.Instance;
        CurrentCooldown = baseCooldown * Mathf.Max(0f, 1f - stats.GetStat(Stat.Type.KingMountSkillCooldownReduce) / 100f);
        CurrentDuration = baseDuration * (1f + stats.GetStat(Stat.Type.KingMountSkillDurationIncrease) / 100f);
        CurrentDamageMultiplier = baseDamageMultiplier * (1f + stats.GetStat(Stat.Type.KingMountDamageIncrease) / 100f);
        CurrentLaserCount = baseLaserCount + stats.GetStat(Stat.Type.KingMountLaserCount);
    }

    public float GetTimeRemainingUntilSkillReady()
    {
        return Mathf.Max(0f, lastActivatedTime + CurrentCooldown - Time.realtimeSinceStartup);
    }

    public void ResetCooldown()
    {
        lastActivatedTime = Time.realtimeSinceStartup - CurrentCooldown;
    }

    /// <summary>Damage of one volley: every laser hits for the crabs' average damage times the multiplier.</summary>
    public BigNumber GetVolleyDamage()
    {
        return PlayerCreatureSystem.Instance.AverageDamage * (CurrentDamageMultiplier * Mathf.Max(1f, CurrentLaserCount));
    }

    public string GetDPSText()
    {
        return NumberUtils.ToGameDisplayString(GetVolleyDamage() * (1f / Mathf.Max(0.01f, attackInterval)), true);
    }

    /// <summary>
    /// Starts the laser attack (ignored while one runs). A paid activation (keepCooldown true) does
    /// not restart the cooldown; a normal one does, and records the time with KingMountManager.
    /// </summary>
    public void ActivateAttackSkill(bool keepCooldown)
    {
        if (IsAttacking)
        {
            return;
        }
        IsAttacking = true;
        AttackTimeRemaining = CurrentDuration;
        nextVolleyTime = 0f;
        if (!keepCooldown)
        {
            lastActivatedTime = Time.realtimeSinceStartup;
            MonoSingleton<KingMountManager>.Instance.UpdateActivatedTime();
        }
        for (int i = 0; lasers != null && i < lasers.Length; i++)
        {
            if (i < CurrentLaserCount && lasers[i] != null)
            {
                lasers[i].StartLaser();
            }
        }
        if (OnAttackSkillActivated != null)
        {
            OnAttackSkillActivated();
        }
    }

    void Update()
    {
        if (!IsAttacking || isPaused || IsFrozen)
        {
            return;
        }
        AttackTimeRemaining -= Time.deltaTime;
        nextVolleyTime -= Time.deltaTime;
        if (nextVolleyTime <= 0f)
        {
            nextVolleyTime += attackInterval;
            FireVolley();
        }
        if (AttackTimeRemaining <= 0f)
        {
            EndAttack();
        }
    }

    void FireVolley()
    {
        if (!MonoSingleton<MonsterSystem>.isInstanceReady)
        {
            return;
        }
        Monster monster = MonsterSystem.Instance.ActiveMonster;
        if (monster == null || !monster.IsAlive)
        {
            return;
        }
        Vector3 target = monster.GetBodyPosition();
        for (int i = 0; lasers != null && i < lasers.Length; i++)
        {
            if (i < CurrentLaserCount && lasers[i] != null)
            {
                lasers[i].SetTarget(target);
            }
        }
        TotalDamageDealt = TotalDamageDealt + monster.Hit(GetVolleyDamage(), false, target);
    }

    void EndAttack()
    {
        IsAttacking = false;
        AttackTimeRemaining = 0f;
        for (int i = 0; lasers != null && i < lasers.Length; i++)
        {
            if (lasers[i] != null)
            {
                lasers[i].EndLaser();
            }
        }
    }

    public void Pause()
    {
        isPaused = true;
    }

    public void Resume()
    {
        isPaused = false;
    }

    /// <summary>Stops any attack and tween and puts the mount back in its game place.</summary>
    public void Reset()
    {
        if (IsAttacking)
        {
            EndAttack();
        }
        transform.DOKill();
        isPaused = false;
        IsFrozen = false;
        CurrentLayerState = LayerState.Game;
        transform.localPosition = gamePosition;
    }

    public Tween MoveToCenterPointStatic()
    {
        transform.DOKill();
        return transform.DOLocalMove(centerPoint, moveDuration).SetEase(Ease.InOutSine);
    }

    public Sequence SwitchToUiSequence()
    {
        transform.DOKill();
        return DOTween.Sequence()
            .Append(transform.DOLocalMove(uiPosition, moveDuration).SetEase(Ease.InOutSine))
            .AppendCallback(() => CurrentLayerState = LayerState.UI);
    }

    public Sequence SwitchToGameSequence()
    {
        transform.DOKill();
        return DOTween.Sequence()
            .AppendCallback(() => CurrentLayerState = LayerState.Game)
            .Append(transform.DOLocalMove(gamePosition, moveDuration).SetEase(Ease.InOutSine));
    }

    public void SwitchToUiState(Action onComplete)
    {
        SwitchToUiSequence().OnComplete(() => { if (onComplete != null) onComplete(); });
    }

    public void SwitchToGameState(Action onComplete)
    {
        SwitchToGameSequence().OnComplete(() => { if (onComplete != null) onComplete(); });
    }

    /// <summary>Drops in from landHeight above its game place.</summary>
    public Sequence LandSequence()
    {
        transform.DOKill();
        transform.localPosition = gamePosition + new Vector3(0f, landHeight, 0f);
        CurrentLayerState = LayerState.Game;
        return DOTween.Sequence().Append(transform.DOLocalMove(gamePosition, moveDuration * 2f).SetEase(Ease.OutBounce));
    }

    /// <summary>Fades the mount's sprites out over duration.</summary>
    public Sequence DissolveSequence(float duration)
    {
        Sequence sequence = DOTween.Sequence();
        for (int i = 0; dissolveSprites != null && i < dissolveSprites.Length; i++)
        {
            tk2dBaseSprite sprite = dissolveSprites[i];
            if (sprite != null)
            {
                sequence.Join(DOTween.To(() => sprite.color.a, a => sprite.SetAlpha(a), 0f, duration));
            }
        }
        if (dissolveSprites == null || dissolveSprites.Length == 0)
        {
            sequence.AppendInterval(duration);
        }
        return sequence;
    }

    /// <summary>Opens (turns shellOpenAngle) or closes the shell.</summary>
    public Sequence ShellSequence(bool isOpen)
    {
        Sequence sequence = DOTween.Sequence();
        if (shellTransform != null)
        {
            sequence.Append(shellTransform.DOLocalRotate(new Vector3(0f, 0f, isOpen ? shellOpenAngle : 0f), moveDuration));
        }
        else
        {
            sequence.AppendInterval(moveDuration);
        }
        return sequence;
    }

    public void ToggleKingCrabVisible(bool isVisible)
    {
        if (kingCrab != null)
        {
            kingCrab.gameObject.SetActiveWithCheck(isVisible);
        }
    }

    public void ToggleLightningPoints(bool isVisible)
    {
        for (int i = 0; lightningPoints != null && i < lightningPoints.Length; i++)
        {
            if (lightningPoints[i] != null)
            {
                lightningPoints[i].SetActiveWithCheck(isVisible);
            }
        }
    }

    void OnDestroy()
    {
        if (isInitialized && MonoSingleton<GlobalStatSystem>.isInstanceReady)
        {
            MonoSingleton<GlobalStatSystem>.Instance.OnStatsChanged -= StatsChangedHandler;
        }
    }
}
