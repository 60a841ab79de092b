using System;
using System.Collections.Generic;
using Evmevan;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// A special creature (bought or won rather than levelled with gold) whose creatures come by
/// themselves once it is owned. It can wear skins: UnlockSkin adds one, SelectSkin puts it on.
/// </summary>
public class SpecialCreatureSlot : CreatureSlot, IAutoSpawnCreatureSlot
{
	public const float MIN_SPAWN_INTERVAL = 0.5f;

	private readonly List<string> unlockedSkins = new List<string>();

	public SpecialCreatureSlot() : base()
	{
		CreatureType = UpgradeSystem.CreatureUpgradeType.SpecialCreature;
	}

	/// <summary>A skin was added to the unlocked skins.</summary>
	public event Action OnSkinUnlocked;

	public SpecialCreatureSlotBaseSetting SpecialBaseSetting
	{
		get { return BaseSetting as SpecialCreatureSlotBaseSetting; }
	}

	public bool IsPremium
	{
		get { return SpecialBaseSetting != null && SpecialBaseSetting.isPremium; }
	}

	public List<string> UnlockedSkins
	{
		get { return unlockedSkins; }
	}

	public float FinalSpawnInterval { get; set; }

	/// <summary>Extra line for the details pop-up: how often the creature comes.</summary>
	public virtual string ExtraInfo1
	{
		get { return string.Format(Language.Get("ui_textformat_seconds", "Game"), FinalSpawnInterval.ToString("0.0")); }
	}

	/// <summary>Owning the creature gives it its first level.</summary>
	public override void Unlock()
	{
		if (Level < 1)
		{
			Level = 1;
		}
		base.Unlock();
	}

	public void UnlockSkin(string skinName)
	{
		if (string.IsNullOrEmpty(skinName) || unlockedSkins.Contains(skinName))
		{
			return;
		}
		unlockedSkins.Add(skinName);
		if (OnSkinUnlocked != null)
		{
			OnSkinUnlocked();
		}
	}

	/// <summary>Puts on an unlocked skin, or the creature's own look for an empty name.</summary>
	public void SelectSkin(string skinName)
	{
		if (!string.IsNullOrEmpty(skinName) && !unlockedSkins.Contains(skinName))
		{
			return;
		}
		SelectedSkin = skinName ?? string.Empty;
		TriggerCreatureChanged();
	}

	/// <summary>Sets the final stats from the formulas at its level (at least 1).</summary>
	public virtual void RecalculateStats()
	{
		int level = Mathf.Max(1, (int)Level);
		FinalDamage = FormulaCalculations.CalculatePlayerCreatureDamage(this, level, true);
		FinalSpawnInterval = FormulaCalculations.CalculateSpawnInterval(this);
		FinalSpeed = FormulaCalculations.CalculateSpeed(this);
		FinalCriticalChance = FormulaCalculations.CalculateCriticalChance(this);
		FinalCriticalDamage = FormulaCalculations.CalculateCriticalDamage(this);
		FinalDodgeChance = FormulaCalculations.CalculateDodge(this);
		FinalDamageVsBoss = FormulaCalculations.CalculateDamageVsBoss(this);
	}

	public float AutoSpawnInterval
	{
		get
		{
			float interval = FinalSpawnInterval > 0f ? FinalSpawnInterval : FormulaCalculations.CalculateSpawnInterval(this);
			return Mathf.Max(MIN_SPAWN_INTERVAL, interval);
		}
	}

	public bool IsAutoSpawnEnabled
	{
		get { return !IsLocked; }
	}

	public override string GetSaveGameData()
	{
		return JsonConvert.SerializeObject(new SpecialCreatureSlotSaveData
		{
			Lvl = Level,
			Unlocked = !IsLocked,
			Skins = new List<string>(unlockedSkins),
			Skin = SelectedSkin
		});
	}

	public override void LoadSaveGameData(int versionNumber, string dataString)
	{
		SpecialCreatureSlotSaveData data = JsonConvert.DeserializeObject<SpecialCreatureSlotSaveData>(dataString);
		if (data == null)
		{
			return;
		}
		Level = data.Lvl;
		unlockedSkins.Clear();
		if (data.Skins != null)
		{
			unlockedSkins.AddRange(data.Skins);
		}
		SelectedSkin = data.Skin != null && unlockedSkins.Contains(data.Skin) ? data.Skin : string.Empty;
		SetLockedSilently(!data.Unlocked);
		if (data.Unlocked && Level < 1)
		{
			Level = 1;
		}
		TriggerCreatureChanged();
	}
}
