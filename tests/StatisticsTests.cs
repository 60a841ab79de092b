/*
 * Tests the all-time statistics pop-up: Statistic reads a total from StatisticsManager and Open
 * shows the pop-up through the menu. One test taps and kills with every hit critical, then
 * compares the shown totals and the rich achievement's progress; the other checks that a restart
 * and a reopen keep the totals, the furthest distance and the count of ecdysis.
 */
using UnityEngine;
using Xunit;

public class StatisticsTests : ProgressionTest
{
    static double Statistic(StatisticsManager.AllTimeStatisticsType type) => StatisticsManager.Instance.GetStatistic(type);

    static StatisticsPopUp Open() => AchievementTests.OpenFromMenu<StatisticsPopUp>();

    [Fact]
    public void Statistics_ShowTheAllTimeTotals()
    {
        StartGame();
        // Every crab hit is critical, as with a critical bonus at its full chance.
        GlobalStatSystem.Instance.AddStat(new Stat(Stat.Type.AllCreatureCriticalChanceIncrease, 100));
        // Read before the taps, because the tap that started the game is already counted.
        double clicks = Statistic(StatisticsManager.AllTimeStatisticsType.AccumulatedClicks);
        AchievementTests.TapTimes(20);
        double kills = Statistic(StatisticsManager.AllTimeStatisticsType.AccumulatedMonsterKills);
        Assert.True(kills > 0);
        // Nothing was spent: all the gold held was earned.
        string gold = NumberUtils.ToGameDisplayString(((BigNumber)PlayerSystem.Instance.Gold).ToDouble());

        StatisticsPopUp popUp = Open();
        // The 20 test taps add 20 to the earlier count.
        Assert.Equal((clicks + 20).ToString(), popUp.totalClicksText.text);
        Assert.Equal(NumberUtils.ToGameDisplayString(kills), popUp.totalMonsterKillsText.text);
        Assert.Equal(gold, popUp.totalGoldText.text);
        Assert.NotEqual("0", gold);
        Assert.NotEqual("0", popUp.totalCriticalsText.text);
        Assert.Equal((int)PlayerSystem.Instance.Progress + "m", popUp.furthestDistanceText.text);
        // No restart has happened yet, so the count is 0 and the time since the last one shows a
        // dash.
        Assert.Equal("0", popUp.totalEcdysisText.text);
        Assert.Equal("-", popUp.timeSinceLastEcdysisText.text);

        // The rich achievement counts the gold earned.
        popUp.HidePopUp();
        // Row 3 is the rich achievement, whose target is 10K.
        AchievementListItem rich = AchievementTests.Row(AchievementTests.OpenFromMenu<AchievementsPopUp>(), 3);
        Assert.Equal(gold + " / 10K", rich.progressBarText.text);
    }

    [Fact]
    public void APrestigeAndAReloadKeepTheTotalsAndTheFurthestDistance()
    {
        StartGame();
        AchievementTests.TapTimes(5);
        double clicks = Statistic(StatisticsManager.AllTimeStatisticsType.AccumulatedClicks);
        PlayerSystem.Instance.IncreaseProgress(50);
        // The restart leaves progress at 1, but the furthest distance of 51 is still expected
        // after it.
        GameManager.Instance.RestartGame();
        Reopen(keepLocalData: true);
        StartGame();
        // The tap that starts the game counts too.

        StatisticsPopUp popUp = Open();
        // Only the starting tap has been added since the clicks were read after the five test
        // taps.
        Assert.Equal((clicks + 1).ToString(), popUp.totalClicksText.text);
        Assert.Equal("51m", popUp.furthestDistanceText.text);
        // The restart counts as one ecdysis, so the time since the last one now shows a value.
        Assert.Equal("1", popUp.totalEcdysisText.text);
        Assert.NotEqual("-", popUp.timeSinceLastEcdysisText.text);
    }
}
