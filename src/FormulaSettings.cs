/*
 * Collects the numeric constants for creature damage and cost, monster health and gold, game
 * unlock thresholds, tournament tiers and fixed rewards, each group as a serializable struct
 * edited on one asset. Access goes through the static Instance property, which loads
 * Settings/FormulaSettings from Resources the first time it is read; OnEnable also claims the slot
 * for the first copy Unity enables, and later copies only log a warning.
 */
using System;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class FormulaSettings : ScriptableObject 
{
	[Serializable]
	public struct PlayerCreatureDamageVariables
	{
		public double x;
		public double a;
		public double b;
		public float multiplier;
	};
	/// <summary>
	/// Lets values saved under the old name playerCreatureDamage load into this renamed array;
	/// removing the attribute would drop that data from older assets.
	/// </summary>
	[UnityEngine.Serialization.FormerlySerializedAs ("playerCreatureDamage")] 
	public PlayerCreatureDamageVariables[] playerCreatureDamageVars;

	[Serializable]
	public struct PlayerCreatureCostVariables
	{
		public double x;
		public double y;
		public double a;
	};
	public PlayerCreatureCostVariables[] playerCreatureCostVars;

	[Serializable]
	public struct AutoCreatureDamageVariables
	{
		public double powerBaseX;
		public double powerBaseY;
		public double powerBaseZ;
		public double multiplierX;
		public double multiplierY;
		public double multiplierZ;
		public float evolveMultiplier;
		public int evolveConstant;
	};
	public AutoCreatureDamageVariables autoCreatureDamageVars;
	
	[Serializable]
	public struct AutoCreatureCostVariables
	{
		public double x;
		public float evolveCostMultiplier;
		public float evolveUpgradeMultiplier;
	};
	public AutoCreatureCostVariables autoCreatureCostVars;
	
	[Serializable]
	public struct MonsterHealthVariables
	{
		public double w;
		public double x;
		public double y;
		public double z;
		public double bossMultiplier;
		public int dailyDungeonLevelBuff;
		public int curveLvl;
		public int curveLvl2;
		/// <summary>
		/// ObscuredInt comes from the anti-cheat toolkit and keeps each value obscured in memory.
		/// </summary>
		public ObscuredInt[] dailyDungeonHealth;
	};
	public MonsterHealthVariables monsterHealthVars;
	
	[Serializable]
	public struct MonsterGoldVariables
	{
		public double x;
		public double y;
		public double bossMultiplier;
		public double goldenMultiplier;
		public double goldenBossMultiplier;
		public float offlineGoldMultiplier;
		public float offlineGoldHoursLimit;
		public int[] offlineGoldLimitProgress;
		public float[] offlineGoldMaxMultiplier;
		public float[] offlineGoldModifiers;
		public float offlineGoldBonusMultiplier;
		public float monsterGoldBoostMultiplier;
		public int monsterGoldBoostUnlockProgressRequirement;
		public int prestigeMultiplier;
	};
	public MonsterGoldVariables monsterGoldVars;

	// Miscellaneous
	[Serializable]
	public struct GameVariables
	{
		public int prestigeLevelRequirement;
		public int dailyDungeonProgressRequirement;
		public int massiveGoldPowerUpProgressRequirement;
		public int fairyBasicUnlockProgressRequirement;
		public int fairyAdvancedUnlockProgressRequirement;
		public int goldenMonsterUnlockProgressRequirement;
		public int monthlyEventUnlockProgressRequirement;
		public int coopUnlockProgressRequirement;
		public int evmevanCrabProgressRequirement;
		public int prestigeExtraStartProgress;
	};
	public GameVariables gameVars;

	// Tournament
	[Serializable]
	public struct TournamentVariables
	{
		public int defaultMaxPlayersPerRoom;
		public TournamentPrizeSettings[] prizes;
		public TournamentTierSettings[] tiers;
		public TournamentTierSettings[] allTiers;
	};
	public TournamentVariables tournamentVars;
	
	// Rewards
	[Serializable]
	public struct RewardVariables
	{
		public RewardItemData followReward;
		public RewardItemData rateReward;
	};
	public RewardVariables rewardVars;

	/// <summary>
	/// Shared reference filled by whichever of Instance or OnEnable runs first.
	/// </summary>
	static FormulaSettings instance;
	public static FormulaSettings Instance
	{
		get
		{
			if (instance == null)
			{
				instance = LoadFromResources();
			}

			return instance;
		}
	}

	static FormulaSettings LoadFromResources()
	{
		// Null when nothing of type FormulaSettings sits at that Resources path, in which case
		// Instance stays null and tries the load again on the next read.
		return Resources.Load("Settings/FormulaSettings") as FormulaSettings;
	}

	public void OnEnable()
	{
		// Keeps the first enabled copy; a second one leaves instance unchanged.
		if(instance == null)
		{
			instance = this;
		}
		else
		{
			Debug.LogWarning("Already has an instance!");
		}
	}
}
