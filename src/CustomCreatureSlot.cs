/*
 * Stores a custom creature slot's level and final stats in a CustomCreatureSlotSaveData and
 * restores them from one, and supplies random spawn intervals for auto-spawning. The string save
 * path just passes through to the base slot.
 */
using System;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class CustomCreatureSlot : CreatureSlot, IAutoSpawnCreatureSlot
{
    public float minSpawnInterval;
    public float maxSpawnInterval;

    public CustomCreatureSlot() : base()
    {
    }
    
   public override string GetSaveGameData()
    {
        string saveGameData = base.GetSaveGameData();

        return saveGameData;
    }

    public override void LoadSaveGameData(int versionNumber, string dataString)
    {
        base.LoadSaveGameData(versionNumber, dataString);
    }
    
    public CreatureSlotSaveData GetSaveGameDataClass()
    {
        CustomCreatureSlotSaveData customCreatureSlotSaveData = new CustomCreatureSlotSaveData();

        // Level is stored as a plain int and cast back to ObscuredInt on load.
        customCreatureSlotSaveData.Lvl = (int)this.Level;
        customCreatureSlotSaveData.Damage = this.FinalDamage;
        customCreatureSlotSaveData.CritRate = this.FinalCriticalChance;
        customCreatureSlotSaveData.CritDamage = this.FinalCriticalDamage;
        customCreatureSlotSaveData.Dodge = this.FinalDodgeChance;
        customCreatureSlotSaveData.Speed = this.FinalSpeed;

        return customCreatureSlotSaveData;
    }

    public void LoadSaveGameDataClass(CreatureSlotSaveData dataClass)
    {
        // Any other save data type is ignored, so the slot keeps its current values.
        if (dataClass is CustomCreatureSlotSaveData)
        {
            CustomCreatureSlotSaveData customCreatureSlotSaveData = dataClass as CustomCreatureSlotSaveData;

            this.Level = (ObscuredInt)customCreatureSlotSaveData.Lvl;
            this.FinalDamage = customCreatureSlotSaveData.Damage;
            this.FinalCriticalChance = customCreatureSlotSaveData.CritRate;
            this.FinalCriticalDamage = customCreatureSlotSaveData.CritDamage;
            this.FinalDodgeChance = customCreatureSlotSaveData.Dodge;
            this.FinalSpeed = customCreatureSlotSaveData.Speed;
        }
    }

    /// <summary>
    /// Each read draws a new float between minSpawnInterval and maxSpawnInterval. Example: with 2
    /// and 5, one read might return 3.7 and the next 4.1.
    /// </summary>
    public float AutoSpawnInterval
    {
        get
        {
            return UnityEngine.Random.Range(minSpawnInterval, maxSpawnInterval);
        }
    }

    /// <summary>
    /// Auto-spawn follows the slot's own IsEnabled flag.
    /// </summary>
    public bool IsAutoSpawnEnabled
    {
        get
        {
            return IsEnabled;
        }
    }
}
