/*
 * Holds sprite asset references on a scene singleton, set in the Unity inspector as public fields.
 * It offers lookup methods that turn game enums such as reward type, shop item type, creature
 * family, artifact family, part rarity and part slot into the matching sprite. Most lookups fall
 * back to a default sprite for values they do not list. GetUnknownCrabSprite is the exception: it
 * returns default(tk2dSpriteData). The methods keep no state beyond these fields and can be called
 * in any order.
 */
using UnityEngine;

public class SpriteSettingManager : MonoSingleton<SpriteSettingManager>
{
    /// <summary>
    /// Shared by the gem and crystal lookups below, which are used for both daily dungeon rewards
    /// and shop items.
    /// </summary>
    public tk2dSpriteData uiGemSprite;
    public tk2dSpriteData uiCrystalSprite;

    /// <summary>
    /// The suffixes A, B and C follow Krill, Crab and Lobster in GetUnknownCrabSprite.
    /// </summary>
    public tk2dSpriteData uiUnknownCrabA;
    public tk2dSpriteData uiUnknownCrabB;
    public tk2dSpriteData uiUnknownCrabC;

    public tk2dSpriteData uiQueenEvolutionSprite;
    public tk2dSpriteData uiQueenDiggingAvailableSprite;
    public tk2dSpriteData uiQueenDiggingProgressSprite;
    public tk2dSpriteData uiQueenDiggingCompleteSprite;

    /// <summary>
    /// Each artifact visual below comes in four variants. FamilyA, FamilyB and FamilyC pick their
    /// own sprite, and the general one is returned for any other ArtifactFamily value.
    /// </summary>
    public tk2dSpriteData familyASetBackgroundSprite;
    public tk2dSpriteData familyBSetBackgroundSprite;
    public tk2dSpriteData familyCSetBackgroundSprite;
    public tk2dSpriteData generalSetBackgroundSprite;

    public tk2dSpriteData familyASetRightBackgroundSprite;
    public tk2dSpriteData familyBSetRightBackgroundSprite;
    public tk2dSpriteData familyCSetRightBackgroundSprite;
    public tk2dSpriteData generalSetRightBackgroundSprite;

    public tk2dSpriteData familyASetIndicatorOffSprite;
    public tk2dSpriteData familyBSetIndicatorOffSprite;
    public tk2dSpriteData familyCSetIndicatorOffSprite;
    public tk2dSpriteData generalSetIndicatorOffSprite;

    public tk2dSpriteData familyAItemBackgroundSprite;
    public tk2dSpriteData familyBItemBackgroundSprite;
    public tk2dSpriteData familyCItemBackgroundSprite;
    public tk2dSpriteData generalItemBackgroundSprite;

    public tk2dSpriteData familyAItemFrameSprite;
    public tk2dSpriteData familyBItemFrameSprite;
    public tk2dSpriteData familyCItemFrameSprite;
    public tk2dSpriteData generalItemFrameSprite;

    public tk2dSpriteData familyAGlowSprite;
    public tk2dSpriteData familyBGlowSprite;
    public tk2dSpriteData familyCGlowSprite;
    public tk2dSpriteData generalGlowSprite;

    public tk2dSpriteData familyANameFrameSprite;
    public tk2dSpriteData familyBNameFrameSprite;
    public tk2dSpriteData familyCNameFrameSprite;
    public tk2dSpriteData generalNameFrameSprite;

    public tk2dSpriteData internetRequiredSprite;

    public tk2dSpriteData skillTreeNodeFrameLarge;
    public tk2dSpriteData skillTreeNodeFrameMedium;
    public tk2dSpriteData skillTreeNodeFrameSmall;

    public tk2dSpriteData powerupGoldCreatureBodyNormal;
    public tk2dSpriteData powerupGoldCreatureBodyEnhanced;

    /// <summary>
    /// Groups the following fields under a heading in the Unity inspector. It has no effect at
    /// runtime.
    /// </summary>
    [Header("Custom Creature")]
    public tk2dSpriteData familyACustomCreaturePartBackgroundSprite;
    public tk2dSpriteData familyBCustomCreaturePartBackgroundSprite;
    public tk2dSpriteData familyCCustomCreaturePartBackgroundSprite;
    public tk2dSpriteData commonCustomCreaturePartRaritySprite;
    public tk2dSpriteData rareCustomCreaturePartRaritySprite;
    public tk2dSpriteData legendaryCustomCreaturePartRaritySprite;
    /// <summary>
    /// Locked placeholders, one per part slot, used by GetLockedCustomCreatureBodyPartSprite.
    /// </summary>
    public tk2dSpriteData lockedCustomCreatureBodyPartSprite;
    public tk2dSpriteData lockedCustomCreatureLeftClawPartSprite;
    public tk2dSpriteData lockedCustomCreatureRightClawPartSprite;
    public tk2dSpriteData lockedCustomCreatureLegsPartSprite;

    public tk2dSpriteData[] coopReptileLevelSpriteList;

    /// <summary>
    /// Only Gem and Crystal are mapped. Every other reward type gets the gem sprite, so a new
    /// reward type shows a gem icon unless a case is added here.
    /// </summary>
    public tk2dSpriteData GetSpriteByDailyDungeonRewardType(DailyDungeonManager.RewardType type)
    {
        switch (type)
        {
            case DailyDungeonManager.RewardType.Gem:
                return uiGemSprite;

            case DailyDungeonManager.RewardType.Crystal:
                return uiCrystalSprite;

            default:
                return uiGemSprite;
        }
    }

    /// <summary>
    /// Only Crystals gets the crystal sprite. Gems and every other type, such as Bundle or Chest,
    /// get the gem sprite.
    /// </summary>
    public tk2dSpriteData GetSpriteByShopItemType(ShopItem.ItemType type)
    {
        switch (type)
        {
            case ShopItem.ItemType.Gems:
                return uiGemSprite;

            case ShopItem.ItemType.Crystals:
                return uiCrystalSprite;

            default:
                return uiGemSprite;
        }
    }

    /// <summary>
    /// Unlike the other lookups, this has no fallback sprite: a family other than Krill, Crab or
    /// Lobster gets default(tk2dSpriteData), which callers must handle.
    /// </summary>
    public tk2dSpriteData GetUnknownCrabSprite(Creature.Family family)
    {
        switch (family)
        {
            case Creature.Family.Krill:
                return uiUnknownCrabA;

            case Creature.Family.Crab:
                return uiUnknownCrabB;

            case Creature.Family.Lobster:
                return uiUnknownCrabC;
        }
        return default(tk2dSpriteData);
    }

    /// <summary>
    /// The six artifact lookups below share one pattern. Adding a family means adding a field and a
    /// case to each of them, or the new family silently gets the general sprite.
    /// </summary>
    public tk2dSpriteData GetArtifactSetBackgroundSprite(ArtifactSetData.ArtifactFamily family)
    {
        switch (family)
        {
            case ArtifactSetData.ArtifactFamily.FamilyA: return familyASetBackgroundSprite;
            case ArtifactSetData.ArtifactFamily.FamilyB: return familyBSetBackgroundSprite;
            case ArtifactSetData.ArtifactFamily.FamilyC: return familyCSetBackgroundSprite;
        }

        return generalSetBackgroundSprite;
    }

    public tk2dSpriteData GetArtifactSetRightBackgroundSprite(ArtifactSetData.ArtifactFamily family)
    {
        switch (family)
        {
            case ArtifactSetData.ArtifactFamily.FamilyA: return familyASetRightBackgroundSprite;
            case ArtifactSetData.ArtifactFamily.FamilyB: return familyBSetRightBackgroundSprite;
            case ArtifactSetData.ArtifactFamily.FamilyC: return familyCSetRightBackgroundSprite;
        }

        return generalSetRightBackgroundSprite;
    }

    public tk2dSpriteData GetArtifactSetIndicatorOffSprite(ArtifactSetData.ArtifactFamily family)
    {
        switch (family)
        {
            case ArtifactSetData.ArtifactFamily.FamilyA: return familyASetIndicatorOffSprite;
            case ArtifactSetData.ArtifactFamily.FamilyB: return familyBSetIndicatorOffSprite;
            case ArtifactSetData.ArtifactFamily.FamilyC: return familyCSetIndicatorOffSprite;
        }

        return generalSetIndicatorOffSprite;
    }

    public tk2dSpriteData GetArtifactItemBackgroundSprite(ArtifactSetData.ArtifactFamily family)
    {
        switch (family)
        {
            case ArtifactSetData.ArtifactFamily.FamilyA: return familyAItemBackgroundSprite;
            case ArtifactSetData.ArtifactFamily.FamilyB: return familyBItemBackgroundSprite;
            case ArtifactSetData.ArtifactFamily.FamilyC: return familyCItemBackgroundSprite;
        }

        return generalItemBackgroundSprite;
    }

    public tk2dSpriteData GetArtifactItemFrameSprite(ArtifactSetData.ArtifactFamily family)
    {
        switch (family)
        {
            case ArtifactSetData.ArtifactFamily.FamilyA: return familyAItemFrameSprite;
            case ArtifactSetData.ArtifactFamily.FamilyB: return familyBItemFrameSprite;
            case ArtifactSetData.ArtifactFamily.FamilyC: return familyCItemFrameSprite;
        }

        return generalItemFrameSprite;
    }

    public tk2dSpriteData GetArtifactGlowSprite(ArtifactSetData.ArtifactFamily family)
    {
        switch (family)
        {
            case ArtifactSetData.ArtifactFamily.FamilyA: return familyAGlowSprite;
            case ArtifactSetData.ArtifactFamily.FamilyB: return familyBGlowSprite;
            case ArtifactSetData.ArtifactFamily.FamilyC: return familyCGlowSprite;
        }

        return generalGlowSprite;
    }

    public tk2dSpriteData GetArtifactNameFrameSprite(ArtifactSetData.ArtifactFamily family)
    {
        switch (family)
        {
            case ArtifactSetData.ArtifactFamily.FamilyA: return familyANameFrameSprite;
            case ArtifactSetData.ArtifactFamily.FamilyB: return familyBNameFrameSprite;
            case ArtifactSetData.ArtifactFamily.FamilyC: return familyCNameFrameSprite;
        }

        return generalNameFrameSprite;
    }

    /// <summary>
    /// Reads the fields through the singleton Instance rather than this, so calling it on a second
    /// component would return the singleton's sprites. Unlisted families fall back to the Krill
    /// background.
    /// </summary>
    public tk2dSpriteData GetCustomCreaturePartBackgroundSprite(Creature.Family family)
    {
        switch (family)
        {
            case Creature.Family.Krill: return MonoSingleton<SpriteSettingManager>.Instance.familyACustomCreaturePartBackgroundSprite;
            case Creature.Family.Crab: return MonoSingleton<SpriteSettingManager>.Instance.familyBCustomCreaturePartBackgroundSprite;
            case Creature.Family.Lobster: return MonoSingleton<SpriteSettingManager>.Instance.familyCCustomCreaturePartBackgroundSprite;
        }

        return MonoSingleton<SpriteSettingManager>.Instance.familyACustomCreaturePartBackgroundSprite;
    }

    /// <summary>
    /// An unlisted rarity falls back to the common sprite, and this also goes through the singleton
    /// Instance.
    /// </summary>
    public tk2dSpriteData GetCustomCreaturePartRaritySprite(CustomCreaturePartSettings.Rarity rarity)
    {
        switch (rarity)
        {
            case CustomCreaturePartSettings.Rarity.Common: return MonoSingleton<SpriteSettingManager>.Instance.commonCustomCreaturePartRaritySprite;
            case CustomCreaturePartSettings.Rarity.Rare: return MonoSingleton<SpriteSettingManager>.Instance.rareCustomCreaturePartRaritySprite;
            case CustomCreaturePartSettings.Rarity.Legendary: return MonoSingleton<SpriteSettingManager>.Instance.legendaryCustomCreaturePartRaritySprite;
        }

        return MonoSingleton<SpriteSettingManager>.Instance.commonCustomCreaturePartRaritySprite;
    }

    /// <summary>
    /// An unlisted slot falls back to the locked body sprite.
    /// </summary>
    public tk2dSpriteData GetLockedCustomCreatureBodyPartSprite(CustomCreaturePartSettings.Slot slot)
    {
        switch (slot)
        {
            case CustomCreaturePartSettings.Slot.Body: return MonoSingleton<SpriteSettingManager>.Instance.lockedCustomCreatureBodyPartSprite;
            case CustomCreaturePartSettings.Slot.ClawLeft: return MonoSingleton<SpriteSettingManager>.Instance.lockedCustomCreatureLeftClawPartSprite;
            case CustomCreaturePartSettings.Slot.ClawRight: return MonoSingleton<SpriteSettingManager>.Instance.lockedCustomCreatureRightClawPartSprite;
            case CustomCreaturePartSettings.Slot.Legs: return MonoSingleton<SpriteSettingManager>.Instance.lockedCustomCreatureLegsPartSprite;
        }

        return MonoSingleton<SpriteSettingManager>.Instance.lockedCustomCreatureBodyPartSprite;
    }
}
