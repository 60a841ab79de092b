/*
 * Monthly skill with per-level stat amounts and an alternate active icon.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class MonthlyUpgradeSkillSettings : MonthlySkillSettings
{
	public ObscuredInt[] levelStatAmounts;
	public tk2dSpriteData alternateActiveIcon;
}
