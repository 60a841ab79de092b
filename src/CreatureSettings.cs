/*
 * Global creature configuration asset, reached through the static Instance property, which loads
 * Settings/CreatureSettings from Resources on first use; OnEnable also registers whichever copy
 * Unity enables first. The file also declares the serializable setting classes it refers to:
 * player creature slots with evolutions, spawn weight and unlock requirement, timed special
 * creatures, auto creatures with skills and upgrade costs, and creature skills with localized
 * names.
 */
using System;
using UnityEngine;
using Evmevan;

public class CreatureSettings : ScriptableObject 
{
	public PlayerCreatureSlotBaseSetting[] PlayerCreatures;
	public AutoCreatureSlotBaseSetting[] AutoCreatures;
	public int playerCreatureBonusRelicLevel;
	public int autoCreatureEvolveLevel;
	public int autoCreatureDiggingLevel;
	public float autoCreatureDiggingTime;
	public EvmevanCrabBaseSetting evmevanCrabSetting;
	public EvmevanCrabBaseSetting miniEvmevanCrabSetting;
	public CreatureSlotBaseSetting  customCrabBaseSetting;

	/// <summary>
	/// Shared singleton reference, set by Instance's lazy load or by OnEnable, whichever runs
	/// first.
	/// </summary>
	static CreatureSettings instance;
	public static CreatureSettings Instance
	{
		get
		{
			if (instance == null)
			{
				instance = LoadFromResources();
			}

			return instance;
		}
	}

	static CreatureSettings LoadFromResources()
	{
		// Resources.Load returns null when nothing exists at that path, and the as cast yields
		// null when the asset is not a CreatureSettings, so Instance can return null and will
		// retry on the next read.
		return Resources.Load("Settings/CreatureSettings") as CreatureSettings;
	}

	public void OnEnable()
	{
		// The first enabled copy wins; a later one only logs a warning and is never returned by
		// Instance.
		if(instance == null)
		{
			instance = this;
		}
		else
		{
			Debug.LogWarning("Already has an instance!");
		}
	}
}

[Serializable]
public class PlayerCreatureSlotBaseSetting : CreatureSlotBaseSetting
{
	public string descriptionKey;
	/// <summary>
	/// Lets data saved under the old field name Evolutions load into this field.
	/// </summary>
	[UnityEngine.Serialization.FormerlySerializedAs ("Evolutions")] 
	public EvolutionSettings evolutions;
	public int spawnWeight;
	public int unlockProgressRequirement;
}


[Serializable]
public class SpecialCreatureSlotBaseSetting : CreatureSlotBaseSetting
{
	public float baseSpawnInterval;
	public bool isPremium;
}

[Serializable]
public class EvmevanCrabBaseSetting : SpecialCreatureSlotBaseSetting
{
	public float spawnIntervalReduction;
	public int damageMultiplier;
}

[Serializable]
public class AutoCreatureSlotBaseSetting : CreatureSlotBaseSetting
{
	public float spawnInterval;
	public CreatureSkill[] skills;
	public BigNumber[] allUpgradeCosts;
}

[Serializable]
public class CreatureData
{
	[UnityEngine.Serialization.FormerlySerializedAs ("Name")] 
	public string name;
	public string shortKey;
	[UnityEngine.Serialization.FormerlySerializedAs ("Creature")] 
	public GameObject creature;
	[UnityEngine.Serialization.FormerlySerializedAs ("UpgradeThumbnail")] 
	public tk2dSpriteData upgradeThumbnail;
}

[Serializable]
public class CreatureSkill
{
	public string shortKey;
	public string Name
	{
		get
		{
			// Here shortKey is the whole localization key, with no prefix, looked up in the
			// AutoCreatures sheet.
			return Language.Get(shortKey, "AutoCreatures");
		}
	}
	public int levelRequirement;
	public tk2dSpriteData activeSprite;
	public Stat statBonus;
}
