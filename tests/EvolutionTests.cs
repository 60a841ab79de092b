using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>A crab evolves at each tier's level into the evolution the player chooses.</summary>
public class EvolutionTests : CombatTest
{
    static PlayerCreatureSlot Krill
    {
        get { return (PlayerCreatureSlot)PlayerCreatureSystem.Instance.CreatureSlots[0]; }
    }

    static PlayerCreatureUpgradeListItem RowOf(PlayerCreatureSlot crab)
    {
        return UIManager.Instance.uiPlayerCreatureList.GetComponentsInChildren<PlayerCreatureUpgradeListItem>()
            .Single(r => r.nameText.text.Contains(crab.CreatureName));
    }

    /// <summary>Levels the crabs with gold, as the upgrade row's buttons do, and opens their list.</summary>
    static void LevelCrabsTo(int level)
    {
        PlayerSystem.Instance.AddGold(new BigNumber(1, 6));
        PlayerSystem.Instance.SyncDisplayedGold();
        UpgradeSystem.UpdatePlayerCreatures(level - (int)Krill.Level);
        Assert.Equal(level, (int)Krill.Level);
        OpenMenuTab(0);
    }

    /// <summary>The choices panel has slid in to its place on the row.</summary>
    static bool IsPanelShown(PlayerCreatureUpgradeListItem row)
    {
        return row.evolvePanel.activeSelf && row.evolvePanel.transform.localPosition.x == 172f;
    }

    [Fact]
    public void Evolution_AtTheTierLevelTheChosenEvolutionReplacesTheCrabWithItsBonus()
    {
        StartGame();
        EvolutionTierData tier = Krill.NextEvolutionTierData;
        LevelCrabsTo(tier.levelRequirement);
        PlayerCreatureUpgradeListItem row = RowOf(Krill);
        Assert.True(row.evolveButton.IsEnabled);
        Assert.Equal("Evolve", row.evolveButton.enabledText.text);
        Assert.False(row.evolutionMaxedPanel.activeSelf);

        Assert.True(row.evolveButton.GetUIItem().SimulateClick());
        FrameLoop.RunFrames(30);
        Assert.True(IsPanelShown(row));
        EvolutionData choice = tier.evolutionChoices[1];
        Assert.Same(choice, row.evolutionChoices[1].GetEvolutionData());
        int familyBonus = GlobalStatSystem.Instance.GetStat(choice.statBonus[0].type);

        Assert.True(row.evolutionChoices[1].uiItem.SimulateClick());
        FrameLoop.RunFrames(30);

        Assert.Equal(1, Krill.CurrentTier);
        Assert.Same(choice, Krill.CurrentEvolutionData);
        Assert.Equal(choice.creatureData, Krill.CreatureData);
        Assert.Equal(familyBonus + choice.statBonus[0].amount, GlobalStatSystem.Instance.GetStat(choice.statBonus[0].type));
        Assert.Equal(1, EvolutionManager.Instance.GetEvolutionCount(choice.creatureData.shortKey));
        Assert.False(row.evolvePanel.activeSelf);
        Assert.False(row.evolveButton.IsEnabled);
        // The evolve effect plays, and as it ends the row shows the new crab.
        FrameLoop.RunSeconds(2);
        Assert.Equal(Krill.CreatureThumbnailSprite.SpriteName, row.creatureThumbnailSprite.GetCurrentSpriteData().SpriteName);

        // The crab's details show the stage reached, and a tap on it that evolution with its bonus.
        Assert.True(row.listItem.SimulateClick());
        FrameLoop.RunFrame();
        var details = (PlayerCreatureDetailsPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.PLAYER_CREATURE_DETAILS);
        Assert.Equal("2/3", details.evolutionStageCountText.text);
        Assert.True(details.evolutionItems[0].uiItem.SimulateClick());
        Assert.Equal(choice.CreatureName, details.evolutionDetailsNameText.text);
        Assert.Equal(choice.statBonus[0].GetDescription(), details.evolutionDetailsStatsText[0].text);
        // The menu's evolution button alerts before its collection was ever opened, until the collection (which counts the
        // evolution and shows a tapped one's bonus) is closed.
        MenuPopUp menu = (MenuPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.MENU);
        Assert.True(menu.evolutionButtonAlertIcon.IsAlerting);
        EvolutionPopUp collection = AchievementTests.OpenFromMenu<EvolutionPopUp>();
        EvolutionPopUpItem tile = collection.amethystItems.Single(t => t.shortKey == choice.creatureData.shortKey);
        Assert.Equal("1", tile.countText.text);
        Assert.Equal("???", collection.amethystItems.Single(t => t.shortKey == tier.evolutionChoices[0].creatureData.shortKey).nameText.text);
        Assert.True(tile.uiItem.SimulateClick());
        Assert.Equal(choice.statBonus[0].GetDescription(true), collection.evolutionDataInfoStatsText[0].text);
        Assert.True(collection.closeButton.GetUIItem().SimulateClick());
        Assert.False(menu.evolutionButtonAlertIcon.IsAlerting);

        // At the last tier the row shows that all evolutions are done.
        LevelCrabsTo(Krill.NextEvolutionTierData.levelRequirement);
        Assert.True(row.evolveButton.GetUIItem().SimulateClick());
        FrameLoop.RunFrames(30);
        Assert.True(row.evolutionChoices[0].uiItem.SimulateClick());
        FrameLoop.RunFrames(30);
        Assert.Null(Krill.NextEvolutionTierData);
        Assert.True(row.evolutionMaxedPanel.activeSelf);
        Assert.False(row.evolveButton.gameObject.activeSelf);
        Assert.Empty(FrameLoop.Exceptions);
    }

    [Fact]
    public void BelowTheTierLevelOrWhileLockedACrabCannotEvolve()
    {
        StartGame();
        EvolutionTierData tier = Krill.NextEvolutionTierData;
        LevelCrabsTo(tier.levelRequirement - 1);
        PlayerCreatureUpgradeListItem row = RowOf(Krill);
        Assert.False(row.evolveButton.IsEnabled);
        row.evolveButton.GetUIItem().SimulateClick();
        FrameLoop.RunFrames(30);
        Assert.False(IsPanelShown(row));
        Assert.False(PlayerCreatureSystem.Instance.Evolve(Krill, 0));
        Assert.Equal(0, Krill.CurrentTier);

        // The second crab has the level too, but is still locked by progress.
        UpgradeSystem.UpdatePlayerCreatures(1);
        PlayerCreatureSlot crab = (PlayerCreatureSlot)PlayerCreatureSystem.Instance.CreatureSlots[1];
        Assert.True(crab.IsLocked && crab.IsNextEvolutionLevelRequirementMet);
        Assert.False(PlayerCreatureSystem.Instance.Evolve(crab, 0));
        Assert.Equal(0, crab.CurrentTier);
    }
}
