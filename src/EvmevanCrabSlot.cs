using Evmevan;
using UnityEngine;

/// <summary>
/// The premium crab and its mini twin: each hits for the player crabs' average damage times its
/// damage multiplier, and comes more often the higher its level (spawnIntervalReduction seconds
/// per level past the first).
/// </summary>
public class EvmevanCrabSlot : SpecialCreatureSlot
{
	public EvmevanCrabSlot() : base()
	{
		// Its damage follows the crabs' average, so it is recalculated whenever that is.
		PlayerCreatureSystem.Instance.OnAverageStatsRecalculated += PlayerCreatureAverageStatsRecalculatedHandler;
	}

	public EvmevanCrabBaseSetting EvmevanBaseSetting
	{
		get { return BaseSetting as EvmevanCrabBaseSetting; }
	}

	public int DamageMultiplier
	{
		get { return EvmevanBaseSetting != null ? Mathf.Max(1, EvmevanBaseSetting.damageMultiplier) : 1; }
	}

	public override string ExtraInfo1
	{
		get { return string.Format(Language.Get("ui_textformat_specialcreature_damagemultiplier", "SpecialCreatures"), DamageMultiplier); }
	}

	public override void RecalculateStats()
	{
		base.RecalculateStats();

		BigNumber fromAverage = PlayerCreatureSystem.Instance.AverageDamage * DamageMultiplier;
		FinalDamage = BigNumber.Max(FinalDamage, BigNumber.Round(fromAverage));

		float reduction = EvmevanBaseSetting != null ? EvmevanBaseSetting.spawnIntervalReduction : 0f;
		FinalSpawnInterval = Mathf.Max(MIN_SPAWN_INTERVAL, FinalSpawnInterval - reduction * Mathf.Max(0, (int)Level - 1));
	}

	void PlayerCreatureAverageStatsRecalculatedHandler()
	{
		RecalculateStats();
		TriggerStatsRecalculated();
	}
}
