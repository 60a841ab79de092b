/// <summary>
/// The tournament pop-up for a player still in a tournament joined before trophies and tiers (their
/// tier is below the first one): it shows that tournament's ranking and time like the tournament
/// pop-up, and its claim gives the first tier's prize for the rank without trophies, then gives the
/// player the tier that their crystals and skill points earn. It closes once claimed; the tournament
/// pop-up takes over from then on.
/// </summary>
public class TournamentClaimOldPopUp : TournamentPopUp
{
    protected override void ClaimPrize(int rank)
    {
        TournamentPrizeSettings prize = Tournament.GetPrizeSetting(Tournament.GetDefaultTierSettings().tier, rank);
        GiveRewards(prize.gemRewardAmount, prize.crystalRewardAmount, prize.skillPointRewardAmount, 0);
        Tournament.ConvertFromOldTier();
        AnalyticsManager.SendDesignEvent("Tournament:ClaimOld:Rank" + rank);
    }

    protected override void AfterClaim()
    {
        HidePopUp();
    }
}
