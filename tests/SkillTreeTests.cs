/*
 * Tests the skill tree through its UI: OpenTree starts the game with a number of points and opens
 * the tree, Learn selects a node and presses learn, and Reset selects the base node and confirms
 * its reset. The tests cover spending and refunding points, the rule that a node needs a learned
 * neighbour and a point, the gem price of resets after the free one, and the base skill's damage
 * bonus after a prestige and a reopen.
 */
using UnityEngine;
using Xunit;

public class SkillTreeTests : ProgressionTest
{
    static SkillTreeManager Tree => SkillTreeManager.Instance;
    static SkillManager Skills => SkillManager.Instance;
    static int Points => Skills.SkillPoints;

    /// <summary>Opens the tree with the points a reward gave.</summary>
    static void OpenTree(int points)
    {
        StartGame();
        Skills.AddSkillPoints(points);
        Click(UIManager.Instance.skillTreeButton);
        FrameLoop.RunFrame();
        Assert.True(Tree.IsSkillTreeActive);
    }

    /// <summary>Selects the node and presses learn.</summary>
    static void Learn(int node)
    {
        // The node's click is asserted, but the learn button's result is not, so a refused learn
        // can still be pressed and checked afterwards.
        Assert.True(Tree.skillNodes[node].uiItem.SimulateClick());
        Tree.upgradeButton.GetUIItem().SimulateClick();
        FrameLoop.RunFrames(2);
    }

    /// <summary>Selects the base node and confirms its reset.</summary>
    static void Reset()
    {
        Assert.True(Tree.baseNode.uiItem.SimulateClick());
        Click(Tree.resetButton);
        Click(Tree.resetPopUp.yesButton);
        // The reset is given three seconds of frames to finish before callers assert.
        FrameLoop.RunSeconds(3f);
    }

    [Fact]
    public void SkillTree_LearnSkillsWithPointsAndResetTheTreeForThem()
    {
        OpenTree(5);
        Learn(1);
        Learn(3);
        Assert.True(Tree.skillNodes[1].IsLearned);
        Assert.True(Tree.skillNodes[3].IsLearned);
        // The two learned nodes took 3 of the 5 points.
        Assert.Equal(2, Points);
        Assert.Equal(25, GlobalStatSystem.Instance.AllPlayerCreatureDamageIncrease);

        // The first reset is free and gives every point back.
        Reset();
        Assert.False(Tree.skillNodes[1].IsLearned);
        Assert.False(Tree.skillNodes[3].IsLearned);
        // The free reset returns every spent point, so the total is back to 5.
        Assert.Equal(5, Points);
        Assert.Equal(0, GlobalStatSystem.Instance.AllPlayerCreatureDamageIncrease);
        Assert.Equal("5", Tree.skillPointsText.text.text);
    }

    [Fact]
    public void ASkillNeedsALearnedNeighbourAndItsPoints()
    {
        OpenTree(1);
        // The fortune node hangs off the claws node.
        Learn(3);
        // With a point in hand, node 3 is still refused because node 1 is not learned.
        Assert.False(Tree.skillNodes[3].IsLearned);
        Assert.False(Tree.upgradeButton.IsEnabled);

        // Removing the only point shows node 1 is refused for lack of points, not for lack of a
        // neighbour.
        Skills.AddSkillPoints(-1);
        Learn(1);
        Assert.False(Tree.skillNodes[1].IsLearned);
        Assert.False(Tree.upgradeButton.IsEnabled);
    }

    [Fact]
    public void AfterTheFreeResetAResetCostsFiveGemsAPoint()
    {
        OpenTree(2);
        Learn(1);
        // This is the free reset; the next one costs gems.
        Reset();
        Learn(1);
        Learn(2);

        PlayerSystem.Instance.AddGems(9);
        // Two learned points at 5 gems each cost 10, so 9 gems are refused and the nodes stay.
        Reset();
        Assert.True(Tree.skillNodes[2].IsLearned);
        Assert.True(Tree.notEnoughGemPopUp.gameObject.activeSelf);

        PlayerSystem.Instance.AddGems(1);
        Reset();
        Assert.False(Tree.skillNodes[2].IsLearned);
        Assert.Equal(2, Points);
        // The 10 gems go in full and both points come back.
        Assert.Equal(0, (int)PlayerSystem.Instance.Gems);
    }

    [Fact]
    public void TheBaseSkillsDamageAppliesThroughAPrestigeAndAReopenOnce()
    {
        StartGame();
        // From 1, this reaches distance 600, where the prestige opens.
        PlayerSystem.Instance.IncreaseProgress(599);
        PrestigeTests.Restart();
        Assert.Equal("10%", AchievementTests.OpenFromMenu<StatisticsPopUp>().allDamageIncreaseText.text);

        Reopen(keepLocalData: true);
        StartGame();
        // The figure stays at 10% after a reopen rather than doubling, so the bonus is applied
        // once.
        Assert.Equal("10%", AchievementTests.OpenFromMenu<StatisticsPopUp>().allDamageIncreaseText.text);
    }
}
