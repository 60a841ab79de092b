using System;
using System.Linq;
using Parse;
using UnityEngine;
using Xunit;

/// <summary>
/// The monthly event's rune card. Nothing in the game gives jade exp or activates a rune yet (the
/// card's pop-up is missing), so the tests do it as that pop-up and the jade bar would, through
/// MonthlyLevelManager.AddExp and MonthlySkillManager.ActivateNextSkill.
/// </summary>
public class MonthlySkillTests : OnlineTest
{
    public MonthlySkillTests()
    {
        // The monthly event runs each calendar month: rune 1 on the card's first cell (damage +10%).
        ParseServerStandIn.LoadData("""
            {"events": [{"objectId": "monthly", "eventCode": "MONTHLY", "recurrence": "monthly",
              "eventData": {"Id": "1", "BingoSkillIdList": [1, 2, 3, 4, 5], "FinalId": 100}}]}
            """);
        StartGame();
    }

    static MonthlySkillManager Monthly => MonthlySkillManager.Instance;
    static BingoCard<MonthlySkillManager.MonthlySkill> Card => Monthly.MonthlyBingoCard;

    static void GainLevels(int levels)
    {
        for (int i = 0; i < levels; i++)
        {
            Assert.True(MonthlyLevelManager.Instance.AddExp(MonthlyLevelManager.Instance.RequiredExpForNextLevel));
        }
    }

    static int CompletedLines()
    {
        return Card.GetAllBingoLines().Count(l => l.IsCompleted);
    }

    [Fact]
    public void MonthlySkills_AJadeLevelGivesARuneThatLightsItsCellAndItsStat()
    {
        Assert.NotNull(Card);
        int damage = GlobalStatSystem.Instance.AllCreatureDamageIncrease;
        GainLevels(1);
        Assert.Equal(1, Monthly.SkillPoints);

        MonthlySkillManager.MonthlySkill rune = Monthly.ActivateNextSkill();
        Assert.Equal(0, rune.ItemIndex);
        Assert.True(Card.GetItem(0).IsCompleted);
        Assert.Equal(0, Monthly.SkillPoints);
        Assert.Equal(1, Monthly.ActivatedSkillsCount);
        Assert.Equal(damage + 10, GlobalStatSystem.Instance.AllCreatureDamageIncrease);
        Assert.Null(Monthly.ActivateNextSkill());
    }

    [Fact]
    public void BingoLines_WithinFiftyRunesALineIsDoneAndEachDoneLineGivesAChest()
    {
        GainLevels(50);
        for (int i = 0; i < 50; i++)
        {
            Monthly.ActivateNextSkill();
        }
        int lines = CompletedLines();
        Assert.True(lines >= 1);
        Assert.Equal(lines, (int)Monthly.ChestsAvailable);

        Assert.NotNull(Monthly.OpenChest());
        Assert.Equal(lines - 1, (int)Monthly.ChestsAvailable);

        // The card and its chests come back the same after a reopen.
        bool[] lit = Card.Items.Select(s => s.IsCompleted).ToArray();
        GameManager.Instance.SaveGame(true);
        Reopen(keepLocalData: true);
        StartGame();
        Assert.Equal(lit, Card.Items.Select(s => s.IsCompleted));
        Assert.Equal(lines - 1, (int)Monthly.ChestsAvailable);
    }

    [Fact]
    public void FinalRune_AfterTheWholeCardRunesUpgradeTheFinalRune()
    {
        GainLevels(Card.ItemCount + 2);
        for (int i = 0; i < Card.ItemCount; i++)
        {
            Monthly.ActivateNextSkill();
        }
        Assert.All(Card.Items, s => Assert.True(s.IsCompleted));
        Assert.Equal(Card.GetAllBingoLines().Length, (int)Monthly.ChestsAvailable);
        int damage = GlobalStatSystem.Instance.AllCreatureDamageIncrease;

        Assert.Same(Monthly.FinalSkill, Monthly.ActivateNextSkill());
        Assert.Equal(1, Monthly.FinalSkill.UpgradeLevel);
        Monthly.ActivateNextSkill();
        Assert.Equal(2, Monthly.FinalSkill.UpgradeLevel);
        Assert.Equal(damage + 50, GlobalStatSystem.Instance.AllCreatureDamageIncrease);
    }

    [Fact]
    public void NewMonth_TheCardItsStatsAndTheJadeLevelStartAgain()
    {
        int damage = GlobalStatSystem.Instance.AllCreatureDamageIncrease;
        GainLevels(3);
        Monthly.ActivateNextSkill();
        GameManager.Instance.SaveGame(true);

        Reopen(keepLocalData: true);
        ServerNow = ServerNow.AddMonths(1);
        StartGame();
        Assert.Equal(0, Monthly.ActivatedSkillsCount);
        Assert.Equal(0, Monthly.SkillPoints);
        Assert.False(Card.GetItem(0).IsCompleted);
        Assert.Equal(damage, GlobalStatSystem.Instance.AllCreatureDamageIncrease);
        Assert.Equal(0, MonthlyLevelManager.Instance.CurrentExp);
        Assert.Equal(0, MonthlyLevelManager.Instance.NewLevelCount);
    }
}
