/*
 * Holds the player's wallet (gold, gems, relics), distance progress, prestige count and a set of
 * dates and flags, as a singleton that is created on first access and registers itself with
 * SaveGameSystem under the key "Player". Methods that change the real values raise events.
 * Separate "displayed" values are moved with the AddDisplayed methods and snapped back to the real
 * values by the Sync methods. Progress increases update the highest-distance record, analytics
 * events and the promotion list. GetSaveGameData writes all state to JSON, and LoadSaveGameData
 * reads it back through ParseSaveData, applies version-based migrations and then syncs the
 * displayed values.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using UnityEngine;

public class PlayerSystem : ISaveGameDataHandler
{
    /// <summary>
    /// Number of gold boost ads watched on the calendar day of GoldBoostAdPreviousWatchTime.
    /// RecordGoldBoostAdWatched sets it back to zero when that day changes.
    /// </summary>
    public int GoldBoostAdWatchCount;
    /// <summary>
    /// The 1900 default can never match today's date, so the first recorded watch always starts a
    /// new daily count.
    /// </summary>
    public DateTime GoldBoostAdPreviousWatchTime = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// Counts AddGems calls. On the fifth call it triggers RandomizeCryptoKey on Gems and starts
    /// again from zero.
    /// </summary>
    private int gemSetCount;
    private int relicSetCount;
    /// <summary>
    /// Only the CloudSaveId setter guards this field. LoadSaveGameData writes it directly.
    /// </summary>
    private string cloudSaveId = string.Empty;
    private bool isPlayerLostCoopFragments = false;
    private bool hasPlayerReceivedCompensation = false;
    /// <summary>
    /// Starts true, so no faction reward is pending until SetEventFaction or
    /// SetEventFactionInternal clears it.
    /// </summary>
    private bool hasClaimedFactionReward = true;
    private ObscuredInt burrowCrabCount = 0;

    /// <summary>
    /// Built lazily by Instance and dropped by DestroyInstance.
    /// </summary>
    private static PlayerSystem instance;

    /// <summary>
    /// Progress at the start of the session. It is set from the save on load and to 0 by
    /// PrestigeReset. StartGameAfterOneBossProgress measures from it.
    /// </summary>
    private int startGameProgress = 1;
    /// <summary>
    /// Cached monster gold for the current level, where zero means not yet computed.
    /// IncreaseProgress and PrestigeReset clear it, and GetCurrentLevelMonsterGold fills it.
    /// </summary>
    private BigNumber currentLevelMonsterGold = default(BigNumber);

    /// <summary>
    /// The constructor registers with SaveGameSystem, so the first access to Instance also
    /// registers the object. After DestroyInstance, the next access builds a new object with
    /// defaults and registers it again.
    /// </summary>
    public static PlayerSystem Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new PlayerSystem();
            }

            return instance;
        }
    }

    /// <summary>
    /// Lets callers check for an instance without creating one, which reading Instance would do.
    /// </summary>
    public static bool IsInstanceReady
    {
        get
        {
            return instance != null;
        }
    }

    public string Name { get; private set; }
    public bool IsCheater { get; set; }
    private List<string> CheatAttempts { get; set; }
    /// <summary>
    /// Gold, Gems, Relics and Progress are kept in obscured types and convert to plain numbers when
    /// read.
    /// </summary>
    public ObscuredBigNumber Gold { get; private set; }
    public ObscuredInt Gems { get; private set; }
    public ObscuredBigNumber Relics { get; private set; }
    public ObscuredInt Progress { get; private set; }
    public int PrestigeCount { get; private set; }
    public DateTime LastLoginDate { get; private set; }
    public ObscuredBigNumber UncollectedOfflineGold { get; set; }
    public DateTime LastDailyDungeonDate { get; set; }
    public int DailyDungeonConsecutiveDays { get; private set; }
    public DateTime LastPrestigeDate { get; private set; }
    public int SavedAreaSettingIndex { get; set; }
    public GameManager.GameMode SavedGameMode { get; set; }
    public DailyDungeonManager.Reward UncollectedDailyDungeonReward { get; set; }
    /// <summary>
    /// The displayed values are independent of the real ones. They move only through AddDisplayed
    /// methods and are reset to the real values by the Sync methods.
    /// </summary>
    public BigNumber DisplayedGold { get; private set; }
    public int DisplayedGems { get; private set; }
    public BigNumber DisplayedRelics { get; private set; }
    public bool IsOfflineGoldChecked { get; set; }
    public int QueenDiggingRewardCollected { get; private set; }
    public DateTime QueenDiggingRewardCollectedDate { get; private set; }
    public int NotAbyssCount { get; set; }
    public int NotificationGoldenRay { get; set; }
    public string EventFaction { get; private set; }
    public DateTime LastEvmevanCrabOfferDate { get; private set; }

    /// <summary>
    /// Seconds left until 72 hours after LastEvmevanCrabOfferDate, measured against server time.
    /// The value goes negative once that window has passed. For example, an offer at 10:00 read at
    /// 10:00 the next day gives 48 hours, which is 172800 seconds.
    /// </summary>
    public float EvmevanCrabOfferRemainingTime
    {
        get
        {
            return Convert.ToSingle(Instance.LastEvmevanCrabOfferDate.AddHours(72.0).Subtract(MonoSingleton<TimeManager>.Instance.ServerUtcTime).TotalSeconds);
        }
    }

    /// <summary>
    /// True once the 72-hour window after the last offer date has ended. This includes the 1970
    /// default set by the constructor and by ResetEvmevanCrabOfferDate.
    /// </summary>
    public bool EvmevanCrabOfferDateRequiresSetting
    {
        get
        {
            return Instance.LastEvmevanCrabOfferDate.AddHours(72.0).CompareTo(MonoSingleton<TimeManager>.Instance.ServerUtcTime) < 0;
        }
    }

    /// <summary>
    /// The first non-empty value sticks. A later different value only logs a warning, and the same
    /// value again does nothing.
    /// </summary>
    public string CloudSaveId
    {
        get
        {
            return cloudSaveId;
        }
        set
        {
            // A null id counts as unset here, just like an empty one.
            if (String.IsNullOrEmpty(cloudSaveId))
            {
                cloudSaveId = value;
            }
            else if (cloudSaveId != value)
            {
                Debug.LogWarning("Trying to overwrite cloud save id!");
            }
        }
    }

    public bool HasClaimedFactionReward
    {
        get
        {
            return hasClaimedFactionReward;
        }

        set
        {
            hasClaimedFactionReward = value;
        }
    }

    /// <summary>
    /// Uses server time when it is synced and device UTC otherwise. It needs three things: the crab
    /// slot is still locked, the player has prestiged or passed the progress requirement, and the
    /// current time lies either within 72 hours of the last offer date or more than 24 days after
    /// it. Between those two points the result is false. The 1970 default always satisfies the
    /// 24-day branch.
    /// </summary>
    public bool IsEvmevanCrabOfferAvailable
    {
        get
        {
            var currentTime = DateTime.UtcNow;
            if (MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
            {
                currentTime = MonoSingleton<TimeManager>.Instance.ServerUtcTime;
            }

            if (SpecialCreatureSystem.Instance.GetCreatureSlotByCreatureType(SpecialCreatureSystem.CreatureType.EvmevanCrab).IsLocked &&
                (PrestigeCount > 0 || (int)Progress > FormulaSettings.Instance.gameVars.evmevanCrabProgressRequirement) &&
                (Instance.LastEvmevanCrabOfferDate.AddHours(72.0).CompareTo(currentTime) >= 0 || Instance.LastEvmevanCrabOfferDate.AddDays(24.0).CompareTo(currentTime) < 0))
            {
                return true;
            }

            return false;
        }
    }

    public bool IsPayingUser
    {
        get;
        set;
    }

    public List<GiftData> PendingGiftData { get; private set; }
    public DateTime LastGiftCheckDate { get; private set; }

    public event Action OnGoldUpdated;
    public event Action OnGemUpdated;
    public event Action OnRelicsUpdated;
    public event Action OnDisplayedGoldUpdated;
    public event Action OnDisplayedGemsUpdated;
    public event Action OnDisplayedRelicsUpdated;
    public event Action OnProgressUpdated;
    public event Action OnNameChanged;
    public event Action<int> OnProgressIncrease;
    public event Action OnPrestige;

    /// <summary>
    /// Converts the obscured counter to a plain int on every read.
    /// </summary>
    public int BurrowCrabCount => burrowCrabCount;

    public bool IsPlayerLostCoopFragments => isPlayerLostCoopFragments;

    public bool HasPlayerReceivedCompensation
    {
        get
        {
            return hasPlayerReceivedCompensation;
        }
        set 
        { 
            hasPlayerReceivedCompensation = value; 
        }
    }

    private int _highestDistanceReached = 0;
    /// <summary>
    /// Cached record of the furthest progress. UpdateHighestDistanceReached raises it, and the
    /// getter refills it from the all-time statistic while the cache is zero or below.
    /// </summary>
    public int HighestDistanceReached
    {
        get
        {
            if (_highestDistanceReached <= 0) //Just a failsafe for builds before v2.3.2
                _highestDistanceReached = Convert.ToInt32(MonoSingleton<StatisticsManager>.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.HighestDistanceReached));
            return _highestDistanceReached;
        }
    }

    /// <summary>
    /// Compares against the session's starting progress. For example, a start of 41 and a current
    /// Progress of 51 give 10, which is true.
    /// </summary>
    public bool StartGameAfterOneBossProgress
    {
        get { return ((int)Progress - startGameProgress) >= 10; }
    }

    /// <summary>
    /// Matches the stored faction string against the enum member's name. An empty EventFaction
    /// matches neither faction.
    /// </summary>
    public bool IsFirstFaction
    {
        get { return EventFaction == EventFactionBundleData.Faction.Red.ToString(); }
    }

    public bool IsSecondFaction
    {
        get { return EventFaction == EventFactionBundleData.Faction.Blue.ToString(); }
    }

    /// <summary>
    /// All defaults are assigned before the registration call at the end. The 1970 crab offer date
    /// makes the 24-day branch of IsEvmevanCrabOfferAvailable hold for a new player.
    /// </summary>
    public PlayerSystem()
    {
        Name = string.Empty;
        IsCheater = false;
        CheatAttempts = new List<string>();

        Progress = 1;
        Gold = default(ObscuredBigNumber);
        DisplayedGold = default(BigNumber);
        LastLoginDate = DateTime.UtcNow;
        UncollectedOfflineGold = default(ObscuredBigNumber);
        LastDailyDungeonDate = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        LastPrestigeDate = DateTime.UtcNow;
        SavedAreaSettingIndex = 0;
        SavedGameMode = GameManager.GameMode.Normal;
        LastEvmevanCrabOfferDate = new DateTime(1970,1,1,0,0,0,DateTimeKind.Utc);
        PendingGiftData = new List<GiftData>();
        QueenDiggingRewardCollectedDate = DateTime.Now;
        currentLevelMonsterGold = 0;
        NotAbyssCount = 0;
        startGameProgress = 1;
        EventFaction = String.Empty;

        SaveGameSystem.Instance.RegisterSaveGameData("Player", this);
    }

    /// <summary>
    /// The next Instance access constructs a fresh object with constructor defaults.
    /// </summary>
    public static void DestroyInstance()
    {
        instance = null;
    }

    /// <summary>
    /// A negative amount subtracts, and the result is rounded but not floored at zero. Only
    /// positive amounts add to the AccumulatedGold statistic. DisplayedGold is left alone, so
    /// callers move it with AddDisplayedGold or SyncDisplayedGold.
    /// </summary>
    public void AddGold(BigNumber amount)
    {
        Gold = BigNumber.Round((BigNumber)Gold + amount);
        if (amount > BigNumber.ZERO)
        {
            MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedGold, amount.ToDouble());
        }

        if (OnGoldUpdated != null)
        {
            OnGoldUpdated();
        }
    }

    /// <summary>
    /// Replaces the gold outright, with no statistic update.
    /// </summary>
    public void SetGold(BigNumber amount)
    {
        Gold = BigNumber.Round(amount);
        if (OnGoldUpdated != null)
        {
            OnGoldUpdated();
        }
    }

    /// <summary>
    /// Moves only the shown value, for example to animate towards Gold. Real gold is untouched.
    /// </summary>
    public void AddDisplayedGold(BigNumber amount)
    {
        DisplayedGold = BigNumber.Round(DisplayedGold + amount);

        if (OnDisplayedGoldUpdated != null)
        {
            OnDisplayedGoldUpdated();
        }
    }

    /// <summary>
    /// Snaps the shown gold to the real gold, dropping any pending difference.
    /// </summary>
    public void SyncDisplayedGold()
    {
        DisplayedGold = Gold;
        if (OnDisplayedGoldUpdated != null)
        {
            OnDisplayedGoldUpdated();
        }
    }

    /// <summary>
    /// The checked addition turns an overflow into int.MaxValue, and a negative result is clamped
    /// to zero. For example, 10 gems plus -15 gives -5, which is stored as 0.
    /// </summary>
    public void AddGems(int amount)
    {
        int currentGems = Gems;
        int result;
        try
        {
            result = checked(currentGems + amount);
        }
        catch (OverflowException)
        {
            result = int.MaxValue;
        }

        currentGems = result;
        if (currentGems < 0)
        {
            currentGems = 0;
        }

        Gems = currentGems;
        // Every fifth call asks the obscured value to pick a new crypto key and restarts the
        // counter.
        gemSetCount += 1;
        if (gemSetCount >= 5)
        {
            Gems.RandomizeCryptoKey();
            gemSetCount = 0;
        }

        if (OnGemUpdated != null)
        {
            OnGemUpdated();
        }
    }

    /// <summary>
    /// Applies the same overflow and zero clamping as AddGems, but to the shown value only.
    /// </summary>
    public void AddDisplayedGems(int amount)
    {
        int result;
        try
        {
            result = checked(DisplayedGems + amount);
        }
        catch (OverflowException)
        {
            result = int.MaxValue;
        }

        DisplayedGems = result;
        if (DisplayedGems < 0)
        {
            DisplayedGems = 0;
        }

        if (OnDisplayedGemsUpdated != null)
        {
            OnDisplayedGemsUpdated();
        }
    }

    public void SyncDisplayedGems()
    {
        DisplayedGems = Gems;
        if (OnDisplayedGemsUpdated != null)
        {
            OnDisplayedGemsUpdated();
        }
    }

    /// <summary>
    /// The sum is rounded and floored at zero. For example, 3 relics plus -5 gives 0.
    /// </summary>
    public void AddRelics(BigNumber amount)
    {
        Relics = BigNumber.Max(0, BigNumber.Round((BigNumber)Relics + amount));
        relicSetCount += 1;
        if (relicSetCount >= 5)
        {
            relicSetCount = 0;
        }
        if (OnRelicsUpdated != null)
        {
            OnRelicsUpdated();
        }
    }

    /// <summary>
    /// Applies the same zero floor as AddRelics, but to the shown value only.
    /// </summary>
    public void AddDisplayedRelics(BigNumber amount)
    {
        DisplayedRelics = BigNumber.Max(0, BigNumber.Round(DisplayedRelics + amount));
        if (OnDisplayedRelicsUpdated != null)
        {
            OnDisplayedRelicsUpdated();
        }
    }

    public void SyncDisplayedRelics()
    {
        DisplayedRelics = Relics;
        if (OnDisplayedRelicsUpdated != null)
        {
            OnDisplayedRelicsUpdated();
        }
    }

    /// <summary>
    /// The previous progress and the previous record are read before UpdateHighestDistanceReached
    /// overwrites the record, because the analytics below need both. OnProgressIncrease fires on
    /// every call.
    /// </summary>
    public void IncreaseProgress(int progress = 1)
    {
        int prevProgress = (int)Progress;

        Progress += progress;

        int currentProgress = (int)Progress;

        int prevDdistanceReached = HighestDistanceReached;

        bool isDistanceReached = UpdateHighestDistanceReached(currentProgress);

        if (OnProgressIncrease != null)
        {
            OnProgressIncrease(progress);
        }

        // The first step away from progress 1 that also sets a new record reports a fixed
        // completion event.
        if (prevProgress == 1 && isDistanceReached)
        {
            GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, "0000001m");
        }

        // This counts the blocks of ten crossed (1–10, 11–20, and so on). For example, 9 to 12
        // gives 1 - 0 = 1, so OnProgressUpdated fires. 12 to 15 gives 1 - 1 = 0, so it does not.
        int num = (currentProgress - 1) / 10 - (prevProgress - 1) / 10;
        if (num > 0)
        {
            if (OnProgressUpdated != null)
            {
                OnProgressUpdated();
            }

            if (isDistanceReached)
            {
                // One completion event is reported per ten-boundary beyond the previous record.
                // For example, a record of 25 and a current progress of 47 give num2 = 4 - 2 = 2
                // and num3 = 20. The events are "0000030m" and "0000040m".
                int num2 = (currentProgress - 1) / 10 - (prevDdistanceReached - 1) / 10;
                int num3 = (prevDdistanceReached - 1) / 10 * 10;
                for (int i = 0; i < num2; i++)
                {
                    string currentReportedProgressLevel = (num3 + (i + 1) * 10).ToString("D7") + "m";
                    GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, currentReportedProgressLevel);
                }
            }
        }

        // Progress changed, so the next GetCurrentLevelMonsterGold call recomputes the value.
        currentLevelMonsterGold = 0;
    }

    /// <summary>
    /// Raises OnProgressUpdated without changing progress.
    /// </summary>
    public void ExternalCallProgressUpdate()
    {
        if (OnProgressUpdated != null)
        {
            OnProgressUpdated();
        }
    }

    /// <summary>
    /// Stamps the prestige with server time, counts it in statistics and raises OnPrestige before
    /// the analytics run. Levels 1 to 50 are reported as two digits, level 51 is reported once as
    /// "50+", and later levels are not reported.
    /// </summary>
    public void IncreasePrestigeCount()
    {
        PrestigeCount += 1;
        LastPrestigeDate = MonoSingleton<TimeManager>.Instance.ServerUtcTime;
        MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedPrestiges, 1);

        if (OnPrestige != null)
        {
            OnPrestige();
        }

        // Report prestige level & report first prestige progress range
        if (PrestigeCount <= 50)
        {
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Prestige:Level:" + PrestigeCount.ToString("D2"));
        }
        else if (PrestigeCount == 51)
        {
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Prestige:Level:50+");
        }

        if (PrestigeCount == 1)
        {
            int progress = (int)Progress;
            // Buckets the first prestige's progress into hundreds. For example, 250 gives a max of
            // 300 and a min of 201, so the label is "201-300m". A progress of 2000 gives a max of
            // 2100, so the label is ">2000m".
            int prestigeMaxProgress = ((progress / 100) + 1) * 100;
            int prestigeMinProgress = prestigeMaxProgress - 99;

            string progressRange;
            if (prestigeMaxProgress > 2000)
            {
                progressRange = ">2000m";
            }
            else
            {
                progressRange = string.Format("{0:000}-{1:000}m", prestigeMinProgress, prestigeMaxProgress);
            }

            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Prestige:FirstTimeProgress:" + progressRange);
        }
    }

    public void ResetDailyDungeonConsecutiveDays()
    {
        DailyDungeonConsecutiveDays = 0;
    }

    /// <summary>
    /// Works by the device's local calendar day. The count goes back to zero when the previous
    /// watch was on another day, and then this watch is added and reported.
    /// </summary>
    public void RecordGoldBoostAdWatched()
    {
        var prevWatchDate = GoldBoostAdPreviousWatchTime.Date;
        if (prevWatchDate.CompareTo(DateTime.Now.Date) != 0)
        {
            GoldBoostAdWatchCount = 0;
        }

        GoldBoostAdPreviousWatchTime = DateTime.Now;
        GoldBoostAdWatchCount++;

        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Ads:GoldBoost:WatchCountPerDay:" + GoldBoostAdWatchCount.ToString());
    }

    public void RecordQueenDiggingRewardCollected()
    {
    }

    public void CheckSendQueenDiggingRewardCollectedAnalytics()
    {
    }

    public void SetEvmevanCrabOfferDate(DateTime offerDate)
    {
        LastEvmevanCrabOfferDate = offerDate;
    }

    /// <summary>
    /// The 1970 date makes EvmevanCrabOfferDateRequiresSetting true and satisfies the 24-day branch
    /// of IsEvmevanCrabOfferAvailable.
    /// </summary>
    public void ResetEvmevanCrabOfferDate()
    {
        SetEvmevanCrabOfferDate(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
    }

    /// <summary>
    /// Setting the same name again does not raise OnNameChanged.
    /// </summary>
    public void ChangeName(string name)
    {
        if (Name == name)
        {
            return;
        }

        Name = name;

        if (OnNameChanged != null)
        {
            OnNameChanged();
        }
    }

    /// <summary>
    /// Any attempt marks the player as a cheater. Keys are stored once each, so repeats do not grow
    /// the list.
    /// </summary>
    public void AddCheatAttempt(string cheatAttemptKey)
    {
        IsCheater = true;
        if (!CheatAttempts.Contains(cheatAttemptKey))
        {
            CheatAttempts.Add(cheatAttemptKey);
        }
    }

    /// <summary>
    /// Returns a copy, so a caller can loop over it while passing entries to RemoveCheatAttempts.
    /// </summary>
    public List<string> GetCheatAttempts()
    {
        return new List<string>(CheatAttempts);
    }

    /// <summary>
    /// Removes the listed keys that are present. IsCheater stays set.
    /// </summary>
    public void RemoveCheatAttempts(List<string> cheatAttemptsToRemove)
    {
        for(int i = 0; i < cheatAttemptsToRemove.Count; i++)
        {
            if (CheatAttempts.Contains(cheatAttemptsToRemove[i]))
            {
                CheatAttempts.Remove(cheatAttemptsToRemove[i]);
            }
        }
    }

    public void AddPendingGiftData(GiftData userGiftData)
    {
        PendingGiftData.Add(userGiftData);
    }

    public void ClearPendingGiftData()
    {
        PendingGiftData.Clear();
    }

    /// <summary>
    /// Zero counts as not computed, so a level whose formula yields zero is recomputed on every
    /// call.
    /// </summary>
    public BigNumber GetCurrentLevelMonsterGold()
    {
        if (currentLevelMonsterGold == 0)
        {
            RecalculateCurrentLevelMonsterGold();
        }

        return currentLevelMonsterGold;
    }

    /// <summary>
    /// Uses the level derived from the current Progress and normal monster gold.
    /// </summary>
    public void RecalculateCurrentLevelMonsterGold()
    {
        currentLevelMonsterGold = FormulaCalculations.CalculateMonsterGold(FormulaCalculations.GetLevelFromProgress(Progress), Monster.Type.Normal);
    }

    /// <summary>
    /// The summed start-progress stat is read as thousandths of the current progress and rounded up
    /// to a multiple of ten. For example, a sum of 250 gives 0.25, and 0.25 × 437 = 109.25 rounds
    /// up to 110. A sum of zero or less gives 0.
    /// </summary>
    public int GetPrestigeStartProgress()
    {
        int extraProgress = 0;
        float commonMonsterLeapValue = (MonoSingleton<GlobalStatSystem>.Instance.PrestigeStartProgress + FormulaSettings.Instance.gameVars.prestigeExtraStartProgress) / 1000.0f;
        if (commonMonsterLeapValue > 0)
        {
            extraProgress = Mathf.CeilToInt(commonMonsterLeapValue * Progress / 10.0f) * 10;
        }
        return extraProgress;
    }

    /// <summary>
    /// TournamentLeap is read as a percentage of the current progress, rounded up to a multiple of
    /// ten. For example, 20 × 437 / 100 = 87.4 rounds up to 90.
    /// </summary>
    public int GetTournamentStartProgress()
    {
        int extraProgress = 0;
        if (MonoSingleton<GlobalStatSystem>.Instance.TournamentLeap > 0)
        {
            extraProgress = Mathf.CeilToInt((MonoSingleton<GlobalStatSystem>.Instance.TournamentLeap / 100.0f)* Progress / 10.0f) * 10;
        }
        return extraProgress;
    }

    public void SetLastGiftCheckDate(DateTime lastGiftCheckDate)
    {
        // We are only interested if the server is pointing to a newer date
        if (lastGiftCheckDate.CompareTo(LastGiftCheckDate) > 0)
        {
            LastGiftCheckDate = lastGiftCheckDate;
        }
    }

    /// <summary>
    /// Adds to the obscured counter with no bounds check. A negative count subtracts.
    /// </summary>
    public void AddBurrowCrabCount(int count)
    {
        burrowCrabCount += count;
    }

    /// <summary>
    /// Returns true only for a new record, and also writes the record to the all-time statistic. A
    /// record inside one of the listed ranges, such as 300, 600 or 2050, repopulates the value pack
    /// list. This happens again for each further record within that range.
    /// </summary>
    public bool UpdateHighestDistanceReached(int progress)
    {
        if (progress > HighestDistanceReached)
        {
            _highestDistanceReached = progress;

            MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.HighestDistanceReached, progress);

            if ((_highestDistanceReached >= 250 && _highestDistanceReached < 451) ||
               (_highestDistanceReached >= 550 && _highestDistanceReached < 651) ||
               (_highestDistanceReached >= 2000 && _highestDistanceReached < 2101) ||
               (_highestDistanceReached >= 7000 && _highestDistanceReached < 7101) ||
               (_highestDistanceReached >= 12000 && _highestDistanceReached < 12101))
                MonoSingleton<PromotionManager>.Instance.PopulateValuePackList();

            return true;
        }

        return false;
    }

    /// <summary>
    /// Asks the server first. Only on SUCCESS does the callback store the faction, open the faction
    /// reward, refresh the shop and event button, and save. On FAILED it re-fetches the faction
    /// data from the server. Other results change nothing.
    /// </summary>
    public void SetEventFaction(string factionName)
    {
        MonoSingleton<EventsManager>.Instance.InitializeFaction(factionName, (result) =>
        {
            if (result == EventsManager.ServerResult.SUCCESS)
            {
                EventFaction = factionName;
                hasClaimedFactionReward = false;
                MonoSingleton<UIManager>.Instance.uiShop.GetComponent<ShopMenuList>().UpdateFactionEvent();
                MonoSingleton<UIManager>.Instance.butterflyEventButton.GetComponent<ButterflyEventButton>().UpdateIcon();
                MonoSingleton<GameManager>.Instance.SaveGame(true);
            }
            else if(result == EventsManager.ServerResult.FAILED)
            {
                //reset faction, if error might have been internal
                MonoSingleton<EventsManager>.Instance.GetFactionPlayerData();
            }
        });
    }

    /// <summary>
    /// Applies the same local changes as a successful SetEventFaction, without a server request.
    /// </summary>
    public void SetEventFactionInternal(string factionName)
    {
        EventFaction = factionName;
        hasClaimedFactionReward = false;
        MonoSingleton<UIManager>.Instance.uiShop.GetComponent<ShopMenuList>().UpdateFactionEvent();
        MonoSingleton<UIManager>.Instance.butterflyEventButton.GetComponent<ButterflyEventButton>().UpdateIcon();
        MonoSingleton<GameManager>.Instance.SaveGame(true);
    }

    /// <summary>
    /// LastLoginDate moves to server time only once offline gold has been checked, so saves made
    /// before that keep the loaded login time.
    /// </summary>
    public string GetSaveGameData()
    {
        if(IsOfflineGoldChecked)
        {
            LastLoginDate = MonoSingleton<TimeManager>.Instance.ServerUtcTime;
        }

        PlayerSystemSaveData playerSaveData = new PlayerSystemSaveData();

        playerSaveData.Name = Name;
        playerSaveData.Cheat = IsCheater;
        // Gold and offline gold are stored as plain BigNumber values. The other obscured fields
        // convert implicitly.
        playerSaveData.Gold = new BigNumber(Gold);
        playerSaveData.Gem = Gems;
        playerSaveData.Relics = Relics;
        playerSaveData.Progress = Progress;
        playerSaveData.Prestige = PrestigeCount;
        playerSaveData.LastLogin = LastLoginDate;
        playerSaveData.OfflineGold = new BigNumber(UncollectedOfflineGold);
        playerSaveData.LastDailyDgn = LastDailyDungeonDate;
        playerSaveData.DailyDgnDays = DailyDungeonConsecutiveDays;
        playerSaveData.LastPrestige = LastPrestigeDate;
        playerSaveData.AreaIndex = SavedAreaSettingIndex;
        playerSaveData.GameMode = SavedGameMode;
        playerSaveData.DailyDgnReward = UncollectedDailyDungeonReward;
        playerSaveData.BoostLastWatch = GoldBoostAdPreviousWatchTime;
        playerSaveData.BoostCount = GoldBoostAdWatchCount;
        playerSaveData.NotAbyssCount = NotAbyssCount;
        playerSaveData.notificationGoldenRay = NotificationGoldenRay;
        playerSaveData.EventFaction = EventFaction;
        playerSaveData.ClaimedFactionReward = hasClaimedFactionReward;
        playerSaveData.EvmevanCrabOffer = LastEvmevanCrabOfferDate;
        playerSaveData.CloudId = cloudSaveId;

        // An unlocked crab slot sets IsPayingUser to true before it is written. Nothing here sets
        // it back to false.
        if (!SpecialCreatureSystem.Instance.GetCreatureSlotByCreatureType(SpecialCreatureSystem.CreatureType.EvmevanCrab).IsLocked)
        {
            IsPayingUser = true;
        }
        playerSaveData.Paying = IsPayingUser;
        // The cheat attempts list is passed on as is, while pending gifts go in as a new list.
        playerSaveData.CheatAttempts = CheatAttempts;
        playerSaveData.PendingGift = new List<GiftData>(PendingGiftData);
        playerSaveData.GiftCheckDate = LastGiftCheckDate;

        playerSaveData.BurrowCrabCount = burrowCrabCount;

        playerSaveData.PlayerLostCoopFragments = isPlayerLostCoopFragments;
        playerSaveData.PlayerGotCompensation = hasPlayerReceivedCompensation;

        // Stamps the save with server time.
        playerSaveData.Timestamp = MonoSingleton<TimeManager>.Instance.ServerUtcTime;

        return JsonConvert.SerializeObject(playerSaveData);
    }

    /// <summary>
    /// Copies the parsed values into the fields and then applies version migrations. The cheat flag
    /// from saves before version 3 is dropped, and loading only ever turns IsCheater on.
    /// </summary>
    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        PlayerSystemSaveData playerSaveData = ParseSaveData(versionNumber, dataString);

        if (playerSaveData.Cheat && versionNumber < 3)
        {
            playerSaveData.Cheat = false;
        }

        Name = playerSaveData.Name;
        Gold = new ObscuredBigNumber(playerSaveData.Gold);
        Gems = playerSaveData.Gem;
        Relics = new ObscuredBigNumber(playerSaveData.Relics);
        Progress = playerSaveData.Progress;
        PrestigeCount = playerSaveData.Prestige;
        LastLoginDate = playerSaveData.LastLogin;
        UncollectedOfflineGold = new ObscuredBigNumber(playerSaveData.OfflineGold);
        LastDailyDungeonDate = playerSaveData.LastDailyDgn;
        DailyDungeonConsecutiveDays = playerSaveData.DailyDgnDays;
        LastPrestigeDate = playerSaveData.LastPrestige;
        SavedAreaSettingIndex = playerSaveData.AreaIndex;
        SavedGameMode = playerSaveData.GameMode;
        UncollectedDailyDungeonReward = playerSaveData.DailyDgnReward;
        isPlayerLostCoopFragments = playerSaveData.PlayerLostCoopFragments;
        hasPlayerReceivedCompensation = playerSaveData.PlayerGotCompensation;
        NotAbyssCount = playerSaveData.NotAbyssCount;
        NotificationGoldenRay = playerSaveData.notificationGoldenRay;
        EventFaction = playerSaveData.EventFaction;
        hasClaimedFactionReward = playerSaveData.ClaimedFactionReward;

        if (playerSaveData.Cheat)
        {
            IsCheater = true;
        }

        GoldBoostAdPreviousWatchTime = playerSaveData.BoostLastWatch;
        GoldBoostAdWatchCount = playerSaveData.BoostCount;

        // The session's starting progress becomes the loaded progress, which is what
        // StartGameAfterOneBossProgress measures from.
        startGameProgress = Progress;

        LastEvmevanCrabOfferDate = playerSaveData.EvmevanCrabOffer;

        //Event Offer Must Be Reset If It's Beta Save
        if (versionNumber < 13 && MonoSingleton<GameVersion>.Instance.GetSaveVersionNumber() == 13)
            LastEvmevanCrabOfferDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        // Applies the same reset for saves from before version 16 when the current save version is
        // 16.
        if (versionNumber < 16 && MonoSingleton<GameVersion>.Instance.GetSaveVersionNumber() == 16)
            LastEvmevanCrabOfferDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        // Writes the field directly, bypassing the setter's overwrite guard.
        cloudSaveId = playerSaveData.CloudId;

        IsPayingUser = playerSaveData.Paying;

        // A missing list in the save leaves the current list in place.
        if (playerSaveData.CheatAttempts != null)
        {
            CheatAttempts = playerSaveData.CheatAttempts;
        }

        // Saves before version 22 keep their cheat attempts only when the player is flagged as a
        // cheater.
        if (versionNumber < 22 && (IsCheater == false))
        {
            CheatAttempts.Clear();
        }

        if (playerSaveData.PendingGift != null)
        {
            PendingGiftData = new List<GiftData>(playerSaveData.PendingGift);
        }

        LastGiftCheckDate = playerSaveData.GiftCheckDate;

        // Saves before version 14 shift the daily dungeon date by the device's current UTC offset.
        // For example, UTC+2 adds two hours.
        if (versionNumber < 14)
        {
            TimeSpan currentOffset = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);

            LastDailyDungeonDate = LastDailyDungeonDate.Add(currentOffset);
        }

        // Only version 33 saves mark the player as having lost coop fragments.
        if (versionNumber == 33)
        {
            isPlayerLostCoopFragments = true;
        }

        //if player has already claimed the coop tourney rewards mark faction as claimed
        if (versionNumber <= 58)
        {
            // Every save up to version 58 ends up with the faction reward marked as claimed.
            hasClaimedFactionReward = true;
        }

        burrowCrabCount = playerSaveData.BurrowCrabCount;

        // The check flag is cleared so that the next save keeps the loaded login time until
        // offline gold is checked again. The displayed values are then synced to the loaded real
        // values.
        IsOfflineGoldChecked = false;
        SyncDisplayedGold();
        SyncDisplayedGems();
        SyncDisplayedRelics();
    }

    /// <summary>
    /// Picks a JSON shape by version: below 10 uses the v09 class, 10 to 51 uses the v3_2_3 class,
    /// and 52 or later uses the current class. The older shapes are converted through ParseFrom.
    /// </summary>
    public static PlayerSystemSaveData ParseSaveData(int versionNumber, string dataString)
    {
        PlayerSystemSaveData saveData;

        if (versionNumber >= 10)
        {
            if (versionNumber < 52)
            {
                PlayerSystemSaveData_v3_2_3 oldSaveData = JsonConvert.DeserializeObject<PlayerSystemSaveData_v3_2_3>(dataString);
                saveData = new PlayerSystemSaveData();
                saveData.ParseFrom(oldSaveData);
            }
            else
            {
                saveData = JsonConvert.DeserializeObject<PlayerSystemSaveData>(dataString);
            }
        }
        else
        {
            PlayerSystemSaveData_v09 saveData_v09 = JsonConvert.DeserializeObject<PlayerSystemSaveData_v09>(dataString);
            saveData = new PlayerSystemSaveData();
            saveData.ParseFrom(saveData_v09);
        }

        return saveData;
    }

    /// <summary>
    /// Resets progress and gold only. Gems, relics and the prestige count are untouched. The start
    /// and tournament leaps add together. For example, 110 + 90 = 200 gives a Progress of 201 and
    /// gold equal to monster gold at that level times the prestige multiplier, which replaces
    /// rather than adds to the old gold. This path raises no progress events and does not update
    /// the distance record.
    /// </summary>
    public void PrestigeReset(bool applyStartDistance = true, bool applyTournamentDistance = false)
    {
        int progressExtraDistance = 0;
        if (applyStartDistance)
        {
            progressExtraDistance += GetPrestigeStartProgress();
        }

        if (applyTournamentDistance)
        {
            progressExtraDistance += GetTournamentStartProgress();
        }

        if (progressExtraDistance > 0)
        {
            Progress = 1 + progressExtraDistance;
            BigNumber goldBonus = FormulaCalculations.CalculateMonsterGold(FormulaCalculations.GetLevelFromProgress(progressExtraDistance), Monster.Type.Normal) * FormulaSettings.Instance.monsterGoldVars.prestigeMultiplier;
            Gold = goldBonus;
        }
        else
        {
            Progress = 1;
            Gold = ObscuredBigNumber.ZERO;
        }
        // Zero makes StartGameAfterOneBossProgress measure from the very start of the new run.
        startGameProgress = 0;
        SyncDisplayedGold();
        UncollectedOfflineGold = ObscuredBigNumber.ZERO;
        currentLevelMonsterGold = 0;
    }
}
