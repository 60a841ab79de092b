using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Job 21: the custom crab's parts, collected from chests, the sets they complete, and the pop-up showing them.</summary>
public class CustomCreatureTests : EconomyTest
{
    static CustomCreaturePartData Acquire(string shortKey)
    {
        CustomCreatureManager creatures = CustomCreatureManager.Instance;
        return creatures.AcquireNewPart(creatures.GetAllPartsDictionary()[shortKey].PartSettings);
    }

    [Fact]
    public void CustomCreatures_TheFourPartsOfASetCompleteItOnceAndItsBonusCounts()
    {
        StartGame();
        CustomCreatureManager creatures = CustomCreatureManager.Instance;
        int newSets = 0;
        creatures.OnNewSetAcquired += () => newSets++;

        foreach (string part in new[] { "kc_1_body", "kc_1_clawleft", "kc_1_clawright", "kc_2_legs" })
            Assert.True(Acquire(part).IsNew);
        Assert.Equal((0, 0), (newSets, creatures.CurrentBonusSetDmg));

        Acquire("kc_1_legs");
        Assert.Equal((1, 1), (newSets, creatures.CurrentBonusSetDmg));
        CreatureSetData set = creatures.GetCreatureSetNoDict()["kc_1_set"];
        Assert.True(set.isNew);
        Assert.Equal(1, set.noOfSet);

        // A second copy of one part levels it but makes no second set.
        Assert.Equal(2, Acquire("kc_1_body").Level);
        Assert.Equal((1, 1, 1), (newSets, creatures.CurrentBonusSetDmg, creatures.TotalUniqueBodyPartsCollected));

        // A rare set counts three times a common one.
        foreach (string part in new[] { "kc_2_body", "kc_2_clawleft", "kc_2_clawright" })
            Acquire(part);
        Assert.Equal((2, 4), (newSets, creatures.CurrentBonusSetDmg));
        Assert.True(creatures.GetCreatureSetNoDict()["kc_2_set"].isNew);

        // The crab tab's all-crabs row opens the king crab's pop-up, whose collection counts each set once.
        Click(UIManager.Instance.uiMenuTabButtons[0]);
        Assert.True(UIManager.Instance.uiPlayerCreatureList.GetComponentInChildren<AllPlayerCreatureUpgradeListItem>().listItem.SimulateClick());
        FrameLoop.RunFrame();
        Assert.True(IsShown(PopUpManager.PopUpType.CUSTOM_CREATURE_DETAILS));
        var details = (CustomCreatureDetailsPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.CUSTOM_CREATURE_DETAILS);
        Click(details.collectionButton);
        Assert.True(details.collectionCointainer.activeSelf);
        Assert.Equal(2, details.collectionTabUI.GetComponentsInChildren<CollectionItemUI>().Count(cell => cell.setAmountText.text == "x1"));
    }

    [Fact]
    public void CompletedSet_ChestsOpenedUntilASetIsCompleteRevealTheKingCrab()
    {
        GameAgent.SimulateSignIn("alice");
        SavedBefore(new PlayerSystemSaveData { Name = "Pinchy" });
        LoadUntilTouch();
        SendGift(GiftData.GiftType.Chest, 15);
        Tap();
        FrameLoop.RunFrames(5);
        Click(PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.GIFT).closeButton);
        UIManager.Instance.ShowCoopButton();
        Click(UIManager.Instance.coopButton);
        FrameLoop.RunSeconds(1);
        Click(UIManager.Instance.coopButton);
        CoopChestPopUp chests = ((CoopMainPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.COOP_MAIN)).chestPopUp;
        Click(((CoopMainPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.COOP_MAIN)).chestButton);

        Random.InitState(7);
        while (CustomCreatureManager.Instance.CurrentBonusSetDmg == 0 && CoopManager.Instance.UnopenedChests > 0)
        {
            Assert.False(IsShown(PopUpManager.PopUpType.CUSTOM_CREATURE_UNLOCKED));
            Click(chests.chestButton);
            Assert.True(FrameLoop.RunUntil(() => chests.nextUiItem.enabled, 600));
            chests.nextUiItem.SimulateClick();
            FrameLoop.RunSeconds(1);
        }
        Assert.True(IsShown(PopUpManager.PopUpType.CUSTOM_CREATURE_UNLOCKED));
    }
}
