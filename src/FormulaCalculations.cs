using System;
using UnityEngine;

/// <summary>
/// The game's formulas: creature damage and upgrade costs by level, monster health, gold and exp by
/// progress, power-up, artifact and reset costs, relics and offline gold. Tuning values come from
/// FormulaSettings (Resources "Settings/FormulaSettings"); stat bonuses from GlobalStatSystem.
/// Costs are for one level: a creature's cost at level L is the price of going from L to L + 1,
/// a power-up's cost at level L is the price of level L itself.
/// </summary>
public static class FormulaCalculations
{
    /// <summary>Levels of progress (metres) per monster level: 1-10 is level 1, 11-20 level 2.</summary>
    public const int PROGRESS_PER_LEVEL = 10;
    /// <summary>A queen's unlock cost is this many times her level-1 DPS.</summary>
    public const double AUTO_CREATURE_COST_PER_DPS = 10;
    /// <summary>A queen's skill costs this many times her upgrade at the skill's level.</summary>
    public const double AUTO_CREATURE_SKILL_COST_MULTIPLIER = 5;
    /// <summary>Monster levels one coop tier adds.</summary>
    public const int COOP_TIER_LEVELS = 10;
    public const int MONSTER_EXP_PER_LEVEL = 10;
    public const int BOSS_EXP_MULTIPLIER = 5;
    public const int EXP_PER_THANKS = 10;
    public const int MONTHLY_BASE_EXP = 100;
    public const int MONTHLY_EXP_PER_LEVEL = 50;
    public const int RESET_SKILL_TREE_COST_PER_POINT = 5;
    public const float RESET_COOLDOWN_SECONDS_PER_GEM = 60f;
    public const float BASE_CRITICAL_DAMAGE = 200f;
    public const int MAX_COST_REDUCE = 90;

    static FormulaSettings Settings { get { return FormulaSettings.Instance; } }
    static GlobalStatSystem Stats { get { return MonoSingleton<GlobalStatSystem>.Instance; } }

    #region Progress
    public static int GetLevelFromProgress(int progress)
    {
        return Mathf.Max(1, (progress - 1) / PROGRESS_PER_LEVEL + 1);
    }
    #endregion

    #region Creatures: upgrade costs
    /// <summary>Cost of taking the slot from level to level + 1, by the slot's kind.</summary>
    public static BigNumber CalculateCreatureUpgradeCost(CreatureSlot slot, int level, bool recalculateCount = false)
    {
        if (slot.CreatureType == UpgradeSystem.CreatureUpgradeType.AutoCreature)
        {
            return CalculateAutoCreatureUpgradeCost(slot, level, recalculateCount);
        }
        return CalculatePlayerCreatureUpgradeCost(slot, level);
    }

    /// <summary>
    /// Player crabs (all levelled together): playerCreatureCostVars are segments by start level x.
    /// The first segment's y is the cost of level 0; each later segment multiplies the cost by its
    /// y on entry; inside a segment every level multiplies it by a. Lowered by UpgradeCostReduce.
    /// </summary>
    public static BigNumber CalculatePlayerCreatureUpgradeCost(CreatureSlot slot, int level)
    {
        var vars = Settings.playerCreatureCostVars;
        level = Mathf.Max(0, level);
        BigNumber cost = vars.Length > 0 ? new BigNumber(vars[0].y) : BigNumber.ONE;
        for (int i = 0; i < vars.Length && level >= vars[i].x; i++)
        {
            if (i > 0)
            {
                cost *= vars[i].y;
            }
            int end = i + 1 < vars.Length ? Mathf.Min(level, (int)vars[i + 1].x) : level;
            cost *= BigNumber.Pow(vars[i].a, end - (int)vars[i].x);
        }
        return BigNumber.Max(BigNumber.Ceil(cost * CostReduceFactor()), BigNumber.ONE);
    }

    /// <summary>
    /// A queen's cost: her unlock price (AUTO_CREATURE_COST_PER_DPS times her level-1 DPS) times
    /// autoCreatureCostVars.x per level; once evolved (at or past her evolve level, or when
    /// recalculateCount says so) also times evolveUpgradeMultiplier.
    /// </summary>
    public static BigNumber CalculateAutoCreatureUpgradeCost(CreatureSlot slot, int level, bool recalculateCount)
    {
        var vars = Settings.autoCreatureCostVars;
        level = Mathf.Max(0, level);
        BigNumber cost = AutoCreatureBaseDamage(slot) * AUTO_CREATURE_COST_PER_DPS * BigNumber.Pow(vars.x, level);
        if (recalculateCount || IsAutoCreatureEvolvedAt(slot, level))
        {
            cost *= vars.evolveUpgradeMultiplier;
        }
        return BigNumber.Max(BigNumber.Ceil(cost * CostReduceFactor()), BigNumber.ONE);
    }

    /// <summary>The price of evolving a queen at her evolve level: that level's upgrade times evolveCostMultiplier.</summary>
    public static BigNumber CalculateAutoCreatureEvolutionCost(CreatureSlot slot, int evolveLevel)
    {
        var vars = Settings.autoCreatureCostVars;
        BigNumber cost = AutoCreatureBaseDamage(slot) * AUTO_CREATURE_COST_PER_DPS * BigNumber.Pow(vars.x, Mathf.Max(0, evolveLevel));
        return BigNumber.Max(BigNumber.Ceil(cost * vars.evolveCostMultiplier * CostReduceFactor()), BigNumber.ONE);
    }

    /// <summary>The price of the skill a queen learns at level.</summary>
    public static BigNumber CalculateAutoCreatureSkillCost(CreatureSlot slot, int level, bool recalculateCount)
    {
        return BigNumber.Ceil(CalculateAutoCreatureUpgradeCost(slot, level, recalculateCount) * AUTO_CREATURE_SKILL_COST_MULTIPLIER);
    }

    static float CostReduceFactor()
    {
        return 1f - Mathf.Clamp(Stats.UpgradeCostReduce, 0, MAX_COST_REDUCE) / 100f;
    }
    #endregion

    #region Creatures: damage
    /// <summary>Damage of the slot at level, by the slot's kind (a queen's is her DPS).</summary>
    public static BigNumber CalculateCreatureDamage(CreatureSlot slot, int level, bool includeSkillBonus)
    {
        switch (slot.CreatureType)
        {
            case UpgradeSystem.CreatureUpgradeType.AutoCreature:
                return CalculateAutoCreatureDamage(slot, level, includeSkillBonus);
            case UpgradeSystem.CreatureUpgradeType.CustomCreature:
                return CalculateCustomCreatureDamage(slot, true);
            default:
                return CalculatePlayerCreatureDamage(slot, level, includeSkillBonus);
        }
    }

    /// <summary>
    /// A player crab's damage: baseDamage times the level factor (playerCreatureDamageVars), raised
    /// by the damage percents (all, player, family, evolution, artifacts), the damage multiplier,
    /// the skill damage percent (with includeSkillBonus), plus the queen-DPS share.
    /// </summary>
    public static BigNumber CalculatePlayerCreatureDamage(CreatureSlot slot, int level, bool includeSkillBonus = true)
    {
        BigNumber damage = PlayerCreatureDamageWithoutQueenBonus(slot, level, includeSkillBonus);
        float queenShare = GetStatAllPlayerCreatureBonusFromAutoDamage();
        if (level > 0 && queenShare > 0)
        {
            damage += AutoCreatureSystem.Instance.TotalAutoCreatureDPS * (queenShare / 100f);
        }
        return BigNumber.Round(damage);
    }

    /// <summary>How much the slot's damage grows from one level to another.</summary>
    public static BigNumber CalculatePlayerCreatureDamageDifference(CreatureSlot slot, int fromLevel, int toLevel)
    {
        return PlayerCreatureDamageWithoutQueenBonus(slot, toLevel, true) - PlayerCreatureDamageWithoutQueenBonus(slot, fromLevel, true);
    }

    static BigNumber PlayerCreatureDamageWithoutQueenBonus(CreatureSlot slot, int level, bool includeSkillBonus)
    {
        if (level <= 0)
        {
            return BigNumber.ZERO;
        }
        var stats = Stats;
        float percent = stats.AllCreatureDamageIncrease + stats.AllPlayerCreatureDamageIncrease;
        var playerSlot = slot as PlayerCreatureSlot;
        if (playerSlot != null)
        {
            float slotIncrease = playerSlot.DamageIncrease;
            percent += slotIncrease + GetFamilyDamageIncrease(playerSlot.CreatureFamily);
        }
        else
        {
            percent += GetArtifactDamageIncrease(0);
        }

        BigNumber damage = BaseDamage(slot) * PlayerCreatureLevelFactor(level) * (1f + percent / 100f);
        if (stats.AllPlayerCreatureDamageMultiplier > 0)
        {
            damage *= stats.AllPlayerCreatureDamageMultiplier;
        }
        if (includeSkillBonus)
        {
            damage *= 1f + stats.AllCreatureSkillDamageIncrease / 100f;
        }
        return damage;
    }

    /// <summary>
    /// playerCreatureDamageVars are segments by start level x: the current segment gives a per
    /// level (a * level), and every segment reached multiplies that by its multiplier on entry and
    /// again every b levels while it lasts when b > 0 (e.g. x2 at 25, 50, 75...).
    /// </summary>
    static BigNumber PlayerCreatureLevelFactor(int level)
    {
        var vars = Settings.playerCreatureDamageVars;
        if (vars.Length == 0)
        {
            return new BigNumber(level);
        }
        BigNumber boost = BigNumber.ONE;
        double linear = level;
        for (int i = 0; i < vars.Length && level >= vars[i].x; i++)
        {
            linear = vars[i].a * level;
            int start = (int)vars[i].x;
            int end = i + 1 < vars.Length ? Mathf.Min(level, (int)vars[i + 1].x - 1) : level;
            int steps = vars[i].b > 0 ? (end - start) / (int)vars[i].b + 1 : 1;
            if (vars[i].multiplier > 0)
            {
                boost *= BigNumber.Pow(vars[i].multiplier, steps);
            }
        }
        return new BigNumber(Math.Max(linear, 1.0)) * boost;
    }

    /// <summary>
    /// A queen's DPS: her base (sum of multiplierK * powerBaseK^index over X, Y, Z, index being her
    /// place among the queens) times her level; once evolved the level gets evolveConstant added and
    /// the DPS is multiplied by evolveMultiplier. Raised by the all and queen damage percents, and
    /// with includeSkillBonus by her own and the global skill damage percents.
    /// </summary>
    public static BigNumber CalculateAutoCreatureDamage(CreatureSlot slot, int level, bool includeSkillBonus)
    {
        if (level <= 0)
        {
            return BigNumber.ZERO;
        }
        var vars = Settings.autoCreatureDamageVars;
        var stats = Stats;
        BigNumber dps = AutoCreatureBaseDamage(slot);
        if (IsAutoCreatureEvolvedAt(slot, level))
        {
            dps *= (level + vars.evolveConstant) * (double)vars.evolveMultiplier;
        }
        else
        {
            dps *= level;
        }
        dps *= 1f + (stats.AllCreatureDamageIncrease + stats.AllAutoCreatureDamageIncrease + GetArtifactDamageIncrease(0)) / 100f;
        if (includeSkillBonus)
        {
            var autoSlot = slot as AutoCreatureSlot;
            float skill = stats.AllCreatureSkillDamageIncrease + stats.AllAutoCreatureSkillDamageIncrease;
            if (autoSlot != null)
            {
                float own = autoSlot.SkillDamageIncrease;
                skill += own;
            }
            dps *= 1f + skill / 100f;
        }
        return dps;
    }

    static BigNumber AutoCreatureBaseDamage(CreatureSlot slot)
    {
        var vars = Settings.autoCreatureDamageVars;
        int index = AutoCreatureIndex(slot);
        BigNumber damage = vars.multiplierX * BigNumber.Pow(vars.powerBaseX, index)
            + vars.multiplierY * BigNumber.Pow(vars.powerBaseY, index)
            + vars.multiplierZ * BigNumber.Pow(vars.powerBaseZ, index);
        return damage > BigNumber.ZERO ? damage : BigNumber.ONE;
    }

    static int AutoCreatureIndex(CreatureSlot slot)
    {
        var settings = CreatureSettings.Instance;
        int index = settings != null && settings.AutoCreatures != null ? Array.IndexOf(settings.AutoCreatures, slot.BaseSetting) : -1;
        return Mathf.Max(0, index);
    }

    static bool IsAutoCreatureEvolvedAt(CreatureSlot slot, int level)
    {
        var autoSlot = slot as AutoCreatureSlot;
        int evolveLevel = autoSlot != null ? (int)autoSlot.EvolveLevel : CreatureSettings.Instance.autoCreatureEvolveLevel;
        return evolveLevel > 0 && level >= evolveLevel;
    }

    static BigNumber BaseDamage(CreatureSlot slot)
    {
        if (slot.BaseSetting == null)
        {
            return BigNumber.ONE;
        }
        BigNumber baseDamage = slot.BaseSetting.baseDamage;
        return baseDamage > BigNumber.ZERO ? baseDamage : BigNumber.ONE;
    }

    /// <summary>
    /// Damage percent a family gets: its own, its evolution bonus and its artifacts.
    /// </summary>
    public static int GetFamilyDamageIncrease(Creature.Family family)
    {
        var stats = Stats;
        switch (family)
        {
            case Creature.Family.Krill:
                return stats.AllKrillDamageIncrease + stats.AllKrillEvolutionBonusDamageIncrease + GetArtifactDamageIncrease(stats.AllKrillArtifactDamageIncrease);
            case Creature.Family.Crab:
                return stats.AllCrabDamageIncrease + stats.AllCrabEvolutionBonusDamageIncrease + GetArtifactDamageIncrease(stats.AllCrabArtifactDamageIncrease);
            case Creature.Family.Lobster:
                return stats.AllLobsterDamageIncrease + stats.AllLobsterEvolutionBonusDamageIncrease + GetArtifactDamageIncrease(stats.AllLobsterArtifactDamageIncrease);
            default:
                return GetArtifactDamageIncrease(0);
        }
    }

    /// <summary>
    /// Artifact damage percent: the family's plus the all-creature artifact percent, raised by
    /// ArtifactDamageIncrease and floored, as the artifact damage list shows it.
    /// </summary>
    public static int GetArtifactDamageIncrease(int familyArtifactDamage)
    {
        var stats = Stats;
        return Mathf.FloorToInt((familyArtifactDamage + stats.AllCreatureArtifactDamageIncrease) * (1f + stats.ArtifactDamageIncrease / 100f));
    }

    /// <summary>
    /// Percent of the queens' total DPS added to each player crab's damage: the stat plus the
    /// dpsToDamageIncrease of every evolution the player crabs have chosen.
    /// </summary>
    public static float GetStatAllPlayerCreatureBonusFromAutoDamage()
    {
        float bonus = Stats.AllPlayerCreatureBonusFromAutoDamage;
        var slots = PlayerCreatureSystem.Instance.CreatureSlots;
        if (slots != null)
        {
            foreach (var slot in slots)
            {
                var playerSlot = slot as PlayerCreatureSlot;
                var evolutions = playerSlot != null ? playerSlot.GetSelectedEvolutionData() : null;
                if (evolutions == null)
                {
                    continue;
                }
                foreach (var evolution in evolutions)
                {
                    if (evolution != null)
                    {
                        bonus += evolution.dpsToDamageIncrease;
                    }
                }
            }
        }
        return bonus;
    }

    /// <summary>A queen's time between spawns: her base interval shortened by the skill speed percent.</summary>
    public static float CalculateSpawnInterval(CreatureSlot slot)
    {
        float interval = 1f;
        var autoSetting = slot.BaseSetting as AutoCreatureSlotBaseSetting;
        var specialSetting = slot.BaseSetting as SpecialCreatureSlotBaseSetting;
        if (autoSetting != null)
        {
            interval = autoSetting.spawnInterval;
        }
        else if (specialSetting != null)
        {
            interval = specialSetting.baseSpawnInterval;
        }
        return interval / (1f + Mathf.Max(0, Stats.AllCreatureSkillSpeedIncrease) / 100f);
    }
    #endregion

    #region Custom creature (king crab)
    /// <summary>
    /// The king crab's damage: baseDamage raised by CustomCreatureDamageIncrease and, with
    /// includeSetBonus, by the percent its completed part sets give.
    /// </summary>
    public static BigNumber CalculateCustomCreatureDamage(CreatureSlot slot, bool includeSetBonus)
    {
        BigNumber damage = BaseDamage(slot) * (1f + Stats.CustomCreatureDamageIncrease / 100f);
        if (includeSetBonus)
        {
            var manager = MonoSingleton<CustomCreatureManager>.Instance;
            if (manager.setData != null)
            {
                damage *= 1f + manager.CurrentBonusSetDmg / 100f;
            }
        }
        return BigNumber.Round(damage);
    }

    static bool IsCustom(CreatureSlot slot)
    {
        return slot.CreatureType == UpgradeSystem.CreatureUpgradeType.CustomCreature;
    }

    /// <summary>baseSpeed raised by the speed percent.</summary>
    public static float CalculateSpeed(CreatureSlot slot)
    {
        float speed = 1f;
        if (slot.BaseSetting != null)
        {
            speed = slot.BaseSetting.baseSpeed;
        }
        int increase = IsCustom(slot) ? Stats.CustomCreatureSpeedIncrease : Stats.AllCreatureSpeedIncrease;
        return speed * (1f + increase / 100f);
    }

    /// <summary>Critical chance in percent, at most 100.</summary>
    public static float CalculateCriticalChance(CreatureSlot slot)
    {
        int chance = IsCustom(slot) ? Stats.CustomCreatureCriticalChanceIncrease : Stats.AllCreatureCriticalChanceIncrease;
        return Mathf.Clamp(chance, 0, 100);
    }

    /// <summary>Damage of a critical hit in percent of a normal one (200 doubles it).</summary>
    public static float CalculateCriticalDamage(CreatureSlot slot)
    {
        int increase = IsCustom(slot) ? Stats.CustomCreatureCriticalDamageIncrease : Stats.AllCreatureCriticalDamageIncrease;
        return BASE_CRITICAL_DAMAGE + increase;
    }

    /// <summary>Dodge chance in percent, at most 100.</summary>
    public static float CalculateDodge(CreatureSlot slot)
    {
        int chance = IsCustom(slot) ? Stats.CustomCreatureDodgeChanceIncrease : Stats.AllCreatureDodgeChanceIncrease;
        return Mathf.Clamp(chance, 0, 100);
    }

    /// <summary>Extra damage against bosses, in percent.</summary>
    public static float CalculateDamageVsBoss(CreatureSlot slot)
    {
        return IsCustom(slot) ? Stats.CustomCreatureDamageVsBoss : 0f;
    }
    #endregion

    #region Monsters
    /// <summary>
    /// Monster health: w * x^a * y^b * z^c, where the level's steps are split into a (up to
    /// curveLvl), b (up to curveLvl2) and c (beyond); bosses have bossMultiplier times as much.
    /// A coop tier adds COOP_TIER_LEVELS levels. The daily boss is sized by day (see below).
    /// </summary>
    public static BigNumber CalculateMonsterHealth(int level, Monster.Type type, int tier = 0)
    {
        if (type == Monster.Type.DailyBoss)
        {
            return CalculateDailyBossHealth(level);
        }
        var vars = Settings.monsterHealthVars;
        int steps = Mathf.Max(1, level + Mathf.Max(0, tier) * COOP_TIER_LEVELS) - 1;
        int first = Mathf.Min(steps, vars.curveLvl);
        int second = Mathf.Clamp(steps - vars.curveLvl, 0, Mathf.Max(0, vars.curveLvl2 - vars.curveLvl));
        int third = Mathf.Max(0, steps - Mathf.Max(vars.curveLvl, vars.curveLvl2));
        BigNumber health = new BigNumber(vars.w) * BigNumber.Pow(vars.x, first) * BigNumber.Pow(vars.y, second) * BigNumber.Pow(vars.z, third);
        if (IsBoss(type))
        {
            health *= vars.bossMultiplier;
        }
        return BigNumber.Max(BigNumber.Ceil(health), BigNumber.ONE);
    }

    /// <summary>
    /// The daily boss of a day (1 = first): a boss dailyDungeonLevelBuff levels above the player's
    /// level, times dailyDungeonHealth[day - 1] percent (the last entry for later days).
    /// </summary>
    public static BigNumber CalculateDailyBossHealth(int day)
    {
        var vars = Settings.monsterHealthVars;
        int level = GetLevelFromProgress(PlayerSystem.Instance.Progress) + vars.dailyDungeonLevelBuff;
        BigNumber health = CalculateMonsterHealth(level, Monster.Type.Boss, 0);
        var percents = vars.dailyDungeonHealth;
        if (percents != null && percents.Length > 0)
        {
            int percent = percents[Mathf.Clamp(day - 1, 0, percents.Length - 1)];
            health *= percent / 100f;
        }
        return BigNumber.Max(BigNumber.Ceil(health), BigNumber.ONE);
    }

    /// <summary>
    /// Gold a monster drops: a normal monster's health times (x + y * level, level counted up to
    /// curveLvl), times bossMultiplier for bosses, goldenMultiplier / goldenBossMultiplier for
    /// golden monsters, raised by the GoldDropped percent; at least 1.
    /// </summary>
    public static BigNumber CalculateMonsterGold(int level, Monster.Type type, bool isGolden = false)
    {
        var vars = Settings.monsterGoldVars;
        level = Mathf.Max(1, level);
        int curveLevel = Mathf.Min(level, Mathf.Max(1, Settings.monsterHealthVars.curveLvl));
        BigNumber gold = CalculateMonsterHealth(level, Monster.Type.Normal, 0) * (vars.x + vars.y * curveLevel);
        bool boss = IsBoss(type) || type == Monster.Type.DailyBoss;
        if (boss)
        {
            gold *= vars.bossMultiplier;
        }
        if (isGolden)
        {
            gold *= boss ? vars.goldenBossMultiplier : vars.goldenMultiplier;
        }
        gold *= 1f + Stats.GoldDropped / 100f;
        return BigNumber.Max(BigNumber.Ceil(gold), BigNumber.ONE);
    }

    /// <summary>Coop exp of a monster: MONSTER_EXP_PER_LEVEL per level, per tier, more for bosses, raised by CoopEXPMultiplier.</summary>
    public static int CalculateMonsterExp(int level, Monster.Type type, int tier = 0)
    {
        float exp = MONSTER_EXP_PER_LEVEL * Mathf.Max(1, level) * (1 + Mathf.Max(0, tier));
        if (IsBoss(type))
        {
            exp *= BOSS_EXP_MULTIPLIER;
        }
        return Mathf.RoundToInt(exp * (1f + Stats.CoopEXPMultiplier / 100f));
    }

    static bool IsBoss(Monster.Type type)
    {
        return type == Monster.Type.Boss || type == Monster.Type.CoopBoss;
    }

    /// <summary>
    /// Gold earned while away: the current level's monster gold times offlineGoldMultiplier per
    /// minute (hours capped at offlineGoldHoursLimit), times the modifier of the highest
    /// offlineGoldLimitProgress reached, capped at that tier's offlineGoldMaxMultiplier times the
    /// monster gold (0 = no cap); a bonus claim is multiplied by offlineGoldBonusMultiplier.
    /// </summary>
    public static BigNumber CalculateOfflineGold(double offlineSeconds, int progress, bool isBonus = false)
    {
        var vars = Settings.monsterGoldVars;
        double minutes = Math.Min(Math.Max(0, offlineSeconds) / 3600.0, vars.offlineGoldHoursLimit) * 60.0;
        BigNumber monsterGold = CalculateMonsterGold(GetLevelFromProgress(progress), Monster.Type.Normal);
        int tier = -1;
        for (int i = 0; vars.offlineGoldLimitProgress != null && i < vars.offlineGoldLimitProgress.Length; i++)
        {
            if (progress >= vars.offlineGoldLimitProgress[i])
            {
                tier = i;
            }
        }
        float modifier = tier >= 0 && vars.offlineGoldModifiers != null && tier < vars.offlineGoldModifiers.Length ? vars.offlineGoldModifiers[tier] : 1f;
        BigNumber gold = monsterGold * (vars.offlineGoldMultiplier * modifier * minutes);
        if (tier >= 0 && vars.offlineGoldMaxMultiplier != null && tier < vars.offlineGoldMaxMultiplier.Length && vars.offlineGoldMaxMultiplier[tier] > 0)
        {
            gold = BigNumber.Min(gold, monsterGold * vars.offlineGoldMaxMultiplier[tier]);
        }
        if (isBonus)
        {
            gold *= vars.offlineGoldBonusMultiplier;
        }
        return BigNumber.Floor(gold);
    }
    #endregion

    #region Prestige, artifacts, power-ups
    /// <summary>
    /// Relics a prestige at this progress gives: ((level - 5)^1.5) / 10 floored, level counted from
    /// progress, raised by PrestigeRelicIncrease; nothing below level 6.
    /// </summary>
    public static BigNumber CalculatePrestigeRelics(int progress)
    {
        int level = GetLevelFromProgress(progress);
        double relics = Math.Pow(Math.Max(0, level - 5), 1.5) / 10.0;
        return BigNumber.Floor(new BigNumber(relics) * (1f + Stats.PrestigeRelicIncrease / 100f));
    }

    /// <summary>Relics for the next artifact when count are owned: (count + 1)^1.7, floored (1, 3, 6, 10...).</summary>
    public static int CalculateBuyArtifactCost(int ownedCount)
    {
        double cost = Math.Pow(Math.Max(0, ownedCount) + 1, 1.7);
        return cost >= int.MaxValue ? int.MaxValue : (int)Math.Floor(cost);
    }

    public static BigNumber CalculateUpgradeArtifactCost(Artifact artifact)
    {
        return CalculateUpgradeArtifactCost((int)artifact.Level, artifact.CostFactorX, artifact.CostFactorY);
    }

    /// <summary>Relics to take an artifact from level to level + 1: costFactorX * (level + 1)^costFactorY, rounded, at least 1.</summary>
    public static BigNumber CalculateUpgradeArtifactCost(int level, float costFactorX, float costFactorY)
    {
        double cost = costFactorX * Math.Pow(Math.Max(0, level) + 1, costFactorY);
        return BigNumber.Max(BigNumber.Round(new BigNumber(cost)), BigNumber.ONE);
    }

    /// <summary>Gold for power-up level `level` (1 = unlock): baseCost * costMultiplier^(level - 1).</summary>
    public static BigNumber CalculatePowerUpUpgradeCost(PowerUp powerUp, int level)
    {
        if (level <= 0)
        {
            return BigNumber.ZERO;
        }
        var data = powerUp.powerUpData;
        BigNumber cost = new BigNumber(data.baseCost) * BigNumber.Pow(data.costMultiplier, level - 1);
        return BigNumber.Max(BigNumber.Ceil(cost), BigNumber.ONE);
    }

    /// <summary>Fraction added to power-up durations (AllSkillDurationIncrease 25 gives 0.25).</summary>
    public static float GetSkillDurationMultiplier()
    {
        return Stats.AllSkillDurationIncrease / 100f;
    }

    /// <summary>Gems to end every cooldown: one per started minute still to run.</summary>
    public static float CalculateResetCooldownCost(float totalCooldownRemaining)
    {
        return Mathf.Ceil(Mathf.Max(0f, totalCooldownRemaining) / RESET_COOLDOWN_SECONDS_PER_GEM);
    }

    /// <summary>Gems to reset the skill tree: 5 per spent point, what the reset charges.</summary>
    public static int CalculateResetSkillTreeCost(int skillPointsSpent)
    {
        return Mathf.Max(0, skillPointsSpent) * RESET_SKILL_TREE_COST_PER_POINT;
    }
    #endregion

    #region Tournament, coop and monthly
    /// <summary>Trophies an old-tier save converts to: 10 per crystal plus 5 per skill point.</summary>
    public static int CalculateTrophiesConversion(int crystalCount, int skillPointCount)
    {
        return Mathf.Max(0, crystalCount) * 10 + Mathf.Max(0, skillPointCount) * 5;
    }

    /// <summary>Exp for thanks received: EXP_PER_THANKS each, raised by CoopAllyEXPMultiplier.</summary>
    public static int CalculateExpForThanks(int thanksAmount)
    {
        return Mathf.RoundToInt(Mathf.Max(0, thanksAmount) * EXP_PER_THANKS * (1f + Stats.CoopAllyEXPMultiplier / 100f));
    }

    /// <summary>Exp for the next monthly level: 100 at level 1, 50 more per level.</summary>
    public static int CalculateMonthlyExpRequired(int level)
    {
        return MONTHLY_BASE_EXP + MONTHLY_EXP_PER_LEVEL * Mathf.Max(0, level - 1);
    }
    #endregion
}
