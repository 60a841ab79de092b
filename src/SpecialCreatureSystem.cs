/// <summary>
/// Holds the two special crab creature slots in a lazily created singleton that registers itself
/// with SaveGameSystem under the key Special. Init builds both slots, each with its own base
/// settings, and sets up auto-spawning for them. Lookups, skin changes and unlock checks then read
/// those slots. When loading a save older than version 39, the first slot's unlocked skins are
/// copied to the second.
/// </summary>
public class SpecialCreatureSystem : CreatureSystem
{
    public enum CreatureType
    {
        EvmevanCrab = 1,

        MiniEvmevanCrab = 2
    }

    /// <summary>
    /// Set by Init and cleared by DestroyInstance; the next read of Instance creates a new one.
    /// </summary>
    static SpecialCreatureSystem instance;

    public static SpecialCreatureSystem Instance
    {
        get
        {
            Init();
            return instance;
        }
    }

    public static void DestroyInstance()
    {
        instance = null;
    }

    /// <summary>
    /// Creates, fills and registers the instance only when none exists, so repeated calls do
    /// nothing.
    /// </summary>
    public static void Init()
    {
        if (instance == null)
        {
            instance = new SpecialCreatureSystem();

            instance.ResetCreatureSlots();

            SaveGameSystem.Instance.RegisterSaveGameData("Special", instance);
        }
    }

    public void ResetCreatureSlots()
    {
        CreatureSettings creatureSettings = CreatureSettings.Instance;

        // Slot 0 uses the crab settings and slot 1 the mini crab settings; CreatureType values 1
        // and 2 map to these indexes.
        CreatureSlots = new CreatureSlot[2];
        
        CreatureSlots[0] = new EvmevanCrabSlot();
        CreatureSlots[0].CreatureType = UpgradeSystem.CreatureUpgradeType.SpecialCreature;
        CreatureSlots[0].BaseSetting = creatureSettings.evmevanCrabSetting;

        CreatureSlots[1] = new EvmevanCrabSlot();
        CreatureSlots[1].CreatureType = UpgradeSystem.CreatureUpgradeType.SpecialCreature;
        CreatureSlots[1].BaseSetting = creatureSettings.miniEvmevanCrabSetting;
        
        CreatureSpawnManager.Instance.CreateAutoSpawn((SpecialCreatureSlot)CreatureSlots[0], false);
        CreatureSpawnManager.Instance.CreateAutoSpawn((SpecialCreatureSlot)CreatureSlots[1], false);
    }
    
    /// <summary>
    /// Recomputes the slot's stats, then lets the slot raise its recalculated event.
    /// </summary>
    public override void RecalculateCreatureSlotStats(CreatureSlot slot)
    {
        ((SpecialCreatureSlot)slot).RecalculateStats();
        
        slot.TriggerStatsRecalculated();
    }

    public void UnlockCreatureSlot(CreatureType creatureType)
    {
        UnlockCreatureSlot(GetCreatureSlotByCreatureType(creatureType));
    }

    /// <summary>
    /// Maps EvmevanCrab to slot 0 and MiniEvmevanCrab to slot 1; any other value returns null.
    /// </summary>
    public SpecialCreatureSlot GetCreatureSlotByCreatureType(CreatureType creatureType)
    {
        SpecialCreatureSlot creatureSlot = null;

        switch (creatureType)
        {
            case CreatureType.EvmevanCrab:
                creatureSlot = CreatureSlots[0] as SpecialCreatureSlot;
                break;
            
            case CreatureType.MiniEvmevanCrab:
                creatureSlot = CreatureSlots[1] as SpecialCreatureSlot;
                break;
        }

        return creatureSlot;
    }
    
    /// <summary>
    /// Unlocks the skin on every slot and selects it there.
    /// </summary>
    public void UnlockSpecialSkins(string skinName)
    {
        for (int i = 0; i < CreatureSlots.Length; i++)
        {
            var specialCreatureSlot = CreatureSlots[i] as SpecialCreatureSlot;
            specialCreatureSlot.UnlockSkin(skinName);
            specialCreatureSlot.SelectSkin(skinName);
        }
    }
    
    /// <summary>
    /// Only slot 0 is checked; an empty slot array gives false.
    /// </summary>
    public bool HasSpecialSkins(string skinName)
    {
        if (CreatureSlots.HasIndex(0) && (CreatureSlots[0] as SpecialCreatureSlot).UnlockedSkins.Contains(skinName))
        {
            return true;
        }

        return false;
    }
    
    /// <summary>
    /// True when at least one slot is unlocked.
    /// </summary>
    public bool CheckHasEvmevanCrabs()
    {
        for (int i = 0; i < CreatureSlots.Length; i++)
        {
            if (!CreatureSlots[i].IsLocked)
            {
                return true;
            }
        }

        return false;
    }
    
    public void PrestigeReset()
    {
        RecalculateAllCreatureSlotStats();
    }
    
    public override string GetSaveGameData()
    {
        return base.GetSaveGameData();
    }
    
    public override void LoadSaveGameData(int versionNumber, string dataString)
    {
        base.LoadSaveGameData(versionNumber, dataString);
        // For older saves, every skin unlocked on slot 0 is also unlocked on slot 1.
        if (versionNumber < 39)
        {
            var leader = CreatureSlots[0] as SpecialCreatureSlot;
            var mini = CreatureSlots[1] as SpecialCreatureSlot;
            for (int i = 0; i < leader.UnlockedSkins.Count; i++)
            {
                mini.UnlockSkin(leader.UnlockedSkins[i]);
            }
        }
    }
}
