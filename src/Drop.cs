using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// A coin on the field. The gold it carries is already in the player's gold when it drops; the
/// coin only brings the shown gold up: it falls to the ground, waits to be tapped (DropsManager
/// finds it under the tap) or collects itself after restDuration, flies to the gold counter and
/// adds its amount to the displayed gold. Kill removes it without paying the display.
/// </summary>
public class Drop : MonoBehaviour
{
    public enum State
    {
        Inactive,
        Falling,
        Resting,
        Collecting
    }

    public BigNumber amount;
    public float fallDuration = 0.5f;
    public float restDuration = 3f;
    public float collectDuration = 0.5f;
    public Collider2D dropCollider;

    public State CurrentState { get; private set; }
    public bool IsPaused { get; private set; }

    float restTime;
    Tween moveTween;

    void Awake()
    {
        if (dropCollider == null)
        {
            dropCollider = GetComponent<Collider2D>();
        }
    }

    /// <summary>Drops the coin at startPosition; it falls to landPosition and waits there.</summary>
    public void Launch(BigNumber goldAmount, Vector3 startPosition, Vector3 landPosition)
    {
        amount = goldAmount;
        IsPaused = false;
        restTime = 0f;
        transform.DOKill();
        transform.position = startPosition;
        gameObject.SetActive(true);
        if (dropCollider != null)
        {
            dropCollider.enabled = true;
        }
        MonoSingleton<DropsManager>.Instance.AddDrop(this);

        CurrentState = State.Falling;
        moveTween = transform.DOMove(landPosition, fallDuration).SetEase(Ease.OutQuad).OnComplete(() =>
        {
            moveTween = null;
            CurrentState = State.Resting;
            restTime = 0f;
        });
    }

    void Update()
    {
        if (CurrentState == State.Resting && !IsPaused)
        {
            restTime += Time.deltaTime;
            if (restTime >= restDuration)
            {
                Collect();
            }
        }
    }

    /// <summary>A tap on the coin sends it to the counter; a coin already on its way ignores it.</summary>
    public void PickUp(Vector3 tapPosition)
    {
        if (CurrentState == State.Falling || CurrentState == State.Resting)
        {
            Collect();
        }
    }

    void Collect()
    {
        transform.DOKill();
        CurrentState = State.Collecting;
        if (dropCollider != null)
        {
            dropCollider.enabled = false;
        }
        Vector3 target = MonoSingleton<CoinManager>.Instance.GetGoldTargetPosition();
        moveTween = transform.DOMove(target, collectDuration).SetEase(Ease.InCubic).OnComplete(Deliver);
        if (IsPaused)
        {
            moveTween.Pause();
        }
    }

    void Deliver()
    {
        moveTween = null;
        PlayerSystem.Instance.AddDisplayedGold(amount);
        if (MonoSingleton<UIManager>.isInstanceReady)
        {
            MonoSingleton<UIManager>.Instance.PlayGoldReceivedAnimation();
        }
        Finish();
    }

    /// <summary>Removes the coin at once; its amount is not added to the displayed gold.</summary>
    public void Kill()
    {
        transform.DOKill();
        Finish();
    }

    public void Pause()
    {
        IsPaused = true;
        if (moveTween != null)
        {
            moveTween.Pause();
        }
    }

    public void Resume()
    {
        IsPaused = false;
        if (moveTween != null)
        {
            moveTween.Play();
        }
    }

    void Finish()
    {
        moveTween = null;
        CurrentState = State.Inactive;
        MonoSingleton<DropsManager>.Instance.RemoveDrop(this);
        PooledObject pooled = GetComponent<PooledObject>();
        if (pooled != null && pooled.objectPool != null)
        {
            gameObject.SetActive(false);
            pooled.ReturnObject();
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
