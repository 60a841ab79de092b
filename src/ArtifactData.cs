/*
 * Defines one artifact asset: localized name and description read from the Artifacts sheet through
 * keys artifact_<shortKey>_name and _desc, plus a level cap, two cost factors, an icon and bonus
 * stat arrays.
 */
using System;
using UnityEngine;
using Evmevan;

public class ArtifactData : ScriptableObject
{
	public const string LOCALIZATION_SHEET_NAME = "Artifacts";

	public int id;
	public string shortKey;
	public string Name
	{
		get
		{
			string key = string.Format("artifact_{0}_{1}", shortKey, "name");
			return Language.Get(key, LOCALIZATION_SHEET_NAME);
		}
	}
	public string Description
	{
		get
		{
			string key = string.Format("artifact_{0}_{1}", shortKey, "desc");
			return Language.Get(key, LOCALIZATION_SHEET_NAME);
		}
	}
	public string analyticsName;
	public int maxLevel;
	public float costFactorX;
	public float costFactorY;
	public tk2dSpriteData icon;
	public Stat.Type[] bonusStatType;
	public int[] bonusStatAmountBase;
	public int[] bonusStatAmountPerLevel;
}
