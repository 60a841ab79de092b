/*
 * Pairs a gift kind with an integer amount.
 */
using UnityEngine;

public class GiftData
{
    public GiftType type;
    public int amount;

    public enum GiftType
    {
        Pearl = 1,
        Gem = 2,
        GenePoint,
        GarnetGemFullSet,
        Chest,
        EventChest,
        MonthlyEventPoint,
        /// <summary>
        /// Numbering jumps from 7 to 21 here; the following members count up from it, so
        /// EventChestPack is 28.
        /// </summary>
        EvmevanPack = 21,
        PearlsValuePack,
        GarnetGemsPack,
        VipPack,
        AmethystGemSet,
        EmeraldGemSet,
        GarnetGemSet,
        EventChestPack
    }
}
