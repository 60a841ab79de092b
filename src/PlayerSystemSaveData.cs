using System;
using System.Collections.Generic;

/// <summary>
/// The player's save data in the current format (save versions 52 and up). Older formats
/// (PlayerSystemSaveData_v3_2_3, PlayerSystemSaveData_v09) are converted through ParseFrom.
/// </summary>
[Serializable]
public class PlayerSystemSaveData
{
	public string Name;
	public bool Cheat;
	public List<string> CheatAttempts;
	public int Gem;
	public BigNumber Relics = new BigNumber();
	public int Progress;
	public int Prestige;
	public BigNumber Gold = new BigNumber();
	public BigNumber OfflineGold = new BigNumber();
	public DateTime LastLogin;
	public DateTime LastDailyDgn;
	public int DailyDgnDays;
	public DateTime LastPrestige;
	public int AreaIndex;
	public GameManager.GameMode GameMode;
	public DailyDungeonManager.Reward DailyDgnReward;
	public DateTime BoostLastWatch;
	public int BoostCount;
	public int NotAbyssCount;
	public int notificationGoldenRay;
	public string EventFaction;
	/// <summary>
	/// True unless a faction reward is waiting, as for a player who never joined a faction.
	/// </summary>
	public bool ClaimedFactionReward = true;
	public DateTime Timestamp;
	public string CloudId;
	public DateTime EvmevanCrabOffer;
	public bool Paying;
	public List<GiftData> PendingGift;
	public DateTime GiftCheckDate;
	public int BurrowCrabCount;
	public bool PlayerLostCoopFragments;
	public bool PlayerGotCompensation;

	/// <summary>
	/// Copies a save of versions 10 to 51. That format kept relics as a plain int and had no
	/// abyss count, golden ray notification or faction fields, which keep their defaults.
	/// </summary>
	public void ParseFrom(PlayerSystemSaveData_v3_2_3 old)
	{
		Name = old.Name;
		Cheat = old.Cheat;
		CheatAttempts = old.CheatAttempts;
		Gem = old.Gem;
		Relics = new BigNumber(old.Relics);
		Progress = old.Progress;
		Prestige = old.Prestige;
		Gold = old.Gold;
		OfflineGold = old.OfflineGold;
		LastLogin = old.LastLogin;
		LastDailyDgn = old.LastDailyDgn;
		DailyDgnDays = old.DailyDgnDays;
		LastPrestige = old.LastPrestige;
		AreaIndex = old.AreaIndex;
		GameMode = old.GameMode;
		DailyDgnReward = old.DailyDgnReward;
		BoostLastWatch = old.BoostLastWatch;
		BoostCount = old.BoostCount;
		Timestamp = old.Timestamp;
		CloudId = old.CloudId;
		EvmevanCrabOffer = old.EvmevanCrabOffer;
		Paying = old.Paying;
		PendingGift = old.PendingGift;
		GiftCheckDate = old.GiftCheckDate;
		BurrowCrabCount = old.BurrowCrabCount;
		PlayerLostCoopFragments = old.PlayerLostCoopFragments;
		PlayerGotCompensation = old.PlayerGotCompensation;
	}

	/// <summary>
	/// Copies a save of versions below 10, which kept gold as plain doubles and relics as an int.
	/// Fields that format lacked keep their defaults.
	/// </summary>
	public void ParseFrom(PlayerSystemSaveData_v09 old)
	{
		Name = old.Name;
		Cheat = old.Cheat;
		Gem = old.Gem;
		Relics = new BigNumber(old.Relics);
		Progress = old.Progress;
		Prestige = old.Prestige;
		Gold = new BigNumber(old.Gold);
		OfflineGold = new BigNumber(old.OfflineGold);
		LastLogin = old.LastLogin;
		LastDailyDgn = old.LastDailyDgn;
		DailyDgnDays = old.DailyDgnDays;
		LastPrestige = old.LastPrestige;
		AreaIndex = old.AreaIndex;
		GameMode = old.GameMode;
		DailyDgnReward = old.DailyDgnReward;
		BoostLastWatch = old.BoostLastWatch;
		BoostCount = old.BoostCount;
	}
}
