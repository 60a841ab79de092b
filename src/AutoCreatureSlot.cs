using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// A queen: an auto creature bought and levelled with gold whose creatures come by themselves.
/// Her first level unlocks her; at the levels of her skills she can learn them
/// (AutoCreatureSystem.LearnNextSkill) and at her evolve level she evolves.
/// </summary>
public class AutoCreatureSlot : CreatureSlot, IAutoSpawnCreatureSlot
{
	/// <summary>Shortest time between two of her creatures, whatever her stats say.</summary>
	public const float MIN_SPAWN_INTERVAL = 0.1f;

	public AutoCreatureSlot() : base()
	{
		CreatureType = UpgradeSystem.CreatureUpgradeType.AutoCreature;
	}

	public AutoCreatureSlotBaseSetting AutoBaseSetting
	{
		get { return BaseSetting as AutoCreatureSlotBaseSetting; }
	}

	/// <summary>Number of her skills learned, in order.</summary>
	public int CurrentSkillUnlock { get; set; }

	public ObscuredInt EvolveLevel { get; private set; }

	/// <summary>A veteran queen keeps the title through prestiges.</summary>
	public bool IsVeteran { get; private set; }

	public BigNumber FinalDPSBeforeSkill { get; set; }
	public BigNumber FinalDPS { get; set; }
	public float FinalSpawnInterval { get; set; }

	/// <summary>Seconds between two of her creatures; each deals FinalDPS times this.</summary>
	public float SpawnInterval
	{
		get { return FinalSpawnInterval; }
	}

	/// <summary>Skill damage percent given to her alone (her skills).</summary>
	public int SkillDamageIncrease
	{
		get { return GetSlotStat(Stat.Type.CreatureSkillDamageIncrease); }
	}

	public CreatureSkill[] Skills
	{
		get { return AutoBaseSetting != null && AutoBaseSetting.skills != null ? AutoBaseSetting.skills : new CreatureSkill[0]; }
	}

	/// <summary>The level each skill asks for, in order (one -1 entry when she has none).</summary>
	public int[] AllCreatureSkillLevelsRequirement
	{
		get
		{
			CreatureSkill[] skills = Skills;
			if (skills.Length == 0)
			{
				return new int[] { -1 };
			}
			int[] levels = new int[skills.Length];
			for (int i = 0; i < skills.Length; i++)
			{
				levels[i] = skills[i].levelRequirement;
			}
			return levels;
		}
	}

	/// <summary>The skill she learns next, or null when all are learned.</summary>
	public CreatureSkill NextSkill
	{
		get { return Skills.HasIndex(CurrentSkillUnlock) ? Skills[CurrentSkillUnlock] : null; }
	}

	public bool IsNextSkillLevelRequirementMet
	{
		get { return NextSkill != null && (int)Level >= NextSkill.levelRequirement; }
	}

	public void SetEvolveLevel(int level)
	{
		EvolveLevel = level;
	}

	public void SetVeteran()
	{
		IsVeteran = true;
	}

	/// <summary>Her first level unlocks her.</summary>
	public override void Upgrade(int levels)
	{
		base.Upgrade(levels);
		if (IsLocked && Level > 0)
		{
			Unlock();
		}
	}

	public float AutoSpawnInterval
	{
		get
		{
			float interval = FinalSpawnInterval > 0f ? FinalSpawnInterval : FormulaCalculations.CalculateSpawnInterval(this);
			return Mathf.Max(MIN_SPAWN_INTERVAL, interval);
		}
	}

	public bool IsAutoSpawnEnabled
	{
		get { return !IsLocked && Level > 0; }
	}

	public override IEnumerable<Stat> GetOwnedStats()
	{
		var stats = new List<Stat>();
		CreatureSkill[] skills = Skills;
		for (int i = 0; i < CurrentSkillUnlock && i < skills.Length; i++)
		{
			if (skills[i].statBonus != null)
			{
				stats.Add(skills[i].statBonus);
			}
		}
		return stats;
	}

	public override string GetSaveGameData()
	{
		return JsonConvert.SerializeObject(new AutoCreatureSlotSaveData { Lvl = Level, Skill = CurrentSkillUnlock, Veteran = IsVeteran });
	}

	public override void LoadSaveGameData(int versionNumber, string dataString)
	{
		AutoCreatureSlotSaveData data = JsonConvert.DeserializeObject<AutoCreatureSlotSaveData>(dataString);
		if (data == null)
		{
			return;
		}
		Level = Mathf.Max(0, data.Lvl);
		CurrentSkillUnlock = Mathf.Clamp(data.Skill, 0, Skills.Length);
		if (data.Veteran)
		{
			IsVeteran = true;
		}
		SetLockedSilently(Level <= 0);
	}
}
