using System;

/// <summary>
/// One skin a creature can wear: its look (sprite or animation clip), its texts in the
/// "SpecialCreatures" sheet, its gem price and when it may be sold.
/// </summary>
[Serializable]
public class CreatureSkinData
{
	/// <summary>Id of the skin; what a slot stores in its unlocked and selected skins.</summary>
	public string name;
	public string nameKey;
	public string descriptionKey;
	/// <summary>Key of the season the skin belongs to; two characters or fewer means none.</summary>
	public string seasonKey = string.Empty;
	public tk2dSpriteData upgradeThumbnail;
	public tk2dSpriteData unlockedSpriteData;
	public string animationClipName = string.Empty;
	/// <summary>Price in gems.</summary>
	public int cost;
	/// <summary>Event the skin belongs to; a not-for-sale skin is sold only outside that event.</summary>
	public string eventCode;
	public bool isNotForSale;
	public bool isReserved;
	/// <summary>Listed only once owned (skins granted as rewards).</summary>
	public bool isOnlyShownWhenOwned;
}
