/*
 * Holds a creature's four chosen part settings, turns them into a save record of short key strings
 * and back, and tracks each part's level with stat bonuses scaled by that level. Saving writes
 * each part's shortKey. Loading resolves stored keys through a dictionary of part data.
 */
using System;
using System.Collections.Generic;


[Serializable]
public class CustomCreatureData
{
    public CustomCreaturePartSettings bodyPartSettings;
    public CustomCreaturePartSettings leftClawPartSettings;
    public CustomCreaturePartSettings rightClawPartSettings;
    public CustomCreaturePartSettings legsPartSettings;

    
    
    /// <summary>
    /// Any slot value not matched below falls back to the body settings.
    /// </summary>
    public CustomCreaturePartSettings GetPartSettingsBySlot(CustomCreaturePartSettings.Slot _slot)
    {
        switch (_slot)
        {
            case CustomCreaturePartSettings.Slot.Body: return bodyPartSettings;
            case CustomCreaturePartSettings.Slot.ClawLeft: return leftClawPartSettings;
            case CustomCreaturePartSettings.Slot.ClawRight: return rightClawPartSettings;
            case CustomCreaturePartSettings.Slot.Legs: return legsPartSettings;
            default: return bodyPartSettings;
        }
    }

    public CustomCreatureSaveData GetSaveDataClass()
    {
        return new CustomCreatureSaveData
        {
            Body = bodyPartSettings.shortKey,
            LClaw = leftClawPartSettings.shortKey,
            RClaw = rightClawPartSettings.shortKey,
            Legs = legsPartSettings.shortKey,
        };
    }

    /// <summary>
    /// A slot is replaced only when its saved key is non-empty and found in the dictionary, so a
    /// blank or unknown key keeps the current part.
    /// </summary>
    public void LoadSaveDataClass(CustomCreatureSaveData dataClass, Dictionary<string, CustomCreaturePartData> partDataDict)
    {
        if (!String.IsNullOrEmpty(dataClass.Body) && partDataDict.ContainsKey(dataClass.Body))
        {
            bodyPartSettings = partDataDict[dataClass.Body].PartSettings;
        }
        if (!String.IsNullOrEmpty(dataClass.LClaw) && partDataDict.ContainsKey(dataClass.LClaw))
        {
            leftClawPartSettings = partDataDict[dataClass.LClaw].PartSettings;
        }
        if (!String.IsNullOrEmpty(dataClass.RClaw) && partDataDict.ContainsKey(dataClass.RClaw))
        {
            rightClawPartSettings = partDataDict[dataClass.RClaw].PartSettings;
        }
        if (!String.IsNullOrEmpty(dataClass.Legs) && partDataDict.ContainsKey(dataClass.Legs))
        {
            legsPartSettings = partDataDict[dataClass.Legs].PartSettings;
        }
    }
}

public class CustomCreaturePartData
{
    public bool IsNew;
    private CustomCreaturePartSettings partSettings;
    private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt level;

    /// <summary>
    /// Starts empty and is sized on the first Level assignment, one entry per base bonus in the
    /// same order.
    /// </summary>
    private Stat[] statBonusList = new Stat[0];

    public CustomCreaturePartData(CustomCreaturePartSettings _partSettings)
    {
        partSettings = _partSettings;
    }

    public string Key
    {
        get { return partSettings.shortKey; }
    }

    public CustomCreaturePartSettings PartSettings
    {
        get { return partSettings; }
    }

    public int Level 
    {
        get { return level;}
        set
        {
            level = value;
            RecalculateStatBonus();
        }
    }

    public bool IsUnlocked
    {
        // Level 0 keeps the part locked, with all bonuses at zero.
        get { return Level > 0; }
    }

    public Stat[] StatBonus
    {
        get { return statBonusList; }
    }

    private void RecalculateStatBonus()
    {
        // The array is built only while empty; with no base bonuses it stays empty and this check
        // repeats on every call.
        if(statBonusList.Length < 1)
        {
            statBonusList = new Stat[partSettings.statBonus.Length];
            for(int i=0; i < partSettings.statBonus.Length; i++)
            {
                Stat newBonus = new Stat(partSettings.statBonus[i].type, 0);
                statBonusList[i] = newBonus;
            }
        }
        
        for(int i=0; i < statBonusList.Length; i++)
        {
            // Bonus is base amount times level, e.g. base 5 at Level 3 gives 15; indexes line up
            // because the array was built from this same list.
            statBonusList[i].amount = partSettings.statBonus[i].amount * Level;
        }

    }
}
