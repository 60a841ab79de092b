/*
 * Tracks how often each creature evolution in each player creature slot has been reached, and
 * turns those counts into family-wide damage bonus stats, gild levels, statistics and analytics
 * events. Load must run first: it walks every slot's evolution tree and fills dictionaries that
 * share one EvolutionCreatureInfo object per creature, so a change made through any lookup shows
 * in all of them. RecordEvolution, save loading and prestige all end by rebuilding the bonus stats
 * from those counts. Save data is JSON keyed by creature key without its prefix.
 */
using System.Collections.Generic;
using Evmevan;
using GameAnalyticsSDK;
using Newtonsoft.Json;

public class EvolutionManager : MonoSingleton<EvolutionManager>, ISaveGameDataHandler
{
    /// <summary>
    /// One dictionary per creature slot, holding only the evolution choices of that slot's tree and
    /// not its base creature.
    /// </summary>
    private Dictionary<string, EvolutionCreatureInfo>[] evolutionCounterList;
    /// <summary>
    /// Every known creature key, including each slot's base creature, mapped to the same info
    /// objects used in evolutionCounterList.
    /// </summary>
    private Dictionary<string, EvolutionCreatureInfo> evolutionList = new Dictionary<string, EvolutionCreatureInfo>();
    /// <summary>
    /// Evolution choice data by creature key; base creatures are not included.
    /// </summary>
    private Dictionary<string, EvolutionData> evolutionDataList = new Dictionary<string, EvolutionData>();

    /// <summary>
    /// Indexed by slot index in ReapplyStats, so slot order must match krill, crab, lobster and
    /// there can be at most three slots.
    /// </summary>
    private static Stat.Type[] evolutionBonusStats = new Stat.Type[]
    {
        Stat.Type.AllKrillEvolutionBonusDamageIncrease,
        Stat.Type.AllCrabEvolutionBonusDamageIncrease,
        Stat.Type.AllLobsterEvolutionBonusDamageIncrease,
    };

    /// <summary>
    /// Stats currently added to GlobalStatSystem by this manager, kept so RemoveStats can take the
    /// same instances back out.
    /// </summary>
    private List<Stat> appliedStats = new List<Stat>();
    /// <summary>
    /// Every evolution choice across all slots; gild picks are drawn from here.
    /// </summary>
    private List<EvolutionCreatureInfo> evolutionsForGild = new List<EvolutionCreatureInfo>();
	private const string KEY_PREFIX = "playercreature_";

    /// <summary>
    /// Base creatures start with a count of 1 but are kept out of the per-slot counters, so they
    /// never add to a slot's evolution count. Dictionary.Add throws if two creatures share a key.
    /// </summary>
    public void Load()
    {
        evolutionCounterList = new Dictionary<string, EvolutionCreatureInfo>[PlayerCreatureSystem.Instance.CreatureSlots.Length];
        for (int i = 0; i < PlayerCreatureSystem.Instance.CreatureSlots.Length; i++)
        {
            PlayerCreatureSlot playerCreatureSlot = (PlayerCreatureSlot)PlayerCreatureSystem.Instance.CreatureSlots[i];
            Dictionary<string, EvolutionCreatureInfo> evolutionCounter = new Dictionary<string, EvolutionCreatureInfo>();
            EvolutionCreatureInfo baseCreatureInfo = new EvolutionCreatureInfo() { creatureData = playerCreatureSlot.BaseSetting.creatureData, slotIndex = i, evolutionCount = 1 };
            evolutionList.Add(playerCreatureSlot.BaseSetting.creatureData.shortKey, baseCreatureInfo);
            InitEvolutionCounterRecursive(ref evolutionCounter, ((PlayerCreatureSlotBaseSetting)playerCreatureSlot.BaseSetting).evolutions, i);
            evolutionCounterList[i] = evolutionCounter;
        }

        SaveGameSystem.Instance.RegisterSaveGameData("Evolution", this);
    }

    /// <summary>
    /// Depth-first walk: every choice in every tier is registered, then each branch is walked with
    /// the same slot index and the same counter dictionary.
    /// </summary>
    private void InitEvolutionCounterRecursive(ref Dictionary<string, EvolutionCreatureInfo> evolutionCounter, EvolutionSettings evolutionSettings, int slotIndex)
    {
        for (int i = 0; i < evolutionSettings.tiers.Length; i++)
        {
            for (int j = 0; j < evolutionSettings.tiers[i].evolutionChoices.Length; j++)
            {
                EvolutionCreatureInfo creatureInfo = new EvolutionCreatureInfo { creatureData = evolutionSettings.tiers[i].evolutionChoices[j].creatureData, slotIndex = slotIndex };
                evolutionCounter.Add(evolutionSettings.tiers[i].evolutionChoices[j].creatureData.shortKey, creatureInfo);
                evolutionList.Add(evolutionSettings.tiers[i].evolutionChoices[j].creatureData.shortKey, creatureInfo);
                evolutionDataList.Add(evolutionSettings.tiers[i].evolutionChoices[j].creatureData.shortKey, evolutionSettings.tiers[i].evolutionChoices[j]);
                evolutionsForGild.Add(creatureInfo);
            }
        }

        for (int i = 0; i < evolutionSettings.branches.Length; i++)
        {
            InitEvolutionCounterRecursive(ref evolutionCounter, evolutionSettings.branches[i], slotIndex);
        }
    }

    public EvolutionData GetEvolutionData(string key)
    {
        if (evolutionDataList.ContainsKey(key))
        {
            return evolutionDataList[key];
        }

        return null;
    }

    /// <summary>
    /// The count is raised and stats rebuilt before the new-evolution flag is set, so a first
    /// evolution (0 to 1) is both counted in the bonus and flagged as new. A key not in the slot's
    /// counter still produces statistics and analytics.
    /// </summary>
    public void RecordEvolution(int slotIndex, EvolutionData evolutionData)
    {
        Dictionary<string, EvolutionCreatureInfo> evolutionCounter = evolutionCounterList[slotIndex];

        if (evolutionCounter.ContainsKey(evolutionData.creatureData.shortKey))
        {
            evolutionCounter[evolutionData.creatureData.shortKey].evolutionCount += 1;

            ReapplyStats();

            if (evolutionCounter[evolutionData.creatureData.shortKey].evolutionCount == 1)
            {
                evolutionCounter[evolutionData.creatureData.shortKey].isNewEvolution = true;
            }
        }

        int currentTier = (PlayerCreatureSystem.Instance.CreatureSlots[slotIndex] as PlayerCreatureSlot).CurrentTier;
        bool updatedStats = false;
        string analyticsTier = string.Empty;
        switch (PlayerCreatureSystem.Instance.CreatureSlots[slotIndex].CreatureFamily)
        {
            case Creature.Family.Krill:
                MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.HighestAmethystEvolutions, GetSlotEvolutionCount(slotIndex));
                updatedStats = MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.HighestAmethystEvolutionTier, currentTier);
                // Tier is padded to two digits, so tier 3 becomes "AmethystT03".
                analyticsTier = "Evolutions:HighestTier:AmethystT" + currentTier.ToString("D2");
                break;
            case Creature.Family.Crab:
                MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.HighestEmeraldEvolutions, GetSlotEvolutionCount(slotIndex));
                updatedStats = MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.HighestEmeraldEvolutionTier, currentTier);
                analyticsTier = "Evolutions:HighestTier:EmeraldT" + currentTier.ToString("D2");
                break;
            case Creature.Family.Lobster:
                MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.HighestGarnetEvolutions, GetSlotEvolutionCount(slotIndex));
                updatedStats = MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.HighestGarnetEvolutionTier, currentTier);
                analyticsTier = "Evolutions:HighestTier:GarnetT" + currentTier.ToString("D2");
                break;
        }

        // The tier event is sent only when UpdateStatistic reports the tier statistic changed; the
        // choice event below is sent on every call.
        if (updatedStats)
        {
            GameAnalytics.NewDesignEvent(analyticsTier);
        }

        GameAnalytics.NewDesignEvent("Evolutions:Choice:" + evolutionData.analyticsName);
    }

    /// <summary>
    /// Returns the next even number above currentCount: 3 gives (1 + 1) * 2 = 4, 4 gives 6, 0 gives
    /// 2.
    /// </summary>
    public int GetNextCount(int currentCount)
    {
        return (currentCount / 2 + 1) * 2;
    }

    /// <summary>
    /// Counts distinct evolutions reached at least once in the slot, not the sum of their counts.
    /// </summary>
    public int GetSlotEvolutionCount(int slotIndex)
    {
        Dictionary<string, EvolutionCreatureInfo> evolutionCounter = evolutionCounterList[slotIndex];

        int evolutionCount = 0;

        foreach (KeyValuePair<string, EvolutionCreatureInfo> keyValuePair in evolutionCounter)
        {
            if (keyValuePair.Value.evolutionCount > 0)
            {
                evolutionCount++;
            }
        }

        return evolutionCount;
    }

    /// <summary>
    /// The number of evolution choices in the slot's tree, reached or not.
    /// </summary>
    public int GetSlotTotalEvolutionCount(int slotIndex)
    {
        return evolutionCounterList[slotIndex].Count;
    }

    /// <summary>
    /// The key must be one registered in Load, because the looked-up info is used without a null
    /// check. A base creature key resolves to its slot but is missing from that slot's counter, so
    /// it yields 1.
    /// </summary>
    public int GetEvolutionCount(string shortKey)
    {
        int slotIndex = GetEvolutionCreatureInfo(shortKey).slotIndex;

        return GetEvolutionCount(slotIndex, shortKey);
    }

    /// <summary>
    /// An out-of-range slot or a key outside the slot's tree returns 1, as for a base creature.
    /// </summary>
    public int GetEvolutionCount(int slotIndex, string shortKey)
    {
        if (!evolutionCounterList.HasIndex(slotIndex))
        {
            return 1;
        }

        if (!evolutionCounterList[slotIndex].ContainsKey(shortKey))
        {
            return 1;
        }

        return evolutionCounterList[slotIndex][shortKey].evolutionCount;
    }

    public EvolutionCreatureInfo GetEvolutionCreatureInfo(string shortKey)
    {
        if (evolutionList.ContainsKey(shortKey))
        {
            return evolutionList[shortKey];
        }

        return null;
    }

    /// <summary>
    /// Five times the triangular number of count / 2: count 5 gives n = 2, 2 * 3 / 2 = 3, amount
    /// 15; count 6 gives n = 3, amount 30; counts 0 and 1 give 0. The product of consecutive
    /// integers is even, so the halving is exact.
    /// </summary>
    public int GetStatAmount(int count)
    {
        return (count / 2 * ((count / 2) + 1) / 2) * 5;
    }

    /// <summary>
    /// Removes the previous bonuses first so that repeated calls do not stack; a slot gets a stat
    /// only once it has reached at least one evolution.
    /// </summary>
    public void ReapplyStats()
    {
        RemoveStats();

        for (int i = 0; i < evolutionCounterList.Length; i++)
        {
            Stat stat = new Stat();
            stat.type = evolutionBonusStats[i];
            int evolutionCount = GetSlotEvolutionCount(i);
            if (evolutionCount > 0)
            {
                stat.amount = GetStatAmount(evolutionCount);
                MonoSingleton<GlobalStatSystem>.Instance.AddStat(stat);
                appliedStats.Add(stat);
            }
        }
    }

    public void RemoveStats()
    {
        foreach (var stat in appliedStats)
        {
            MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(stat);
        }

        appliedStats.Clear();
    }

    /// <summary>
    /// Drops the tracked list without calling RemoveStat, so only the stats added by the following
    /// ReapplyStats are tracked afterwards.
    /// </summary>
    public void PrestigeReset()
    {
        appliedStats.Clear();
        ReapplyStats();
    }

    /// <summary>
    /// Repeats random picks until one has a positive count, so the loop can only end when at least
    /// one evolution has been reached.
    /// </summary>
    public string GetRandomEvolutionForGild()
    {
        EvolutionCreatureInfo evolutionCreatureInfo;
        do
        {
            evolutionCreatureInfo = RandomEx.Choice(evolutionsForGild);
        } while (evolutionCreatureInfo.evolutionCount <= 0);

        return evolutionCreatureInfo.creatureData.shortKey;
    }

    /// <summary>
    /// Unknown keys are ignored. Only the added amount, not the new total, is passed on for gilded
    /// stats.
    /// </summary>
    public void AddEvolutionGildLevel(string key, int level)
    {
        if (evolutionList.ContainsKey(key))
        {
            evolutionList[key].gildLevel += level;

            PlayerCreatureSystem.Instance.CheckAndAddGildedStats(key, level);
        }
    }
    
	/// <summary>
	/// Each key has its first KEY_PREFIX.Length characters removed, so "playercreature_abc" is
	/// saved as "abc"; keys are assumed to begin with the prefix. Base creatures are saved too.
	/// </summary>
	public string GetSaveGameData()
    {
        var evolutionManagerSaveData = new EvolutionManagerSaveData();
        evolutionManagerSaveData.Evolutions = new Dictionary<string, EvolutionSaveData>();
        foreach (var evolution in evolutionList)
        {
            evolutionManagerSaveData.Evolutions.Add(evolution.Key.Remove(0, KEY_PREFIX.Length), new EvolutionSaveData() {Count = evolution.Value.evolutionCount, New = evolution.Value.isNewEvolution, GildLevel = evolution.Value.gildLevel});
        }

        return JsonConvert.SerializeObject(evolutionManagerSaveData);
    }

    /// <summary>
    /// The prefix is added back to each saved key, and keys no longer known are skipped. Values are
    /// written into the shared info objects, so the per-slot counters see them before ReapplyStats
    /// rebuilds the bonuses.
    /// </summary>
    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        var evolutionManagerSaveData = JsonConvert.DeserializeObject<EvolutionManagerSaveData>(dataString);
        foreach (var evolution in evolutionManagerSaveData.Evolutions)
        {
            if (evolutionList.ContainsKey(KEY_PREFIX + evolution.Key))
            {
                evolutionList[KEY_PREFIX + evolution.Key].evolutionCount = evolution.Value.Count;
                evolutionList[KEY_PREFIX + evolution.Key].isNewEvolution = evolution.Value.New;
                evolutionList[KEY_PREFIX + evolution.Key].gildLevel = evolution.Value.GildLevel;
            }
        }

        ReapplyStats();

        // Gilded stats are added once for each evolution a slot currently has selected, using that
        // evolution's restored gild level.
        for (int i = 0; i < PlayerCreatureSystem.Instance.CreatureSlots.Length; i++)
        {
			foreach (EvolutionData evolutionData in (PlayerCreatureSystem.Instance.CreatureSlots[i] as PlayerCreatureSlot).GetSelectedEvolutionData())
			{
				int gildLevel = MonoSingleton<EvolutionManager>.Instance.GetEvolutionCreatureInfo(evolutionData.creatureData.shortKey).gildLevel;
				PlayerCreatureSystem.Instance.AddGildedStats(gildLevel);
			}
		}
    }
}

/// <summary>
/// Per-creature record shared by all lookups in EvolutionManager; evolutionCount, isNewEvolution
/// and gildLevel are the values written to and read from the save.
/// </summary>
public class EvolutionCreatureInfo
{
    public CreatureData creatureData;
    public int slotIndex;
    public int evolutionCount;
    public bool isNewEvolution;
    public int gildLevel;

    public string CreatureName
    {
        get
        {
            // Builds "<shortKey>_name" and looks it up in the "PlayerCreatures" language category.
            string creatureKey = string.Format("{0}_{1}", creatureData.shortKey, $"name");
            return Language.Get(creatureKey, $"PlayerCreatures");
        }
    }
}
