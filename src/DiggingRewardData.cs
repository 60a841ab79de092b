/*
 * One weighted digging reward entry with its type and an amount range.
 */
using UnityEngine;
using Evmevan;

public class DiggingRewardData : ScriptableObject
{
	public enum RewardType
	{
		GoldByMonster = 1,
		Gem = 2,
		Relic = 3,
		Crystal = 4
	}

	public int id;
	public RewardType rewardType;
	public int minAmount;
	public int maxAmount;
	public int weight;
}
