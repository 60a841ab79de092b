using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's tap crabs, one slot per family of CreatureSettings.PlayerCreatures. A tap sends
/// one of the unlocked crabs (GetRandomCreatureSlot, by spawn weight). All crabs are levelled
/// together with gold (UpgradeSystem.UpdatePlayerCreatures, then UpgradeAllCreatures); each unlocks
/// when progress reaches its requirement and evolves at its tiers (Evolve). Keeps the crabs'
/// average damage, which power-ups and special creatures build on. Saved under "PlayerCreature".
/// </summary>
public class PlayerCreatureSystem : CreatureSystem
{
	public const string SAVE_KEY = "PlayerCreature";
	/// <summary>Level every crab starts at (and returns to at a prestige).</summary>
	public const int STARTING_LEVEL = 1;
	/// <summary>Damage percent for all crabs given by each gild level of a chosen evolution.</summary>
	public const int GILD_DAMAGE_PER_LEVEL = 5;

	private static PlayerCreatureSystem instance;

	private readonly List<Stat> gildedStats = new List<Stat>();
	private AutoCreatureSystem subscribedAutoCreatureSystem;

	public static PlayerCreatureSystem Instance
	{
		get
		{
			Init();
			return instance;
		}
	}

	public static bool IsInstanceReady
	{
		get { return instance != null; }
	}

	/// <summary>Creates the system on first use and registers it for saving.</summary>
	public static void Init()
	{
		if (instance == null)
		{
			instance = new PlayerCreatureSystem();
			instance.ResetCreatureSlots();
			SaveGameSystem.Instance.RegisterSaveGameData(SAVE_KEY, instance);
		}
	}

	public static void DestroyInstance()
	{
		if (instance != null)
		{
			instance.Detach();
		}
		instance = null;
	}

	/// <summary>Mean final damage of the unlocked crabs.</summary>
	public BigNumber AverageDamage { get; private set; }

	public event Action<CreatureSlot> OnCreatureSlotStatsRecalculated;
	public event Action OnAverageStatsRecalculated;
	/// <summary>The crabs went back to their start (a prestige).</summary>
	public event Action OnCreatureReset;
	public event Action OnCreatureLevelUpgraded;

	private PlayerCreatureSystem()
	{
		PlayerSystem.Instance.OnProgressIncrease += PlayerProgressIncreaseHandler;
		PlayerSystem.Instance.OnProgressUpdated += PlayerProgressUpdatedHandler;
		SaveGameSystem.Instance.OnGameLoaded += GameLoadedHandler;
	}

	void Detach()
	{
		Unsubscribe();
		PlayerSystem.Instance.OnProgressIncrease -= PlayerProgressIncreaseHandler;
		PlayerSystem.Instance.OnProgressUpdated -= PlayerProgressUpdatedHandler;
		SaveGameSystem.Instance.OnGameLoaded -= GameLoadedHandler;
		if (subscribedAutoCreatureSystem != null)
		{
			subscribedAutoCreatureSystem.OnTotalAutoCreatureDPSRecalculated -= AutoCreatureDPSRecalculatedHandler;
			subscribedAutoCreatureSystem = null;
		}
	}

	/// <summary>Builds one slot per player creature setting, at the starting level.</summary>
	public void ResetCreatureSlots()
	{
		for (int i = 0; i < CreatureSlots.Length; i++)
		{
			CreatureSlots[i].OnStatsChanged -= CreatureSlotStatsChanged;
		}

		PlayerCreatureSlotBaseSetting[] settings = CreatureSettings.Instance.PlayerCreatures ?? new PlayerCreatureSlotBaseSetting[0];
		maxCreatureSlots = settings.Length;
		var slots = new CreatureSlot[maxCreatureSlots];
		for (int i = 0; i < maxCreatureSlots; i++)
		{
			var slot = new PlayerCreatureSlot();
			slot.BaseSetting = settings[i];
			slot.Level = STARTING_LEVEL;
			slots[i] = slot;
		}
		CreatureSlots = slots;

		UpdateSlotLocks(true, false);
		for (int i = 0; i < CreatureSlots.Length; i++)
		{
			CreatureSlots[i].OnStatsChanged += CreatureSlotStatsChanged;
		}
		RecalculateAllCreatureSlotStats();
	}

	/// <summary>The crabs' level (they are levelled together; the first crab's).</summary>
	public int GetCrabUpgradeLevel()
	{
		return CreatureSlots.Length > 0 ? (int)CreatureSlots[0].Level : 0;
	}

	/// <summary>Adds levels to every crab at once.</summary>
	public void UpgradeAllCreatures(int levels)
	{
		if (levels <= 0)
		{
			return;
		}
		for (int i = 0; i < CreatureSlots.Length; i++)
		{
			CreatureSlots[i].Upgrade(levels);
		}
		if (OnCreatureLevelUpgraded != null)
		{
			OnCreatureLevelUpgraded();
		}
	}

	/// <summary>An unlocked crab picked by spawn weight, or null while none is unlocked.</summary>
	public CreatureSlot GetRandomCreatureSlot()
	{
		int totalWeight = 0;
		for (int i = 0; i < CreatureSlots.Length; i++)
		{
			if (!CreatureSlots[i].IsLocked)
			{
				totalWeight += GetSpawnWeight(CreatureSlots[i]);
			}
		}
		if (totalWeight <= 0)
		{
			return null;
		}
		int pick = UnityEngine.Random.Range(0, totalWeight);
		for (int i = 0; i < CreatureSlots.Length; i++)
		{
			if (CreatureSlots[i].IsLocked)
			{
				continue;
			}
			pick -= GetSpawnWeight(CreatureSlots[i]);
			if (pick < 0)
			{
				return CreatureSlots[i];
			}
		}
		return null;
	}

	static int GetSpawnWeight(CreatureSlot slot)
	{
		var setting = slot.BaseSetting as PlayerCreatureSlotBaseSetting;
		return setting != null ? Mathf.Max(1, setting.spawnWeight) : 1;
	}

	#region Evolution
	/// <summary>
	/// Evolves an unlocked crab whose next tier's level is reached into that tier's choice: gives
	/// the evolution's bonuses and its gild bonus, and records it. Returns whether it evolved.
	/// </summary>
	public bool Evolve(PlayerCreatureSlot slot, int choiceIndex)
	{
		if (slot == null || slot.IsLocked || !slot.IsNextEvolutionLevelRequirementMet)
		{
			return false;
		}
		int slotIndex = Array.IndexOf(CreatureSlots, slot);
		if (slotIndex < 0)
		{
			return false;
		}
		EvolutionData evolution = slot.AddEvolutionSelection(choiceIndex);
		if (evolution == null)
		{
			return false;
		}

		if (evolution.statBonus != null)
		{
			foreach (Stat stat in evolution.statBonus)
			{
				AddStat(slot, stat);
			}
		}

		EvolutionManager evolutionManager = MonoSingleton<EvolutionManager>.Instance;
		evolutionManager.RecordEvolution(slotIndex, evolution);
		EvolutionCreatureInfo info = evolutionManager.GetEvolutionCreatureInfo(evolution.creatureData.shortKey);
		if (info != null)
		{
			AddGildedStats(info.gildLevel);
		}

		slot.TriggerCreatureChanged();
		RecalculateCreatureSlotStats(slot);
		RecalculateTotalsIfRequired();
		return true;
	}

	/// <summary>Gives the damage bonus of gildLevel gild levels (nothing for zero or less).</summary>
	public void AddGildedStats(int gildLevel)
	{
		if (gildLevel <= 0)
		{
			return;
		}
		var stat = new Stat(Stat.Type.AllPlayerCreatureDamageIncrease, gildLevel * GILD_DAMAGE_PER_LEVEL);
		gildedStats.Add(stat);
		MonoSingleton<GlobalStatSystem>.Instance.AddStat(stat);
	}

	/// <summary>Gives the bonus of new gild levels of an evolution if a crab has it chosen.</summary>
	public void CheckAndAddGildedStats(string shortKey, int gildLevel)
	{
		for (int i = 0; i < CreatureSlots.Length; i++)
		{
			var slot = CreatureSlots[i] as PlayerCreatureSlot;
			if (slot == null)
			{
				continue;
			}
			foreach (EvolutionData evolution in slot.GetSelectedEvolutionData())
			{
				if (evolution != null && evolution.creatureData != null && evolution.creatureData.shortKey == shortKey)
				{
					AddGildedStats(gildLevel);
				}
			}
		}
	}

	void RemoveGildedStats()
	{
		if (gildedStats.Count == 0)
		{
			return;
		}
		Stat[] given = gildedStats.ToArray();
		gildedStats.Clear();
		for (int i = 0; i < given.Length; i++)
		{
			MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(given[i]);
		}
	}
	#endregion

	#region Stats
	public override void RecalculateCreatureSlotStats(CreatureSlot slot)
	{
		base.RecalculateCreatureSlotStats(slot);
		slot.TriggerStatsRecalculated();
		if (OnCreatureSlotStatsRecalculated != null)
		{
			OnCreatureSlotStatsRecalculated(slot);
		}
	}

	/// <summary>The average damage of the unlocked crabs.</summary>
	protected override void RecalculateTotals()
	{
		FollowAutoCreatureSystem();

		BigNumber total = BigNumber.ZERO;
		int count = 0;
		for (int i = 0; i < CreatureSlots.Length; i++)
		{
			if (!CreatureSlots[i].IsLocked)
			{
				total += CreatureSlots[i].FinalDamage;
				count++;
			}
		}
		AverageDamage = count > 0 ? BigNumber.Round(total / count) : BigNumber.ZERO;

		if (OnAverageStatsRecalculated != null)
		{
			OnAverageStatsRecalculated();
		}
	}

	/// <summary>Crab damage includes a share of the queens' DPS, so it is redone when that changes.</summary>
	void FollowAutoCreatureSystem()
	{
		AutoCreatureSystem autoCreatureSystem = AutoCreatureSystem.Instance;
		if (subscribedAutoCreatureSystem != autoCreatureSystem)
		{
			if (subscribedAutoCreatureSystem != null)
			{
				subscribedAutoCreatureSystem.OnTotalAutoCreatureDPSRecalculated -= AutoCreatureDPSRecalculatedHandler;
			}
			subscribedAutoCreatureSystem = autoCreatureSystem;
			subscribedAutoCreatureSystem.OnTotalAutoCreatureDPSRecalculated += AutoCreatureDPSRecalculatedHandler;
		}
	}

	void AutoCreatureDPSRecalculatedHandler()
	{
		RecalculateAllCreatureSlotStats();
	}
	#endregion

	#region Unlocking by progress
	/// <summary>
	/// Unlocks every crab whose progress requirement is met; with allowRelock, locks again those
	/// whose requirement is no longer met (after a prestige).
	/// </summary>
	void UpdateSlotLocks(bool allowRelock, bool showMessage)
	{
		int progress = PlayerSystem.Instance.Progress;
		for (int i = 0; i < CreatureSlots.Length; i++)
		{
			var slot = CreatureSlots[i] as PlayerCreatureSlot;
			if (slot == null || slot.BaseSetting == null)
			{
				continue;
			}
			int requirement = slot.BaseSetting.unlockProgressRequirement;
			if (progress >= requirement)
			{
				if (slot.IsLocked)
				{
					slot.Unlock();
					if (showMessage && requirement > 0 && MonoSingleton<UIManager>.isInstanceReady)
					{
						MonoSingleton<UIManager>.Instance.ShowCrabUnlockedMessage(slot);
					}
				}
			}
			else if (allowRelock && !slot.IsLocked)
			{
				slot.Lock();
				slot.TriggerStatsChanged();
			}
		}
	}

	void PlayerProgressIncreaseHandler(int progress)
	{
		UpdateSlotLocks(false, true);
	}

	void PlayerProgressUpdatedHandler()
	{
		UpdateSlotLocks(false, true);
	}

	void GameLoadedHandler()
	{
		UpdateSlotLocks(true, false);
	}
	#endregion

	/// <summary>
	/// Back to the start: every crab loses its evolutions and their bonuses and returns to the
	/// starting level, and crabs whose progress requirement is not met lock again.
	/// </summary>
	public void PrestigeReset()
	{
		RemoveGildedStats();
		for (int i = 0; i < CreatureSlots.Length; i++)
		{
			var slot = CreatureSlots[i] as PlayerCreatureSlot;
			slot.ClearStats();
			slot.ClearEvolutionSelections();
			slot.Level = STARTING_LEVEL;
		}
		// No OnCreatureChanged here: its listeners (the crab rows) take it for an evolution. The rows are rebuilt
		// by the list's own prestige reset.
		UpdateSlotLocks(true, false);
		RecalculateAllCreatureSlotStats();

		if (OnCreatureReset != null)
		{
			OnCreatureReset();
		}
	}

	/// <summary>
	/// Gilded bonuses are dropped here and given again by EvolutionManager when it loads, for the
	/// evolutions chosen in the loaded data.
	/// </summary>
	public override void LoadSaveGameData(int versionNumber, string dataString)
	{
		RemoveGildedStats();
		base.LoadSaveGameData(versionNumber, dataString);
		UpdateSlotLocks(true, false);
		for (int i = 0; i < CreatureSlots.Length; i++)
		{
			CreatureSlots[i].TriggerCreatureChanged();
		}
	}
}
