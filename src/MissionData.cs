/*
 * Defines one mission: objective, targets, rewards and alternative rewards, repeat and progress
 * flags, and a completion cap.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class MissionData : ScriptableObject 
{
	public string id;
	public MissionManager.Objective objective;
	public ObscuredInt target;
	public ObscuredInt[] targets;
	public RewardItemData[] rewards;
	public bool isRepeatable;
	public bool isRolloverProgress;
	public bool isClearProgressWhenRepeating;
	public ObscuredInt maximumCompletions;
	public RewardItemData[] alternativeRewards;
}
