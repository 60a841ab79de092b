using System;

/// <summary>
/// The player's save data before save version 10, when gold was still kept as a double.
/// PlayerSystemSaveData.ParseFrom converts it to the current format.
/// </summary>
[Serializable]
public class PlayerSystemSaveData_v09
{
	public string Name;
	public bool Cheat;
	public int Gem;
	public int Relics;
	public int Progress;
	public int Prestige;
	public double Gold;
	public double OfflineGold;
	public DateTime LastLogin;
	public DateTime LastDailyDgn;
	public int DailyDgnDays;
	public DateTime LastPrestige;
	public int AreaIndex;
	public GameManager.GameMode GameMode;
	public DailyDungeonManager.Reward DailyDgnReward;
	public DateTime BoostLastWatch;
	public int BoostCount;
}
