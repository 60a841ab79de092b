using System.Linq;
using UnityEngine;
using Xunit;

public class ArtifactTests : ProgressionTest
{
    static ArtifactManager Artifacts => ArtifactManager.Instance;

    static void AddRelics(int relics)
    {
        PlayerSystem.Instance.AddRelics(relics);
        PlayerSystem.Instance.AddDisplayedRelics(relics);
    }

    static BigNumber Relics => PlayerSystem.Instance.Relics;

    /// <summary>Opens the artifact tab and returns the item of the artifact in its set's row.</summary>
    static ArtifactItem OpenItem(int artifactId)
    {
        Click(UIManager.Instance.uiMenuTabButtons[3]);
        FrameLoop.RunFrame();
        return Object.FindObjectsOfType<ArtifactItem>().Single(item => item.AssignedArtifact?.Id == artifactId);
    }

    [Fact]
    public void Artifacts_BuyWithRelicsUpgradeAndCompleteTheirSets()
    {
        StartGame();
        // The next artifact costs 1, 3, 6 and 10 relics as more are owned.
        AddRelics(23);
        for (int owned = 1; owned <= 4; owned++)
        {
            Click(UIManager.Instance.buyArtifactButton);
            Assert.Equal(owned, Artifacts.ArtifactsCount);
        }
        Assert.Equal(new BigNumber(3), Relics);
        // The shell's 25% and its complete set's 100%.
        Assert.Equal(125, GlobalStatSystem.Instance.AllCrabDamageIncrease);

        // The pearl: 10% more gold at level 1, 5% a level; level 2 costs 1.5 * 2 relics.
        int gold = GlobalStatSystem.Instance.GoldDropped;
        ArtifactItem pearl = OpenItem(0);
        // The list leads with the families' artifact damage, then a row a set owned; the info for no artifact is hidden.
        ArtifactUpgradeList list = UIManager.Instance.uiArtifactList.GetComponent<ArtifactUpgradeList>();
        GameObject[] rows = list.layoutContainerSizer.layoutItems.Select(row => row.gameObj).Where(row => row.activeSelf).ToArray();
        Assert.Contains("+0%", rows[0].GetComponent<ArtifactDamageListItem>().artifactDamageText2.text);
        Assert.Equal(2, rows.Skip(1).Count(row => row.GetComponent<ArtifactUpgradeListItem>() != null));
        Assert.Equal(3, rows.Length);
        Click(pearl.upgradeButton);
        Assert.Equal(2, pearl.AssignedArtifact.Level);
        Assert.Equal(new BigNumber(0), Relics);
        Assert.Equal(gold + 5, GlobalStatSystem.Instance.GoldDropped);
    }

    [Fact]
    public void ABuyOrUpgradeShortOfRelicsIsRefusedAndABuyWithEveryArtifactOwnedIsRefunded()
    {
        StartGame();
        BuyArtifactButton buy = UIManager.Instance.buyArtifactButton;
        Assert.False(buy.IsEnabled);
        Click(buy);
        Assert.Equal(0, Artifacts.ArtifactsCount);

        AddRelics(22);
        for (int i = 0; i < 4; i++) Click(buy);
        ArtifactItem pearl = OpenItem(0);
        Assert.False(pearl.upgradeButton.IsEnabled);
        Click(pearl.upgradeButton);
        Assert.Equal(1, pearl.AssignedArtifact.Level);
        Assert.Equal(new BigNumber(2), Relics);

        // A fifth costs 15, but there is none left to get.
        AddRelics(13);
        Assert.True(buy.IsEnabled);
        Click(buy);
        Assert.Equal(4, Artifacts.ArtifactsCount);
        Assert.Equal(new BigNumber(15), Relics);
    }
}
