using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The crystals the player holds: three types (amethyst, emerald, garnet, one per creature family)
/// of crystalsPerType crystals each. Every crystal held adds damagePerCrystal percent to its
/// family's damage; each complete set of a type (one of each of its crystals) and each full set
/// (one of every crystal) multiplies that bonus. The bonus goes into GlobalStatSystem as the
/// family's damage increase. Saved under "Crystal".
/// </summary>
public class CrystalManager : MonoSingleton<CrystalManager>, ISaveGameDataHandler
{
    public enum CrystalType
    {
        Amethyst,
        Emerald,
        Garnet
    }

    private class CrystalManagerSaveData
    {
        public int[] Counts;
        public bool[] New;
    }

    private static readonly Stat.Type[] familyDamageStats = new Stat.Type[]
    {
        Stat.Type.AllKrillDamageIncrease,
        Stat.Type.AllCrabDamageIncrease,
        Stat.Type.AllLobsterDamageIncrease,
    };

    public int crystalsPerType = 6;
    /// <summary>Family damage percent each crystal held adds.</summary>
    public int damagePerCrystal = 5;
    /// <summary>A type's multiplier grows by this for each complete set of it (1 set: x2).</summary>
    public int setMultiplierStep = 1;
    /// <summary>The full-set multiplier grows by this for each full set (1 full set: x2).</summary>
    public int fullSetMultiplierStep = 1;
    /// <summary>Sprite of each crystal by index; crystals without one show the shared crystal sprite.</summary>
    public tk2dSpriteData[] crystalSprites;

    /// <summary>Raised with the catalogue entry of each crystal acquired.</summary>
    public event Action<CrystalData> OnCrystalAcquired;

    private CrystalData[] crystals;
    private readonly List<CrystalData> newAcquiredCrystals = new List<CrystalData>();
    private readonly Stat[] appliedStats = new Stat[3];

    protected override void init()
    {
        base.init();

        SaveGameSystem.Instance.RegisterSaveGameData("Crystal", this);
    }

    /// <summary>
    /// Every crystal with the count held, made on first use from crystalsPerType (so a scene can
    /// set it after the manager starts).
    /// </summary>
    private CrystalData[] Catalogue
    {
        get
        {
            if (crystals == null)
            {
                int typeCount = Enum.GetValues(typeof(CrystalType)).Length;
                crystals = new CrystalData[typeCount * Mathf.Max(1, crystalsPerType)];
                for (int i = 0; i < crystals.Length; i++)
                {
                    crystals[i] = new CrystalData { crystalIndex = i };
                }
            }
            return crystals;
        }
    }

    public int TotalCrystalCount
    {
        get
        {
            int total = 0;
            for (int i = 0; i < Catalogue.Length; i++)
            {
                total += Catalogue[i].crystalCount;
            }
            return total;
        }
    }

    public CrystalData GetCrystalDataByIndex(int crystalIndex)
    {
        return Catalogue[crystalIndex];
    }

    /// <summary>The catalogue entries (with the counts held) of one type, in index order.</summary>
    public CrystalData[] GetCrystalDataByType(CrystalType type)
    {
        int perType = Mathf.Max(1, crystalsPerType);
        CrystalData[] result = new CrystalData[perType];
        Array.Copy(Catalogue, (int)type * perType, result, 0, perType);
        return result;
    }

    /// <summary>A new crystal of count 1, any of the catalogue with the same chance; not yet held.</summary>
    public CrystalData GetRandomNewCrystal()
    {
        return new CrystalData { crystalIndex = UnityEngine.Random.Range(0, Catalogue.Length), crystalCount = 1 };
    }

    /// <summary>New crystals of count 1, one for each crystal of which the player holds the fewest.</summary>
    public List<CrystalData> GetMinCrystals()
    {
        int min = int.MaxValue;
        for (int i = 0; i < Catalogue.Length; i++)
        {
            min = Mathf.Min(min, Catalogue[i].crystalCount);
        }
        var result = new List<CrystalData>();
        for (int i = 0; i < Catalogue.Length; i++)
        {
            if (Catalogue[i].crystalCount == min)
            {
                result.Add(new CrystalData { crystalIndex = i, crystalCount = 1 });
            }
        }
        return result;
    }

    /// <summary>
    /// Adds the crystal's count (at least one) to those held, marks it new, and remembers it among
    /// the newly acquired crystals until ResetNewAcquiredCrystals.
    /// </summary>
    public void AcquireCrystal(CrystalData crystalData)
    {
        if (crystalData == null || crystalData.crystalIndex < 0 || crystalData.crystalIndex >= Catalogue.Length)
        {
            return;
        }
        CrystalData held = Catalogue[crystalData.crystalIndex];
        held.crystalCount += Mathf.Max(1, crystalData.crystalCount);
        held.isNewCrystal = true;
        newAcquiredCrystals.Add(crystalData);

        UpdateStats();

        if (OnCrystalAcquired != null)
        {
            OnCrystalAcquired(held);
        }
    }

    /// <summary>Acquires each crystal of the list; empty entries are skipped.</summary>
    public void AcquireCrystal(CrystalData[] crystalDataList)
    {
        if (crystalDataList == null)
        {
            return;
        }
        for (int i = 0; i < crystalDataList.Length; i++)
        {
            AcquireCrystal(crystalDataList[i]);
        }
    }

    public List<CrystalData> GetNewAcquiredCrystals()
    {
        return new List<CrystalData>(newAcquiredCrystals);
    }

    public void ResetNewAcquiredCrystals()
    {
        newAcquiredCrystals.Clear();
    }

    /// <summary>Marks every crystal as seen.</summary>
    public void UnsetAllNewCrystals()
    {
        for (int i = 0; i < Catalogue.Length; i++)
        {
            Catalogue[i].isNewCrystal = false;
        }
    }

    public tk2dSpriteData GetCrystalSprite(CrystalData crystalData)
    {
        if (crystalData != null && crystalSprites != null && crystalData.crystalIndex >= 0 && crystalData.crystalIndex < crystalSprites.Length && crystalSprites[crystalData.crystalIndex] != null)
        {
            return crystalSprites[crystalData.crystalIndex];
        }
        return MonoSingleton<SpriteSettingManager>.Instance.uiCrystalSprite;
    }

    /// <summary>Complete sets of a type: the fewest held of any one of its Catalogue.</summary>
    public int GetCrystalSetCount(CrystalType type)
    {
        int min = int.MaxValue;
        foreach (CrystalData crystal in GetCrystalDataByType(type))
        {
            min = Mathf.Min(min, crystal.crystalCount);
        }
        return min;
    }

    /// <summary>Full sets: the fewest held of any crystal.</summary>
    public int GetCrystalFullSetCount()
    {
        int min = int.MaxValue;
        for (int i = 0; i < Catalogue.Length; i++)
        {
            min = Mathf.Min(min, Catalogue[i].crystalCount);
        }
        return min;
    }

    /// <summary>The multiplier a number of complete sets gives: 0 (none) for no set, else 1 + sets * step.</summary>
    public int GetCrystalSetDamageMultiplier(int setCount)
    {
        return setCount > 0 ? 1 + setCount * setMultiplierStep : 0;
    }

    public int GetCrystalSetDamageMultiplier(CrystalType type)
    {
        return GetCrystalSetDamageMultiplier(GetCrystalSetCount(type));
    }

    public int GetCrystalFullSetDamageMultiplier(int fullSetCount)
    {
        return fullSetCount > 0 ? 1 + fullSetCount * fullSetMultiplierStep : 0;
    }

    public int GetCrystalFullSetDamageMultiplier()
    {
        return GetCrystalFullSetDamageMultiplier(GetCrystalFullSetCount());
    }

    /// <summary>
    /// The family damage percent a type's crystals give: damagePerCrystal for each held, times the
    /// set and full-set multipliers (each at least 1).
    /// </summary>
    public int GetCrystalBonusDamageStatAmount(CrystalType type)
    {
        int count = 0;
        foreach (CrystalData crystal in GetCrystalDataByType(type))
        {
            count += crystal.crystalCount;
        }
        return count * damagePerCrystal * Mathf.Max(1, GetCrystalSetDamageMultiplier(type)) * Mathf.Max(1, GetCrystalFullSetDamageMultiplier());
    }

    /// <summary>Replaces each family's crystal stat in GlobalStatSystem with the current bonus.</summary>
    private void UpdateStats()
    {
        GlobalStatSystem stats = MonoSingleton<GlobalStatSystem>.Instance;
        for (int i = 0; i < appliedStats.Length; i++)
        {
            int amount = GetCrystalBonusDamageStatAmount((CrystalType)i);
            if (appliedStats[i] != null && appliedStats[i].amount == amount)
            {
                continue;
            }
            stats.RemoveStat(appliedStats[i]);
            appliedStats[i] = amount != 0 ? new Stat(familyDamageStats[i], amount) : null;
            stats.AddStat(appliedStats[i]);
        }
    }

    #region ISaveGameDataHandler

    public string GetSaveGameData()
    {
        var data = new CrystalManagerSaveData { Counts = new int[Catalogue.Length], New = new bool[Catalogue.Length] };
        for (int i = 0; i < Catalogue.Length; i++)
        {
            data.Counts[i] = Catalogue[i].crystalCount;
            data.New[i] = Catalogue[i].isNewCrystal;
        }
        return JsonConvert.SerializeObject(data);
    }

    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        var data = JsonConvert.DeserializeObject<CrystalManagerSaveData>(dataString);
        if (data == null || data.Counts == null)
        {
            return;
        }
        for (int i = 0; i < Catalogue.Length; i++)
        {
            Catalogue[i].crystalCount = i < data.Counts.Length ? Mathf.Max(0, data.Counts[i]) : 0;
            Catalogue[i].isNewCrystal = data.New != null && i < data.New.Length && data.New[i];
        }
        UpdateStats();
    }

    #endregion
}
