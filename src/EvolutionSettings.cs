using System.Collections.Generic;
using UnityEngine;
using Evmevan;

/// <summary>
/// Evolution tree: a run of tiers, then optional branches picked by the selection made at the last
/// tier.
/// </summary>
public class EvolutionSettings : ScriptableObject 
{
	//Evolution level requirements are derived from Evolution settings using the index position
	public EvolutionTierData[] tiers;
	public EvolutionSettings[] branches;

	/// <summary>
	/// Gets the next evolution tier, when player has not chosen his evolution yet.
	/// Normal evolution if it has not yet reached a branch path.
	/// Evolution at branch path if evolution level has reached a branch path.
	/// </summary>
	/// <returns>The next evolution tier.</returns>
	/// <param name="evolutionSelections">Evolution selections.</param>
	/// <param name="startingIndex">Starting index.</param>
	public EvolutionTierData GetNextTier(List<int> evolutionSelections, int startingIndex = 0) 
	{
		// The selection count past startingIndex is the number of tiers already done here, so it
		// also indexes the next tier. Example: 3 tiers, 2 selections gives tiers[2].
		if (evolutionSelections.Count - startingIndex < tiers.Length)
		{
			return tiers[evolutionSelections.Count - startingIndex];
		}
		else if (branches.Length > 0)
		{
			// All tiers here are done; the choice made at the last tier picks the branch, which
			// continues from the next selection index. Example: 3 tiers, startingIndex 0 gives
			// branches[selections[2]] at index 3.
			int tierSelection = evolutionSelections[startingIndex + tiers.Length - 1];
			return branches[tierSelection].GetNextTier(evolutionSelections, startingIndex + tiers.Length);
		}

		// Null means no further tier: the end of a tree with no branches.
		return null;
	}

	/// <summary>
	/// Gets the current evolution tier - Gets the latest evolution that the player has allocated/chosen.
	/// Evolution tier or evolution branch tier
	/// </summary>
	/// <returns>The current tier.</returns>
	public EvolutionTierData GetCurrentTier(List<int> evolutionSelections, int startingIndex = 0)
	{
		// This will get the tier of the previous level
		if (evolutionSelections.Count - startingIndex - 1 < tiers.Length)
		{
			// With no selections this index is -1, which throws; callers need at least one
			// selection past startingIndex.
			return tiers[evolutionSelections.Count - startingIndex - 1];
		}
		else if (branches.Length > 0)
		{
			int tierSelection = evolutionSelections[startingIndex + tiers.Length - 1];
			return branches[tierSelection].GetCurrentTier(evolutionSelections, startingIndex + tiers.Length);
		}

		return null;
	}

	/// <summary>
	/// Gets the current evolution data. This is the data from where to get 
	/// evolution name as 
	/// well as stat bonus values and other evolution related matters of the Creature.
	/// </summary>
	/// <returns>The current evolution data.</returns>
	public EvolutionData GetCurrentEvolutionData(List<int> evolutionSelections, int startingIndex = 0)
	{
		if (evolutionSelections.Count - startingIndex - 1 < tiers.Length)
		{
			// The choice inside the current tier is always the latest selection in the whole list.
			return tiers[evolutionSelections.Count - startingIndex - 1].evolutionChoices[evolutionSelections[evolutionSelections.Count - 1]];
		}
		else if (branches.Length > 0)
		{
			// Same branch step as GetNextTier: the last tier's choice picks the subtree.
			int tierSelection = evolutionSelections[startingIndex + tiers.Length - 1];
			return branches[tierSelection].GetCurrentEvolutionData(evolutionSelections, startingIndex + tiers.Length);
		}

		return null;
	}

	/// <summary>
	/// Returns an array of EvolutionData that maps the current player evolution
	/// path based on selection, the array index aces as an indicator
	/// to which tier is the evolution data
	/// </summary>
	public EvolutionData[] GetSelectedEvolutionData(List<int> evolutionSelections) 
	{
		// Entry i holds the evolution chosen at tier i, found by replaying the selections one
		// prefix at a time.
		EvolutionData[] selectedData = new EvolutionData[evolutionSelections.Count];
		List<int> evolutionToGet = new List<int>();
		for (int i = 0; i < evolutionSelections.Count; i++) 
		{
			evolutionToGet.Add(evolutionSelections[i]);
			// Each call sees only the first i+1 selections, so it returns the evolution of tier i.
			selectedData[i] = GetCurrentEvolutionData(evolutionToGet, 0);
		}
		return selectedData;
	}
}

[System.Serializable]
public class EvolutionTierData
{
	public int levelRequirement;
	public EvolutionData[] evolutionChoices;
}

[System.Serializable]
public class EvolutionData
{
	public CreatureData creatureData;
	public Stat[] statBonus;
	public string analyticsName;
	/// <summary>
	/// Defaults to 2 when not set in the asset.
	/// </summary>
	public int dpsToDamageIncrease = 2;

	public string CreatureName
	{
		get
		{
			// Key built from the creature's short key, read from the "PlayerCreatures" sheet.
			string key = string.Format("{0}_{1}", creatureData.shortKey, "name");
			return Language.Get(key, "PlayerCreatures");
		}
	}
}
