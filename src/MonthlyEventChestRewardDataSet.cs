/*
 * Asset wrapping an array of monthly event chest reward entries.
 */
using UnityEngine;

public class MonthlyEventChestRewardDataSet : ScriptableObject
{
	public MonthlyEventChestRewardData[] rewardDataList;
}
