using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Skill points and what they buy. The skill tree: skills by id (their index in skillSettingsList),
/// learned once each for their cost; the base skill (baseSkillId) is always learned. A reset gives
/// back every point spent on the tree (the first reset is free, later ones cost gems in
/// ResetSkillTreePopUp). The skill lab: upgrade skills that gain levels, and shop skills that
/// activate a special power-up. Learned skills and upgrade levels add their stats to
/// GlobalStatSystem. Kept through prestige; saved under "Skill".
/// </summary>
public class SkillManager : MonoSingleton<SkillManager>, ISaveGameDataHandler
{
    /// <summary>A skill of the tree.</summary>
    public class Skill
    {
        public readonly int id;
        public readonly SkillSettings settings;
        public bool learned;

        public Skill(int id, SkillSettings settings)
        {
            this.id = id;
            this.settings = settings;
        }

        public int Cost
        {
            get { return settings != null ? settings.cost : 0; }
        }
    }

    /// <summary>A lab skill that gains levels; each level adds its settings' stat once more.</summary>
    public class UpgradeSkill
    {
        public readonly UpgradeSkillSettings settings;
        public int Level { get; internal set; }

        public UpgradeSkill(UpgradeSkillSettings settings)
        {
            this.settings = settings;
        }

        /// <summary>Points for the next level: costPerLevel times that level (level 3 at 50 costs 150).</summary>
        public int CostPerLevel
        {
            get { return settings.costPerLevel * (Level + 1); }
        }

        /// <summary>The bonus all levels give together (none at level 0).</summary>
        public Stat CurrentStat
        {
            get { return Level > 0 && settings.stat != null ? new Stat(settings.stat.type, settings.stat.amount * Level) : null; }
        }
    }

    /// <summary>A lab item bought with skill points that activates a special power-up.</summary>
    public class ShopSkill
    {
        public readonly ShopSkillSettings settings;

        public ShopSkill(ShopSkillSettings settings)
        {
            this.settings = settings;
        }

        public int Cost
        {
            get { return settings.Cost; }
        }

        /// <summary>The special power-up the settings' shortKey names (e.g. "massivegold", "autotap").</summary>
        public PowerUp PowerUp
        {
            get
            {
                PowerUpManager manager = MonoSingleton<PowerUpManager>.Instance;
                switch ((settings.shortKey ?? string.Empty).Replace("_", string.Empty).ToLowerInvariant())
                {
                    case "massivegold": return manager.massiveGoldSpecialPowerUp;
                    case "instantkill": return manager.instantKillSpecialPowerUp;
                    case "refreshskill": return manager.refreshSkillSpecialPowerUp;
                    case "autotap": return manager.autoTapSpecialPowerUp;
                    case "monstergold": case "monstergoldboost": return manager.monsterGoldBoostSpecialPowerUp;
                    case "abyssdistance": case "abyssdistanceboost": return manager.abyssDistanceBoostSpecialPowerUp;
                    case "dmgboost": case "damageboost": return manager.dmgBoostSpecialPowerUp;
                    case "autospawn": return manager.autoSpawnSpecialPowerUp;
                    case "burrowcrab": return manager.burrowCrabSpecialPowerUp;
                    default: return null;
                }
            }
        }

        public void Activate()
        {
            PowerUp powerUp = PowerUp;
            if (powerUp == null)
            {
                Debug.LogWarning("SkillManager : no special power-up for shop skill " + settings.shortKey);
                return;
            }
            powerUp.Activate();
        }
    }

    private class SkillManagerSaveData
    {
        public int Points;
        public List<int> Learned = new List<int>();
        public Dictionary<string, int> Upgrades = new Dictionary<string, int>();
        public int FreeResets;
    }

    /// <summary>The tree's skills; a skill's id is its index here.</summary>
    public SkillSettings[] skillSettingsList;
    public int baseSkillId = 0;
    public UpgradeSkillSettings[] upgradeSkillSettingsList;
    public ShopSkillSettings[] shopSkillSettingsList;
    /// <summary>Free resets a new player starts with.</summary>
    public int startingFreeResets = 1;

    private ObscuredInt skillPoints = 0;
    private int freeResets;
    private readonly Dictionary<int, Skill> skills = new Dictionary<int, Skill>();
    private List<UpgradeSkill> upgradeSkills;
    private List<ShopSkill> shopSkills;
    private SkillManagerSaveData pendingSaveData;

    protected override void init()
    {
        base.init();
        freeResets = startingFreeResets;
        SaveGameSystem.Instance.RegisterSaveGameData("Skill", this);
    }

    public int SkillPoints
    {
        get { return skillPoints; }
    }

    /// <summary>Points spent on learned skills of the tree (what a reset gives back).</summary>
    public int SkillPointsSpent
    {
        get
        {
            EnsureBuilt();
            int spent = 0;
            foreach (Skill skill in skills.Values)
            {
                if (skill.learned && skill.id != baseSkillId)
                {
                    spent += skill.Cost;
                }
            }
            return spent;
        }
    }

    public bool HasFreeReset
    {
        get { return freeResets > 0; }
    }

    public List<UpgradeSkill> upgradeSkillList
    {
        get { EnsureBuilt(); return upgradeSkills; }
    }

    public List<ShopSkill> shopSkillList
    {
        get { EnsureBuilt(); return shopSkills; }
    }

    public void AddSkillPoints(int amount)
    {
        skillPoints = Mathf.Max(0, skillPoints + amount);
    }

    public void RemoveFreeReset()
    {
        freeResets = Mathf.Max(0, freeResets - 1);
    }

    /// <summary>The tree skill with this id; an id without settings gives a skill without settings.</summary>
    public Skill FindSkillByID(int id)
    {
        EnsureBuilt();
        Skill skill;
        if (!skills.TryGetValue(id, out skill))
        {
            skill = new Skill(id, null) { learned = id == baseSkillId };
            skills.Add(id, skill);
        }
        return skill;
    }

    /// <summary>Learns the skill if it is not learned yet and the points cover its cost.</summary>
    public bool LearnSkill(Skill skill)
    {
        if (skill == null || skill.learned || skill.Cost > SkillPoints)
        {
            return false;
        }
        AddSkillPoints(-skill.Cost);
        skill.learned = true;
        if (skill.settings != null)
        {
            MonoSingleton<GlobalStatSystem>.Instance.AddStat(skill.settings.stat);
        }
        return true;
    }

    /// <summary>Unlearns every tree skill but the base one and gives back the points spent.</summary>
    public void ResetAllSkills()
    {
        int refund = SkillPointsSpent;
        foreach (Skill skill in skills.Values)
        {
            if (skill.learned && skill.id != baseSkillId)
            {
                skill.learned = false;
                if (skill.settings != null)
                {
                    MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(skill.settings.stat);
                }
            }
        }
        AddSkillPoints(refund);
    }

    /// <summary>Raises a lab skill one level (the caller pays CostPerLevel) and updates its stat.</summary>
    public void UpgradeSkillLevel(UpgradeSkill upgradeSkill)
    {
        SetUpgradeSkillLevel(upgradeSkill, upgradeSkill.Level + 1);
    }

    private void SetUpgradeSkillLevel(UpgradeSkill upgradeSkill, int level)
    {
        GlobalStatSystem stats = MonoSingleton<GlobalStatSystem>.Instance;
        stats.RemoveStat(upgradeSkill.CurrentStat);
        upgradeSkill.Level = Mathf.Max(0, level);
        stats.AddStat(upgradeSkill.CurrentStat);
    }

    /// <summary>Makes the skills from the settings once they are there, then applies loaded data.</summary>
    private void EnsureBuilt()
    {
        if (upgradeSkills != null)
        {
            return;
        }
        upgradeSkills = new List<UpgradeSkill>();
        shopSkills = new List<ShopSkill>();
        if (skillSettingsList != null)
        {
            for (int i = 0; i < skillSettingsList.Length; i++)
            {
                skills[i] = new Skill(i, skillSettingsList[i]) { learned = i == baseSkillId };
            }
        }
        if (!skills.ContainsKey(baseSkillId))
        {
            skills[baseSkillId] = new Skill(baseSkillId, null) { learned = true };
        }
        if (skills[baseSkillId].settings != null)
        {
            MonoSingleton<GlobalStatSystem>.Instance.AddStat(skills[baseSkillId].settings.stat);
        }
        if (upgradeSkillSettingsList != null)
        {
            foreach (UpgradeSkillSettings settings in upgradeSkillSettingsList)
            {
                upgradeSkills.Add(new UpgradeSkill(settings));
            }
        }
        if (shopSkillSettingsList != null)
        {
            foreach (ShopSkillSettings settings in shopSkillSettingsList)
            {
                shopSkills.Add(new ShopSkill(settings));
            }
        }
        if (pendingSaveData != null)
        {
            ApplySaveData(pendingSaveData);
            pendingSaveData = null;
        }
    }

    private void ApplySaveData(SkillManagerSaveData data)
    {
        GlobalStatSystem stats = MonoSingleton<GlobalStatSystem>.Instance;
        foreach (Skill skill in skills.Values)
        {
            bool learned = skill.id == baseSkillId || (data.Learned != null && data.Learned.Contains(skill.id));
            if (skill.learned != learned && skill.settings != null)
            {
                if (learned) stats.AddStat(skill.settings.stat); else stats.RemoveStat(skill.settings.stat);
            }
            skill.learned = learned;
        }
        foreach (UpgradeSkill upgradeSkill in upgradeSkills)
        {
            int level;
            data.Upgrades.TryGetValue(upgradeSkill.settings.shortKey ?? string.Empty, out level);
            SetUpgradeSkillLevel(upgradeSkill, level);
        }
    }

    #region ISaveGameDataHandler

    public string GetSaveGameData()
    {
        EnsureBuilt();
        var data = new SkillManagerSaveData { Points = SkillPoints, FreeResets = freeResets };
        foreach (Skill skill in skills.Values)
        {
            if (skill.learned && skill.id != baseSkillId)
            {
                data.Learned.Add(skill.id);
            }
        }
        foreach (UpgradeSkill upgradeSkill in upgradeSkills)
        {
            data.Upgrades[upgradeSkill.settings.shortKey ?? string.Empty] = upgradeSkill.Level;
        }
        return JsonConvert.SerializeObject(data);
    }

    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        var data = JsonConvert.DeserializeObject<SkillManagerSaveData>(dataString);
        if (data == null)
        {
            return;
        }
        if (data.Upgrades == null)
        {
            data.Upgrades = new Dictionary<string, int>();
        }
        skillPoints = Mathf.Max(0, data.Points);
        freeResets = Mathf.Max(0, data.FreeResets);
        if (upgradeSkills != null)
        {
            ApplySaveData(data);
        }
        else
        {
            pendingSaveData = data;
        }
    }

    #endregion
}
