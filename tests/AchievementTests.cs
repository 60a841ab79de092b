/*
 * Drives the achievements pop-up through the UI: the field is tapped to make progress, the pop-up
 * is opened from the settings menu, and rows are found by the achievement's name to check claims,
 * gems and lit stars. The helpers are internal so other test classes can reuse them, for example
 * to open this pop-up.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class AchievementTests : ProgressionTest
{
    /// <summary>Taps the field as often, a few frames apart.</summary>
    internal static void TapTimes(int taps)
    {
        for (int i = 0; i < taps; i++)
        {
            // Each tap is followed by three frames.
            Tap();
            FrameLoop.RunFrames(3);
        }
    }

    /// <summary>Opens the menu and the pop-up of its entry that is of type T.</summary>
    internal static T OpenFromMenu<T>() where T : PopUp
    {
        Click(UIManager.Instance.settingsMenuButton);
        MenuPopUp menu = (MenuPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.MENU);
        // Single throws unless exactly one menu entry holds a pop-up of type T.
        Click(menu.entries.Single(e => e.popUp is T).button);
        FrameLoop.RunFrame();
        // The pop-up is read only after a frame has run following the click.
        T popUp = (T)menu.LastOpenedPopUp;
        Assert.True(popUp.gameObject.activeSelf);
        return popUp;
    }

    /// <summary>The pop-up's row showing an achievement's name, in data order: clicker, hunter, boss hunter, rich.</summary>
    internal static AchievementListItem Row(AchievementsPopUp popUp, int index) =>
        Object.FindObjectsOfType<AchievementListItem>().Single(r => r.nameText.text == AchievementsManager.Instance.Achievements[index].Name);

    /// <summary>
    /// A claimed level lights one more star, so this counts claimed levels.
    /// </summary>
    static int StarsLit(AchievementListItem row) => row.starSprites.Count(s => s.IsEnabled);

    static int Gems => PlayerSystem.Instance.Gems;

    [Fact]
    public void Achievements_TapsReachATargetAndItsGemsAreClaimedOnce()
    {
        StartGame();
        // A hundred taps is enough for the clicker target, as the enabled claim button shows.
        TapTimes(100);
        AchievementListItem clicker = Row(OpenFromMenu<AchievementsPopUp>(), 0);
        Assert.True(clicker.claimButton.IsEnabled);
        int gems = Gems;

        Click(clicker.claimButton);
        Assert.Equal(gems + 5, Gems);
        Assert.Equal(1, StarsLit(clicker));
        Assert.False(clicker.claimButton.IsEnabled);
        // The button is now off, so a second click pays nothing more.
        Click(clicker.claimButton);
        Assert.Equal(gems + 5, Gems);
    }

    [Fact]
    public void AClaimBeforeTheTargetGivesNothingAndAClaimedLevelStaysClaimedAfterAReload()
    {
        StartGame();
        TapTimes(100);
        AchievementsPopUp popUp = OpenFromMenu<AchievementsPopUp>();
        // Hunter's target is not met by taps alone, so this claim pays nothing.
        Click(Row(popUp, 1).claimButton);
        Assert.Equal(0, Gems);
        Click(Row(popUp, 0).claimButton);
        // The save must be written before Reopen so the claim survives the reload.
        GameManager.Instance.SaveGame(true);

        Reopen(keepLocalData: true);
        StartGame();
        Assert.Equal(5, Gems);
        AchievementListItem clicker = Row(OpenFromMenu<AchievementsPopUp>(), 0);
        Assert.Equal(1, StarsLit(clicker));
        Assert.False(clicker.claimButton.IsEnabled);
    }
}
