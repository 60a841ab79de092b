using System;
using UnityEngine;

/// <summary>
/// The fairy that crosses the screen now and then, carrying a bonus (given on tap), an ad bonus
/// (given after an ad) or a shop offer. It flies from startPosition to endPosition in a gentle
/// wave; a tap within tapRadius of it catches it, otherwise it leaves at the far side.
/// FairyManager chooses what it carries and reacts to OnTapped.
/// </summary>
public class Fairy : MonoBehaviour
{
    public enum Bonus
    {
        SmallGold,
        LargeGold,
        SmallGems,
        LargeGems,
        DamageBoost,
        GoldBoost
    }

    public enum Offer
    {
        GemPack,
        GemCrystalBundle,
        ValuePack
    }

    public enum Kind
    {
        Bonus,
        AdBonus,
        Offer
    }

    public float flyDuration = 12f;
    public Vector3 startPosition = new Vector3(-700f, 300f, 0f);
    public Vector3 endPosition = new Vector3(700f, 500f, 0f);
    public float waveHeight = 80f;
    public float waveCount = 3f;
    public float tapRadius = 150f;

    public Kind CurrentKind { get; private set; }
    public Bonus CurrentBonus { get; private set; }
    public Offer CurrentOffer { get; private set; }
    public bool IsFlying { get; private set; }
    /// <summary>Share of the crossing done, 0 to 1.</summary>
    public float FlightProgress { get; private set; }

    public event Action<Fairy> OnTapped;

    bool isTapHooked;

    /// <summary>Starts a crossing carrying the given bonus or offer.</summary>
    public void Fly(Kind kind, Bonus bonus, Offer offer)
    {
        CurrentKind = kind;
        CurrentBonus = bonus;
        CurrentOffer = offer;
        FlightProgress = 0f;
        transform.position = startPosition;
        gameObject.SetActive(true);
        IsFlying = true;
        if (!isTapHooked)
        {
            MonoSingleton<InputManager>.Instance.OnTap += TapHandler;
            isTapHooked = true;
        }
    }

    void Update()
    {
        if (!IsFlying || MonoSingleton<GameManager>.Instance.CurrentGameState == GameManager.GameState.Paused)
        {
            return;
        }
        FlightProgress = flyDuration > 0f ? Mathf.Clamp01(FlightProgress + Time.deltaTime / flyDuration) : 1f;
        transform.position = GetPositionAt(FlightProgress);
        if (FlightProgress >= 1f)
        {
            Finish();
        }
    }

    public Vector3 GetPositionAt(float t)
    {
        Vector3 position = Vector3.Lerp(startPosition, endPosition, t);
        position.y += Mathf.Sin(t * waveCount * 2f * Mathf.PI) * waveHeight;
        return position;
    }

    void TapHandler(Vector3 tapPosition)
    {
        Vector3 position = transform.position;
        float dx = tapPosition.x - position.x;
        float dy = tapPosition.y - position.y;
        if (IsFlying && dx * dx + dy * dy <= tapRadius * tapRadius)
        {
            Catch();
        }
    }

    /// <summary>Catches the fairy (what a tap on it does).</summary>
    public void Catch()
    {
        if (!IsFlying)
        {
            return;
        }
        Finish();
        if (OnTapped != null)
        {
            OnTapped(this);
        }
    }

    /// <summary>Ends the crossing without anything being given.</summary>
    public void Hide()
    {
        Finish();
    }

    void Finish()
    {
        IsFlying = false;
        if (isTapHooked && MonoSingleton<InputManager>.isInstanceReady)
        {
            MonoSingleton<InputManager>.Instance.OnTap -= TapHandler;
        }
        isTapHooked = false;
        gameObject.SetActive(false);
    }
}
