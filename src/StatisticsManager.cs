using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The player's all-time statistics (kills, clicks, gold, furthest distance...). Each statistic is
/// a StatisticProgress that adds up, keeps its highest value or records the latest one. They never
/// reset on prestige, and are saved under "Statistics" as one string (StatisticsSaveData).
/// </summary>
public class StatisticsManager : MonoSingleton<StatisticsManager>, ISaveGameDataHandler
{
    public enum AllTimeStatisticsType
    {
        AccumulatedGold,
        AccumulatedClicks,
        AccumulatedMonsterKills,
        AccumulatedBossKills,
        AccumulatedCriticals,
        AccumulatedGoldenMonstersKilled,
        AccumulatedPrestiges,
        AccumulatedRelicsCollected,
        AccumulatedFairiesActivated,
        AccumulatedSkillPointsCollected,
        AccumulatedChestsRewarded,
        AccumulatedEventChestsRewarded,
        AccumulatedPlayTime,
        HighestDistanceReached,
        HighestAmethystEvolutions,
        HighestEmeraldEvolutions,
        HighestGarnetEvolutions,
        HighestAmethystEvolutionTier,
        HighestEmeraldEvolutionTier,
        HighestGarnetEvolutionTier,
    }

    /// <summary>
    /// Raised after a statistic changed, with the type, the amount given to UpdateStatistic and
    /// the statistic's new value. Achievements and missions follow the game through it.
    /// </summary>
    public event Action<AllTimeStatisticsType, double, double> OnStatisticUpdated;

    private readonly Dictionary<AllTimeStatisticsType, StatisticProgress> statistics = new Dictionary<AllTimeStatisticsType, StatisticProgress>();

    protected override void init()
    {
        base.init();

        foreach (AllTimeStatisticsType type in Enum.GetValues(typeof(AllTimeStatisticsType)))
        {
            statistics[type] = new StatisticProgress(GetProgressType(type));
        }

        // Play time is added up at each save, from the time of the last save or load.
        SaveGameSystem.Instance.OnBeforeGameSaved += AddPlayTimeSinceLastSave;
        SaveGameSystem.Instance.RegisterSaveGameData("Statistics", this);
    }

    private void OnDestroy()
    {
        SaveGameSystem.Instance.OnBeforeGameSaved -= AddPlayTimeSinceLastSave;
    }

    /// <summary>"Highest..." statistics keep their best value; all others add up.</summary>
    public static StatisticProgressType GetProgressType(AllTimeStatisticsType type)
    {
        return type.ToString().StartsWith("Highest", StringComparison.Ordinal) ? StatisticProgressType.Highest : StatisticProgressType.Cumulative;
    }

    /// <summary>
    /// Adds the amount (cumulative statistics) or offers it as a new best (highest ones); true
    /// when the statistic changed.
    /// </summary>
    public bool UpdateStatistic(AllTimeStatisticsType type, double amount)
    {
        StatisticProgress statistic = statistics[type];
        bool isChanged = statistic.UpdateProgress(amount);
        if (isChanged && OnStatisticUpdated != null)
        {
            OnStatisticUpdated(type, amount, statistic.GetProgress());
        }
        return isChanged;
    }

    public double GetStatistic(AllTimeStatisticsType type)
    {
        return statistics[type].GetProgress();
    }

    private void AddPlayTimeSinceLastSave()
    {
        float seconds = Time.time - SaveGameSystem.Instance.LastSaveLoadTime;
        if (seconds > 0f)
        {
            UpdateStatistic(AllTimeStatisticsType.AccumulatedPlayTime, seconds);
        }
    }

    #region ISaveGameDataHandler

    public string GetSaveGameData()
    {
        var values = new Dictionary<string, double>();
        foreach (var pair in statistics)
        {
            values[pair.Key.ToString()] = pair.Value.GetProgress();
        }
        return JsonConvert.SerializeObject(new StatisticsSaveData { AllTimeData = JsonConvert.SerializeObject(values) });
    }

    /// <summary>Names not known to this version are skipped; missing ones keep their value.</summary>
    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        StatisticsSaveData data = JsonConvert.DeserializeObject<StatisticsSaveData>(dataString);
        if (data == null || string.IsNullOrEmpty(data.AllTimeData))
        {
            return;
        }
        var values = JsonConvert.DeserializeObject<Dictionary<string, double>>(data.AllTimeData);
        foreach (var pair in values)
        {
            AllTimeStatisticsType type;
            if (Enum.TryParse(pair.Key, out type))
            {
                statistics[type].SetProgress(pair.Value);
            }
        }
    }

    #endregion
}
