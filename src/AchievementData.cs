/*
 * Holds one achievement's settings as a Unity asset: localized name and description text looked up
 * through keys built from shortKey, the statistic it tracks, per-tier targets and rewards, and
 * platform achievement ids.
 */
using System;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class AchievementData : ScriptableObject 
{
	public const string LOCALIZATION_SHEET_NAME = "Achievements";

	public string shortKey;
	public string Name
	{
		get
		{
			// With shortKey "kills" this builds "achievement_kills_name"; DescriptionFormat builds
			// the same key with the "desc" suffix.
			string key = string.Format("achievement_{0}_{1}", shortKey, "name");
			return Evmevan.Language.Get(key, LOCALIZATION_SHEET_NAME);
		}
	}
	public string DescriptionFormat
	{
		get
		{
			string key = string.Format("achievement_{0}_{1}", shortKey, "desc");
			return Evmevan.Language.Get(key, LOCALIZATION_SHEET_NAME);
		}
	}
	public AchievementProgressType achievementProgressType;
	public StatisticsManager.AllTimeStatisticsType trackingStatistic;
	public double[] targets;
	public ObscuredInt[] obscuredRewards;
	public string[] gameCenterId;
	public string[] googlePlayId;
}
