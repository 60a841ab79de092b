/*
 * Spends gold on as many upgrade levels as can be afforded, up to a requested count, for one
 * creature slot, for all player creatures or for a power-up. Each method adds the per-level costs
 * in order and rounds each running total. It stops at the first total that exceeds either Gold or
 * DisplayedGold, takes the affordable total from both, and then applies that many levels.
 */
using UnityEngine;

public class UpgradeSystem
{
	public enum CreatureUpgradeType
	{
		PlayerCreature,
		AutoCreature,
		SpecialCreature,
		CustomCreature
	}

	public UpgradeSystem()
	{
	}

	#region Creature
	public static void UpgradeCreature(CreatureSlot slot, int upgradeLevels)
	{
		if (slot != null)
		{
			// calculate maximum level it can upgrade with current gold
			int maxUpgradeLevels = 0;
			BigNumber tempSum = new BigNumber();
			int level = (int)slot.Level;
			BigNumber amount = new BigNumber();
			for (int i = 0; i < upgradeLevels; i++)
			{
				BigNumber cost = FormulaCalculations.CalculateCreatureUpgradeCost(slot, level + i);
				amount = BigNumber.Round(tempSum + cost);
				// Example: with 100 gold and costs of 30, 40 and 50, the totals 30 and 70 pass and
				// 120 fails, so two levels are bought for 70. A zero or negative request buys
				// nothing and upgrades by zero.
				if (amount <= PlayerSystem.Instance.DisplayedGold && amount <= PlayerSystem.Instance.Gold)
				{
					maxUpgradeLevels++;
					tempSum = amount;
				}
				else
				{
					break;
				}
			}

			PlayerSystem.Instance.AddGold(-tempSum);
			PlayerSystem.Instance.AddDisplayedGold(-tempSum);
			slot.Upgrade(maxUpgradeLevels);
		}
	}

	public static void UpdatePlayerCreatures(int upgradeLevels)
	{
		// calculate maximum level it can upgrade with current gold
		int maxUpgradeLevels = 0;
		BigNumber tempSum = new BigNumber();
		// All player creatures are priced from the first slot's level and then upgraded together
		// by the same count.
		CreatureSlot firstSlot = PlayerCreatureSystem.Instance.CreatureSlots[0];
		int level = (int)firstSlot.Level;
		BigNumber amount = new BigNumber();
		for (int i = 0; i < upgradeLevels; i++)
		{
			BigNumber cost = FormulaCalculations.CalculatePlayerCreatureUpgradeCost(firstSlot, level + i);
			amount = BigNumber.Round(tempSum + cost);
			if (amount <= PlayerSystem.Instance.DisplayedGold && amount <= PlayerSystem.Instance.Gold)
			{
				maxUpgradeLevels++;
				tempSum = amount;
			}
			else
			{
				break;
			}
		}

		PlayerSystem.Instance.AddGold(-tempSum);
		PlayerSystem.Instance.AddDisplayedGold(-tempSum);

		PlayerCreatureSystem.Instance.UpgradeAllCreatures(maxUpgradeLevels);
	}
	#endregion

	#region PowerUp
	public static void UpgradePowerUp(PowerUp powerUp, int upgradeLevels)
	{
		if (powerUp != null)
		{
			// calculate maximum level it can upgrade with current gold
			int maxUpgradeLevels = 0;
			BigNumber tempSum = new BigNumber();
			CreatureSlot slot = PlayerCreatureSystem.Instance.CreatureSlots[0];
			BigNumber amount = new BigNumber();
			for (int i = 0; i < upgradeLevels; i++)
			{
				// The level priced is the one after those already counted. The loop stops at its
				// first failure, so this always equals powerUp.level + i + 1.
				BigNumber cost = FormulaCalculations.CalculatePowerUpUpgradeCost(powerUp, powerUp.level + maxUpgradeLevels + 1);
				amount = BigNumber.Round(tempSum + cost);
				if (amount <= PlayerSystem.Instance.DisplayedGold && amount <= PlayerSystem.Instance.Gold)
				{
					maxUpgradeLevels++;
					tempSum = amount;
				}
				else
				{
					break;
				}
			}

			PlayerSystem.Instance.AddGold(-tempSum);
			PlayerSystem.Instance.AddDisplayedGold(-tempSum);
			powerUp.Upgrade(maxUpgradeLevels);
		}
   	}
	#endregion
}
