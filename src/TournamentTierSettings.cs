/*
 * Defines a tournament tier as an asset: its number, trophy threshold, icon, localized name key, a
 * table of rank-based prizes, and promotion rewards. Reward amounts are stored as ObscuredInt.
 */
using UnityEngine;
using Evmevan;
using CodeStage.AntiCheat.ObscuredTypes;

[System.Serializable]
public class TournamentPrizeSettings
{
    /// <summary>
    /// Each prize entry is keyed by a rank bound, and the table's order and matching are left to
    /// the code that reads prizes.
    /// </summary>
    public int rankLowerBound;
    public ObscuredInt trophyRewardAmount;
    public ObscuredInt gemRewardAmount;
    public ObscuredInt crystalRewardAmount;
    public ObscuredInt skillPointRewardAmount;
}

[CreateAssetMenu(fileName = "New TournamentTierSettings", menuName = "TournamentTierSettings")]
public class TournamentTierSettings : ScriptableObject
{
    public int tier;
    public int minimumTrophies;
    public tk2dSpriteData tierIcon;
    public string tierNameKey;
    public TournamentPrizeSettings[] prizes;
    public ObscuredInt promotionGemRewardAmount;
    public ObscuredInt promotionCrystalRewardAmount;
    public ObscuredInt promotionSkillPointRewardAmount;

    /// <summary>
    /// Looks up tierNameKey in the Game sheet on every read.
    /// </summary>
    public string TierName
    {
        get
        {
            return Language.Get(tierNameKey, "Game");
        }
    }
}
