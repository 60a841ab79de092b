using System;
using System.Text;
using UnityEngine;
using Evmevan;

/// <summary>
/// One stat bonus: a stat type and an amount (mostly a percentage, e.g. 12 reads "+12%").
/// Artifacts, skills, evolutions, power-ups, creature parts and monthly skills hand these to
/// GlobalStatSystem, which keeps the total of every type. Texts come from the "Stats" sheet:
/// "stat_{Type}_name", "stat_{Type}_desc" (format: {0} amount, {1} colour code, {2} white code)
/// and "stat_{Type}_short"; a missing text falls back to a plain English one.
/// </summary>
[Serializable]
public class Stat : CreatureStatBonus
{
	public const string LOCALIZATION_SHEET_NAME = "Stats";

	public enum Type
	{
		None,

		// Damage of creatures (percent)
		AllCreatureDamageIncrease,
		AllPlayerCreatureDamageIncrease,
		AllAutoCreatureDamageIncrease,
		AllKrillDamageIncrease,
		AllCrabDamageIncrease,
		AllLobsterDamageIncrease,
		AllKrillEvolutionBonusDamageIncrease,
		AllCrabEvolutionBonusDamageIncrease,
		AllLobsterEvolutionBonusDamageIncrease,
		/// <summary>Flat multiplier on player creature damage (2 doubles it); 0 means none.</summary>
		AllPlayerCreatureDamageMultiplier,
		/// <summary>Percent of the queens' total DPS added to each player creature's damage.</summary>
		AllPlayerCreatureBonusFromAutoDamage,

		// Artifact damage (percent); ArtifactDamageIncrease raises these four by its own percent
		AllCreatureArtifactDamageIncrease,
		AllKrillArtifactDamageIncrease,
		AllCrabArtifactDamageIncrease,
		AllLobsterArtifactDamageIncrease,
		ArtifactDamageIncrease,

		// Skills (active power-ups) and creature skills
		AllCreatureSkillDamageIncrease,
		AllCreatureSkillSpeedIncrease,
		AllAutoCreatureSkillDamageIncrease,
		AllSkillDurationIncrease,
		SkillGoldEnhance,
		SkillGoldCooldownReduce,
		SkillGoldAmountIncrease,
		SkillNukeEnhance,
		SkillNukeCooldownReduce,
		ActivatedSkillCount,
		BubbleShieldOn,
		AutoBubbleShieldOn,

		// Creature attributes (percent)
		AllCreatureSpeedIncrease,
		AllCreatureCriticalChanceIncrease,
		AllCreatureCriticalDamageIncrease,
		AllCreatureDodgeChanceIncrease,

		// Slot-level: given to one creature slot only (CreatureSystem.AddStat)
		CreatureDamageIncrease,
		CreatureSkillDamageIncrease,

		// Economy and progress
		GoldDropped,
		UpgradeCostReduce,
		EvolveRelicIncrease,
		PrestigeRelicIncrease,
		PrestigeStartProgress,
		TournamentLeap,
		IdleAutoAdvanceProgress,
		EcdysisDnaBonus,
		SuperEcdysisDnaBonus,
		AbysswyrmExtraChance,
		AbysswyrmDistanceMultiplier,
		SpikyVines,

		// Custom creature (king crab)
		CustomCreatureDamageIncrease,
		CustomCreatureCriticalChanceIncrease,
		CustomCreatureCriticalDamageIncrease,
		CustomCreatureDodgeChanceIncrease,
		CustomCreatureSpeedIncrease,
		CustomCreatureSkillDamageIncrease,
		CustomCreatureSkillSpeedIncrease,
		CustomCreatureDamageVsBoss,
		CustomCreatureAutoSpawn,
		CustomCreatureBubbleShield,
		CustomCreatureDodgeDamage,
		AllyCustomCreatureDamageIncrease,
		CoopEXPMultiplier,
		CoopAllyEXPMultiplier,

		// King mount
		KingMountCreature,
		KingMountDamageIncrease,
		KingMountLaserCount,
		KingMountSkillCooldownReduce,
		KingMountSkillDurationIncrease,
	}

	public Type type;
	public int amount;
	/// <summary>
	/// Optional key of a name of its own in the "Stats" sheet (e.g. a part bonus with a title).
	/// </summary>
	public string nameKey;

	public Stat()
	{
	}

	public Stat(Type type, int amount)
	{
		this.type = type;
		this.amount = amount;
	}

	/// <summary>
	/// True for the artifact damage types that ArtifactDamageIncrease raises.
	/// </summary>
	public static bool IsArtifactDamageType(Type type)
	{
		return type == Type.AllCreatureArtifactDamageIncrease || type == Type.AllKrillArtifactDamageIncrease
			|| type == Type.AllCrabArtifactDamageIncrease || type == Type.AllLobsterArtifactDamageIncrease;
	}

	/// <summary>
	/// The amount; with applyArtifactBoost an artifact damage amount is raised by the global
	/// ArtifactDamageIncrease percent and floored (50 with a 20% boost gives 60).
	/// </summary>
	public int GetAmount(bool applyArtifactBoost = false)
	{
		if (applyArtifactBoost && IsArtifactDamageType(type))
		{
			return Mathf.FloorToInt(amount * (1f + MonoSingleton<GlobalStatSystem>.Instance.ArtifactDamageIncrease / 100f));
		}
		return amount;
	}

	public bool HasName()
	{
		return !string.IsNullOrEmpty(nameKey);
	}

	public string GetName()
	{
		if (HasName())
		{
			return Language.Get(nameKey, LOCALIZATION_SHEET_NAME);
		}
		return GetTypeName(type);
	}

	/// <summary>
	/// Localized name of a stat type, or its words split from the type name ("Gold Dropped").
	/// </summary>
	public static string GetTypeName(Type type)
	{
		return GetText(type, "name", SplitWords(type.ToString()));
	}

	/// <summary>
	/// The description format of a type: {0} is the amount, {1} the highlight colour code and {2}
	/// the code back to white.
	/// </summary>
	public static string GetDescriptionFormat(Type type)
	{
		return GetText(type, "desc", "{1}+{0}%{2} " + SplitWords(type.ToString()));
	}

	public static string GetShortDescriptionFormat(Type type)
	{
		return GetText(type, "short", "{1}+{0}%{2} " + SplitWords(type.ToString()));
	}

	/// <summary>
	/// Full text of the bonus. isColored highlights the amount; isArtifactStat applies the artifact
	/// damage boost to the amount shown.
	/// </summary>
	public string GetDescription(bool isColored = false, bool isArtifactStat = false)
	{
		return Format(GetDescriptionFormat(type), GetAmount(isArtifactStat), isColored);
	}

	public override string GetShortDescription(bool isColored = false)
	{
		return Format(GetShortDescriptionFormat(type), amount, isColored);
	}

	public override string ToString()
	{
		return type + " " + amount;
	}

	static string Format(string format, int value, bool isColored)
	{
		string colorCode = isColored
			? MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode()
			: Color.white.ToTk2dTextColorCode();
		return string.Format(format, value, colorCode, Color.white.ToTk2dTextColorCode());
	}

	static string GetText(Type type, string suffix, string fallback)
	{
		string key = string.Format("stat_{0}_{1}", type, suffix);
		string text = Language.Get(key, LOCALIZATION_SHEET_NAME);
		// The language table hands back the key itself when it has no such text.
		return text == key ? fallback : text;
	}

	static string SplitWords(string name)
	{
		var builder = new StringBuilder(name.Length + 8);
		for (int i = 0; i < name.Length; i++)
		{
			if (i > 0 && char.IsUpper(name[i]) && !char.IsUpper(name[i - 1]))
			{
				builder.Append(' ');
			}
			builder.Append(name[i]);
		}
		return builder.ToString();
	}
}
