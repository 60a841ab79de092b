/*
 * Builds Achievement objects from the configured data on first use, keeps their progress in step
 * with StatisticsManager statistics and a count of tournament joins, and saves and restores the
 * level claimed on each. The pop-up list and the tournaments-joined achievement are made together
 * by EnsureBuilt, reached through Achievements, TournamentsJoinedAchievement, a join or a save. A
 * load that arrives before that is parked in pendingSaveData and applied at build time. Statistic
 * updates before the build are ignored, since the build reads every achievement's progress anyway.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// The player's achievements: those of achievementDataList (shown in the achievements pop-up,
/// paying gems) and the tournaments-joined one behind the entry gift (paying skill points). Their
/// progress follows StatisticsManager and the tournaments joined. Saved under "Achievements" as
/// AchievementsSaveData (level claimed per short key, tournaments joined).
/// </summary>
public class AchievementsManager : MonoSingleton<AchievementsManager>, ISaveGameDataHandler
{
    public AchievementData[] achievementDataList;
    public AchievementData tournamentsJoinedAchievementData;

    private List<Achievement> achievements;
    private Achievement tournamentsJoinedAchievement;
    /// <summary>
    /// Loaded data held until EnsureBuilt applies it; null once applied, or when nothing was loaded
    /// before the build.
    /// </summary>
    private AchievementsSaveData pendingSaveData;
    /// <summary>
    /// Keeps OnJoinTournament from being subscribed twice, since HookTournament runs from init,
    /// Start and the TournamentsJoinedAchievement getter until TournamentManager is ready.
    /// </summary>
    private bool isTournamentHooked;

    public int TournamentsJoined { get; private set; }

    protected override void init()
    {
        base.init();
        MonoSingleton<StatisticsManager>.Instance.OnStatisticUpdated += StatisticUpdatedHandler;
        HookTournament();
        SaveGameSystem.Instance.RegisterSaveGameData("Achievements", this);
    }

    private void Start()
    {
        HookTournament();
    }

    /// <summary>Counts tournament joins once the tournament manager exists (it is not made from here).</summary>
    private void HookTournament()
    {
        if (!isTournamentHooked && MonoSingleton<TournamentManager>.isInstanceReady)
        {
            MonoSingleton<TournamentManager>.Instance.OnJoinTournament += AddTournamentJoined;
            isTournamentHooked = true;
        }
    }

    /// <summary>The achievements of the achievements pop-up, in data order.</summary>
    public List<Achievement> Achievements
    {
        get { EnsureBuilt(); return achievements; }
    }

    public Achievement TournamentsJoinedAchievement
    {
        get { HookTournament(); EnsureBuilt(); return tournamentsJoinedAchievement; }
    }

    public void AddTournamentJoined()
    {
        TournamentsJoined++;
        EnsureBuilt();
        // No statistic is passed, so every tournaments-joined achievement takes the new count.
        RefreshProgress(AchievementProgressType.TournamentsJoined, null);
        // A join that fills the entry gift's day opens it to claim the day's reward.
        if (TournamentsJoinedAchievement.IsTargetReached)
        {
            PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.ENTRY_GIFT);
        }
    }

    private void StatisticUpdatedHandler(StatisticsManager.AllTimeStatisticsType type, double amount, double value)
    {
        if (achievements != null)
        {
            RefreshProgress(AchievementProgressType.Statistic, type);
        }
    }

    private IEnumerable<Achievement> All()
    {
        foreach (Achievement achievement in achievements)
        {
            yield return achievement;
        }
        if (tournamentsJoinedAchievement != null)
        {
            yield return tournamentsJoinedAchievement;
        }
    }

    /// <summary>Reads progress again for the achievements of one source (of one statistic, when given).</summary>
    private void RefreshProgress(AchievementProgressType progressType, StatisticsManager.AllTimeStatisticsType? statistic)
    {
        foreach (Achievement achievement in All())
        {
            // A null statistic matches every achievement of the given progress type; a given
            // statistic matches only the achievements tracking it.
            if (achievement.data.achievementProgressType == progressType && (statistic == null || achievement.data.trackingStatistic == statistic.Value))
            {
                achievement.SetProgress(GetProgress(achievement.data));
            }
        }
    }

    private double GetProgress(AchievementData data)
    {
        switch (data.achievementProgressType)
        {
            case AchievementProgressType.TournamentsJoined:
                return TournamentsJoined;
            default:
                return MonoSingleton<StatisticsManager>.Instance.GetStatistic(data.trackingStatistic);
        }
    }

    /// <summary>Makes the achievements from their data on first use, then applies loaded data.</summary>
    private void EnsureBuilt()
    {
        if (achievements != null)
        {
            return;
        }
        achievements = new List<Achievement>();
        if (achievementDataList != null)
        {
            foreach (AchievementData data in achievementDataList)
            {
                // The tournaments-joined data is left out of the pop-up list even when
                // achievementDataList also holds it, so All() does not yield it twice.
                if (data != null && data != tournamentsJoinedAchievementData)
                {
                    achievements.Add(new Achievement(data));
                }
            }
        }
        if (tournamentsJoinedAchievementData != null)
        {
            tournamentsJoinedAchievement = new Achievement(tournamentsJoinedAchievementData);
        }
        if (pendingSaveData != null)
        {
            // Save data goes in before the progress pass, so levels are set first and each target
            // check uses the loaded level.
            ApplySaveData(pendingSaveData);
            pendingSaveData = null;
        }
        foreach (Achievement achievement in All())
        {
            achievement.SetProgress(GetProgress(achievement.data));
        }
    }

    private void ApplySaveData(AchievementsSaveData data)
    {
        foreach (Achievement achievement in All())
        {
            // An achievement missing from the save, or a save without the map, falls back to level
            // 0. SetLevel then clamps the stored value to 0..LevelCount: a saved 7 with 5 targets
            // gives level 5.
            int level = 0;
            if (data.Achievements != null)
            {
                data.Achievements.TryGetValue(achievement.ShortKey ?? string.Empty, out level);
            }
            achievement.SetLevel(level);
            achievement.SetProgress(GetProgress(achievement.data));
        }
    }

    #region ISaveGameDataHandler

    public string GetSaveGameData()
    {
        EnsureBuilt();
        var data = new AchievementsSaveData { Achievements = new Dictionary<string, int>(), Tournaments = TournamentsJoined };
        foreach (Achievement achievement in All())
        {
            // A null short key is stored under the empty string. Achievements sharing a key
            // overwrite each other here, so the one later in All() wins.
            data.Achievements[achievement.ShortKey ?? string.Empty] = achievement.CurrentLevel;
        }
        return JsonConvert.SerializeObject(data);
    }

    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        var data = JsonConvert.DeserializeObject<AchievementsSaveData>(dataString);
        if (data == null)
        {
            return;
        }
        // Negative counts become 0. The count is set before either branch, so the deferred build
        // and the immediate apply both read tournament progress from the loaded value.
        TournamentsJoined = Math.Max(0, data.Tournaments);
        if (achievements == null)
        {
            pendingSaveData = data;
        }
        else
        {
            ApplySaveData(data);
        }
    }

    #endregion
}
