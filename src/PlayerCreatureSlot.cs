using System.Collections.Generic;
using Evmevan;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// One of the player's tap crabs (one per family). All are levelled together; each evolves on its
/// own at the level requirements of its evolution tiers, choosing one evolution per tier.
/// </summary>
public class PlayerCreatureSlot : CreatureSlot
{
	private readonly List<int> evolutionSelections = new List<int>();

	public PlayerCreatureSlot() : base()
	{
		CreatureType = UpgradeSystem.CreatureUpgradeType.PlayerCreature;
	}

	public new PlayerCreatureSlotBaseSetting BaseSetting
	{
		get { return base.BaseSetting as PlayerCreatureSlotBaseSetting; }
		set { base.BaseSetting = value; }
	}

	/// <summary>Damage percent given to this crab alone (its evolutions).</summary>
	public int DamageIncrease
	{
		get { return GetSlotStat(Stat.Type.CreatureDamageIncrease); }
	}

	/// <summary>Number of evolutions made (0 for the base creature).</summary>
	public int CurrentTier
	{
		get { return evolutionSelections.Count; }
	}

	EvolutionSettings Evolutions
	{
		get { return BaseSetting != null ? BaseSetting.evolutions : null; }
	}

	public override CreatureData CreatureData
	{
		get
		{
			EvolutionData evolution = CurrentEvolutionData;
			return evolution != null ? evolution.creatureData : base.CreatureData;
		}
	}

	public override string CreatureDescription
	{
		get
		{
			if (BaseSetting != null && !string.IsNullOrEmpty(BaseSetting.descriptionKey))
			{
				return Language.Get(BaseSetting.descriptionKey, LanguageSheet);
			}
			return base.CreatureDescription;
		}
	}

	/// <summary>The evolution the crab is now, or null for the base creature.</summary>
	public EvolutionData CurrentEvolutionData
	{
		get { return evolutionSelections.Count > 0 && Evolutions != null ? Evolutions.GetCurrentEvolutionData(evolutionSelections) : null; }
	}

	/// <summary>The tier of the last evolution made, or null before the first.</summary>
	public EvolutionTierData CurrentEvolutionTierData
	{
		get { return evolutionSelections.Count > 0 && Evolutions != null ? Evolutions.GetCurrentTier(evolutionSelections) : null; }
	}

	/// <summary>The tier to evolve into next, or null when every tier is done.</summary>
	public EvolutionTierData NextEvolutionTierData
	{
		get { return Evolutions != null ? Evolutions.GetNextTier(evolutionSelections) : null; }
	}

	public bool IsNextEvolutionLevelRequirementMet
	{
		get
		{
			EvolutionTierData next = NextEvolutionTierData;
			return next != null && (int)Level >= next.levelRequirement;
		}
	}

	/// <summary>The evolution chosen at each tier, in tier order.</summary>
	public EvolutionData[] GetSelectedEvolutionData()
	{
		if (Evolutions == null)
		{
			return new EvolutionData[0];
		}
		return Evolutions.GetSelectedEvolutionData(evolutionSelections);
	}

	/// <summary>The family's name from the "Game" sheet.</summary>
	public string CreatureFamilyName
	{
		get { return Language.Get(GetFamilyKey(CreatureFamily), "Game"); }
	}

	/// <summary>The family's name in the family colour, ending in white.</summary>
	public string CreatureFamilyNameColored
	{
		get
		{
			return string.Format("{0}{1}{2}",
				MonoSingleton<ColorSettingManager>.Instance.GetUiTextCrabFamilyColor(CreatureFamily).ToTk2dTextColorCode(),
				CreatureFamilyName,
				Color.white.ToTk2dTextColorCode());
		}
	}

	static string GetFamilyKey(Creature.Family family)
	{
		switch (family)
		{
			case Creature.Family.Crab:
				return "ui_text_family2";
			case Creature.Family.Lobster:
				return "ui_text_family3";
			default:
				return "ui_text_family1";
		}
	}

	/// <summary>Records the choice at the next tier; returns its evolution, or null if there is none.</summary>
	public EvolutionData AddEvolutionSelection(int choiceIndex)
	{
		EvolutionTierData next = NextEvolutionTierData;
		if (next == null || next.evolutionChoices == null || choiceIndex < 0 || choiceIndex >= next.evolutionChoices.Length)
		{
			return null;
		}
		evolutionSelections.Add(choiceIndex);
		return next.evolutionChoices[choiceIndex];
	}

	public void ClearEvolutionSelections()
	{
		evolutionSelections.Clear();
	}

	/// <summary>The stat bonuses of every chosen evolution.</summary>
	public override IEnumerable<Stat> GetOwnedStats()
	{
		var stats = new List<Stat>();
		foreach (EvolutionData evolution in GetSelectedEvolutionData())
		{
			if (evolution != null && evolution.statBonus != null)
			{
				stats.AddRange(evolution.statBonus);
			}
		}
		return stats;
	}

	public override string GetSaveGameData()
	{
		return JsonConvert.SerializeObject(new PlayerCreatureSlotSaveData { Lvl = Level, Evo = new List<int>(evolutionSelections) });
	}

	public override void LoadSaveGameData(int versionNumber, string dataString)
	{
		PlayerCreatureSlotSaveData data = JsonConvert.DeserializeObject<PlayerCreatureSlotSaveData>(dataString);
		if (data == null)
		{
			return;
		}
		Level = data.Lvl;
		evolutionSelections.Clear();
		if (data.Evo != null)
		{
			// Replays the choices so a choice that no longer fits the tree ends the path there.
			foreach (int choice in data.Evo)
			{
				if (AddEvolutionSelection(choice) == null)
				{
					break;
				}
			}
		}
	}
}
