/*
 * A reward that holds other reward assets as its selectable choices.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class SelectableRewardItemData : RewardItemData
{
    public RewardItemData[] rewardChoices;
}
