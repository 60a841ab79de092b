using Evmevan;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// Monthly skill whose stat grows by level, with the triggers that level it up.
/// </summary>
public class MonthlyMultiLevelSkillSettings : MonthlySkillSettings 
{
	public enum TriggerType
	{
		RunesCollected, // Triggered by collecting Runes
		LasersActivated // Triggered by Activating Laser (Super Critical Hit)
	}

	[Tooltip("Stats that the Skill will give for each increasing level.")]
	public ObscuredInt[] levelStatAmounts;

	public TriggerType[] triggers;
}
