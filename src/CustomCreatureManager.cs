/*
 * Keeps a catalogue of creature parts, indexed by short key and grouped by slot and by rarity, and
 * tracks each part's level, the stats those levels grant and the set bonus earned from owning
 * whole sets. init builds the catalogue and registers with the save system, LoadSaveGameData
 * restores levels and the equipped creature, and StartGame subscribes to stat changes and records
 * the set-bonus baseline. AcquireNewPart is the single path for gaining a level: it updates
 * counters, global stats, drop weights and set flags together. Pool methods build spawnable
 * objects for the player's creature, a shadow copy and co-op helpers, and a skin cache is stored
 * separately in ObscuredPrefs.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;



public class CustomCreatureManager : MonoSingleton<CustomCreatureManager>, ISaveGameDataHandler
{
    /// <summary>
    /// ObscuredPrefs key under which the skin cache list is stored as JSON by SaveCache and
    /// RenewCache and read by LoadCache.
    /// </summary>
    private const string CACHE_KEY = "CACHE_SKIN";

    /// <summary>
    /// Static, so every spawn path shares one counter; GetNextSpawnedCreaturePositionZ turns it
    /// into a depth value and wraps it at MAX_CREATURE_POSITION_COUNT.
    /// </summary>
    private static int creaturePositionCounter = 0;
   
    /// <summary>
    /// Fixed claw and leg offsets for each of the three gem families, matching the three creature
    /// prefabs below; every instance starts with the same constructor values.
    /// </summary>
    public class CustomCrabPoint
    {
        public Vector3 amethystClawsPosition;
        public Vector3 amethystLegsPosition;
        public Vector3 emeraldClawsPosition;
        public Vector3 emeraldLegsPosition;
        public Vector3 garnetClawsPosition;
        public Vector3 garnetLegsPosition;
        public CustomCrabPoint()
        {
            amethystClawsPosition = new Vector3(-26f, 32f, 0f);
            amethystLegsPosition = new Vector3(-20f, -2f, 0f);
            emeraldClawsPosition = new Vector3(-24f, 22f, 0f);
            emeraldLegsPosition = new Vector3(-10f, -25f, 0f);
            garnetClawsPosition = new Vector3(-32f, 16f, 0f);
            garnetLegsPosition = new Vector3(-24f, -16f, 0f);
        }

    }
    /// <summary>
    /// A single shared instance; GetCustomCrabPoint hands out this reference, so changes made
    /// through it are seen by every caller.
    /// </summary>
    private CustomCrabPoint customCrabPoint = new CustomCrabPoint();
    public CustomCrabPoint GetCustomCrabPoint
    {
        get { return customCrabPoint; }
    }

    /// <summary>
    /// Master index of part data keyed by part Key; the slot and rarity lists below hold the same
    /// objects, so a level change here shows in every list.
    /// </summary>
    private Dictionary<string, CustomCreaturePartData> partDataDict = new Dictionary<string, CustomCreaturePartData>();
    private List<CustomCreaturePartData> bodyPartsList = new List<CustomCreaturePartData>();
    private List<CustomCreaturePartData> clawLeftPartsList = new List<CustomCreaturePartData>();
    private List<CustomCreaturePartData> clawRightPartsList = new List<CustomCreaturePartData>();
    private List<CustomCreaturePartData> legsPartsList = new List<CustomCreaturePartData>();

    /// <summary>
    /// Negative step along z between spawned creatures, so each new creature sits slightly closer
    /// to the camera than the one before it.
    /// </summary>
    private const float CREATURE_POSITION_GAP = -0.0001f;
    private const int MAX_CREATURE_POSITION_COUNT = 10000;

    /// <summary>
    /// Rarity pools for GetRandomCustomCreaturePartSettings; each part appears in exactly one of
    /// them, chosen in init from its rarity.
    /// </summary>
    private List<CustomCreaturePartData> legendaryPartsList = new List<CustomCreaturePartData>();
    private List<CustomCreaturePartData> rarePartsList = new List<CustomCreaturePartData>();
    private List<CustomCreaturePartData> commonPartsList = new List<CustomCreaturePartData>();

    /// <summary>
    /// Per-rarity starting drop weights; ResetCustomCreaturePartWeights multiplies each by
    /// dropSetMultiplier to fill the current weights.
    /// </summary>
    public ObscuredInt commonStartWeight;
    public ObscuredInt rareStartWeight;
    public ObscuredInt legendaryStartWeight;
    public int dropSetMultiplier;

    public GameObject amethystCustomCreaturePrefab;
    public GameObject emeraldCustomCreaturePrefab;
    public GameObject garnetCustomCreaturePrefab;

    [SerializeField] private CustomCreaturePartSettings[] allCustomCreaturePartSettings;
    [SerializeField] private CustomCreaturePartSettings defaultBodyPartSettings;
    [SerializeField] private CustomCreaturePartSettings defaultLeftClawPartSettings;
    [SerializeField] private CustomCreaturePartSettings defaultRightClawPartSettings;
    [SerializeField] private CustomCreaturePartSettings defaultLegsPartSettings;

    /// <summary>
    /// Null until UnlockPlayerCustomCreature runs or a save containing a creature is loaded;
    /// EquipPart and the player pool both do nothing while it is null.
    /// </summary>
    private CustomCreatureData playerCustomCreatureData;

    /// <summary>
    /// Running totals kept in step by AcquireNewPart, then rebuilt from scratch in
    /// LoadSaveGameData.
    /// </summary>
    private int totalPartLevels;
    private int totalUniqueBodyPartsCollected;
    private int totalUniqueLegPartsCollected;
    private int totalUniqueLClawPartsCollected;
    private int totalUniqueRClawPartsCollected;

    private ObjectPool playerCustomCreaturePool;
    private CustomCreatureSlot playerCustomCreatureSlot;

    /// <summary>
    /// Cleared and refilled by CreateHelperCustomCreaturePool, one slot per co-op helper, in the
    /// same order as helpersAutoSpawnList.
    /// </summary>
    private List<CustomCreatureSlot> helpersCustomCreatureSlot = new List<CustomCreatureSlot>();    

    private ObjectPool shadowCustomCreaturePool;
    private CustomCreatureSlot shadowCustomCreatureSlot;
    [SerializeField] private GameObject shadowCreaturePrefabObject;

    /// <summary>
    /// Disabled as soon as it is wired up; it only runs after EnableAllAutoSpawns and only while it
    /// has a slot.
    /// </summary>
    [SerializeField] private AutoSpawnCreature shadowAutoSpawn;
    /// <summary>
    /// Grows as needed in CreateHelperCustomCreaturePool; entries are reused between matches rather
    /// than removed.
    /// </summary>
    [SerializeField] private List<AutoSpawnCreature> helpersAutoSpawnList = new List<AutoSpawnCreature>();

    /// <summary>
    /// Registry of creatures currently alive, filled through AddActiveCustomCreature and emptied by
    /// KillAllActiveCustomCreatures.
    /// </summary>
    private List<CustomCreature> activeCustomCreatures = new List<CustomCreature>();
    public CustomCreatureSetObject setData;

    /**
     * For Analytics - King Crab set collection
     */ 
    private Dictionary<string, CreatureSetData> creatureSetDataDict;
    /// <summary>
    /// Raised after the equipped parts change, by EquipPart and UnlockPlayerCustomCreature.
    /// </summary>
    public event System.Action PlayerCustomCreatureUpdated;
    public event System.Action OnNewPartsAcquired;
    public event System.Action OnNewSetAcquired;

    /// <summary>
    /// Loads the cache lazily on first read and always returns a dictionary. When no stored cache
    /// exists, isCacheLoaded stays false, so the next read tries to load again.
    /// </summary>
    public Dictionary<string, SkinCache> SkinCacheDict
    {
        get
        {
            if (!isCacheLoaded)
            {
                LoadCache();
                if (skinCacheDict == null)
                {
                    skinCacheDict = new Dictionary<string, SkinCache>();
                }
            }
            return skinCacheDict;
        }
    }

    /// <summary>
    /// Copies isNew and noOfSet onto an existing entry; keys not built from setData are ignored
    /// rather than added.
    /// </summary>
    public void UpdateCreatureSetDataDict(CreatureSetData data)
    {
        if (creatureSetDataDict.ContainsKey(data.shortKey))
        {
            creatureSetDataDict[data.shortKey].isNew = data.isNew;
            creatureSetDataDict[data.shortKey].noOfSet = data.noOfSet;
        }
    }

    public CustomCreatureData PlayerCustomCreatureData
    {
        get { return  playerCustomCreatureData; }
    }

    public CustomCreatureSlot PlayerCustomCreatureSlot
    {
        get { return playerCustomCreatureSlot; }
    }

    /// <summary>
    /// Not cached: every read runs CalculateSetBonus again, which also rewrites noOfSet on each set
    /// entry.
    /// </summary>
    public int CurrentBonusSetDmg
    {
        get
        {
            return CalculateSetBonus();
        }
    }

    /// <summary>
    /// Damage calculated without the flag passed for FinalDamage, refreshed by
    /// RecalculatePlayerCustomCreatureStats.
    /// </summary>
    public BigNumber PlayerCustomCreatureDamage { get; private set; }

    public CustomCreatureSlot ShadowCustomCreatureSlot
    {
        get { return shadowCustomCreatureSlot; }
    }

    public List<CustomCreature> ActiveCustomCreatures
    {
        get { return activeCustomCreatures; }
    }

    public int TotalPartLevels
    {
        get { return totalPartLevels; }
    }

    public int TotalUniqueBodyPartsCollected
    {
        get { return totalUniqueBodyPartsCollected; }
    }

    public int TotalUniqueLegPartsCollected
    {
        get { return totalUniqueLegPartsCollected; }
    }

    public int TotalUniqueLClawPartsCollected
    {
        get { return totalUniqueLClawPartsCollected; }
    }

    public int TotalUniqueRClawPartsCollected
    {
        get { return totalUniqueRClawPartsCollected; }
    }

    /// <summary>
    /// init sets this to true, but LoadSaveGameData later replaces it with the saved value.
    /// </summary>
    public bool HasUnlockedCustomCreature { get; private set; }

    public bool HasNewBodyParts { get; private set; }
    public bool HasNewLClawParts { get; private set; }
    public bool HasNewRClawParts { get; private set; }
    public bool HasNewLegParts { get; private set; }

    public int CurrentCommonWeight { get { return currentCommonWeight; } }
    public int CurrentRareWeight { get { return currentRareWeight; } }
    public int CurrentLegendaryWeight { get { return currentLegendaryWeight; } }

    /// <summary>
    /// True once every current weight is zero or below. With weights 0, 0 and 1 it is false until
    /// that last legendary drop lowers the legendary weight to 0.
    /// </summary>
    public bool IsDropSetEmpty { get { return (currentCommonWeight <= 0 && currentRareWeight <= 0 && !(currentLegendaryWeight > 0)); } }

    /// <summary>
    /// Live drop weights: AcquireNewPart lowers them by one per drop when asked,
    /// ResetCustomCreaturePartWeights refills them, and they are saved and loaded.
    /// </summary>
    private ObscuredInt currentCommonWeight, currentRareWeight, currentLegendaryWeight;

    /// <summary>
    /// Counts sets completed since the last ResetThisChestNewSetCount call; AcquireNewPart adds one
    /// each time the set bonus rises.
    /// </summary>
    public int ThisChestNewSetCount { get; private set; }

    private Dictionary<string, SkinCache> skinCacheDict = null;
    /// <summary>
    /// Persisted form of the skin cache; skinCacheDict indexes the same SkinCache objects by event
    /// code, so both must be changed together.
    /// </summary>
    private List<SkinCache> skinCacheList = null;
    private bool isCacheLoaded = false;
    /// <summary>
    /// Captures the leading "kc_" plus digits plus underscore of a part key, so AcquireNewPart can
    /// turn a part key such as kc_3_body into the set key kc_3_set.
    /// </summary>
    private Regex regex = new Regex(@"(kc_[0-9]+_).+");

    /// <summary>
    /// Builds the part catalogue from the serialized settings and prepares the player slot. Each
    /// settings entry must have a distinct Key, since Dictionary.Add throws on a duplicate.
    /// </summary>
    protected override void init()
    {
        base.init();

        for (int i = 0; i < allCustomCreaturePartSettings.Length; i++)
        {
            // Create part data object for each part setting.
            CustomCreaturePartData newPartData = new CustomCreaturePartData(allCustomCreaturePartSettings[i]);
            // Every part starts at level 0 (not owned); LoadSaveGameData and AcquireNewPart raise
            // it later.
            newPartData.Level = 0;
            partDataDict.Add(newPartData.Key, newPartData);

            // Add part data to a list depending on the part slot.
            switch (newPartData.PartSettings.slot)
            {
                case CustomCreaturePartSettings.Slot.Body:
                    bodyPartsList.Add(newPartData);
                    break;
                case CustomCreaturePartSettings.Slot.ClawLeft:
                    clawLeftPartsList.Add(newPartData);
                    break;
                case CustomCreaturePartSettings.Slot.ClawRight:
                    clawRightPartsList.Add(newPartData);
                    break;
                case CustomCreaturePartSettings.Slot.Legs:
                    legsPartsList.Add(newPartData);
                    break;
            }

            // Add part data to a list depending on the part rarity.
            switch (newPartData.PartSettings.rarity)
            {
                case CustomCreaturePartSettings.Rarity.Legendary:
                    legendaryPartsList.Add(newPartData);
                    break;
                case CustomCreaturePartSettings.Rarity.Rare:
                    rarePartsList.Add(newPartData);
                    break;
                case CustomCreaturePartSettings.Rarity.Common:
                    commonPartsList.Add(newPartData);
                    break;
            }
        }

        playerCustomCreatureData = null;
        // The player slot exists even before a creature is unlocked, so stat recalculation and
        // helper data always have a slot to read.
        playerCustomCreatureSlot = new CustomCreatureSlot();
        playerCustomCreatureSlot.BaseSetting = CreatureSettings.Instance.customCrabBaseSetting;
        playerCustomCreatureSlot.CreatureType = UpgradeSystem.CreatureUpgradeType.CustomCreature;

        currentCommonWeight = 0;
        currentRareWeight = 0;
        currentLegendaryWeight = 0;

        // setData must already be assigned, because the set dictionary is built from its list
        // here.
        InitCreatureSetDataDict();

        // From here the save system can call GetSaveGameData and LoadSaveGameData, so the
        // catalogue above has to be ready before this registration.
        SaveGameSystem.Instance.RegisterSaveGameData("King", this);

        // auto unlock
        HasUnlockedCustomCreature = true;
    }

    /// <summary>
    /// Call once the saved data is loaded: the baseline for detecting new sets must reflect the
    /// loaded levels, or the first drop could be counted as a new set.
    /// </summary>
    public void StartGame()
    {
        MonoSingleton<GlobalStatSystem>.Instance.OnStatsChanged += GlobalStatSystemStatsChangedHandler;
        lastSetDmgBonus = CalculateSetBonus();
    }

    /// <summary>
    /// Only custom-creature stats and co-op experience multipliers trigger a refresh; the player
    /// slot is recalculated before the shadow slot because the shadow copies its values.
    /// </summary>
    private void GlobalStatSystemStatsChangedHandler(Stat.Type statType)
    {
        switch (statType)
        {
            case Stat.Type.CustomCreatureDamageIncrease:
            case Stat.Type.CustomCreatureCriticalChanceIncrease:
            case Stat.Type.CustomCreatureCriticalDamageIncrease:
            case Stat.Type.CustomCreatureDodgeChanceIncrease:
            case Stat.Type.CustomCreatureSpeedIncrease:
            case Stat.Type.CoopEXPMultiplier:
            case Stat.Type.CoopAllyEXPMultiplier:
            case Stat.Type.CustomCreatureSkillDamageIncrease:
            case Stat.Type.CustomCreatureSkillSpeedIncrease:
            case Stat.Type.CustomCreatureDamageVsBoss:
                RecalculatePlayerCustomCreatureStats();
                RecalculateShadowCustomCreatureStats();
                break;
        }
    }
    /// <summary>
    /// One entry per set in setData, keyed by shortKey and starting with default counts; a repeated
    /// shortKey in setData would make Dictionary.Add throw.
    /// </summary>
    private void InitCreatureSetDataDict()
    {
        creatureSetDataDict = new Dictionary<string, CreatureSetData>();

        foreach(CreatureSet cs in setData.creatureSetList)
        {
            creatureSetDataDict.Add(cs.shortKey, new CreatureSetData() { shortKey = cs.shortKey });
        }
    }

    public Dictionary<string, CreatureSetData> GetCreatureSetNoDict()
    {
        return creatureSetDataDict;
    }

    /// <summary>
    /// For each set, the number of complete sets owned equals the lowest level among its four
    /// parts; that number is stored on the set entry and weighted by the body's rarity (common x1,
    /// rare x3, legendary x10). Example: a rare set with part levels 2, 1, 3 and 1 adds 1 x 3 = 3.
    /// </summary>
    public int CalculateSetBonus()
    {
        int bonus = 0;
        
        List<CreatureSet> setList = setData.creatureSetList;
        
        for(int i=0; i < setList.Count; i++)
        {
            if(setList.HasIndex(i))
            {
                CreatureSet creatureSet = setList[i];

                CustomCreaturePartSettings.Rarity rarity = setList[i].creatureData.bodyPartSettings.rarity;
                int [] amountList = GetPartsAmountFromSet(creatureSet);

                // Starting from the first entry and taking the minimum means a set with any
                // unowned part (level 0) scores 0.
                int setAmount = amountList[0];

                for (int j = 0; j < amountList.Length; j++)
                {
                    if (amountList[j] < setAmount)
                    {
                        setAmount = amountList[j];
                    }
                }

                if (creatureSetDataDict.ContainsKey(creatureSet.shortKey))
                {
                    creatureSetDataDict[creatureSet.shortKey].noOfSet = setAmount;
                }

                switch (rarity)
                {
                    case CustomCreaturePartSettings.Rarity.Common:
                        bonus += setAmount;
                        break;
                    case CustomCreaturePartSettings.Rarity.Rare:
                        bonus += setAmount * 3;
                        break;
                    case CustomCreaturePartSettings.Rarity.Legendary:
                        bonus += setAmount * 10;
                        break;
                }
            }
        }

        return bonus;
    }

    /// <summary>
    /// Returns the four part levels in the order body, left claw, right claw, legs; a key missing
    /// from the catalogue or a level below 1 leaves that entry at 0.
    /// </summary>
    private int[] GetPartsAmountFromSet(CreatureSet creatureSet)
    {
        Dictionary<string, CustomCreaturePartData> partsDict = MonoSingleton<CustomCreatureManager>.Instance.GetAllPartsDictionary();
        int[] partsAmount = new int[4]; 

        string shortKey = creatureSet.creatureData.bodyPartSettings.shortKey;

        if (partsDict.ContainsKey(shortKey))
        {
            if (partsDict[shortKey].Level >= 1)
            {
                partsAmount[0] = partsDict[shortKey].Level;
            }
        }
        
        shortKey = creatureSet.creatureData.leftClawPartSettings.shortKey;

        if (partsDict.ContainsKey(shortKey))
        {
            if (partsDict[shortKey].Level >= 1)
            {
                partsAmount[1] = partsDict[shortKey].Level;
            }
        }

        shortKey = creatureSet.creatureData.rightClawPartSettings.shortKey;
        
        if (partsDict.ContainsKey(shortKey))
        {
            if (partsDict[shortKey].Level >= 1)
            {
                partsAmount[2] = partsDict[shortKey].Level;
            }
        }

        shortKey = creatureSet.creatureData.legsPartSettings.shortKey;
        
        if (partsDict.ContainsKey(shortKey))
        {
            if (partsDict[shortKey].Level >= 1)
            {
                partsAmount[3] = partsDict[shortKey].Level;
            }
        }

        return partsAmount;
    }


    /// <summary>
    /// Returns the manager's own list, so callers see later level changes and any edits they make
    /// affect the manager; an unmatched slot yields a fresh empty list.
    /// </summary>
    public List<CustomCreaturePartData> GetCustomCreaturePartsListBySlot(CustomCreaturePartSettings.Slot slot)
    {
        switch (slot)
        {
            case CustomCreaturePartSettings.Slot.Body:
                return bodyPartsList;
            case CustomCreaturePartSettings.Slot.ClawLeft:
                return clawLeftPartsList;
            case CustomCreaturePartSettings.Slot.ClawRight:
                return clawRightPartsList;
            case CustomCreaturePartSettings.Slot.Legs:
                return legsPartsList;
        }

        return new List<CustomCreaturePartData>();
    }
    
    public Dictionary<string, CustomCreaturePartData> GetAllPartsDictionary()
    {           
        return partDataDict;
    }

    /// <summary>
    /// Ignored while there is no player creature or when the part is locked. Only the creature data
    /// changes here; existing pools keep the parts they were assembled with.
    /// </summary>
    public void EquipPart(CustomCreaturePartData equipPartData)
    {
        if (playerCustomCreatureData != null && equipPartData.IsUnlocked)
        {
            switch (equipPartData.PartSettings.slot)
            {
                case CustomCreaturePartSettings.Slot.Body:
                    playerCustomCreatureData.bodyPartSettings = equipPartData.PartSettings;
                    break;
                case CustomCreaturePartSettings.Slot.ClawLeft:
                    playerCustomCreatureData.leftClawPartSettings = equipPartData.PartSettings;
                    break;
                case CustomCreaturePartSettings.Slot.ClawRight:
                    playerCustomCreatureData.rightClawPartSettings = equipPartData.PartSettings;
                    break;
                case CustomCreaturePartSettings.Slot.Legs:
                    playerCustomCreatureData.legsPartSettings = equipPartData.PartSettings;
                    break;
            }

            if (PlayerCustomCreatureUpdated != null)
            {
                PlayerCustomCreatureUpdated();
            }
        }
    }

    /// <summary>
    /// Serializes the player's slot state, equipped parts and co-op level into the JSON that
    /// InitNewCoopHelper reads back on another client; a null creature is sent as null so the
    /// receiver falls back to the default parts.
    /// </summary>
    public string GetPlayerCustomCreatureHelperData()
    {
        CustomCreatureHelperData helperData = new CustomCreatureHelperData();

        CreatureSlotSaveData creatureSlotData = playerCustomCreatureSlot.GetSaveGameDataClass();
        if (creatureSlotData is CustomCreatureSlotSaveData)
        {
            helperData.creatureSlotData = creatureSlotData as CustomCreatureSlotSaveData;
        }

        if (playerCustomCreatureData != null)
        {
            helperData.creatureData = playerCustomCreatureData.GetSaveDataClass();
        }
        else
        {
            helperData.creatureData = null;
        }
        helperData.playerLevel = MonoSingleton<CoopManager>.Instance.PlayerLevel;

        return JsonConvert.SerializeObject(helperData);
    }

    /// <summary>
    /// The weights and lists pair by position: legendary, rare, common. RandomEx first picks one
    /// rarity list by weight, then one part from that list.
    /// </summary>
    public CustomCreaturePartSettings GetRandomCustomCreaturePartSettings(int legendaryWeight, int rareWeight, int commonWeight)
    {
        int[] rarityWeights  = new int[3] { legendaryWeight, rareWeight, commonWeight };
        List<CustomCreaturePartData>[] rarityChoices = new List<CustomCreaturePartData>[] { legendaryPartsList, rarePartsList, commonPartsList };

        List<CustomCreaturePartData> randomRarityList = RandomEx.WeightedChoice(rarityChoices, rarityWeights);
        CustomCreaturePartData randomPartData = RandomEx.Choice(randomRarityList);

        return randomPartData.PartSettings;
    }

    /// <summary>
    /// Add one level to the part. A part that had level 0 is marked as new.
    /// </summary>
    /// <param name="newPartSettings"></param>
    public CustomCreaturePartData AcquireNewPart(CustomCreaturePartSettings newPartSettings, bool isReduceWeight = false)
    {
        // Unknown keys are ignored and return null without touching weights or sets.
        if (partDataDict.ContainsKey(newPartSettings.shortKey))
        {
            CustomCreaturePartData partData = partDataDict[newPartSettings.shortKey];

            // If it's new part display the new tag.
            if (partData.Level == 0)
            {
                // A part counts as unique only on its first level, so the per-slot counters and
                // new flags change just on the 0 to 1 step.
                switch (partData.PartSettings.slot)
                {
                    case CustomCreaturePartSettings.Slot.Body:
                        totalUniqueBodyPartsCollected += 1;
                        HasNewBodyParts = true;
                        break;
                    case CustomCreaturePartSettings.Slot.Legs:
                        totalUniqueLegPartsCollected += 1;
                        HasNewLegParts = true;
                        break;
                    case CustomCreaturePartSettings.Slot.ClawLeft:
                        totalUniqueLClawPartsCollected += 1;
                        HasNewLClawParts = true;
                        break;
                    case CustomCreaturePartSettings.Slot.ClawRight:
                        totalUniqueRClawPartsCollected += 1;
                        HasNewRClawParts = true;
                        break;
                }

                partData.IsNew = true;

                if (OnNewPartsAcquired != null)
                {
                    OnNewPartsAcquired();
                }
            }

            // Each acquisition adds exactly one level's worth of stats; LoadSaveGameData instead
            // adds all saved levels in one call.
            partData.Level += 1;
            AddPartStats(partData, 1);

            totalPartLevels += 1;

            // Only drops drawn from the weighted drop set pass true; each one lowers its rarity's
            // weight by one, which eventually makes IsDropSetEmpty true.
            if(isReduceWeight)
            {
                switch (partData.PartSettings.rarity)
                {
                    case CustomCreaturePartSettings.Rarity.Common:
                        currentCommonWeight -= 1;
                        break;
                    case CustomCreaturePartSettings.Rarity.Rare:
                        currentRareWeight -= 1;
                        break;
                    case CustomCreaturePartSettings.Rarity.Legendary:
                        currentLegendaryWeight -= 1;
                        break;
                }

            }

            // The set check runs after the level is raised and its stats added, so the
            // recalculated bonus already includes this part.
            if(CheckIfNewSetAttained())
            {
                // Derives the set key from the part key, keeping the key unchanged when it does
                // not match the pattern, in which case no set entry is flagged.
                string shortKey = regex.Replace(newPartSettings.shortKey, "$1set");
                if (creatureSetDataDict.ContainsKey(shortKey))
                {
                    creatureSetDataDict[shortKey].isNew = true;
                }

                ThisChestNewSetCount++;
                // Raising the baseline to the new bonus means the same set is reported only once;
                // later drops count as new only if the bonus rises again.
                lastSetDmgBonus = CurrentBonusSetDmg;
                
                if (OnNewSetAcquired != null)
                {
                    OnNewSetAcquired();
                }
            }

            return partData;
        }
 
        return null;
    }

    public void ResetThisChestNewSetCount()
    {
        ThisChestNewSetCount = 0;
    }

    /// <summary>
    /// Baseline set bonus, stored by StartGame and raised by AcquireNewPart whenever a new set is
    /// found.
    /// </summary>
    private float lastSetDmgBonus;

    /// <summary>
    /// Any rise in the weighted bonus counts as a new set, whether a first set is completed or a
    /// further copy of an owned set.
    /// </summary>
    private bool CheckIfNewSetAttained()
    {
        var newSet = MonoSingleton<CustomCreatureManager>.Instance.CalculateSetBonus();

        return (newSet > lastSetDmgBonus);
    }

    /// <summary>
    /// Clears the new mark on every part in all four slot lists along with the four per-slot flags;
    /// it raises no event.
    /// </summary>
    public void ClearAllPartDataIsNew()
    {
        for(int i=0; i<bodyPartsList.Count; i++)
        {
            bodyPartsList[i].IsNew = false;
        }

        for (int i = 0; i < clawLeftPartsList.Count; i++)
        {
            clawLeftPartsList[i].IsNew = false;
        }

        for (int i = 0; i < clawRightPartsList.Count; i++)
        {
            clawRightPartsList[i].IsNew = false;
        }

        for (int i = 0; i < legsPartsList.Count; i++)
        {
            legsPartsList[i].IsNew = false;
        }

        HasNewBodyParts = false;
        HasNewLegParts = false;
        HasNewLClawParts = false;
        HasNewRClawParts = false;
    }

    public void ClearAllSetDataIsNew()
    {
        foreach(KeyValuePair<string, CreatureSetData> item in creatureSetDataDict)
        {
            item.Value.isNew = false;
        }
    }

    /// <summary>
    /// Adds each stat bonus of the part scaled by the number of levels; for example an amount of 2
    /// with levels 3 adds one stat of 6. Nothing here removes stats, so each level must pass
    /// through this only once.
    /// </summary>
    private void AddPartStats(CustomCreaturePartData partData, int levels)
    {
        for (int i = 0; i < partData.PartSettings.statBonus.Length; i++)
        {
            Stat stat = new Stat(partData.PartSettings.statBonus[i].type, partData.PartSettings.statBonus[i].amount * levels);
            MonoSingleton<GlobalStatSystem>.Instance.AddStat(stat);
        }
    }

    /// <summary>
    /// Starts the creature with the default parts and gives each one level through AcquireNewPart,
    /// so their stats and unique counts are added like a normal drop. The unlock reveal then shows it.
    /// </summary>
    public void UnlockPlayerCustomCreature()
    {
        HasUnlockedCustomCreature = true;

        playerCustomCreatureData = new CustomCreatureData();
        playerCustomCreatureData.bodyPartSettings = defaultBodyPartSettings;
        playerCustomCreatureData.leftClawPartSettings = defaultLeftClawPartSettings;
        playerCustomCreatureData.rightClawPartSettings = defaultRightClawPartSettings;
        playerCustomCreatureData.legsPartSettings = defaultLegsPartSettings;

        AcquireNewPart(defaultBodyPartSettings);
        AcquireNewPart(defaultLeftClawPartSettings);
        AcquireNewPart(defaultRightClawPartSettings);
        AcquireNewPart(defaultLegsPartSettings);

        if (PlayerCustomCreatureUpdated != null)
        {
            PlayerCustomCreatureUpdated();
        }

        // The popup is shown after the event so listeners have already rebuilt the creature with
        // its default parts.
        PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.CUSTOM_CREATURE_UNLOCKED);
    }

    /// <summary>
    /// Example: a common start weight of 5 with a dropSetMultiplier of 3 gives a current common
    /// weight of 15.
    /// </summary>
    public void ResetCustomCreaturePartWeights()
    {
        currentCommonWeight = commonStartWeight * dropSetMultiplier;
        currentRareWeight = rareStartWeight * dropSetMultiplier;
        currentLegendaryWeight = legendaryStartWeight * dropSetMultiplier;
    }

    #region CAPSULE: Custom Creature Pool and Slot

    /// <summary>
    /// Chooses the prefab from the body part's family (Krill, Crab or Lobster) and returns null for
    /// any other family. The callback handed to the pool assembles each object from
    /// customCreatureData and links it to the given slot.
    /// </summary>
    public ObjectPool CreateCustomCreaturePool(CustomCreatureData customCreatureData, CustomCreatureSlot customCreatureSlot, int initialSize, string poolName)
    {
        GameObject customCreatureObject = null;
        switch (customCreatureData.bodyPartSettings.family)
        {
            case Creature.Family.Krill:
                customCreatureObject = amethystCustomCreaturePrefab;
                break;
            case Creature.Family.Crab:
                customCreatureObject = emeraldCustomCreaturePrefab;
                break;
            case Creature.Family.Lobster:
                customCreatureObject = garnetCustomCreaturePrefab;
                break;
        }

        ObjectPool customCreaturePool = null;

        if (customCreatureObject != null)
        {
            customCreaturePool = MonoSingleton<ObjectPoolManager>.Instance.CreatePool(poolName, customCreatureObject, MonoSingleton<GameManager>.Instance.creaturesContainer, initialSize, ObjectPool.GrowMode.AutoGrow, true, (GameObject obj) =>
            {
                CustomCreature customCreature = obj.GetComponent<CustomCreature>();
                customCreature.AssembleCustomCreature(customCreatureData);
                customCreature.OriginCreatureSlot = customCreatureSlot;

            }, false, false);
        }

        return customCreaturePool;
    }

    /// <summary>
    /// Stats are recalculated first so the slot's final values are ready before any creature
    /// spawns; with no player creature no pool is built and the coroutine ends at once.
    /// </summary>
    public IEnumerator CreatePlayerCustomCreaturePool()
    {
        RecalculatePlayerCustomCreatureStats();

        if (playerCustomCreatureData != null)
        {
            playerCustomCreaturePool = CreateCustomCreaturePool(playerCustomCreatureData, playerCustomCreatureSlot, 60, "KingCrabs");
            // Waits until the pool has finished its asynchronous load before the coroutine
            // completes.
            yield return StartCoroutine(playerCustomCreaturePool.LoadAsyncCoroutine());
        }
    }

    public void DestroyPlayerCustomCreaturePool()
    {
        MonoSingleton<ObjectPoolManager>.Instance.DestroyPool(playerCustomCreaturePool);
		playerCustomCreaturePool = null;
	}

    /// <summary>
    /// The shadow spawns on a fixed one-second interval. Its stats are copied from the player slot,
    /// so RecalculatePlayerCustomCreatureStats should have run before this.
    /// </summary>
    public void CreateShadowCustomCreatureSlot()
    {
        shadowCustomCreatureSlot = new CustomCreatureSlot();
        shadowCustomCreatureSlot.BaseSetting = CreatureSettings.Instance.customCrabBaseSetting;
        shadowCustomCreatureSlot.CreatureType = UpgradeSystem.CreatureUpgradeType.CustomCreature;
        shadowCustomCreatureSlot.minSpawnInterval = 1f;
        shadowCustomCreatureSlot.maxSpawnInterval = 1f;
        shadowCustomCreatureSlot.Unlock();
        RecalculateShadowCustomCreatureStats();
    }

    /// <summary>
    /// The pool callback reads the shadowCustomCreatureSlot field when it runs, so
    /// CreateShadowCustomCreatureSlot has to come first or objects get a null slot.
    /// </summary>
    public IEnumerator CreateShadowCustomCreaturePool()
    {
        shadowCustomCreaturePool = MonoSingleton<ObjectPoolManager>.Instance.CreatePool("FleaCrabs", shadowCreaturePrefabObject, MonoSingleton<GameManager>.Instance.creaturesContainer, 10, ObjectPool.GrowMode.AutoGrow, true, (GameObject obj) =>
        {
            Creature customCreature = obj.GetComponent<Creature>();
            customCreature.OriginCreatureSlot = shadowCustomCreatureSlot;
        }, false, false);

        shadowAutoSpawn.objectPool = shadowCustomCreaturePool;
        shadowAutoSpawn.slot = shadowCustomCreatureSlot;
        shadowAutoSpawn.spawnCreatureFunction = SpawnCreatureFromAuto;
        // Kept off until EnableAllAutoSpawns, which turns it on only while a slot is assigned.
        shadowAutoSpawn.enabled = false;

        yield return StartCoroutine(shadowCustomCreaturePool.LoadAsyncCoroutine());
    }

    public void DestroyShadowCustomCreatureSlot()
    {
        shadowCustomCreatureSlot = null;
    }

    /// <summary>
    /// Clearing the slot here also stops EnableAllAutoSpawns and DisableAllAutoSpawns from touching
    /// the shadow spawner.
    /// </summary>
    public void DestroyShadowCustomCreaturePool()
    {
        if (shadowCustomCreaturePool != null)
        {
            shadowAutoSpawn.slot = null;
            shadowAutoSpawn.objectPool = null;
            shadowAutoSpawn.enabled = false;
            MonoSingleton<ObjectPoolManager>.Instance.DestroyPool(shadowCustomCreaturePool);
            shadowCustomCreaturePool = null;
        }
    }

    /// <summary>
    /// Rebuilds a co-op ally from the JSON made by GetPlayerCustomCreatureHelperData. Damage and
    /// speed start from base values, are replaced by the saved slot state when present, then damage
    /// is raised by the ally bonus; for example a bonus of 25 multiplies it by 1.25.
    /// </summary>
    public void InitNewCoopHelper(CoopManager.CoopHelper coopHelper, int versionNumber, string dataString)
    {
        CustomCreatureHelperData helperData = JsonConvert.DeserializeObject<CustomCreatureHelperData>(dataString);

        CustomCreatureSlot helperCustomCreatureSlot = new CustomCreatureSlot();
        helperCustomCreatureSlot.BaseSetting = CreatureSettings.Instance.customCrabBaseSetting;
        helperCustomCreatureSlot.CreatureType = UpgradeSystem.CreatureUpgradeType.CustomCreature;
        helperCustomCreatureSlot.minSpawnInterval = 4f;
        helperCustomCreatureSlot.maxSpawnInterval = 6f;
        helperCustomCreatureSlot.Unlock();
        helperCustomCreatureSlot.FinalDamage = helperCustomCreatureSlot.BaseSetting.baseDamage;
        helperCustomCreatureSlot.FinalSpeed = helperCustomCreatureSlot.BaseSetting.baseSpeed;
        if (helperData.creatureSlotData != null)
        {
            helperCustomCreatureSlot.LoadSaveGameDataClass(helperData.creatureSlotData);
        }
        helperCustomCreatureSlot.FinalDamage *= 1 + MonoSingleton<GlobalStatSystem>.Instance.AllyCustomCreatureDamageIncrease / 100f;

        CustomCreatureData helperCustomCreatureData = new CustomCreatureData();
        if (helperData.creatureData != null)
        {
            // Saved part keys are resolved against this client's catalogue, so both sides need
            // matching part keys.
            helperCustomCreatureData.LoadSaveDataClass(helperData.creatureData, partDataDict);
        }
        else
        {
            helperCustomCreatureData.bodyPartSettings = defaultBodyPartSettings;
            helperCustomCreatureData.leftClawPartSettings = defaultLeftClawPartSettings;
            helperCustomCreatureData.rightClawPartSettings = defaultRightClawPartSettings;
            helperCustomCreatureData.legsPartSettings = defaultLegsPartSettings;
        }

        coopHelper.Init(helperCustomCreatureSlot, helperCustomCreatureData, helperData.playerLevel);
    }

    /// <summary>
    /// Builds one pool per helper, named by user id with five initial objects, and starts all pool
    /// loads together; the coroutine finishes when every load is done.
    /// </summary>
    public IEnumerator CreateHelperCustomCreaturePool(List<CoopManager.CoopHelper> coopHelpers)
    {
        ParallelCoroutine parallelCoroutine = new ParallelCoroutine(this);

        helpersCustomCreatureSlot.Clear();

        for (int i = 0; i < coopHelpers.Count; i++)
        {
            helpersCustomCreatureSlot.Add(coopHelpers[i].CustomCreatureSlot);
            ObjectPool customCreaturePool = CreateCustomCreaturePool(coopHelpers[i].CustomCreatureData, coopHelpers[i].CustomCreatureSlot, 5, "KingCrabs_" + coopHelpers[i].UserId);
            parallelCoroutine.AddCoroutine(customCreaturePool.LoadAsyncCoroutine());

            // A newly added spawner copies its spawn area from the entry before it, so the
            // serialized list needs at least one entry for index 0.
            if (!helpersAutoSpawnList.HasIndex(i)) // Create the AutoSpawn component if not exist.
            {
                helpersAutoSpawnList.Add(gameObject.AddComponent<AutoSpawnCreature>());
                helpersAutoSpawnList[i].autoSpawnArea = helpersAutoSpawnList[i - 1].autoSpawnArea;
            }

            helpersAutoSpawnList[i].objectPool = customCreaturePool;
            helpersAutoSpawnList[i].slot = coopHelpers[i].CustomCreatureSlot;
            helpersAutoSpawnList[i].spawnCreatureFunction = SpawnCreatureFromAuto;
            // Every helper spawner starts disabled; EnableAllAutoSpawns turns them on and resets
            // their timers.
            helpersAutoSpawnList[i].enabled = false;
        }

        parallelCoroutine.Start();

        yield return parallelCoroutine;
    }

    /// <summary>
    /// Pools are destroyed but the spawner components stay in helpersAutoSpawnList, so the next
    /// CreateHelperCustomCreaturePool reuses them.
    /// </summary>
    public void DestroyHelperCustomCreaturePool()
    {        
        for (int i = 0; i < helpersAutoSpawnList.Count; i++)
        {
            helpersAutoSpawnList[i].slot = null;
            MonoSingleton<ObjectPoolManager>.Instance.DestroyPool(helpersAutoSpawnList[i].objectPool);
            helpersAutoSpawnList[i].objectPool = null;
            helpersAutoSpawnList[i].enabled = false;
        }
    }

    /// <summary>
    /// Callback shared by the shadow and helper spawners: takes a creature from the given pool,
    /// then plays its spawn effect at the same spot.
    /// </summary>
    private void SpawnCreatureFromAuto(Vector3 spawnPosition, ObjectPool objectPool)
    {
        Creature spawnedCreature = SpawnHelperCustomCreature(spawnPosition, objectPool);
        MonoSingleton<EffectsManager>.Instance.PlayEffect(spawnedCreature.spawnEffect, spawnPosition);
    }

    public void EnableAllAutoSpawns()
    {
        for (int i = 0; i < helpersAutoSpawnList.Count; i++)
        {
            helpersAutoSpawnList[i].enabled = true;
            // Resetting the previous spawn time measures the interval from this moment, so time
            // spent disabled is not counted toward the next spawn.
            helpersAutoSpawnList[i].ResetPreviousSpawnTime();
        }

        if (shadowAutoSpawn.slot != null)
        {
            shadowAutoSpawn.enabled = true;
        }
	}

    public void DisableAllAutoSpawns()
    {
        for (int i = 0; i < helpersAutoSpawnList.Count; i++)
        {
            helpersAutoSpawnList[i].enabled = false;
        }

        if (shadowAutoSpawn.slot != null)
        {
            shadowAutoSpawn.enabled = false;
        }
    }

    /// <summary>
    /// Does nothing without a player slot. FinalDamage uses the formula with its flag set to true,
    /// while PlayerCustomCreatureDamage uses false.
    /// </summary>
    public void RecalculatePlayerCustomCreatureStats()
    {
        if (playerCustomCreatureSlot != null)
        {
            playerCustomCreatureSlot.FinalDamage = FormulaCalculations.CalculateCustomCreatureDamage(playerCustomCreatureSlot, true);
            playerCustomCreatureSlot.FinalSpeed = FormulaCalculations.CalculateSpeed(playerCustomCreatureSlot);
            playerCustomCreatureSlot.FinalCriticalChance = FormulaCalculations.CalculateCriticalChance(playerCustomCreatureSlot);
            playerCustomCreatureSlot.FinalCriticalDamage = FormulaCalculations.CalculateCriticalDamage(playerCustomCreatureSlot);
            playerCustomCreatureSlot.FinalDodgeChance = FormulaCalculations.CalculateDodge(playerCustomCreatureSlot);
			playerCustomCreatureSlot.FinalDamageVsBoss = FormulaCalculations.CalculateDamageVsBoss(playerCustomCreatureSlot);

			PlayerCustomCreatureDamage = FormulaCalculations.CalculateCustomCreatureDamage(playerCustomCreatureSlot, false);
		}
    }

    public void RecalculateShadowCustomCreatureStats()
    {
        if (shadowCustomCreatureSlot != null)
        {
            // The shadow deals a percentage of the player's damage; a CustomCreatureAutoSpawn
            // value of 40 gives 40 percent. Dodge is fixed at 100 and the other values are copied
            // unchanged.
            shadowCustomCreatureSlot.FinalDamage = playerCustomCreatureSlot.FinalDamage * (MonoSingleton<GlobalStatSystem>.Instance.CustomCreatureAutoSpawn / 100f);
            shadowCustomCreatureSlot.FinalSpeed = playerCustomCreatureSlot.FinalSpeed;
            shadowCustomCreatureSlot.FinalCriticalChance = playerCustomCreatureSlot.FinalCriticalChance;
            shadowCustomCreatureSlot.FinalCriticalDamage = playerCustomCreatureSlot.FinalCriticalDamage;
            shadowCustomCreatureSlot.FinalDodgeChance = 100;
            shadowCustomCreatureSlot.FinalDamageVsBoss = playerCustomCreatureSlot.FinalDamageVsBoss;
        }
    }

    /// <summary>
    /// Requires CreatePlayerCustomCreaturePool to have built the pool. The object is positioned,
    /// reset in rotation and given a target before SetActive, so it appears already in place.
    /// </summary>
    public CustomCreature SpawnPlayerCustomCreature(Vector3 spawnPosition)
    {
        GameObject creatureObject = playerCustomCreaturePool.RequestObject();
        CustomCreature customCreature = creatureObject.GetComponent<CustomCreature>();
        customCreature.Transform.position = new Vector3(spawnPosition.x, spawnPosition.y, GetNextSpawnedCreaturePositionZ());
        customCreature.Transform.eulerAngles = Vector3.zero;

        customCreature.RetargetMonster(MonoSingleton<CoopGameManager>.Instance.ActiveMonster, true, false);

        creatureObject.SetActive(true);
        return customCreature;
    }

    public CustomCreature SpawnHelperCustomCreature(Vector3 spawnPosition, ObjectPool objectPool)
    {
        GameObject creatureObject = objectPool.RequestObject();
        CustomCreature customCreature = creatureObject.GetComponent<CustomCreature>();
        customCreature.Transform.position = new Vector3(spawnPosition.x, spawnPosition.y, GetNextSpawnedCreaturePositionZ());
        customCreature.Transform.eulerAngles = Vector3.zero;

        customCreature.RetargetMonster(MonoSingleton<CoopGameManager>.Instance.ActiveMonster, true, false);

        creatureObject.SetActive(true);
        return customCreature;
    }

    /// <summary>
    /// Returns null for a helper index with no spawner; otherwise spawns from that helper's pool.
    /// </summary>
    public CustomCreature SpawnHelperCustomCreature(Vector3 spawnPosition, int helperIndex)
    {
        if (!helpersAutoSpawnList.HasIndex(helperIndex))
        {
            return null;
        }

        return SpawnHelperCustomCreature(spawnPosition, helpersAutoSpawnList[helperIndex].objectPool);
    }

	/// <summary>
	/// Example: with the counter at 3 this returns -0.0003 and the counter moves to 4; after 9999
	/// the counter wraps to 0, so depths cycle between 0 and -0.9999.
	/// </summary>
	private float GetNextSpawnedCreaturePositionZ() // To handle sorting.
	{
		float creaturePositionZ = creaturePositionCounter * CREATURE_POSITION_GAP;
		creaturePositionCounter++;
		if(creaturePositionCounter >= MAX_CREATURE_POSITION_COUNT)
		{
			creaturePositionCounter = 0;
		}
        return creaturePositionZ;
	}

	/// <summary>
	/// Adds the creature only once, so repeated calls leave a single entry.
	/// </summary>
	public void AddActiveCustomCreature(CustomCreature creature)
    {
        if (!activeCustomCreatures.Contains(creature))
        {
            activeCustomCreatures.Add(creature);
        }
    }

    public void RemoveActiveCustomCreature(CustomCreature creature)
    {
        if (activeCustomCreatures.Contains(creature))
        {
            activeCustomCreatures.Remove(creature);
        }
    }

    /// <summary>
    /// The loop runs over a copy so it stays valid even if Die changes the list, and the list is
    /// cleared afterwards either way.
    /// </summary>
    public void KillAllActiveCustomCreatures()
    {
        CustomCreature [] activeCreaturesArray = activeCustomCreatures.ToArray();
        for (int i = 0; i < activeCreaturesArray.Length; i++)
        {
            activeCreaturesArray[i].Die();
        }
        activeCustomCreatures.Clear();
    }
    #endregion

    #region CAPSULE: RANDOM CREATURE DATA
    /// <summary>
    /// Draws random parts until every slot is filled; a later draw for a slot that is already
    /// filled replaces the earlier choice. allCustomCreaturePartSettings must hold at least one
    /// part for each of the four slots for the loop to end.
    /// </summary>
    public CustomCreatureData RandomCreatureData()
    {
        CustomCreatureData randomCreatureData = new CustomCreatureData();
        while (randomCreatureData.bodyPartSettings == null ||
            randomCreatureData.leftClawPartSettings == null ||
            randomCreatureData.rightClawPartSettings == null ||
            randomCreatureData.legsPartSettings == null)
        {
            CustomCreaturePartSettings randomPartSettings = RandomEx.Choice(allCustomCreaturePartSettings);

            switch (randomPartSettings.slot)
            {
                case CustomCreaturePartSettings.Slot.Body:
                    randomCreatureData.bodyPartSettings = randomPartSettings;
                    break;
                case CustomCreaturePartSettings.Slot.Legs:
                    randomCreatureData.legsPartSettings = randomPartSettings;
                    break;
                case CustomCreaturePartSettings.Slot.ClawLeft:
                    randomCreatureData.leftClawPartSettings = randomPartSettings;
                    break;
                case CustomCreaturePartSettings.Slot.ClawRight:
                    randomCreatureData.rightClawPartSettings = randomPartSettings;
                    break;
            }
        }
        return randomCreatureData;
    }
    #endregion

    #region  CAPSULE: SKIN CACHE
    /// <summary>
    /// Loads the stored cache first so the new entry is added to the saved entries instead of
    /// replacing them; an existing code is only marked as for sale again.
    /// </summary>
    public void AddForSaleSkinCache(string eventCode)
    {
        if (!isCacheLoaded)
        {
            LoadCache();
        }

        if(skinCacheDict == null)
        {
            skinCacheDict = new Dictionary<string, SkinCache>();
        }

        if(skinCacheDict.ContainsKey(eventCode))
        {
            skinCacheDict[eventCode].isNotForSale = false;
        }
        else
        {
            // A new entry is added to both the dictionary and the list, since only the list is
            // written out by SaveCache.
            SkinCache skinData = new SkinCache(eventCode, false);

            if(skinCacheList == null)
            {
                skinCacheList = new List<SkinCache>();
            }

            skinCacheDict.Add(eventCode, skinData);
            skinCacheList.Add(skinData);
           
            Debug.LogFormat("Skin Cache List Count : {0}", skinCacheList.Count);
        }

        SaveCache();
    }

    /// <summary>
    /// Does not load the cache itself, so when nothing has loaded it yet the call returns without
    /// change.
    /// </summary>
    public void RemoveForSaleSkinCache(string eventCode)
    {
        if (skinCacheDict == null) return;
        if (skinCacheList == null) return;

        if (!skinCacheDict.ContainsKey(eventCode)) return;

        skinCacheList.Remove(skinCacheDict[eventCode]);
        skinCacheDict.Remove(eventCode);
        SaveCache();
    }

    /// <summary>
    /// Replaces both collections with empty ones and immediately stores the empty list, discarding
    /// every saved entry.
    /// </summary>
    public void RenewCache()
    {
        skinCacheDict = new Dictionary<string, SkinCache>();
        skinCacheList = new List<SkinCache>();
        var json = JsonConvert.SerializeObject(skinCacheList);
        ObscuredPrefs.SetString(CACHE_KEY, json);
    }

    public void SaveCache()
    {
        // When skinCacheList is null, Json.NET writes null, which LoadCache reads back as an empty
        // dictionary.
        var json = JsonConvert.SerializeObject(skinCacheList);
        ObscuredPrefs.SetString(CACHE_KEY, json);
    }

    /// <summary>
    /// Rebuilds the dictionary from the stored list, keeping the first entry for any repeated event
    /// code. Nothing changes when the key is absent.
    /// </summary>
    public void LoadCache()
    {
        if(ObscuredPrefs.HasKey(CACHE_KEY))
        {
            var json = ObscuredPrefs.GetString(CACHE_KEY);
            skinCacheList = JsonConvert.DeserializeObject<List<SkinCache>>(json);
            skinCacheDict = new Dictionary<string, SkinCache>();

            if(skinCacheList != null)
            {
                for (int i = 0; i < skinCacheList.Count; i++)
                {
                    SkinCache savedCache = skinCacheList[i];
                    if (!skinCacheDict.ContainsKey(savedCache.eventCode))
                    {
                        skinCacheDict.Add(savedCache.eventCode, savedCache);
                    }
                }
            }

            isCacheLoaded = true;
        }
    }
    #endregion
    #region CAPSULE: Save/Load system
    /// <summary>
    /// Writes every catalogue part, including those at level 0, with its level and new mark,
    /// alongside the equipped creature, the unlock flag, the live drop weights and the set entries.
    /// </summary>
    public virtual string GetSaveGameData()
    {
        CustomCreatureManagerSaveData saveData = new CustomCreatureManagerSaveData();

        saveData.Parts = new List<CustomCreaturePartSaveData>();

        if (playerCustomCreatureData != null)
        {
            saveData.Creature = playerCustomCreatureData.GetSaveDataClass();
        }
        else
        {
            saveData.Creature = null;
        }

        foreach (KeyValuePair<string, CustomCreaturePartData> keyPairPartData in partDataDict)
        {
            CustomCreaturePartSaveData partSaveData = new CustomCreaturePartSaveData();
            partSaveData.Key = keyPairPartData.Value.Key;
            partSaveData.Lvl = keyPairPartData.Value.Level;
            partSaveData.New = keyPairPartData.Value.IsNew;
            saveData.Parts.Add(partSaveData);
        }

        saveData.UnlockKing = HasUnlockedCustomCreature;
        saveData.ComWeight = currentCommonWeight;
        saveData.RareWeight = currentRareWeight;
        saveData.LegWeight = currentLegendaryWeight;
		saveData.creatureSets = new List<CreatureSetData>(creatureSetDataDict.Values);

		return JsonConvert.SerializeObject(saveData);
    }

    /// <summary>
    /// Saves with a version number below 27 are ignored, leaving the state as init built it.
    /// </summary>
    public virtual void LoadSaveGameData(int versionNumber, string dataString)
    {
        if (versionNumber < 27)
        {
            return;
        }

        CustomCreatureManagerSaveData saveData = JsonConvert.DeserializeObject<CustomCreatureManagerSaveData>(dataString);

        // The totals are rebuilt from the saved levels rather than added to existing values.
        totalPartLevels = 0;
        totalUniqueBodyPartsCollected = 0;
        totalUniqueLegPartsCollected = 0;
        totalUniqueLClawPartsCollected = 0;
        totalUniqueRClawPartsCollected = 0;

        for (int j = 0; j < saveData.Parts.Count; j++)
        {
            if (partDataDict.ContainsKey(saveData.Parts[j].Key))
            {
                CustomCreaturePartData partData = partDataDict[saveData.Parts[j].Key];
                partData.Level = saveData.Parts[j].Lvl;
                partData.IsNew = saveData.Parts[j].New;
                // Adds all saved levels in one call so global stats match what AcquireNewPart
                // would have added one level at a time.
                AddPartStats(partData, partData.Level);

                totalPartLevels += partData.Level;

                if (partData.Level > 0)
                {
                    switch (partData.PartSettings.slot)
                    {
                        case CustomCreaturePartSettings.Slot.Body:
                            totalUniqueBodyPartsCollected += 1;
                            break;
                        case CustomCreaturePartSettings.Slot.Legs:
                            totalUniqueLegPartsCollected += 1;
                            break;
                        case CustomCreaturePartSettings.Slot.ClawLeft:
                            totalUniqueLClawPartsCollected += 1;
                            break;
                        case CustomCreaturePartSettings.Slot.ClawRight:
                            totalUniqueRClawPartsCollected += 1;
                            break;
                    }
                }

                if (partData.IsNew)
                {
                    switch (partData.PartSettings.slot)
                    {
                        case CustomCreaturePartSettings.Slot.Body:
                            HasNewBodyParts = true;
                            break;
                        case CustomCreaturePartSettings.Slot.Legs:
                            HasNewLegParts = true;
                            break;
                        case CustomCreaturePartSettings.Slot.ClawLeft:
                            HasNewLClawParts = true;
                            break;
                        case CustomCreaturePartSettings.Slot.ClawRight:
                            HasNewRClawParts = true;
                            break;
                    }
                }
            }
        }

        // The creature object is created only when needed and then filled from the saved keys via
        // the catalogue.
        if (saveData.Creature != null)
        {
            if (playerCustomCreatureData == null)
            {
                playerCustomCreatureData = new CustomCreatureData();
            }
            playerCustomCreatureData.LoadSaveDataClass(saveData.Creature, partDataDict);

        }

		// for setlog analytics
		if (saveData.creatureSets != null)
		{

			foreach (CreatureSetData creatureSetData in saveData.creatureSets)
			{
				if (creatureSetDataDict.ContainsKey(creatureSetData.shortKey))
				{
					creatureSetDataDict[creatureSetData.shortKey].isNew = creatureSetData.isNew;
					creatureSetDataDict[creatureSetData.shortKey].noOfSet = creatureSetData.noOfSet;
				}
			}
		}
		else if (versionNumber < 43)
		{
			CalculateSetBonus();
			
			foreach (CreatureSetData creatureSetData in creatureSetDataDict.Values)
			{
				if (creatureSetDataDict.ContainsKey(creatureSetData.shortKey) && creatureSetData.noOfSet > 0)
				{
					creatureSetDataDict[creatureSetData.shortKey].isNew = true;
				}
			}
		}

		// Recalculated after all part stats have been added, so the player slot reflects the
		// loaded levels.
		RecalculatePlayerCustomCreatureStats();

        HasUnlockedCustomCreature = saveData.UnlockKing;
        currentCommonWeight = saveData.ComWeight;
        currentRareWeight = saveData.RareWeight;
        currentLegendaryWeight = saveData.LegWeight;

        // Listeners are told about new parts only after loading finishes, when any saved part is
        // still marked as new.
        if (HasNewBodyParts || HasNewLegParts || HasNewLClawParts || HasNewRClawParts)
        {
            if (OnNewPartsAcquired != null)
            {
                OnNewPartsAcquired();
            }
        }
    }
    #endregion
}
