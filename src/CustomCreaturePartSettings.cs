/*
 * Defines one part that can be fitted to a custom creature: the body slot it fills, its rarity and
 * family, the stats it adds, its UI icon, in-game sprite and animation clip, and a localized name.
 */
using UnityEngine;
using Evmevan;

[CreateAssetMenu(fileName = "New CustomCreaturePartSetting", menuName = "CustomCreaturePartSettings", order = 1)]
public class CustomCreaturePartSettings : ScriptableObject 
{
	public enum Slot
	{
		Body,
		ClawLeft,
		ClawRight,
		Legs
	}

	public enum Rarity
	{
		Common,
		Rare,
		Legendary
	}

	public const string LOCALIZATION_SHEET_NAME = "CustomCreatures";

	public string shortKey;
	public Stat[]  statBonus;
	public tk2dSpriteData uiIconSprite;
	public Creature.Family family;
	public Slot   slot;
	public Rarity rarity;

	public tk2dSpriteAnimationClipData animationClip;
	public tk2dSpriteData sprite;

	public string Name
	{
		get
		{
			// Keys carry no type prefix here, so shortKey "shell" gives "shell_name" in the
			// CustomCreatures sheet.
			string key = string.Format("{0}_{1}", shortKey, "name");
			return Language.Get(key, LOCALIZATION_SHEET_NAME);
		}
	}
}
