/*
 * Base asset for a monthly skill: its id, localized name and description-format strings, type,
 * active and inactive icons, base stats, the action run on activation and an effect color;
 * subclasses add per-level amounts.
 */
using System;
using Evmevan;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class MonthlySkillSettings : ScriptableObject
{
	public enum SkillType
	{
		Normal,
		Special,
		Memory
	}

	public enum SpecialAction
	{
		None,
		BoostHorizontal,
		BoostVertical
	}

	/// <summary>
	/// Values start at 1, so the default value 0 of a new field matches none of the named colors.
	/// </summary>
	public enum ColorType
	{
		Purple = 1,
		Green = 2,
		Red = 3,
		Gold = 4,
		Blue = 5,
		Legendary = 6
	}

	public const string LOCALIZATION_SHEET_NAME = "Skills";

	[Tooltip("ID of the Skill. Used to identify skills from server event data. Must be unique.")]
	public int id;

	[Tooltip("Shortkey for Name in StringTable.")]
	public string nameShortKey;

	public string Name
	{
		get
		{
			// Name and description use separate short keys: nameShortKey "fire" gives
			// "mskill_fire_name", while descShortKey goes into the "_descformat" key.
			string key = string.Format("mskill_{0}_{1}", nameShortKey, "name");
			return Language.Get(key, LOCALIZATION_SHEET_NAME);
		}
	}

	[Tooltip("Shortkey for Description in StringTable.")]
	public string descShortKey;

	public string DescriptionFormat
	{
		get
		{
			string key = string.Format("mskill_{0}_{1}", descShortKey, "descformat");
			return Language.Get(key, LOCALIZATION_SHEET_NAME);
		}
	}

	[Tooltip("Type of the Skill.")]
	public SkillType type;

	[Tooltip("Icon of the Skill.")]
	public tk2dSpriteData icon;

	[Tooltip("Inactive Icon of the Skill.")]
	public tk2dSpriteData inactiveIcon;

	[Tooltip("Base Stats that the Skill will give when activated.")]
	public Stat[] stats;

	[Tooltip("Special Action that will happen when Skill is Activated.")]
	public SpecialAction onActivateAction;

	[Tooltip("Color Type For Effects")]
	public ColorType colorType;
}
