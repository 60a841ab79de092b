using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// Base of the systems that own a set of creature slots (player crabs, queens, special creatures):
/// keeps each slot's final stats current as its level, its own bonuses or the game's stats change,
/// hands out slot bonuses, and saves every slot.
/// </summary>
public class CreatureSystem : ISaveGameDataHandler
{
	protected int maxCreatureSlots;

	private CreatureSlot[] creatureSlots = new CreatureSlot[0];
	private GlobalStatSystem subscribedStatSystem;

	/// <summary>Raised after save data was loaded into the slots.</summary>
	public event Action OnGameDataLoaded;

	public CreatureSystem()
	{
		subscribedStatSystem = MonoSingleton<GlobalStatSystem>.Instance;
		subscribedStatSystem.OnStatsChanged += GlobalStatsChangedHandler;
	}

	/// <summary>
	/// The slots, in order. Replacing them takes back every bonus the old slots gave, so a rebuilt
	/// set (a prestige) starts clean.
	/// </summary>
	public CreatureSlot[] CreatureSlots
	{
		get { return creatureSlots; }
		set
		{
			if (creatureSlots != null)
			{
				for (int i = 0; i < creatureSlots.Length; i++)
				{
					if (creatureSlots[i] != null && (value == null || Array.IndexOf(value, creatureSlots[i]) < 0))
					{
						creatureSlots[i].ClearStats();
					}
				}
			}
			creatureSlots = value ?? new CreatureSlot[0];
		}
	}

	/// <summary>Set when slot stats changed and the system's totals are due to be redone.</summary>
	public bool IsCreatureSlotsRequireRecalculation { get; set; }

	/// <summary>
	/// Gives a bonus through a slot: slot-only types (CreatureDamageIncrease,
	/// CreatureSkillDamageIncrease) to the slot, every other type to the whole game.
	/// </summary>
	public void AddStat(CreatureSlot slot, Stat stat)
	{
		if (slot == null || stat == null)
		{
			return;
		}
		if (CreatureSlot.IsSlotStatType(stat.type))
		{
			slot.AddSlotStat(stat);
		}
		else
		{
			slot.AddGlobalStat(stat);
		}
		RecalculateCreatureSlotStats(slot);
		RecalculateTotalsIfRequired();
	}

	/// <summary>Unlocks the slot if it is one of this system's.</summary>
	public void UnlockCreatureSlot(CreatureSlot slot)
	{
		if (slot != null && Array.IndexOf(CreatureSlots, slot) >= 0)
		{
			slot.Unlock();
			RecalculateCreatureSlotStats(slot);
			RecalculateTotalsIfRequired();
		}
	}

	/// <summary>Sets the slot's final stats from the formulas; systems add their own on top.</summary>
	public virtual void RecalculateCreatureSlotStats(CreatureSlot slot)
	{
		slot.FinalDamage = FormulaCalculations.CalculateCreatureDamage(slot, slot.Level, true);
		slot.FinalSpeed = FormulaCalculations.CalculateSpeed(slot);
		slot.FinalCriticalChance = FormulaCalculations.CalculateCriticalChance(slot);
		slot.FinalCriticalDamage = FormulaCalculations.CalculateCriticalDamage(slot);
		slot.FinalDodgeChance = FormulaCalculations.CalculateDodge(slot);
		slot.FinalDamageVsBoss = FormulaCalculations.CalculateDamageVsBoss(slot);
		IsCreatureSlotsRequireRecalculation = true;
	}

	public void RecalculateAllCreatureSlotStats()
	{
		for (int i = 0; i < CreatureSlots.Length; i++)
		{
			if (CreatureSlots[i] != null)
			{
				RecalculateCreatureSlotStats(CreatureSlots[i]);
			}
		}
		IsCreatureSlotsRequireRecalculation = true;
		RecalculateTotalsIfRequired();
	}

	/// <summary>Redoes the system's totals if slot stats changed since they were last done.</summary>
	public void RecalculateTotalsIfRequired()
	{
		if (!IsCreatureSlotsRequireRecalculation)
		{
			return;
		}
		IsCreatureSlotsRequireRecalculation = false;
		RecalculateTotals();
	}

	/// <summary>The system's totals over its slots; the queens' total DPS by default.</summary>
	protected virtual void RecalculateTotals()
	{
		var autoCreatureSystem = this as AutoCreatureSystem;
		if (autoCreatureSystem != null)
		{
			autoCreatureSystem.RecalculateTotalDPS();
		}
	}

	/// <summary>A slot's level or own bonuses changed.</summary>
	protected void CreatureSlotStatsChanged(CreatureSlot slot)
	{
		RecalculateCreatureSlotStats(slot);
		RecalculateTotalsIfRequired();
	}

	void GlobalStatsChangedHandler(Stat.Type type)
	{
		RecalculateAllCreatureSlotStats();
	}

	/// <summary>Stops following the game's stats (the system is being dropped).</summary>
	protected void Unsubscribe()
	{
		if (subscribedStatSystem != null)
		{
			subscribedStatSystem.OnStatsChanged -= GlobalStatsChangedHandler;
			subscribedStatSystem = null;
		}
	}

	/// <summary>Each slot's own save string, in slot order.</summary>
	public virtual string GetSaveGameData()
	{
		var slotData = new List<string>();
		for (int i = 0; i < CreatureSlots.Length; i++)
		{
			slotData.Add(CreatureSlots[i].GetSaveGameData());
		}
		return JsonConvert.SerializeObject(slotData);
	}

	/// <summary>
	/// Loads each saved slot into the slot at its index (extra entries are ignored), gives again
	/// the bonuses the loaded state implies, and recalculates everything.
	/// </summary>
	public virtual void LoadSaveGameData(int versionNumber, string dataString)
	{
		List<string> slotData = JsonConvert.DeserializeObject<List<string>>(dataString);
		if (slotData != null)
		{
			for (int i = 0; i < slotData.Count && i < CreatureSlots.Length; i++)
			{
				if (string.IsNullOrEmpty(slotData[i]))
				{
					continue;
				}
				CreatureSlot slot = CreatureSlots[i];
				slot.ClearStats();
				slot.LoadSaveGameData(versionNumber, slotData[i]);
				foreach (Stat stat in slot.GetOwnedStats())
				{
					AddStat(slot, stat);
				}
			}
		}

		RecalculateAllCreatureSlotStats();

		if (OnGameDataLoaded != null)
		{
			OnGameDataLoaded();
		}
	}
}
