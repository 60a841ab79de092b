/*
 * Flat record of saved player state: currencies, progress, login and reward timestamps, game mode,
 * boost counters, cloud id, payer flag and gifts waiting to be handed out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public  class PlayerSystemSaveData_v3_2_3
{
	public string Name;
	public bool Cheat;
	public List<string> CheatAttempts;
	public int Gem;
	public int Relics;
	public int Progress;
	public int Prestige;
	/// <summary>
	/// Both gold fields are built with new BigNumber() at construction.
	/// </summary>
	public BigNumber Gold = new BigNumber();
	public BigNumber OfflineGold = new BigNumber();
	public DateTime LastLogin;
	public DateTime LastDailyDgn;
	public int DailyDgnDays;
	public DateTime LastPrestige;
	public int AreaIndex;
	public GameManager.GameMode GameMode;
	public DailyDungeonManager.Reward DailyDgnReward;
	public System.DateTime BoostLastWatch;
	public int BoostCount;
	public DateTime Timestamp;
	public string CloudId;
	public DateTime EvmevanCrabOffer;
	public bool Paying;
	/// <summary>
	/// Each entry pairs a GiftData kind with an amount.
	/// </summary>
	public List<GiftData> PendingGift;
	public DateTime GiftCheckDate;
	public int BurrowCrabCount;
	public bool PlayerLostCoopFragments;
	public bool PlayerGotCompensation;
}
