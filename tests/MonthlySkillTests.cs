/*
 * Each test seeds rune points, either through a save or a caught scarab burst, and spends them
 * with taps on the monthly screen's activate button. It then checks the card, the global stats and
 * the screen's texts. A save followed by Reopen with local data kept checks what survives a
 * restart, and moving ServerNow forward starts a new month.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The monthly event's rune card on the monthly screen. Jade levels give rune points; the
/// screen's activate button spends one on the next rune (the seeded event's card: rune 1, damage
/// +10%, on its first cell). The rule tests start from a save holding the points.
/// </summary>
public class MonthlySkillTests : MonthlyEventTest
{
    static MonthlySkillManager Monthly => MonthlySkillManager.Instance;
    static BingoCard<MonthlySkillManager.MonthlySkill> Card => Monthly.MonthlyBingoCard;

    /// <summary>
    /// EconomyTest's Click runs a frame after each tap and asserts nothing, so taps beyond the
    /// points held pass and light nothing.
    /// </summary>
    static void SpendRunePoints(MonthlyTreeManager screen, int points)
    {
        for (int i = 0; i < points; i++)
        {
            Click(screen.activateButton);
        }
    }

    [Fact]
    public void MonthlySkills_ARunePointFromCaughtBugsLightsTheNextRuneAndItsStat()
    {
        StartPastTheUnlock();
        CatchABurstOfBugs();
        // Captured before any rune is spent, so the first rune's +10 is measured against it.
        int damage = GlobalStatSystem.Instance.AllCreatureDamageIncrease;
        MonthlyTreeManager screen = OpenTheMonthlyScreen();
        // The burst's two jade levels became two rune points.
        Assert.Equal("2", screen.skillPointsText.text);

        Click(screen.activateButton);
        Assert.True(Card.GetItem(0).IsCompleted);
        Assert.True(screen.bingoItemsContainer.GetChild(0).GetComponent<BingoItemUI>().activeIcon.gameObject.activeSelf);
        Assert.False(screen.bingoItemsContainer.GetChild(1).GetComponent<BingoItemUI>().activeIcon.gameObject.activeSelf);
        Assert.Equal(damage + 10, GlobalStatSystem.Instance.AllCreatureDamageIncrease);
        Assert.Equal("+10%", screen.attributesUI.items[0].number.text);
        // The scarab button's alert counts the points left: 2 minus the one spent gives 1.
        Assert.Equal("1", UIManager.Instance.ancientScarabButton.alertText.text);

        // Without points the button lights nothing.
        SpendRunePoints(screen, 2);
        // Of the two taps only the first finds a point, so 1 + 1 = 2 runes are lit.
        Assert.Equal(2, Monthly.ActivatedSkillsCount);
        Assert.Equal("0", screen.skillPointsText.text);
    }

    [Fact]
    public void BingoLines_WithinFiftyRunesALineIsDoneAndTheLootboxOpensAChestOfEach()
    {
        StartPastTheUnlock(runePoints: 50);
        MonthlyTreeManager screen = OpenTheMonthlyScreen();
        SpendRunePoints(screen, 50);
        // Which lines complete depends on the card's fill order, so the test asks only for one or
        // more, and for one chest per completed line.
        int lines = Card.GetAllBingoLines().Count(l => l.IsCompleted);
        Assert.True(lines >= 1);
        Assert.Equal(lines, (int)Monthly.ChestsAvailable);
        Assert.Equal(lines.ToString(), screen.jadeLootbox.alertText.text);

        // The seeded chests hold 10 gems or a skill point.
        int rewards = (int)PlayerSystem.Instance.Gems + (int)SkillManager.Instance.SkillPoints * 10;
        // The sum of gems plus 10 per skill point rises by 10 whichever seeded chest kind is
        // drawn, so one opened chest is checked without knowing its content.
        Click(screen.jadeLootbox.button);
        Assert.Equal(lines - 1, (int)Monthly.ChestsAvailable);
        Assert.Equal(rewards + 10, (int)PlayerSystem.Instance.Gems + (int)SkillManager.Instance.SkillPoints * 10);

        // The card and its chests come back the same after a reopen.
        bool[] lit = Card.Items.Select(s => s.IsCompleted).ToArray();
        // The save puts the lit cells and unopened chests into the local prefs that the next start
        // reads.
        GameManager.Instance.SaveGame(true);
        Reopen(keepLocalData: true);
        StartGame();
        Assert.Equal(lit, Card.Items.Select(s => s.IsCompleted));
        Assert.Equal(lines - 1, (int)Monthly.ChestsAvailable);
    }

    [Fact]
    public void FinalRune_AfterTheWholeCardRunesUpgradeTheFinalRune()
    {
        // One point per cell of the BINGO_WIDTH by BINGO_HEIGHT card, plus two left for the final
        // rune once every cell is lit.
        StartPastTheUnlock(runePoints: MonthlySkillManager.BINGO_WIDTH * MonthlySkillManager.BINGO_HEIGHT + 2);
        MonthlyTreeManager screen = OpenTheMonthlyScreen();
        SpendRunePoints(screen, Card.ItemCount);
        Assert.All(Card.Items, s => Assert.True(s.IsCompleted));
        // With every cell lit, every line is complete and no chest is opened yet.
        Assert.Equal(Card.GetAllBingoLines().Length, (int)Monthly.ChestsAvailable);
        int damage = GlobalStatSystem.Instance.AllCreatureDamageIncrease;

        SpendRunePoints(screen, 1);
        Assert.Equal(1, Monthly.FinalSkill.UpgradeLevel);
        SpendRunePoints(screen, 1);
        Assert.Equal(2, Monthly.FinalSkill.UpgradeLevel);
        Assert.Equal("2", screen.upgradeBingoItem.levelText.text);
        // The two final-rune upgrades together add 50 to the damage measured after the full card.
        Assert.Equal(damage + 50, GlobalStatSystem.Instance.AllCreatureDamageIncrease);
    }

    [Fact]
    public void NewMonth_TheCardItsStatsAndTheJadeLevelStartAgain()
    {
        StartPastTheUnlock();
        CatchABurstOfBugs();
        int damage = GlobalStatSystem.Instance.AllCreatureDamageIncrease;
        SpendRunePoints(OpenTheMonthlyScreen(), 1);
        GameManager.Instance.SaveGame(true);
        Assert.Equal(0, (int)Saved("MonthlySkill")["ChestSetIndex"]);

        // The new build names its second chest set for the coming events.
        SceneManager.RegisterScene("Main", () =>
        {
            // Puts the plain builder back under the name first, so only this next load of Main
            // gets the change below.
            SceneManager.RegisterScene("Main", Program.BuildMainScene);
            Program.BuildMainScene();
            Monthly.chestRewardDataSets = new[] { Monthly.chestRewardDataSets[0], Monthly.chestRewardDataSets[0] };
            Monthly.currentChestRewardDataSetIndex = 1;
        });
        Reopen(keepLocalData: true);
        ServerNow = ServerNow.AddMonths(1);
        StartGame();
        // StartGame ends with a save, whose entry now carries set index 1 instead of last month's
        // 0.
        Assert.Equal(1, (int)Saved("MonthlySkill")["ChestSetIndex"]);
        Assert.Equal(0, Monthly.ActivatedSkillsCount);
        Assert.Equal(0, Monthly.SkillPoints);
        Assert.False(Card.GetItem(0).IsCompleted);
        // The stat is back to its value before the rune was spent.
        Assert.Equal(damage, GlobalStatSystem.Instance.AllCreatureDamageIncrease);
        Assert.Equal(0, MonthlyLevelManager.Instance.CurrentExp);
        Assert.Equal(0, MonthlyLevelManager.Instance.NewLevelCount);
    }
}
