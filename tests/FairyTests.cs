/*
 * Exercises the fairy that crosses the screen. PlayUntilTheFairyComes starts the game at a chosen
 * progress and runs frames until a fairy is flying. TapOn waits until the fairy is halfway across
 * and taps it. Other test classes use both helpers too. In these tests the fairy's kind follows
 * from the progress given: a bonus fairy at 25 and an ad fairy at 300. The tests then check gold,
 * gems, damage bonuses, the ad and bundle pop-ups, the timing of the next fairy and a timed boost.
 */
using UnityEngine;
using Xunit;

/// <summary>The fairy passes now and then; a tap on it gives its bonus or asks for an ad.</summary>
public class FairyTests : EconomyTest
{
    /// <summary>Plays at the given distance until the fairy comes (at most its longest interval).</summary>
    internal static Fairy PlayUntilTheFairyComes(int progress)
    {
        StartGame();
        PlayerSystem.Instance.IncreaseProgress(progress - 1);
        Assert.True(FrameLoop.RunUntil(() => FairyManager.Instance.IsFairyFlying, 10 * 130, 0.1f));
        return FairyManager.Instance.fairy;
    }

    /// <summary>Taps the fairy once it is halfway across, in the middle of the screen.</summary>
    internal static void TapOn(Fairy fairy)
    {
        // Waits up to 900 frames for the fairy to be halfway across. The game camera then turns
        // its world position into screen coordinates, so the tap lands on the fairy.
        Assert.True(FrameLoop.RunUntil(() => fairy.FlightProgress >= 0.5f, 60 * 15));
        FrameLoop.Tap(GameManager.Instance.gameCamera.WorldToScreenPoint(fairy.transform.position));
        // Two frames let the tap be handled before callers check its effects.
        FrameLoop.RunFrames(2);
    }

    [Fact]
    public void Fairy_TappingThePassingFairyGivesItsGold()
    {
        Fairy fairy = PlayUntilTheFairyComes(25);
        Assert.Equal(Fairy.Kind.Bonus, fairy.CurrentKind);
        BigNumber gold = PlayerSystem.Instance.Gold.ToBigNumber();
        BigNumber bonus = FairyManager.Instance.GetBonusGold(Fairy.Bonus.SmallGold);

        TapOn(fairy);
        Assert.False(fairy.IsFlying);
        Assert.Equal(1, FairyManager.Instance.FairiesCaught);
        // The check is "at least" rather than equal, which allows for gold gained by other means
        // while frames ran.
        Assert.True(PlayerSystem.Instance.Gold.ToBigNumber() >= gold + bonus);
    }

    [Fact]
    public void AnAdFairyGivesNothingWhenNoAdWasWatched()
    {
        Fairy fairy = PlayUntilTheFairyComes(300);
        Assert.Equal(Fairy.Kind.AdBonus, fairy.CurrentKind);
        int gems = PlayerSystem.Instance.Gems;
        int damage = GlobalStatSystem.Instance.AllCreatureDamageIncrease;

        TapOn(fairy);
        var popUp = (FairyAdPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.FAIRY_AD);
        Assert.True(popUp.gameObject.activeSelf);
        // No ad was marked as watched, so answering yes gives no collect button and leaves gems
        // and damage unchanged.
        Click(popUp.yesButton);

        Assert.False(popUp.collectRewardButton.gameObject.activeSelf);
        Assert.Equal(damage, GlobalStatSystem.Instance.AllCreatureDamageIncrease);
        Assert.Equal(gems, (int)PlayerSystem.Instance.Gems);
    }

    [Fact]
    public void AWatchedAdFairyGivesItsBonusAndAdvancesTheAdAchievement()
    {
        Fairy fairy = PlayUntilTheFairyComes(300);
        Assert.Equal(Fairy.Kind.AdBonus, fairy.CurrentKind);
        TapOn(fairy);
        var popUp = (FairyAdPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.FAIRY_AD);
        // The next ad for the fairy's placement is marked as watched before yes is clicked, so the
        // ad succeeds.
        Evmevan.APCP.APCPAgent.MarkNextAdWatched(FairyManager.AD_PLACEMENT);
        Click(popUp.yesButton);
        Assert.True(popUp.collectRewardButton.gameObject.activeSelf);
        Assert.True(MissionManager.Instance.WatchAdMission.IsTargetComplete);

        // The ad achievement row is full and its claim pays a crystal, once: the next round starts from zero.
        AdsAchievementListItem adRow = AchievementTests.OpenFromMenu<AchievementsPopUp>().adsAchievementListItem;
        Assert.Equal(1f, adRow.progressBar.Value);
        // The first claim pays one crystal and resets the bar to 0. The second click adds nothing,
        // and the count stays at 1.
        Click(adRow.claimButton);
        Assert.Equal(1, CrystalManager.Instance.TotalCrystalCount);
        Assert.Contains(Object.FindObjectsOfType<CrystalParticle>(), c => c.gameObject.activeInHierarchy);
        Assert.Equal(0f, adRow.progressBar.Value);
        Click(adRow.claimButton);
        Assert.Equal(1, CrystalManager.Instance.TotalCrystalCount);
    }

    [Fact]
    public void ABundleFairyOpensTheBundleOfferWhosePaidBundleGivesGemsAndCrystals()
    {
        StartGame();
        PlayerSystem.Instance.IncreaseProgress(499);
        // A fixed draw, so the offer fairies come in the same order each run.
        Random.InitState(4);
        Fairy fairy = null;
        // The fairy is assigned inside the condition, so once the wait ends it holds the
        // gem-crystal bundle offer fairy. The wait allows up to 30000 steps.
        Assert.True(FrameLoop.RunUntil(() => (fairy = FairyManager.Instance.fairy) != null && fairy.IsFlying
            && fairy.CurrentKind == Fairy.Kind.Offer && fairy.CurrentOffer == Fairy.Offer.GemCrystalBundle, 30000, 2f));
        TapOn(fairy);
        var popUp = (FairyBundleOfferPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.FAIRY_BUNDLE_OFFER);
        Assert.True(popUp.gameObject.activeSelf);

        // The purchase of that bundle's shop item is marked as paid, so confirming completes it:
        // 300 gems and two crystals.
        IAPAgent.MarkNextPurchasePaid(FairyManager.Instance.GetFairyOfferData(Fairy.Offer.GemCrystalBundle).shopItemIdentifier);
        Click(popUp.yesButton);
        Click(popUp.confirmButton);
        Assert.False(popUp.gameObject.activeSelf);
        Assert.Equal(300, (int)PlayerSystem.Instance.Gems);
        Assert.Equal(2, CrystalManager.Instance.TotalCrystalCount);
    }

    [Fact]
    public void AnUncaughtFairyLeavesAndAnotherComesLater()
    {
        Fairy fairy = PlayUntilTheFairyComes(25);
        // Waits for the fairy's flight at 60 frames per second plus 5 spare frames; for example, a
        // flyDuration of 10 gives 605 frames.
        Assert.True(FrameLoop.RunUntil(() => !fairy.IsFlying, (int)(fairy.flyDuration * 60) + 5));
        FrameLoop.RunFrame();
        Assert.Equal(0, FairyManager.Instance.FairiesCaught);
        // The next fairy is due between 59 and 120 seconds from now.
        Assert.InRange(FairyManager.Instance.NextFairyTime - Time.time, 59f, 120f);
    }

    [Fact]
    public void ABoostBonusLastsItsTimeAndEnds()
    {
        StartGame();
        int damage = GlobalStatSystem.Instance.AllCreatureDamageIncrease;
        FairyManager.Instance.GiveBonus(Fairy.Bonus.DamageBoost);
        // The boost adds damageBoostPercent to the damage increase for all creatures.
        Assert.Equal(damage + FairyManager.Instance.damageBoostPercent, GlobalStatSystem.Instance.AllCreatureDamageIncrease);

        // Running 0.1 seconds past boostDuration lets the boost end and the bonus return to its
        // old value.
        FrameLoop.RunSeconds(FairyManager.Instance.boostDuration + 0.1f);
        Assert.Equal(damage, GlobalStatSystem.Instance.AllCreatureDamageIncrease);
    }
}
