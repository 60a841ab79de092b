/*
 * Defines one power-up: name, icon, description formats, base cost and multiplier, unlock level
 * and its talents. Localized text comes from the PowerUps sheet through keys
 * powerup_<shortKey>_name, _shortdesc and _nextleveldiff, while the serialized descriptionFormat
 * and nextLevelDifferenceFormat strings are held separately.
 */
using UnityEngine;
using System;
using Evmevan;

public class PowerUpData : ScriptableObject 
{
	public const string LOCALIZATION_SHEET_NAME = "PowerUps";

	/// <summary>
	/// Data saved under the old field name name still loads into powerUpName.
	/// </summary>
	[UnityEngine.Serialization.FormerlySerializedAs("name")] 
	public string powerUpName;
	public string shortKey;
	public string Name
	{
		get
		{
			string key = string.Format("powerup_{0}_{1}", shortKey, "name");
			return Language.Get(key, LOCALIZATION_SHEET_NAME);
		}
	}
	public tk2dSpriteData iconSprite;
	[TextArea(3,5)]
	public string descriptionFormat;
	public string ShortDescriptionFormat
	{
		get
		{
			string key = string.Format("powerup_{0}_{1}", shortKey, "shortdesc");
			return Language.Get(key, LOCALIZATION_SHEET_NAME);
		}
	}
	[TextArea(1,3)]
	public string nextLevelDifferenceFormat;
	public string NextLevelDifferenceFormat
	{
		get
		{
			string key = string.Format("powerup_{0}_{1}", shortKey, "nextleveldiff");
			return Language.Get(key, LOCALIZATION_SHEET_NAME);
		}
	}
	public double baseCost;
	public double costMultiplier;
	public int unlockLevelRequirement;
	public TalentData[] talents;

	[Serializable]
	public class TalentData
	{
		public string name;
		public string shortKey;

		public string Name {
			get {
				// Talents share the powerup_ prefix and the outer sheet, so a talent whose
				// shortKey equals a power-up's reads the same name entry.
				string key = string.Format ("powerup_{0}_{1}", shortKey, "name");
				return Language.Get (key, LOCALIZATION_SHEET_NAME);
			}
		}

		public tk2dSpriteData iconSprite;

		[TextArea (3, 5)]
		public string description;

		public string Description {
			get {
				string key = string.Format ("powerup_{0}_{1}", shortKey, "desc");
				return Language.Get (key, LOCALIZATION_SHEET_NAME);
			}
		}

		public int id;
	}
}
