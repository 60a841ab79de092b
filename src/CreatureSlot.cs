using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Evmevan;
using Newtonsoft.Json;

/// <summary>
/// One creature the player owns (a crab, a queen, a special or custom creature): its level, lock,
/// the stat bonuses given to it alone, its final stats (set by its CreatureSystem) and its skin.
/// Changes that alter its stats raise OnStatsChanged; the system then recalculates them and the
/// slot raises OnStatsRecalculated.
/// </summary>
public class CreatureSlot
{
	private readonly Dictionary<Stat.Type, int> slotStats = new Dictionary<Stat.Type, int>();
	// Bonuses this slot handed to GlobalStatSystem, taken back by ClearStats.
	private readonly List<Stat> globalStats = new List<Stat>();
	private bool isLocked = true;

	public CreatureSlot()
	{
		Level = 0;
		SelectedSkin = string.Empty;
	}

	public ObscuredInt Level { get; set; }
	public UpgradeSystem.CreatureUpgradeType CreatureType { get; set; }
	public CreatureSlotBaseSetting BaseSetting { get; set; }

	public bool IsLocked
	{
		get { return isLocked; }
	}

	/// <summary>An unlocked slot is in play: its creatures spawn and fight.</summary>
	public bool IsEnabled
	{
		get { return !isLocked; }
	}

	#region Final stats
	public BigNumber FinalDamage { get; set; }
	public float FinalSpeed { get; set; }
	/// <summary>Percent chance of a critical hit.</summary>
	public float FinalCriticalChance { get; set; }
	/// <summary>Damage of a critical hit in percent of a normal one (200 doubles it).</summary>
	public float FinalCriticalDamage { get; set; }
	public float FinalDodgeChance { get; set; }
	/// <summary>Percent of extra damage against bosses.</summary>
	public float FinalDamageVsBoss { get; set; }

	/// <summary>The critical damage as a multiplier, e.g. 2.5 for 250%.</summary>
	public float FinalCriticalDamageMultiplier
	{
		get { return FinalCriticalDamage / 100f; }
	}
	#endregion

	#region Events
	/// <summary>Level or slot stats changed: the owning system recalculates the final stats.</summary>
	public event Action<CreatureSlot> OnStatsChanged;
	/// <summary>The final stats were recalculated.</summary>
	public event Action<CreatureSlot> OnStatsRecalculated;
	/// <summary>The creature itself changed (an evolution, a skin): its name or look is new.</summary>
	public event Action<CreatureSlot> OnCreatureChanged;
	public event Action<CreatureSlot> OnUnlocked;
	#endregion

	#region Creature data
	/// <summary>What the slot's creature currently is (an evolved crab has its evolution's data).</summary>
	public virtual CreatureData CreatureData
	{
		get { return BaseSetting != null ? BaseSetting.creatureData : null; }
	}

	public Creature.Family CreatureFamily
	{
		get { return BaseSetting != null ? BaseSetting.family : Creature.Family.Krill; }
	}

	/// <summary>The sheet of Language that holds this kind of creature's texts.</summary>
	protected virtual string LanguageSheet
	{
		get
		{
			switch (CreatureType)
			{
				case UpgradeSystem.CreatureUpgradeType.AutoCreature:
					return "AutoCreatures";
				case UpgradeSystem.CreatureUpgradeType.SpecialCreature:
					return "SpecialCreatures";
				case UpgradeSystem.CreatureUpgradeType.CustomCreature:
					return "CustomCreatures";
				default:
					return "PlayerCreatures";
			}
		}
	}

	public string CreatureName
	{
		get
		{
			CreatureData data = CreatureData;
			return data != null ? Language.Get(data.shortKey + "_name", LanguageSheet) : string.Empty;
		}
	}

	public virtual string CreatureDescription
	{
		get
		{
			CreatureData data = CreatureData;
			return data != null ? Language.Get(data.shortKey + "_desc", LanguageSheet) : string.Empty;
		}
	}

	/// <summary>The creature's picture: the selected skin's when it has one, else its own.</summary>
	public virtual tk2dSpriteData CreatureThumbnailSprite
	{
		get
		{
			CreatureSkinData skin = GetSkinData(SelectedSkin);
			if (skin != null && skin.upgradeThumbnail != null)
			{
				return skin.upgradeThumbnail;
			}
			CreatureData data = CreatureData;
			return data != null ? data.upgradeThumbnail : null;
		}
	}
	#endregion

	#region Skins
	/// <summary>Name of the skin worn; empty for the creature's own look.</summary>
	public string SelectedSkin { get; protected set; }

	/// <summary>The skin of that name among the creature's skins, or null.</summary>
	public CreatureSkinData GetSkinData(string name)
	{
		if (string.IsNullOrEmpty(name) || BaseSetting == null || BaseSetting.skinDataList == null)
		{
			return null;
		}
		for (int i = 0; i < BaseSetting.skinDataList.Count; i++)
		{
			if (BaseSetting.skinDataList[i] != null && BaseSetting.skinDataList[i].name == name)
			{
				return BaseSetting.skinDataList[i];
			}
		}
		return null;
	}
	#endregion

	#region Level and lock
	public virtual void Unlock()
	{
		if (!isLocked)
		{
			return;
		}
		isLocked = false;
		if (OnUnlocked != null)
		{
			OnUnlocked(this);
		}
		TriggerStatsChanged();
	}

	/// <summary>Locks the slot again (a reset); raises no unlock event.</summary>
	public void Lock()
	{
		isLocked = true;
	}

	/// <summary>Adds levels (none for zero or less) and asks for a recalculation.</summary>
	public virtual void Upgrade(int levels)
	{
		if (levels <= 0)
		{
			return;
		}
		Level = Level + levels;
		TriggerStatsChanged();
	}
	#endregion

	#region Slot stats
	/// <summary>Stat types that belong to one slot; all others are the whole game's (GlobalStatSystem).</summary>
	public static bool IsSlotStatType(Stat.Type type)
	{
		return type == Stat.Type.CreatureDamageIncrease || type == Stat.Type.CreatureSkillDamageIncrease;
	}

	/// <summary>Total of a slot stat type given to this slot.</summary>
	public int GetSlotStat(Stat.Type type)
	{
		int total;
		return slotStats.TryGetValue(type, out total) ? total : 0;
	}

	public void AddSlotStat(Stat stat)
	{
		int total;
		slotStats.TryGetValue(stat.type, out total);
		slotStats[stat.type] = total + stat.amount;
		TriggerStatsChanged();
	}

	/// <summary>Gives a bonus to the whole game on behalf of this slot, so ClearStats can take it back.</summary>
	public void AddGlobalStat(Stat stat)
	{
		globalStats.Add(stat);
		MonoSingleton<GlobalStatSystem>.Instance.AddStat(stat);
	}

	/// <summary>Takes back every bonus given to or through this slot.</summary>
	public void ClearStats()
	{
		slotStats.Clear();
		if (globalStats.Count > 0)
		{
			Stat[] given = globalStats.ToArray();
			globalStats.Clear();
			for (int i = 0; i < given.Length; i++)
			{
				MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(given[i]);
			}
		}
	}

	/// <summary>The bonuses the slot's saved state implies (learned skills, chosen evolutions), given again on load.</summary>
	public virtual IEnumerable<Stat> GetOwnedStats()
	{
		return new Stat[0];
	}
	#endregion

	#region Event triggers
	public void TriggerStatsChanged()
	{
		if (OnStatsChanged != null)
		{
			OnStatsChanged(this);
		}
	}

	public void TriggerStatsRecalculated()
	{
		if (OnStatsRecalculated != null)
		{
			OnStatsRecalculated(this);
		}
	}

	public void TriggerCreatureChanged()
	{
		if (OnCreatureChanged != null)
		{
			OnCreatureChanged(this);
		}
	}
	#endregion

	#region Save
	public virtual string GetSaveGameData()
	{
		return JsonConvert.SerializeObject(new CreatureSlotSaveData { Lvl = Level });
	}

	public virtual void LoadSaveGameData(int versionNumber, string dataString)
	{
		CreatureSlotSaveData data = JsonConvert.DeserializeObject<CreatureSlotSaveData>(dataString);
		if (data != null)
		{
			Level = data.Lvl;
		}
	}

	/// <summary>Sets the lock from saved state without raising events.</summary>
	protected void SetLockedSilently(bool locked)
	{
		isLocked = locked;
	}
	#endregion
}
