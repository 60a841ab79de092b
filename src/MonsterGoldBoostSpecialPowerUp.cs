using System;
using UnityEngine;

/// <summary>
/// Monster gold boost: each activation (one watched offer) raises the boost one level, up to
/// maxLevel, and restarts its full duration. While active, monsters drop goldPercentPerLevel more
/// gold per level (GoldDropped stat: 50%, 100%, 150%). The duration runs on the trusted clock from
/// the last activation, so it also passes while the game is closed.
/// </summary>
public class MonsterGoldBoostSpecialPowerUp : PowerUp
{
    public int maxLevel = 3;
    public int goldPercentPerLevel = 50;

    private Stat goldStat;

    public override void Activate()
    {
        Init();
        bool wasActive = IsActive;
        level = Mathf.Clamp(level + 1, 1, maxLevel);
        StartInstance(State.Active);
        if (!wasActive)
        {
            ShowDurationDisplayText();
        }
    }

    public override void ActivateSpecial()
    {
        Activate();
    }

    public override void StackableActivate()
    {
        Activate();
    }

    protected override void ActivateInternal()
    {
        base.ActivateInternal();
        ApplyGoldStat();
    }

    public override void Reactivate()
    {
        base.Reactivate();
        ShowDurationDisplayText();
    }

    public override void Deactivate()
    {
        base.Deactivate();
        RemoveGoldStat();
        level = 0;
        currentInstanceDuration = activeDuration = 0;
    }

    public override bool CheckIsStillActive()
    {
        return level > 0 && base.CheckIsStillActive();
    }

    public int GoldPercent
    {
        get { return goldPercentPerLevel * level; }
    }

    public override string GetDescriptionDynamicValueString()
    {
        return GoldPercent.ToString();
    }

    public override string GetNextLevelDifferenceValueString()
    {
        return goldPercentPerLevel.ToString();
    }

    /// <summary>Replaces the held stat with one for the current level.</summary>
    void ApplyGoldStat()
    {
        RemoveGoldStat();
        goldStat = new Stat(Stat.Type.GoldDropped, GoldPercent);
        MonoSingleton<GlobalStatSystem>.Instance.AddStat(goldStat);
        // The level's monster gold is cached; it must follow the new bonus.
        PlayerSystem.Instance.RecalculateCurrentLevelMonsterGold();
    }

    void RemoveGoldStat()
    {
        if (goldStat != null)
        {
            MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(goldStat);
            goldStat = null;
            PlayerSystem.Instance.RecalculateCurrentLevelMonsterGold();
        }
    }

    public override string GetSaveGameData()
    {
        PowerUpSaveData data = new PowerUpSaveData
        {
            Lvl = level,
            LastActivate = lastActivatedDateTime
        };
        return Newtonsoft.Json.JsonConvert.SerializeObject(data);
    }

    public override void LoadSaveGameData(int versionNumber, string dataString)
    {
        Init();
        try
        {
            PowerUpSaveData data = Newtonsoft.Json.JsonConvert.DeserializeObject<PowerUpSaveData>(dataString);
            level = Mathf.Clamp(data.Lvl, 0, maxLevel);
            lastActivatedDateTime = data.LastActivate;

            RecalculateActualDurationAndCooldown();
            currentInstanceCooldown = actualCooldown;
            currentInstanceDuration = level > 0 ? actualDuration : 0f;
            CheckDuration();
        }
        catch (Exception)
        {
            Debug.LogWarningFormat("MonsterGoldBoostSpecialPowerUp.LoadSaveGameData : Error when loading game data.");
        }
    }

    protected override void ServerTimeSyncedHandler()
    {
        if (level > 0)
        {
            CheckDuration();
        }
    }

    /// <summary>Sets the elapsed time from the last activation by the trusted clock.</summary>
    void CheckDuration()
    {
        float secondsHasPassed = GetSecondsSinceLastActivate();
        activeDuration = secondsHasPassed;
        previousActivatedTime = Time.realtimeSinceStartup - secondsHasPassed;

        // A boost that ran out while the game was closed is gone; a running one ends in Update.
        if (!IsActive && activeDuration >= currentInstanceDuration)
        {
            level = 0;
            currentInstanceDuration = activeDuration = 0;
        }
    }
}
