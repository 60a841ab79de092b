using UnityEngine;
using Xunit;

/// <summary>
/// The king mount awakens on the monthly screen for a player who has collected rune points;
/// a tap on its king crab opens the pop-up that fires its laser skill, free when ready, else for gems.
/// </summary>
public class KingMountTests : MonthlyEventTest
{
    static KingMountManager Mount => KingMountManager.Instance;

    /// <summary>Opens and closes the monthly screen (the awakening) and the scarab's pop-up it was opened from.</summary>
    static void VisitTheMonthlyScreen()
    {
        Click(OpenTheMonthlyScreen().closeButton);
        Click(OpenTheScarabOffer().noButton);
    }

    static BuyKingMountSkillPopup TapTheKingCrab()
    {
        Mount.kingMount.kingCrab.GetComponent<tk2dUIItem>().SimulateClick();
        FrameLoop.RunFrames(2);
        BuyKingMountSkillPopup popUp = Object.FindObjectOfType<BuyKingMountSkillPopup>();
        Assert.NotNull(popUp);
        return popUp;
    }

    [Fact]
    public void KingMount_TheAwakeningBringsTheMountWhoseLasersHitTheMonster()
    {
        StartPastTheUnlock();
        CatchABurstOfBugs();
        Assert.False(Mount.HasKingMount);
        Assert.False(Mount.IsKingMountActive);

        VisitTheMonthlyScreen();
        Assert.True(Mount.HasKingMount);
        Assert.True(Mount.IsKingMountActive);

        // This month's skill is ready, so the crab's pop-up fires it free.
        BuyKingMountSkillPopup popUp = TapTheKingCrab();
        Assert.True(popUp.activateButton.gameObject.activeSelf);
        Click(popUp.activateButton);
        Assert.True(Mount.IsAttacking);
        FrameLoop.RunSeconds(Mount.SkillDuration + 0.5f);
        Assert.False(Mount.IsAttacking);
        Assert.True(Mount.kingMount.TotalDamageDealt > BigNumber.ZERO);
        Assert.Equal(0, (int)PlayerSystem.Instance.Gems);

        // The owned mount comes with the next start, and stays away at a start a month later, before a rune point of that month.
        GameManager.Instance.SaveGame(true);
        Reopen(keepLocalData: true);
        StartGame();
        FrameLoop.RunFrames(60);
        Assert.True(Mount.IsKingMountActive);
        GameManager.Instance.SaveGame(true);
        ServerNow = ServerNow.AddMonths(1);
        Reopen(keepLocalData: true);
        StartGame();
        FrameLoop.RunFrames(60);
        Assert.True(Mount.HasKingMount);
        Assert.False(Mount.IsKingMountActive);
    }

    [Fact]
    public void AWaitingSkillCostsGemsByTheMinuteAndIsRefusedWithoutThem()
    {
        StartPastTheUnlock(runePoints: 1);
        VisitTheMonthlyScreen();
        Click(TapTheKingCrab().activateButton);
        FrameLoop.RunSeconds(Mount.SkillDuration + 0.5f);

        // About 3590 s of the hour's cooldown left: 1.6667 gems a minute.
        BuyKingMountSkillPopup popUp = TapTheKingCrab();
        Assert.Equal("100", popUp.costText.text);
        GiveGems(99);
        Click(popUp.yesButton);
        Click(popUp.confirmButton);
        Assert.True(IsShown(PopUpManager.PopUpType.NOT_ENOUGH_GEM));
        Assert.False(Mount.IsAttacking);

        GiveGems(1);
        Click(popUp.confirmButton);
        Assert.Equal(0, (int)PlayerSystem.Instance.Gems);
        Assert.True(Mount.IsAttacking);
        // The bought use starts the cooldown again.
        Assert.InRange(Mount.TimeWhenSkillReady, Mount.SkillCooldown - 1f, Mount.SkillCooldown);
    }

    [Fact]
    public void NoMountAwakensBeforeARunePointIsCollected()
    {
        StartPastTheUnlock();
        VisitTheMonthlyScreen();
        Assert.False(Mount.HasKingMount);
        Assert.False(Mount.IsKingMountActive);
    }
}
