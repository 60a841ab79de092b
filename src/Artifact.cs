using System;
using UnityEngine;

/// <summary>
/// One artifact the player can own: its data, its level (0 while not owned) and the relics spent
/// on it. Each bonus of its data gives base + perLevel * (level - 1). ArtifactManager buys and
/// upgrades it and keeps its stats in GlobalStatSystem.
/// </summary>
public class Artifact
{
    public readonly ArtifactData data;
    public readonly ArtifactSet parentSet;

    /// <summary>Raised after the level changed.</summary>
    public event Action OnUpdated;

    public Artifact(ArtifactData data, ArtifactSet parentSet)
    {
        this.data = data;
        this.parentSet = parentSet;
        RelicsSpent = new BigNumber(0);
    }

    public int Id { get { return data.id; } }
    public int Level { get; private set; }
    public BigNumber RelicsSpent { get; private set; }
    public bool IsOwned { get { return Level > 0; } }
    /// <summary>0 means no level cap.</summary>
    public int MaxLevel { get { return data.maxLevel; } }
    public bool IsLevelMaxed { get { return MaxLevel > 0 && Level >= MaxLevel; } }
    public float CostFactorX { get { return data.costFactorX; } }
    public float CostFactorY { get { return data.costFactorY; } }
    public tk2dSpriteData Icon { get { return data.icon; } }
    public string Name { get { return data.Name; } }
    public string Description { get { return data.Description; } }

    /// <summary>The bonuses at the current level (none while not owned), or at the next level.</summary>
    public Stat[] GetStats(bool isCurrentLevel = true)
    {
        return GetStatsAtLevel(isCurrentLevel ? Level : Level + 1);
    }

    public Stat[] GetStatsAtLevel(int level)
    {
        if (level <= 0 || data.bonusStatType == null)
        {
            return new Stat[0];
        }
        Stat[] stats = new Stat[data.bonusStatType.Length];
        for (int i = 0; i < stats.Length; i++)
        {
            int baseAmount = data.bonusStatAmountBase != null && i < data.bonusStatAmountBase.Length ? data.bonusStatAmountBase[i] : 0;
            int perLevel = data.bonusStatAmountPerLevel != null && i < data.bonusStatAmountPerLevel.Length ? data.bonusStatAmountPerLevel[i] : 0;
            stats[i] = new Stat(data.bonusStatType[i], baseAmount + perLevel * (level - 1));
        }
        return stats;
    }

    /// <summary>Sets the level (capped by MaxLevel) and adds to the relics spent; for ArtifactManager.</summary>
    internal void SetLevel(int level, BigNumber relicsSpent)
    {
        Level = MaxLevel > 0 ? Mathf.Min(level, MaxLevel) : Mathf.Max(0, level);
        RelicsSpent = relicsSpent;
        if (OnUpdated != null)
        {
            OnUpdated();
        }
    }
}
