using System;

/// <summary>
/// An achievement of AchievementData: levels (stars) with a target and a reward each. The player
/// claims the reward of the current level once its target is reached, which moves to the next
/// level. Progress is read from its source by AchievementsManager.
/// </summary>
public class Achievement
{
    public readonly AchievementData data;

    /// <summary>Raised when progress reaches the current level's target.</summary>
    public event Action<Achievement> OnTargetReached;

    private double progress;

    public Achievement(AchievementData data)
    {
        this.data = data;
    }

    public string ShortKey { get { return data.shortKey; } }
    public string Name { get { return data.Name; } }
    public string DescriptionFormat { get { return data.DescriptionFormat; } }
    public int LevelCount { get { return data.targets != null ? data.targets.Length : 0; } }
    /// <summary>Levels claimed so far.</summary>
    public int CurrentLevel { get; private set; }
    public bool HasNextLevel { get { return CurrentLevel < LevelCount; } }
    public BigNumber CurrentProgress { get { return new BigNumber(progress); } }

    public BigNumber NextTarget
    {
        get { return LevelCount > 0 ? new BigNumber(data.targets[Math.Min(CurrentLevel, LevelCount - 1)]) : new BigNumber(0); }
    }

    public BigNumber PreviousTarget
    {
        get { return CurrentLevel > 0 && LevelCount > 0 ? new BigNumber(data.targets[Math.Min(CurrentLevel, LevelCount) - 1]) : new BigNumber(0); }
    }

    public int NextReward
    {
        get { return GetReward(CurrentLevel); }
    }

    /// <summary>The reward of a level (the last one past the end, 0 without rewards).</summary>
    public int GetReward(int level)
    {
        if (data.obscuredRewards == null || data.obscuredRewards.Length == 0)
        {
            return 0;
        }
        return data.obscuredRewards[Math.Max(0, Math.Min(level, data.obscuredRewards.Length - 1))];
    }

    /// <summary>Progress toward the current target (1 or more when reached); 0 once every level is claimed.</summary>
    public float ProgressPercentage
    {
        get
        {
            if (!HasNextLevel)
            {
                return 0f;
            }
            double target = data.targets[CurrentLevel];
            return target > 0 ? (float)(progress / target) : 1f;
        }
    }

    public bool IsTargetReached
    {
        get { return HasNextLevel && progress >= data.targets[CurrentLevel]; }
    }

    /// <summary>Claims the current level: the next level's target becomes the one to reach.</summary>
    public void IncreaseLevel()
    {
        if (!HasNextLevel)
        {
            return;
        }
        CurrentLevel++;
        NotifyIfReached(false);
    }

    /// <summary>Takes a new progress value; raises OnTargetReached when it reaches the target.</summary>
    public void SetProgress(double value)
    {
        bool wasReached = IsTargetReached;
        progress = value;
        NotifyIfReached(wasReached);
    }

    internal void SetLevel(int level)
    {
        CurrentLevel = Math.Max(0, Math.Min(level, LevelCount));
    }

    private void NotifyIfReached(bool wasReached)
    {
        if (!wasReached && IsTargetReached && OnTargetReached != null)
        {
            OnTargetReached(this);
        }
    }
}
