/*
 * Runs a daily boss fight whose reward cycles over seven days and records when the player last
 * fought it. On first use, `CheckData` copies the streak, last fight date and uncollected reward
 * from `PlayerSystem`, and the saved migrate flag keeps that from happening again.
 * `RecordStartTime` and then `RecordFight` store the fight time and the boss health left. The
 * availability checks compare that time with server time. `Complete` advances the streak and
 * builds the next uncollected reward. `GiveReward` pays a reward out. All of this state is saved
 * to and loaded from JSON through the save system under the "DailyDgn" key.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using GameAnalyticsSDK;
using Newtonsoft.Json;
using System;
using UnityEngine;
using UnityEngine.Purchasing;

public class DailyDungeonManager : MonoSingleton<DailyDungeonManager>, ISaveGameDataHandler
{
    public const int BATTLE_COOLDOWN = 1800;

    private bool hasMigratedData;

    public int ConsecutiveDays { get; private set; }

    public Reward UncollectedReward { get; set; }

    public DateTime LastFightDate { get; set; }

    private BigNumber bossCurrentHealth;

    /// <summary>
    /// A stored health of zero or less counts as no fight in progress, so this returns fresh full
    /// health for the next day in the cycle, computed from CurrentDay + 1.
    /// </summary>
    public BigNumber BossCurrentHealth
    {
        get
        {
            if (bossCurrentHealth > BigNumber.ZERO)
            {
                return bossCurrentHealth;
            }
            else
            {
                return FormulaCalculations.CalculateMonsterHealth(this.CurrentDay + 1, Monster.Type.DailyBoss, 0);
            }
        }
    }

    /// <summary>
    /// Zero-based day in the seven-day cycle; for example, 9 consecutive days gives day 2.
    /// </summary>
    public int CurrentDay
    {
        get
        {
            CheckData();

            return ConsecutiveDays % 7;
        }
    }

    /// <summary>
    /// Returns false until server time is synced. With the boss still alive, it becomes available
    /// 30 minutes after the last fight started. With the boss dead, it waits until the local
    /// calendar date has moved past the date of the last fight. An alive boss still inside its
    /// cooldown falls through both checks and returns false.
    /// </summary>
    public bool IsAvailable
    {
        get
        {
            CheckData();

            if (!TimeManager.Instance.IsServerTimeSync)
            {
                return false;
            }

            if (bossCurrentHealth > 0)
            {
                if (LastFightDate.AddMinutes(30) <= TimeManager.Instance.ServerUtcTime)
                {
                    return true;
                }
            }

            // Both times are shifted by the device's current UTC offset, so "a new day" means
            // local midnight, not UTC midnight.
            TimeSpan utcOffset = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
            if (bossCurrentHealth <= 0)
            {
                if (LastFightDate.Add(utcOffset).Date < TimeManager.Instance.ServerUtcTime.Add(utcOffset).Date)
                {
                    return true;
                }
            }

            return false;
        }
    }

    public bool IsUnlocked
    {
        get
        {
            CheckData();

            // Unlocks after any prestige, or once progress is strictly above the configured
            // requirement.
            return PlayerSystem.Instance.PrestigeCount > 0 || (int)PlayerSystem.Instance.Progress > FormulaSettings.Instance.gameVars.dailyDungeonProgressRequirement;
        }
    }

    /// <summary>
    /// True only when the boss is at zero health and the last fight falls on today's local date or
    /// later.
    /// </summary>
    public bool IsBossDefeated
    {
        get
        {
            TimeSpan utcOffset = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
            if (bossCurrentHealth <= 0)
            {
                if (LastFightDate.Add(utcOffset).Date >= TimeManager.Instance.ServerUtcTime.Add(utcOffset).Date)
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Seven-slot reward table, indexed by (consecutive days - 1) % 7; slots 3 and 6 give a
    /// crystal.
    /// </summary>
    private DailyDungeonRewardData[] dailyRewards = new DailyDungeonRewardData[7];

    public event Action OnComplete;

    public bool showAlert = true;

    protected override void init()
    {
        base.init();

        this.dailyRewards[0] = new DailyDungeonRewardData { type = RewardType.Gem, amount = 10 };

        this.dailyRewards[1] = new DailyDungeonRewardData { type = RewardType.Gem, amount = 15 };

        this.dailyRewards[2] = new DailyDungeonRewardData { type = RewardType.Gem, amount = 20 };

        this.dailyRewards[3] = new DailyDungeonRewardData { type = RewardType.Crystal, amount = 1 };

        this.dailyRewards[4] = new DailyDungeonRewardData { type = RewardType.Gem, amount = 30 };

        this.dailyRewards[5] = new DailyDungeonRewardData { type = RewardType.Gem, amount = 50 };

        this.dailyRewards[6] = new DailyDungeonRewardData { type = RewardType.Crystal, amount = 1 };

        SaveGameSystem.Instance.RegisterSaveGameData("DailyDgn", this);
    }

    public void Load()
    {
        CheckData();
    }

    public void GiveReward(Reward reward)
    {
        CheckData();

        switch (reward.type)
        {
            case RewardType.Gem:
                // Gem rewards are reported to analytics under the resource name "Pearl".
                PlayerSystem.Instance.AddGems(reward.amount);
                AnalyticsManager.SendResourceEvent(AnalyticsManager.ResourceFlowType.Source, "Pearl", reward.amount, "DailyDungeon", "PearlReward");
                break;
            case RewardType.Crystal:
                MonoSingleton<CrystalManager>.Instance.AcquireCrystal(reward.crystalData);
                break;
        }
    }

    /// <summary>
    /// Maps a streak count onto the reward table. For example, 1 gives slot 0 (10 gems) and 11
    /// gives slot 3 (a crystal). A count of 0 yields -1 under C# remainder rules and falls to the
    /// default case: 0 gems.
    /// </summary>
    public Reward GetReward(int consecutiveDays)
    {
        CheckData();

        Reward r = new Reward();
        switch ((consecutiveDays - 1) % 7)
        {
            default:
                r.type = RewardType.Gem;
                r.amount = 0;
                break;
            case 0:
            case 1:
            case 2:
            case 3:
            case 4:
            case 5:
            case 6:
                r.type = this.dailyRewards[(consecutiveDays - 1) % 7].type;
                r.amount = (int)this.dailyRewards[(consecutiveDays - 1) % 7].amount;
                break;
        }
        // A crystal reward always counts as 1 and carries one random new crystal. The second slot
        // stays empty unless AddSecondCrystal fills it.
        if (r.type == RewardType.Crystal)
        {
            r.amount = 1;
            r.crystalData[0] = MonoSingleton<CrystalManager>.Instance.GetRandomNewCrystal();
            r.crystalData[1] = null;
        }
        return r;
    }

    /// <summary>
    /// Runs the one-time import once only. Data loaded from a save with Migrate false is
    /// overwritten by PlayerSystem values on the next call.
    /// </summary>
    private void CheckData()
    {
        if (!hasMigratedData)
        {
            TimeSpan utcOffset = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);

            ConsecutiveDays = PlayerSystem.Instance.DailyDungeonConsecutiveDays;
            // The old stored date is treated as local time and converted to UTC by subtracting the
            // current offset.
            LastFightDate = PlayerSystem.Instance.LastDailyDungeonDate.Add(-utcOffset);

            UncollectedReward = PlayerSystem.Instance.UncollectedDailyDungeonReward;

            hasMigratedData = true;
        }
    }

    private DateTime? fightStartTime;

    public void RecordStartTime(DateTime startTime)
    {
        this.fightStartTime = startTime;
        this.showAlert = true;
    }

    /// <summary>
    /// Ignored unless RecordStartTime came first. The fight is dated by its start time, and the
    /// start time is cleared, so a repeated call records nothing.
    /// </summary>
    public void RecordFight(BigNumber currentHealth)
    {
        if (this.fightStartTime.HasValue)
        {
            LastFightDate = this.fightStartTime.Value;
            bossCurrentHealth = currentHealth;
            this.fightStartTime = null;    
        }
    }

    public void Complete()
    {
        // The label is taken before the increment, so it names the day just cleared. For example,
        // 3 days gives "Day4", then the streak becomes 4 and the reward is slot 3.
        string level = "Day" + (CurrentDay + 1);

        ConsecutiveDays++;
        UncollectedReward = GetReward(ConsecutiveDays);

        GameAnalytics.NewDesignEvent("DailyDungeon:Cleared:" + level);

        if (this.OnComplete != null)
        {
            this.OnComplete();
        }
    }

    public void ResetLastFightDate()
    {
    }

    // Saving
    public string GetSaveGameData()
    {
        DailyDungeonSaveData ddsd = new DailyDungeonSaveData 
        {
            Migrate = hasMigratedData,
            BossHp = bossCurrentHealth,
            Uncollected = UncollectedReward,
            LastFight = LastFightDate,
            Days = ConsecutiveDays
        };

        return JsonConvert.SerializeObject(ddsd);
    }

    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        // Fields are restored directly without calling CheckData, so the saved Migrate flag
        // decides whether the PlayerSystem import runs again.
        DailyDungeonSaveData ddsd = JsonConvert.DeserializeObject<DailyDungeonSaveData>(dataString);

        hasMigratedData = ddsd.Migrate;
        bossCurrentHealth = ddsd.BossHp;
        UncollectedReward = ddsd.Uncollected;
        LastFightDate = ddsd.LastFight;
        ConsecutiveDays = ddsd.Days;
    }

    public enum RewardType
    {
        Gem,
        Crystal
    }

    public class Reward
    {
        public RewardType type;
        public int amount;
        public CrystalData[] crystalData = new CrystalData[2];

        public void AddSecondCrystal()
        {
            this.crystalData[1] = MonoSingleton<CrystalManager>.Instance.GetRandomNewCrystal();
        }
    }

    private class DailyDungeonRewardData
    {
        public RewardType type;
        public ObscuredInt amount;
    }
}
