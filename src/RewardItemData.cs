/*
 * Describes one reward as an asset: its kind, an amount stored as an anti-cheat ObscuredInt, an
 * icon, and localization keys. Title and Description resolve those keys in the configured sheet on
 * each read.
 */
using UnityEngine;
using Evmevan;

public class RewardItemData : ScriptableObject
{
    /// <summary>
    /// Unity serializes enum fields as their numeric values, so changing these numbers changes what
    /// existing assets refer to.
    /// </summary>
    public enum RewardType
    {
        Dynamic = -1,
        GoldByMonster = 0,
        Gem = 1,
        Relic = 2,
        Crystal = 3,
        SkillPoint = 4,
        Chest = 5,
        EventChest = 6,
        AmethystCrystalSet = 7,
        EmeraldCrystalSet = 8,
        GarnetCrystalSet = 9,
        EventInstantChest = 10,
        BurrowerCrab = 11,
        SeasonSkin = 12,
        FortuneGem = 13,
    }

    public RewardType type;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt amount;
    public tk2dSpriteData iconSpriteData;

    [SerializeField]
	private string titleID;

	[SerializeField]
	private string descID;

    [SerializeField]
    private string sheet = "Game";

    public string Title
    {
        get
        {
            // Returns null rather than a lookup result when no title key is set.
            if (!string.IsNullOrEmpty(titleID))
            {
                return Language.Get(titleID, sheet);
            }
            else
            {
                return null;
            }
        }
    }

    public string Description
    {
        get
        {
            if (!string.IsNullOrEmpty(descID))
            {
                return Language.Get(descID, sheet);
            }
            else
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Converts the obscured amount to a plain int. Subclasses may override this to compute the
    /// amount differently.
    /// </summary>
    public virtual int GetRewardAmount()
    {
        return amount;
    }
}
