/*
 * Describes one fairy bonus: the bonus it grants, the weight FairySettings hands out beside it,
 * timer and repeat flags, an icon, and three localized texts from the Fairy sheet keyed
 * fairy_<shortKey>_text, _adtitle and _addescription.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using Evmevan;

public class FairyBonusData : ScriptableObject 
{
	private const string LOCALIZATION_SHEET_NAME = "Fairy";

	public Fairy.Bonus bonus;
	public int weight;

	public string shortKey;

	public string InfoTextFormat
	{
		get
		{
			string key = string.Format("fairy_{0}_{1}", shortKey, "text");
			return Language.Get(key, LOCALIZATION_SHEET_NAME);
		}
	}

	public string AdTitle
	{	
		get
		{
			string key = string.Format("fairy_{0}_{1}", shortKey, "adtitle");
			return Language.Get(key, LOCALIZATION_SHEET_NAME);
		}
	}

	public string AdDescriptionFormat
	{	
		get
		{
			string key = string.Format("fairy_{0}_{1}", shortKey, "addescription");
			return Language.Get(key, LOCALIZATION_SHEET_NAME);
		}
	}

	public string analyticsName;
	public bool hasTimer;
	public bool canAppearConsecutively;

	public tk2dSpriteData icon;
}
