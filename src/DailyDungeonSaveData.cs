using System;

/// <summary>
/// Daily dungeon progress as saved: the boss's remaining health, the reward not yet collected,
/// the last fight date and the run of consecutive days.
/// </summary>
[Serializable]
public class DailyDungeonSaveData
{
    public bool Migrate;
    public BigNumber BossHp = new BigNumber();
    public DailyDungeonManager.Reward Uncollected;
    public DateTime LastFight;
    public int Days;
}
