/*
 * Keeps one lazily created set of auto-creature slots built from CreatureSettings.AutoCreatures,
 * works out each slot's damage output, and sums the slots into totals that listeners are told
 * about. The first Instance access creates the object, rebuilds the slots and registers it with
 * SaveGameSystem, so it is saved and loaded through the base class. Each slot's OnStatsChanged is
 * wired to the inherited CreatureSlotStatsChanged handler, and recalculation sets
 * IsCreatureSlotsRequireRecalculation. A prestige reset rebuilds every slot but keeps each slot's
 * veteran flag.
 */
using System;
using UnityEngine;

public class AutoCreatureSystem : CreatureSystem
{
    public static AutoCreatureSystem Instance
    {
        get
        {
            // Init is called on every access, so the first read builds the instance and later
            // reads only return it.
            Init();
            return instance;
        }
    }

    // Used to track statistics
    public BigNumber TotalAutoCreatureDPSBeforeSkill = default(BigNumber);
    /// <summary>
    /// Sum of every slot's FinalDPS, rebuilt from zero by RecalculateTotalDPS and not updated
    /// anywhere else.
    /// </summary>
    public BigNumber TotalAutoCreatureDPS = default(BigNumber);

    private static AutoCreatureSystem instance = null;

    public event Action OnTotalAutoCreatureDPSRecalculated;

    public AutoCreatureSystem()
    {

    }

    public static void DestroyInstance()
    {
        // Only the static reference is cleared; the next Instance access builds a new object and
        // registers it with the save system again.
        instance = null;
    }

    public static void Init()
    {
        if(instance == null)
        {
            instance = new AutoCreatureSystem();

            instance.ResetCreatureSlots();

            // Registration happens once per created instance, under the key "Crab", right after
            // the slots exist.
            SaveGameSystem.Instance.RegisterSaveGameData("Crab", instance);
        }
    }

    public bool IsAutoUpgradeQueen
    {
        get;
        set;
    }

    public override string GetSaveGameData()
    {
        return base.GetSaveGameData();
    }

    public override void LoadSaveGameData(int versionNumber, string dataString)
    {
        base.LoadSaveGameData(versionNumber, dataString);
    }

    public void ResetCreatureSlots()
    {
        // Veteran flags are copied by index before the slot array is replaced, so they can be put
        // back on the new slots at the same positions.
        var isVeteranArray = new bool[CreatureSlots.Length];
        for(int i = 0; i < CreatureSlots.Length; ++i)
        {
            // Handlers are detached from the old slots so they no longer call into this system
            // once they are replaced.
            CreatureSlots[i].OnStatsChanged -= CreatureSlotStatsChanged;
            isVeteranArray[i] = (CreatureSlots[i] as AutoCreatureSlot).IsVeteran;
        }

        CreatureSpawnManager.Instance.DestroyAllAutoSpawns();

        var creatureSettings = CreatureSettings.Instance;
        var autoCreaturebaseSettings = creatureSettings.AutoCreatures;
        // The slot count always follows the length of the settings array, one slot per
        // AutoCreatures entry.
        maxCreatureSlots = autoCreaturebaseSettings.Length;
        CreatureSlots = new AutoCreatureSlot[maxCreatureSlots];
        for(int i = 0; i < maxCreatureSlots; ++i)
        {
            CreatureSlots[i] = new AutoCreatureSlot();
            CreatureSlots[i].CreatureType = UpgradeSystem.CreatureUpgradeType.AutoCreature;
            CreatureSlots[i].BaseSetting = autoCreaturebaseSettings[i];
            (CreatureSlots[i] as AutoCreatureSlot).SetEvolveLevel(creatureSettings.autoCreatureEvolveLevel);

            // Each spawn is created while the slot is built; the false argument is passed through
            // to CreatureSpawnManager as is.
            CreatureSpawnManager.Instance.CreateAutoSpawn(CreatureSlots[i] as AutoCreatureSlot, false);
        }
        for(int i = 0; i < isVeteranArray.Length; ++i)
        {
            if(isVeteranArray[i])
            {
                (CreatureSlots[i] as AutoCreatureSlot).SetVeteran();
            }
        }
        // Handlers are attached only after evolve levels and veteran flags are set, so any stat
        // change those setup calls raise does not reach CreatureSlotStatsChanged.
        for(int i = 0; i < CreatureSlots.Length; ++i)
        {
            CreatureSlots[i].OnStatsChanged += CreatureSlotStatsChanged;
        }

        IsCreatureSlotsRequireRecalculation = true;
    }

    public void CalculateSlotAllUpgradeCost()
    {
        var creatureSettings = CreatureSettings.Instance;
        var autoCreaturebaseSettings = creatureSettings.AutoCreatures;

        for(int i = 0; i < CreatureSlots.Length; ++i)
        {
            var curSlot = CreatureSlots[i] as AutoCreatureSlot;
            // Writes into the shared settings entry, replacing any earlier table: 17 running
            // totals, one per level where an evolution or a skill unlock happens.
            autoCreaturebaseSettings[i].allUpgradeCosts = new BigNumber[17];

            BigNumber totalUpgradeCost = new BigNumber();
            int level;
            int startLevel = 1;
            int[] requireSkillLevel = curSlot.AllCreatureSkillLevelsRequirement;
            int skillIndex = 0;
            int upgradeLevelArrayIndex = 0;

            bool addUpgradeCostLevel = false;
            bool recalculateCount = false;

            // Walks levels 1 to 2000. At the evolve level the evolution cost replaces the normal
            // upgrade cost, and recalculateCount stays true for every later level. At a skill
            // requirement level the skill cost is added. Each milestone records the rounded
            // running total. For example, with EvolveLevel 10 and a first skill requirement of 10,
            // level 10 adds both costs and is recorded once.
            for (int l = 0; l < 2000; l++)
            {
                level = startLevel + l;

                BigNumber upgradecost = new BigNumber();
                if (level == curSlot.EvolveLevel)
                {
                    upgradecost = FormulaCalculations.CalculateAutoCreatureEvolutionCost(curSlot, curSlot.EvolveLevel);
                    addUpgradeCostLevel = true;
                    recalculateCount = true;
                }
                else
                    upgradecost = FormulaCalculations.CalculateCreatureUpgradeCost(curSlot, level, recalculateCount);

                if (level == requireSkillLevel[skillIndex])
                {
                    addUpgradeCostLevel = true;
                    BigNumber skillcost = FormulaCalculations.CalculateAutoCreatureSkillCost(curSlot, level, recalculateCount);

                    upgradecost += skillcost;

                    skillIndex++;
                    // The index stops at the last requirement; later levels are higher, so it
                    // cannot match again.
                    if (skillIndex >= requireSkillLevel.Length)
                        skillIndex--;
                }

                totalUpgradeCost = BigNumber.Round(totalUpgradeCost + upgradecost);

                if (addUpgradeCostLevel)
                {
                    addUpgradeCostLevel = false;

                    autoCreaturebaseSettings[i].allUpgradeCosts[upgradeLevelArrayIndex] = totalUpgradeCost;
                    upgradeLevelArrayIndex++;
                    // Once 17 entries are filled, the index stays at 16, so any later milestone
                    // overwrites the last entry.
                    if (upgradeLevelArrayIndex >= 17)
                        upgradeLevelArrayIndex--;
                }

                
            }
        }
    }

    public override void RecalculateCreatureSlotStats(CreatureSlot slot)
    {
        base.RecalculateCreatureSlotStats(slot);

        var autoSlot = slot as AutoCreatureSlot;

        if (autoSlot.Level > 0)
        {
            // Percent bonuses add up: for example 20 + 10 + 5 = 35 gives FinalDPS =
            // FinalDPSBeforeSkill * 1.35.
            var totalSkillDamageIncrease = autoSlot.SkillDamageIncrease 
                + MonoSingleton<GlobalStatSystem>.Instance.AllCreatureSkillDamageIncrease 
                + MonoSingleton<GlobalStatSystem>.Instance.AllAutoCreatureSkillDamageIncrease;

            autoSlot.FinalDPSBeforeSkill = FormulaCalculations.CalculateCreatureDamage(autoSlot, slot.Level, false);
            autoSlot.FinalDPS = autoSlot.FinalDPSBeforeSkill * (1f + totalSkillDamageIncrease / 100f);
        }
        else
        {
            // A slot at level 0 contributes nothing to the totals.
            autoSlot.FinalDPSBeforeSkill = 0;
            autoSlot.FinalDPS = 0;
        }
        autoSlot.FinalSpawnInterval = FormulaCalculations.CalculateSpawnInterval(autoSlot);

        autoSlot.FinalDamage = autoSlot.FinalDPS * autoSlot.SpawnInterval;

        IsCreatureSlotsRequireRecalculation = true;
        // The slot raises its own notification after its final values are set and the system is
        // flagged.
        autoSlot.TriggerStatsRecalculated();
    }

    public void LearnNextSkill(AutoCreatureSlot slot)
    {
        // CurrentSkillUnlock is read as the index of the next skill before it is incremented: with
        // 2 learned, skills[2] is applied and the count becomes 3.
        AddStat(slot, (slot.BaseSetting as AutoCreatureSlotBaseSetting).skills[slot.CurrentSkillUnlock].statBonus);
        slot.CurrentSkillUnlock += 1;
    }

    public void RecalculateTotalDPS()
    {
        TotalAutoCreatureDPSBeforeSkill = 0;
        TotalAutoCreatureDPS = 0;

        for (int i = 0; i < CreatureSlots.Length; ++i)
        {
            TotalAutoCreatureDPSBeforeSkill += (CreatureSlots[i] as AutoCreatureSlot).FinalDPSBeforeSkill;
            TotalAutoCreatureDPS += (CreatureSlots[i] as AutoCreatureSlot).FinalDPS;
        }

        // Listeners are told only after both totals have been rebuilt.
        if (OnTotalAutoCreatureDPSRecalculated != null)
            OnTotalAutoCreatureDPSRecalculated();
    }

    public int GetTotalSkillsLearned()
    {
        int totalSkill = 0;

        foreach (var slot in CreatureSlots)
        {
            // CurrentSkillUnlock counts the skills already learned on each slot, so the sum is the
            // number learned across all slots.
            totalSkill += (slot as AutoCreatureSlot).CurrentSkillUnlock;
        }

        return totalSkill;
    }

    public int GetTotalLevels()
    {
        int totalLevel = 0;

        for (int i = 0; i < CreatureSlots.Length; i++)
            totalLevel += CreatureSlots[i].Level;

        return totalLevel;
    }

    public void PrestigeReset()
    {
        // Only the slots are rebuilt; veteran flags survive, and the totals stay as they are until
        // RecalculateTotalDPS runs again.
        ResetCreatureSlots();
    }
}
