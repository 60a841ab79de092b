using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// One sea monster on the field: its kind, level, health (a BigNumber) and gold. It walks in to
/// its place (Moving, then Stationary), takes damage from the crabs and anything else that hits
/// it, and dies when its health reaches zero. MonsterSystem spawns it and reacts to its events.
/// States: Idle while it walks in, Alive once it has settled, Dying from the killing blow until
/// it is removed, Dead after. It can be hurt while Idle or Alive.
/// </summary>
public class Monster : MonoBehaviour
{
    public enum Type
    {
        Normal,
        Boss,
        DailyBoss,
        CoopNormal,
        CoopBoss
    }

    public enum State
    {
        Idle,
        Alive,
        Dying,
        Dead
    }

    public enum MovementState
    {
        Moving,
        Stationary
    }

    public Type type;
    public bool isGolden;
    public bool isAbysswyrm;

    public MonsterAnimationController animationController;
    /// <summary>Centre of the body that crabs aim at; the monster's own transform when unset.</summary>
    public Transform bodyTransform;
    /// <summary>Half the body's width in world units, before scale.</summary>
    public float bodyRadius = 300f;
    public Collider2D bodyCollider;

    /// <summary>The walk in starts this far from the monster's place.</summary>
    public Vector3 entryOffset = new Vector3(0f, 600f, 0f);
    public float entryDuration = 0.5f;
    /// <summary>Seconds between the killing blow and the monster's removal.</summary>
    public float deathDuration = 0.5f;

    public BigNumber MaxHealth { get; private set; }
    public BigNumber CurrentHealth { get; private set; }
    /// <summary>Gold its death pays.</summary>
    public BigNumber Gold { get; set; }
    public State CurrentState { get; private set; }
    public MovementState CurrentMovementState { get; private set; }
    /// <summary>All the damage it has taken since it spawned.</summary>
    public BigNumber TotalDamageTaken { get; private set; }
    /// <summary>A paused monster neither moves nor takes damage.</summary>
    public bool IsPaused { get; private set; }

    public bool IsBoss
    {
        get { return type == Type.Boss || type == Type.DailyBoss || type == Type.CoopBoss; }
    }

    public bool IsAlive
    {
        get { return CurrentState == State.Idle || CurrentState == State.Alive; }
    }

    public event Action<Monster, BigNumber> OnDamaged;
    public event Action<Monster> OnDied;
    public event Action<Monster> OnSettled;
    public event Action<Monster> OnRemoved;

    Tween entryTween;

    void Awake()
    {
        if (animationController == null)
        {
            animationController = GetComponent<MonsterAnimationController>();
        }
        if (animationController == null)
        {
            animationController = gameObject.AddComponent<MonsterAnimationController>();
        }
        if (bodyCollider == null)
        {
            bodyCollider = GetComponent<Collider2D>();
        }
        CurrentState = State.Dead;
        CurrentMovementState = MovementState.Stationary;
    }

    /// <summary>Sets kind, level, health and gold; the monster starts at full health.</summary>
    public void Init(Type monsterType, int monsterLevel, BigNumber health, BigNumber gold, bool golden = false, bool abysswyrm = false)
    {
        type = monsterType;
        isGolden = golden;
        isAbysswyrm = abysswyrm;
        MaxHealth = BigNumber.Max(health, BigNumber.ONE);
        CurrentHealth = MaxHealth;
        Gold = gold;
        TotalDamageTaken = BigNumber.ZERO;
        IsPaused = false;
        CurrentState = State.Idle;
    }

    /// <summary>
    /// Starts the walk in to position; OnSettled fires when it arrives (at once for a zero entry
    /// time).
    /// </summary>
    public void Spawn(Vector3 position)
    {
        gameObject.SetActive(true);
        CurrentState = State.Idle;
        if (bodyCollider != null)
        {
            bodyCollider.enabled = true;
        }
        transform.DOKill();
        if (entryDuration <= 0f)
        {
            transform.position = position;
            Settle();
            return;
        }
        CurrentMovementState = MovementState.Moving;
        transform.position = position + entryOffset;
        entryTween = transform.DOMove(position, entryDuration).SetEase(Ease.OutSine).OnComplete(Settle);
    }

    void Settle()
    {
        entryTween = null;
        CurrentMovementState = MovementState.Stationary;
        if (CurrentState == State.Idle)
        {
            CurrentState = State.Alive;
        }
        animationController.PlayIdleAnimation();
        if (OnSettled != null)
        {
            OnSettled(this);
        }
    }

    /// <summary>
    /// Takes up to its remaining health; returns the damage actually dealt (zero when it cannot be
    /// hurt). The blow that empties its health kills it.
    /// </summary>
    public BigNumber ReceiveDamage(BigNumber damage)
    {
        if (!IsAlive || IsPaused || damage <= BigNumber.ZERO)
        {
            return BigNumber.ZERO;
        }

        BigNumber dealt = BigNumber.Min(damage, CurrentHealth);
        CurrentHealth = CurrentHealth - dealt;
        TotalDamageTaken = TotalDamageTaken + dealt;

        if (OnDamaged != null)
        {
            OnDamaged(this, dealt);
        }

        if (CurrentHealth <= BigNumber.ZERO)
        {
            Die();
        }
        return dealt;
    }

    /// <summary>
    /// A creature's blow: deals the damage, shows its number at the hit point and plays a hit
    /// animation when it landed. Returns the damage dealt.
    /// </summary>
    public BigNumber Hit(BigNumber damage, bool isCritical, Vector3 hitPosition)
    {
        BigNumber dealt = ReceiveDamage(damage);
        if (dealt > BigNumber.ZERO)
        {
            animationController.PlayRandomHitAnimation();
            if (MonoSingleton<UIManager>.isInstanceReady)
            {
                MonoSingleton<UIManager>.Instance.DisplayDamageNumber(dealt, hitPosition, isCritical);
            }
        }
        return dealt;
    }

    /// <summary>Restores a saved health (a daily boss carried over), clamped to 1..max.</summary>
    public void SetCurrentHealth(BigNumber health)
    {
        CurrentHealth = BigNumber.Min(BigNumber.Max(health, BigNumber.ONE), MaxHealth);
    }

    public float GetHealthRatio()
    {
        if (MaxHealth <= BigNumber.ZERO)
        {
            return 0f;
        }
        return Mathf.Clamp01((CurrentHealth / MaxHealth).ToFloat());
    }

    public Vector3 GetBodyPosition()
    {
        return bodyTransform != null ? bodyTransform.position : transform.position;
    }

    public float GetBodyRadius()
    {
        return bodyRadius * Mathf.Abs(transform.lossyScale.x);
    }

    /// <summary>Whether a world point lies on the body (within its radius in x and y).</summary>
    public bool IsPointOnBody(Vector3 point)
    {
        Vector3 center = GetBodyPosition();
        Vector2 delta = new Vector2(point.x - center.x, point.y - center.y);
        float radius = GetBodyRadius();
        return delta.sqrMagnitude <= radius * radius;
    }

    void Die()
    {
        CurrentHealth = BigNumber.ZERO;
        CurrentState = State.Dying;
        if (entryTween != null)
        {
            transform.DOKill();
            entryTween = null;
            CurrentMovementState = MovementState.Stationary;
        }
        if (bodyCollider != null)
        {
            bodyCollider.enabled = false;
        }
        animationController.PlayDeathAnimation();

        if (OnDied != null)
        {
            OnDied(this);
        }

        if (deathDuration > 0f)
        {
            DOTween.Sequence().AppendInterval(deathDuration).AppendCallback(Remove).SetId(this);
        }
        else
        {
            Remove();
        }
    }

    /// <summary>
    /// Takes the monster off the field without a kill (a boss that was left, a reset); a dying
    /// monster is removed at once. OnRemoved fires either way.
    /// </summary>
    public void Remove()
    {
        if (CurrentState == State.Dead && !gameObject.activeSelf)
        {
            return;
        }
        DOTween.Kill(this);
        transform.DOKill();
        entryTween = null;
        CurrentState = State.Dead;
        CurrentMovementState = MovementState.Stationary;
        gameObject.SetActive(false);
        if (OnRemoved != null)
        {
            OnRemoved(this);
        }
    }

    public void Pause()
    {
        IsPaused = true;
        if (entryTween != null)
        {
            entryTween.Pause();
        }
    }

    public void Resume()
    {
        IsPaused = false;
        if (entryTween != null)
        {
            entryTween.Play();
        }
    }
}
