using DG.Tweening;
using UnityEngine;

/// <summary>
/// Massive gold (the golden ray): pays goldMultiplier times the current level's monster gold at
/// once; the special activation (the swarm) pays swarmGoldMultiplier times that. The gold is
/// added to the player straight away and the ray's coins bring it to the displayed total. It stays
/// active for its duration while the ray flies; activating again meanwhile pays again.
/// </summary>
public class MassiveGoldSpecialPowerUp : PowerUp
{
    public float goldMultiplier = 100f;
    public int swarmGoldMultiplier = 5;

    public GoldenStingrayEffect stingrayEffectPrefab;
    public GoldenStingraySwarmEffect swarmEffectPrefab;
    public Transform effectContainer;
    /// <summary>Seconds from the ray's appearance to its coins.</summary>
    public float coinSpawnDelay = 1f;

    private bool isSwarm;
    private GoldenStingrayEffect stingrayEffect;
    private GoldenStingraySwarmEffect swarmEffect;

    public override void Activate()
    {
        Init();
        if (IsActive)
        {
            PayOut(false);
            return;
        }
        isSwarm = false;
        StartInstance(State.Active);
    }

    public override void ActivateSpecial()
    {
        Init();
        if (IsActive)
        {
            PayOut(true);
            return;
        }
        isSwarm = true;
        StartInstance(State.ActiveSpecial);
    }

    public override void StackableActivate()
    {
        Activate();
    }

    protected override void ActivateInternal()
    {
        base.ActivateInternal();
        PayOut(isSwarm);
    }

    public override void Deactivate()
    {
        base.Deactivate();
        CleanUpEffects();
    }

    /// <summary>The gold one ray pays at the current level, at least 1.</summary>
    public BigNumber CalculateGoldAmount(bool swarm)
    {
        BigNumber amount = PlayerSystem.Instance.GetCurrentLevelMonsterGold() * goldMultiplier;
        if (swarm)
        {
            amount = amount * swarmGoldMultiplier;
        }
        return BigNumber.Max(BigNumber.Round(amount), BigNumber.ONE);
    }

    public override string GetDescriptionDynamicValueString()
    {
        return CalculateGoldAmount(false).ToGameDisplayString();
    }

    void PayOut(bool swarm)
    {
        BigNumber amount = CalculateGoldAmount(swarm);
        PlayerSystem.Instance.AddGold(amount);

        CleanUpEffects();
        if (swarm && swarmEffectPrefab != null)
        {
            GoldenStingraySwarmEffect effect = Instantiate(swarmEffectPrefab, effectContainer);
            effect.totalCoinAmount = amount;
            effect.gameObject.SetActive(true);
            swarmEffect = effect;
            DOVirtual.DelayedCall(coinSpawnDelay, () => { if (effect != null) effect.StartSpawnCoins(); });
        }
        else if (!swarm && stingrayEffectPrefab != null)
        {
            GoldenStingrayEffect effect = Instantiate(stingrayEffectPrefab, effectContainer);
            effect.totalAmount = amount;
            effect.gameObject.SetActive(true);
            stingrayEffect = effect;
            DOVirtual.DelayedCall(coinSpawnDelay, () => { if (effect != null) effect.StartSpawnCoins(); });
        }
        else
        {
            // Without a ray the coins burst out at once.
            MonoSingleton<CoinManager>.Instance.CreateCoinExplosion(amount);
        }
    }

    void CleanUpEffects()
    {
        if (stingrayEffect != null)
        {
            stingrayEffect.EndAndCleanUp();
            stingrayEffect = null;
        }
        if (swarmEffect != null)
        {
            swarmEffect.EndAndCleanUp();
            swarmEffect = null;
        }
    }
}
