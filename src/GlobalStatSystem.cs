/*
 * Keeps one running total per stat type in a dictionary, and every source goes through AddStat and
 * RemoveStat, which both end in ChangeStat. ChangeStat stores the new total first and only then
 * raises the events, so a handler that reads GetStat or a property sees the updated value. Readers
 * call GetStat or one of the named properties, which all read that same dictionary and compute
 * nothing themselves. The order a source must keep is one RemoveStat for each AddStat, with the
 * same amount, or its share stays in the total.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The game's total of every stat bonus, whatever grants it (artifacts, skills, evolutions,
/// power-ups, creature parts, monthly skills, the king mount). A source adds its Stat while it is
/// in force and removes the same Stat when it ends; each type's total is the sum of the amounts
/// added less those removed. Every change raises OnStatsChanged with the type.
/// </summary>
public class GlobalStatSystem : MonoSingleton<GlobalStatSystem>
{
    /// <summary>
    /// A type gets an entry on its first change and keeps it afterwards, so a type whose sources
    /// all ended holds 0 rather than being absent. A RemoveStat with no matching AddStat takes the
    /// total below zero, e.g. removing 5 from an unseen type leaves -5.
    /// </summary>
    private readonly Dictionary<Stat.Type, int> totals = new Dictionary<Stat.Type, int>();

    /// <summary>Raised after a stat type's total changed.</summary>
    public event Action<Stat.Type> OnStatsChanged;

    /// <summary>Raised after the upgrade cost reduction changed, so shown costs can be redone.</summary>
    public event Action OnUpgradeCostReduceChanged;

    /// <summary>
    /// A null stat is ignored and raises no event. The amount is read at the moment of the call.
    /// </summary>
    public void AddStat(Stat stat)
    {
        if (stat != null)
        {
            ChangeStat(stat.type, stat.amount);
        }
    }

    /// <summary>
    /// Subtracts the amount the Stat holds now, so a source must not change stat.amount while it is
    /// applied, or the total keeps the difference. Example: adding GoldDropped 10 and then 5 gives
    /// 15, and removing the 10 leaves 5.
    /// </summary>
    public void RemoveStat(Stat stat)
    {
        if (stat != null)
        {
            ChangeStat(stat.type, -stat.amount);
        }
    }

    /// <summary>Adds amount (negative to take away) to the total of type.</summary>
    private void ChangeStat(Stat.Type type, int amount)
    {
        int total;
        // For a type not in the map, TryGetValue leaves total at 0, so the first change starts
        // from zero.
        totals.TryGetValue(type, out total);
        totals[type] = total + amount;

        // Raised on every change, even when amount is 0 and the total does not move.
        if (OnStatsChanged != null)
        {
            OnStatsChanged(type);
        }
        // For UpgradeCostReduce both events fire: OnStatsChanged first, then this one.
        if (type == Stat.Type.UpgradeCostReduce && OnUpgradeCostReduceChanged != null)
        {
            OnUpgradeCostReduceChanged();
        }
    }

    /// <summary>The total of any type; the properties below name the ones the game reads.</summary>
    public int GetStat(Stat.Type type)
    {
        int total;
        // An unseen type reads 0, the same as a type whose adds and removes cancel out.
        return totals.TryGetValue(type, out total) ? total : 0;
    }

    // Damage
    public int AllCreatureDamageIncrease { get { return GetStat(Stat.Type.AllCreatureDamageIncrease); } }
    /// <summary>
    /// Each property returns the raw sum of the amounts granted for its type. Any scaling, such as
    /// reading the value as a percent, is left to the caller.
    /// </summary>
    public int AllPlayerCreatureDamageIncrease { get { return GetStat(Stat.Type.AllPlayerCreatureDamageIncrease); } }
    public int AllAutoCreatureDamageIncrease { get { return GetStat(Stat.Type.AllAutoCreatureDamageIncrease); } }
    public int AllKrillDamageIncrease { get { return GetStat(Stat.Type.AllKrillDamageIncrease); } }
    public int AllCrabDamageIncrease { get { return GetStat(Stat.Type.AllCrabDamageIncrease); } }
    public int AllLobsterDamageIncrease { get { return GetStat(Stat.Type.AllLobsterDamageIncrease); } }
    public int AllKrillEvolutionBonusDamageIncrease { get { return GetStat(Stat.Type.AllKrillEvolutionBonusDamageIncrease); } }
    public int AllCrabEvolutionBonusDamageIncrease { get { return GetStat(Stat.Type.AllCrabEvolutionBonusDamageIncrease); } }
    public int AllLobsterEvolutionBonusDamageIncrease { get { return GetStat(Stat.Type.AllLobsterEvolutionBonusDamageIncrease); } }
    public int AllPlayerCreatureDamageMultiplier { get { return GetStat(Stat.Type.AllPlayerCreatureDamageMultiplier); } }
    public int AllPlayerCreatureBonusFromAutoDamage { get { return GetStat(Stat.Type.AllPlayerCreatureBonusFromAutoDamage); } }

    // Artifacts
    public int AllCreatureArtifactDamageIncrease { get { return GetStat(Stat.Type.AllCreatureArtifactDamageIncrease); } }
    public int AllKrillArtifactDamageIncrease { get { return GetStat(Stat.Type.AllKrillArtifactDamageIncrease); } }
    public int AllCrabArtifactDamageIncrease { get { return GetStat(Stat.Type.AllCrabArtifactDamageIncrease); } }
    public int AllLobsterArtifactDamageIncrease { get { return GetStat(Stat.Type.AllLobsterArtifactDamageIncrease); } }
    public int ArtifactDamageIncrease { get { return GetStat(Stat.Type.ArtifactDamageIncrease); } }

    // Skills
    public int AllCreatureSkillDamageIncrease { get { return GetStat(Stat.Type.AllCreatureSkillDamageIncrease); } }
    public int AllCreatureSkillSpeedIncrease { get { return GetStat(Stat.Type.AllCreatureSkillSpeedIncrease); } }
    public int AllAutoCreatureSkillDamageIncrease { get { return GetStat(Stat.Type.AllAutoCreatureSkillDamageIncrease); } }
    public int AllSkillDurationIncrease { get { return GetStat(Stat.Type.AllSkillDurationIncrease); } }
    public int SkillGoldEnhance { get { return GetStat(Stat.Type.SkillGoldEnhance); } }
    public int SkillGoldCooldownReduce { get { return GetStat(Stat.Type.SkillGoldCooldownReduce); } }
    public int SkillGoldAmountIncrease { get { return GetStat(Stat.Type.SkillGoldAmountIncrease); } }
    public int SkillNukeEnhance { get { return GetStat(Stat.Type.SkillNukeEnhance); } }
    public int SkillNukeCooldownReduce { get { return GetStat(Stat.Type.SkillNukeCooldownReduce); } }

    // Creature attributes
    public int AllCreatureSpeedIncrease { get { return GetStat(Stat.Type.AllCreatureSpeedIncrease); } }
    public int AllCreatureCriticalChanceIncrease { get { return GetStat(Stat.Type.AllCreatureCriticalChanceIncrease); } }
    public int AllCreatureCriticalDamageIncrease { get { return GetStat(Stat.Type.AllCreatureCriticalDamageIncrease); } }
    public int AllCreatureDodgeChanceIncrease { get { return GetStat(Stat.Type.AllCreatureDodgeChanceIncrease); } }

    // Economy and progress
    public int GoldDropped { get { return GetStat(Stat.Type.GoldDropped); } }
    public int UpgradeCostReduce { get { return GetStat(Stat.Type.UpgradeCostReduce); } }
    public int EvolveRelicIncrease { get { return GetStat(Stat.Type.EvolveRelicIncrease); } }
    public int PrestigeRelicIncrease { get { return GetStat(Stat.Type.PrestigeRelicIncrease); } }
    public int PrestigeStartProgress { get { return GetStat(Stat.Type.PrestigeStartProgress); } }
    public int TournamentLeap { get { return GetStat(Stat.Type.TournamentLeap); } }
    public int AbysswyrmExtraChance { get { return GetStat(Stat.Type.AbysswyrmExtraChance); } }
    public int SpikyVines { get { return GetStat(Stat.Type.SpikyVines); } }

    // Custom creature and coop
    public int CustomCreatureDamageIncrease { get { return GetStat(Stat.Type.CustomCreatureDamageIncrease); } }
    public int CustomCreatureCriticalChanceIncrease { get { return GetStat(Stat.Type.CustomCreatureCriticalChanceIncrease); } }
    public int CustomCreatureCriticalDamageIncrease { get { return GetStat(Stat.Type.CustomCreatureCriticalDamageIncrease); } }
    public int CustomCreatureDodgeChanceIncrease { get { return GetStat(Stat.Type.CustomCreatureDodgeChanceIncrease); } }
    public int CustomCreatureSpeedIncrease { get { return GetStat(Stat.Type.CustomCreatureSpeedIncrease); } }
    public int CustomCreatureDamageVsBoss { get { return GetStat(Stat.Type.CustomCreatureDamageVsBoss); } }
    public int CustomCreatureAutoSpawn { get { return GetStat(Stat.Type.CustomCreatureAutoSpawn); } }
    public int CustomCreatureBubbleShield { get { return GetStat(Stat.Type.CustomCreatureBubbleShield); } }
    public int CustomCreatureDodgeDamage { get { return GetStat(Stat.Type.CustomCreatureDodgeDamage); } }
    public int AllyCustomCreatureDamageIncrease { get { return GetStat(Stat.Type.AllyCustomCreatureDamageIncrease); } }
    public int CoopEXPMultiplier { get { return GetStat(Stat.Type.CoopEXPMultiplier); } }
    public int CoopAllyEXPMultiplier { get { return GetStat(Stat.Type.CoopAllyEXPMultiplier); } }
}
