using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Missions: goals with an objective and a target (or a row of milestone targets), paying rewards
/// when claimed. Registered missions take progress from what happens in the game: statistics
/// (kills, clicks, fairies, chests...), crab upgrades and UpdateObjective calls. Holds the ad
/// mission, the event missions and the three idol quests; saved under "Mission".
/// </summary>
public class MissionManager : MonoSingleton<MissionManager>, ISaveGameDataHandler
{
    public enum Objective
    {
        None,
        WatchAd,
        MonsterKills,
        BossKills,
        GoldenMonsterKills,
        FairiesActivated,
        Clicks,
        Prestiges,
        RelicsCollected,
        SkillPointsCollected,
        ChestsRewarded,
        EventChestsRewarded,
        DistanceReached,
        CrabLevelUpgraded,
        CoopBattlesWon,
        EventCurrencyCollected,
        GoldenRayFragments,
        BurrowerCrabFragments,
        MiniCrabFragments,
    }

    /// <summary>
    /// One mission of a MissionData. With a targets array it is a milestone mission: each target
    /// reached frees its reward, claimed one by one; otherwise it has the single target and its
    /// rewards are claimed together. A repeatable mission starts again when claimed (up to
    /// maximumCompletions, 0 meaning no limit), keeping the progress above the target
    /// (isRolloverProgress) or from zero (isClearProgressWhenRepeating); else it is then complete.
    /// A mission without data has nothing to do and counts as complete.
    /// </summary>
    public class Mission
    {
        private readonly MissionData data;
        private int progress;
        private int completedRounds;
        private bool[] rewardsClaimed;
        private bool isComplete;

        public event Action OnProgressChange;
        public event Action OnTargetComplete;

        public Mission(MissionData data)
        {
            this.data = data;
            rewardsClaimed = new bool[IsMilestoneMission ? data.targets.Length : 0];
        }

        public MissionData Data { get { return data; } }
        public string Id { get { return data != null ? data.id : null; } }
        public Objective MissionObjective { get { return data != null ? data.objective : Objective.None; } }
        public bool IsMilestoneMission { get { return data != null && data.targets != null && data.targets.Length > 0; } }
        public int CurrentProgress { get { return progress; } }
        /// <summary>Claims made: one per reward of a milestone mission, one per completion otherwise.</summary>
        public int CompletedRounds { get { return completedRounds; } }
        public bool[] RewardsClaimed { get { return rewardsClaimed; } }
        public bool IsMissionComplete { get { return data == null || isComplete; } }
        public RewardItemData[] Rewards { get { return data != null && data.rewards != null ? data.rewards : new RewardItemData[0]; } }
        public RewardItemData[] AlternativeRewards { get { return data != null && data.alternativeRewards != null ? data.alternativeRewards : new RewardItemData[0]; } }

        /// <summary>The single target, or a milestone mission's last target.</summary>
        public int Target
        {
            get
            {
                if (data == null) return 0;
                return IsMilestoneMission ? (int)data.targets[data.targets.Length - 1] : (int)data.target;
            }
        }

        public bool IsTargetComplete { get { return data != null && progress >= Target; } }

        public float ProgressRatio
        {
            get { return Target > 0 ? Mathf.Clamp01((float)progress / Target) : (IsTargetComplete ? 1f : 0f); }
        }

        /// <summary>Rewards reached and not claimed yet.</summary>
        public int RewardsLeftCount
        {
            get
            {
                if (IsMissionComplete) return 0;
                if (!IsMilestoneMission) return IsTargetComplete ? 1 : 0;
                int count = 0;
                for (int i = 0; i < rewardsClaimed.Length; i++)
                {
                    if (!rewardsClaimed[i] && progress >= (int)data.targets[i]) count++;
                }
                return count;
            }
        }

        /// <summary>Adds to the progress (never below 0) unless the mission is complete.</summary>
        public void IncreaseProgress(int amount)
        {
            if (IsMissionComplete || amount == 0)
            {
                return;
            }
            SetProgress(Mathf.Max(0, progress + amount));
        }

        /// <summary>Raises the progress to value if it is higher (objectives that are a level reached).</summary>
        public void IncreaseProgressTo(int value)
        {
            if (value > progress)
            {
                IncreaseProgress(value - progress);
            }
        }

        public void ClearProgress()
        {
            SetProgress(0);
        }

        private void SetProgress(int value)
        {
            bool wasTargetComplete = IsTargetComplete;
            progress = value;
            if (OnProgressChange != null)
            {
                OnProgressChange();
            }
            if (!wasTargetComplete && IsTargetComplete && OnTargetComplete != null)
            {
                OnTargetComplete();
            }
        }

        /// <summary>
        /// Claims the mission (a milestone mission: its first reached, unclaimed reward). The caller
        /// gives the rewards.
        /// </summary>
        public void Complete()
        {
            if (IsMissionComplete)
            {
                return;
            }
            if (IsMilestoneMission)
            {
                for (int i = 0; i < rewardsClaimed.Length; i++)
                {
                    if (!rewardsClaimed[i] && progress >= (int)data.targets[i])
                    {
                        Complete(i);
                        return;
                    }
                }
                return;
            }
            completedRounds++;
            FinishRound(completedRounds);
        }

        /// <summary>Claims one milestone's reward; when every one is claimed the round ends.</summary>
        public void Complete(int rewardIndex)
        {
            if (!IsMilestoneMission)
            {
                Complete();
                return;
            }
            if (IsMissionComplete || rewardIndex < 0 || rewardIndex >= rewardsClaimed.Length || rewardsClaimed[rewardIndex])
            {
                return;
            }
            rewardsClaimed[rewardIndex] = true;
            completedRounds++;
            if (Array.TrueForAll(rewardsClaimed, claimed => claimed))
            {
                if (FinishRound(completedRounds / rewardsClaimed.Length))
                {
                    rewardsClaimed = new bool[rewardsClaimed.Length];
                }
            }
            else if (OnProgressChange != null)
            {
                OnProgressChange();
            }
        }

        /// <summary>Starts the next round of a repeatable mission (true) or completes the mission.</summary>
        private bool FinishRound(int rounds)
        {
            bool repeats = data.isRepeatable && (data.maximumCompletions <= 0 || rounds < data.maximumCompletions);
            if (!repeats)
            {
                isComplete = true;
                if (OnProgressChange != null) OnProgressChange();
                return false;
            }
            if (data.isRolloverProgress)
            {
                SetProgress(Mathf.Max(0, progress - Target));
            }
            else if (data.isClearProgressWhenRepeating)
            {
                SetProgress(0);
            }
            else if (OnProgressChange != null)
            {
                OnProgressChange();
            }
            return true;
        }

        public MissionSaveData ToSaveData()
        {
            return new MissionSaveData { Id = Id, Progress = progress, Rounds = completedRounds, Claimed = (bool[])rewardsClaimed.Clone(), Complete = isComplete };
        }

        public void LoadSaveData(MissionSaveData saveData)
        {
            if (saveData == null)
            {
                return;
            }
            progress = Mathf.Max(0, saveData.Progress);
            completedRounds = Mathf.Max(0, saveData.Rounds);
            isComplete = saveData.Complete;
            rewardsClaimed = new bool[rewardsClaimed.Length];
            if (saveData.Claimed != null)
            {
                Array.Copy(saveData.Claimed, rewardsClaimed, Mathf.Min(saveData.Claimed.Length, rewardsClaimed.Length));
            }
            if (OnProgressChange != null)
            {
                OnProgressChange();
            }
        }
    }

    private class MissionManagerSaveData
    {
        public List<MissionSaveData> Missions = new List<MissionSaveData>();
        public IdolQuestManager.IdolQuestManagerSaveData IdolQuests;
        public IdolQuestManager.IdolQuests ActiveIdolQuest;
    }

    public MissionData watchAdMissionData;
    public MissionData coopEventMissionData;
    public MissionData coop2EventMissionData;
    public MissionData fairyEventMissionData;
    public MissionData fairyEventEndlessMissionData;

    public IdolEventMission goldenRayIdolQuest;
    public IdolEventMission burrowerCrabIdolQuest;
    public IdolEventMission evmevanMiniCrabIdolQuest;
    /// <summary>The idol quest the player holds (None without one); IdolQuestManager sets it.</summary>
    public IdolQuestManager.IdolQuests idolQuestActivated;

    private readonly List<Mission> registeredMissions = new List<Mission>();
    private readonly Dictionary<string, MissionSaveData> savedMissions = new Dictionary<string, MissionSaveData>();
    private IdolQuestManager.IdolQuestManagerSaveData pendingIdolData;
    private Mission watchAdMission, coopEventMission, coop2EventMission, fairyEventMission, fairyEventEndlessMission;
    private bool areIdolQuestsReady;
    private bool isCreatureSystemHooked;
    private bool isStarted;

    protected override void init()
    {
        base.init();
        MonoSingleton<StatisticsManager>.Instance.OnStatisticUpdated += StatisticUpdatedHandler;
        SaveGameSystem.Instance.RegisterSaveGameData("Mission", this);
    }

    /// <summary>Once the scene's data is in place: idol quests are made and the one held starts again.</summary>
    private void Start()
    {
        isStarted = true;
        EnsureIdolQuests();
        HookCreatureSystem();
        MonoSingleton<IdolQuestManager>.Instance.Initialize();
        MonoSingleton<IdolQuestManager>.Instance.InitQuest();
    }

    public Mission WatchAdMission { get { return GetMission(ref watchAdMission, watchAdMissionData); } }
    public Mission CoopEventMission { get { return GetMission(ref coopEventMission, coopEventMissionData); } }
    public Mission Coop2EventMission { get { return GetMission(ref coop2EventMission, coop2EventMissionData); } }
    public Mission FairyEventMission { get { return GetMission(ref fairyEventMission, fairyEventMissionData); } }
    public Mission FairyEventEndlessMission { get { return GetMission(ref fairyEventEndlessMission, fairyEventEndlessMissionData); } }

    /// <summary>Makes one of the standing missions on first use, with its saved state, and registers it.</summary>
    private Mission GetMission(ref Mission mission, MissionData data)
    {
        if (mission == null || (mission.Data == null && data != null))
        {
            if (mission != null)
            {
                UnregisterMission(mission);
            }
            mission = new Mission(data);
            MissionSaveData saved;
            if (data != null && data.id != null && savedMissions.TryGetValue(data.id, out saved))
            {
                mission.LoadSaveData(saved);
            }
            RegisterMission(mission);
        }
        return mission;
    }

    public void RegisterMission(Mission mission)
    {
        if (mission != null && !registeredMissions.Contains(mission))
        {
            registeredMissions.Add(mission);
        }
        // An idol quest's main mission counts its completed sub-missions as fragments; registering
        // a sub-mission (again, after a load) brings the main mission back to that count.
        if (mission != null && areIdolQuestsReady)
        {
            foreach (IdolEventMission quest in IdolQuests)
            {
                if (quest.MissionList != null && quest.MissionList.Contains(mission))
                {
                    quest.MainMission.IncreaseProgressTo(quest.SubMissionCompletionCount);
                }
            }
        }
    }

    public void UnregisterMission(Mission mission)
    {
        registeredMissions.Remove(mission);
    }

    /// <summary>Adds amount to every registered mission of the objective.</summary>
    public void UpdateObjective(Objective objective, int amount)
    {
        foreach (Mission mission in registeredMissions.ToArray())
        {
            if (mission.MissionObjective == objective)
            {
                mission.IncreaseProgress(amount);
            }
        }
    }

    /// <summary>Raises every registered mission of the objective to value (a level or distance reached).</summary>
    public void UpdateObjectiveValue(Objective objective, int value)
    {
        foreach (Mission mission in registeredMissions.ToArray())
        {
            if (mission.MissionObjective == objective)
            {
                mission.IncreaseProgressTo(value);
            }
        }
    }

    private void StatisticUpdatedHandler(StatisticsManager.AllTimeStatisticsType type, double amount, double value)
    {
        HookCreatureSystem();
        switch (type)
        {
            case StatisticsManager.AllTimeStatisticsType.AccumulatedMonsterKills: UpdateObjective(Objective.MonsterKills, (int)amount); break;
            case StatisticsManager.AllTimeStatisticsType.AccumulatedBossKills: UpdateObjective(Objective.BossKills, (int)amount); break;
            case StatisticsManager.AllTimeStatisticsType.AccumulatedGoldenMonstersKilled: UpdateObjective(Objective.GoldenMonsterKills, (int)amount); break;
            case StatisticsManager.AllTimeStatisticsType.AccumulatedFairiesActivated: UpdateObjective(Objective.FairiesActivated, (int)amount); break;
            case StatisticsManager.AllTimeStatisticsType.AccumulatedClicks: UpdateObjective(Objective.Clicks, (int)amount); break;
            case StatisticsManager.AllTimeStatisticsType.AccumulatedPrestiges: UpdateObjective(Objective.Prestiges, (int)amount); break;
            case StatisticsManager.AllTimeStatisticsType.AccumulatedRelicsCollected: UpdateObjective(Objective.RelicsCollected, (int)amount); break;
            case StatisticsManager.AllTimeStatisticsType.AccumulatedSkillPointsCollected: UpdateObjective(Objective.SkillPointsCollected, (int)amount); break;
            case StatisticsManager.AllTimeStatisticsType.AccumulatedChestsRewarded: UpdateObjective(Objective.ChestsRewarded, (int)amount); break;
            case StatisticsManager.AllTimeStatisticsType.AccumulatedEventChestsRewarded: UpdateObjective(Objective.EventChestsRewarded, (int)amount); break;
            case StatisticsManager.AllTimeStatisticsType.HighestDistanceReached: UpdateObjectiveValue(Objective.DistanceReached, (int)value); break;
        }
    }

    /// <summary>Crab upgrades move the CrabLevelUpgraded missions, once the creature system exists.</summary>
    private void HookCreatureSystem()
    {
        if (!isCreatureSystemHooked && PlayerCreatureSystem.IsInstanceReady)
        {
            PlayerCreatureSystem.Instance.OnCreatureLevelUpgraded += CreatureLevelUpgradedHandler;
            isCreatureSystemHooked = true;
        }
    }

    private void CreatureLevelUpgradedHandler()
    {
        UpdateObjectiveValue(Objective.CrabLevelUpgraded, PlayerCreatureSystem.Instance.GetCrabUpgradeLevel());
    }

    private IdolEventMission[] IdolQuests
    {
        get { return new[] { goldenRayIdolQuest, burrowerCrabIdolQuest, evmevanMiniCrabIdolQuest }; }
    }

    /// <summary>
    /// Makes the idol quests' missions (a quest the scene left empty gets one without data, which
    /// counts as complete) and has each completed sub-mission count as a fragment of its main one.
    /// </summary>
    private void EnsureIdolQuests()
    {
        if (areIdolQuestsReady)
        {
            return;
        }
        if (goldenRayIdolQuest == null) goldenRayIdolQuest = new IdolEventMission();
        if (burrowerCrabIdolQuest == null) burrowerCrabIdolQuest = new IdolEventMission();
        if (evmevanMiniCrabIdolQuest == null) evmevanMiniCrabIdolQuest = new IdolEventMission();
        foreach (IdolEventMission quest in IdolQuests)
        {
            IdolEventMission stableQuest = quest;
            if (stableQuest.subMissionData == null)
            {
                stableQuest.subMissionData = new MissionData[0];
            }
            stableQuest.Initialize();
            stableQuest.OnSubMissionTargetComplete += () =>
            {
                Mission main = stableQuest.MainMission;
                main.IncreaseProgressTo(stableQuest.SubMissionCompletionCount);
            };
        }
        areIdolQuestsReady = true;
        if (pendingIdolData != null)
        {
            ApplyIdolData(pendingIdolData);
            pendingIdolData = null;
        }
    }

    private static IdolQuestManager.IdolQuestSaveData GetIdolSaveData(IdolEventMission quest)
    {
        var data = new IdolQuestManager.IdolQuestSaveData { mainMission = quest.MainMission.ToSaveData() };
        data.subMissions = quest.MissionList.ConvertAll(m => m.ToSaveData()).ToArray();
        return data;
    }

    private static void LoadIdolSaveData(IdolEventMission quest, IdolQuestManager.IdolQuestSaveData data)
    {
        if (data == null)
        {
            return;
        }
        quest.MainMission.LoadSaveData(data.mainMission);
        for (int i = 0; data.subMissions != null && i < data.subMissions.Length && i < quest.MissionList.Count; i++)
        {
            quest.MissionList[i].LoadSaveData(data.subMissions[i]);
        }
    }

    private void ApplyIdolData(IdolQuestManager.IdolQuestManagerSaveData data)
    {
        LoadIdolSaveData(goldenRayIdolQuest, data.GoldenRayIdolMission);
        LoadIdolSaveData(burrowerCrabIdolQuest, data.BurrowerCrabIdolMission);
        LoadIdolSaveData(evmevanMiniCrabIdolQuest, data.EvmevanMiniCrabIdolMission);
    }

    #region ISaveGameDataHandler

    public string GetSaveGameData()
    {
        EnsureIdolQuests();
        var data = new MissionManagerSaveData { ActiveIdolQuest = idolQuestActivated };
        foreach (Mission mission in new[] { WatchAdMission, CoopEventMission, Coop2EventMission, FairyEventMission, FairyEventEndlessMission })
        {
            if (mission.Id != null)
            {
                savedMissions[mission.Id] = mission.ToSaveData();
            }
        }
        data.Missions.AddRange(savedMissions.Values);
        data.IdolQuests = new IdolQuestManager.IdolQuestManagerSaveData
        {
            GoldenRayIdolMission = GetIdolSaveData(goldenRayIdolQuest),
            BurrowerCrabIdolMission = GetIdolSaveData(burrowerCrabIdolQuest),
            EvmevanMiniCrabIdolMission = GetIdolSaveData(evmevanMiniCrabIdolQuest),
        };
        return JsonConvert.SerializeObject(data);
    }

    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        var data = JsonConvert.DeserializeObject<MissionManagerSaveData>(dataString);
        if (data == null)
        {
            return;
        }
        savedMissions.Clear();
        if (data.Missions != null)
        {
            foreach (MissionSaveData saved in data.Missions)
            {
                if (saved != null && saved.Id != null)
                {
                    savedMissions[saved.Id] = saved;
                }
            }
        }
        foreach (Mission mission in new[] { watchAdMission, coopEventMission, coop2EventMission, fairyEventMission, fairyEventEndlessMission })
        {
            MissionSaveData saved;
            if (mission != null && mission.Id != null && savedMissions.TryGetValue(mission.Id, out saved))
            {
                mission.LoadSaveData(saved);
            }
        }
        idolQuestActivated = data.ActiveIdolQuest;
        if (data.IdolQuests != null)
        {
            if (areIdolQuestsReady) ApplyIdolData(data.IdolQuests); else pendingIdolData = data.IdolQuests;
        }
        // Loaded after the start: the quest held is picked up again.
        if (isStarted)
        {
            MonoSingleton<IdolQuestManager>.Instance.InitQuest();
        }
    }

    #endregion
}
