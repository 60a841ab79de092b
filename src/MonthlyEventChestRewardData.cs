using System;

/// <summary>
/// One entry of a monthly event chest reward set: a reward and how many times it goes into the
/// chest drop set.
/// </summary>
[Serializable]
public class MonthlyEventChestRewardData
{
    public RewardItemData rewardData;
    public int count;
}
