/*
 * Reward item whose amount is drawn at random between minAmount and maxAmount.
 */
using System;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class RangeRewardItemData : RewardItemData 
{
	public ObscuredInt minAmount;
	public ObscuredInt maxAmount;

	public override int GetRewardAmount()
	{
		// The integer overload of Random.Range excludes its upper bound, so adding 1 makes
		// maxAmount reachable: min 2 and max 5 call Range(2, 6) and yield 2 to 5.
		return UnityEngine.Random.Range((int)minAmount, (int)maxAmount + 1);
	}
}
